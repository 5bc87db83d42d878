// Stand-in for com.twilio.client.Device of the Twilio Client SDK for Android (binding TwilioClient.Android) and for
// Twilio's cloud side of it: the device reads the capability token the backend replacement issues
// (base64url JSON client/incoming/outgoing/exp), and while the token allows incoming calls and an incoming intent is
// set it keeps the backend replacement's device channel open; calls arriving there reach the app through that
// pending intent. When the token expires it reports error 31205.
using System;
using System.Buffers.Text;
using System.Collections.Generic;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using global::Android.App;
using global::Android.Content;
using global::Android.OS;

namespace TwilioClient.Android
{
    public class Device : Java.Lang.Object, IParcelable
    {
        public sealed class Capability : Java.Lang.Object
        {
            Capability() { }
            /// <summary>
            /// Only Incoming and Outgoing exist here; the SDK's Device.Capability has more keys,
            /// such as expiration and client name, and its Capabilities map carries those too.
            /// </summary>
            public static Capability Incoming { get; } = new Capability();
            public static Capability Outgoing { get; } = new Capability();
        }

        /// <summary>
        /// This device only ever calls the listening callbacks; it never asks ReceivePresenceEvents
        /// or calls OnPresenceChanged, which the SDK uses to deliver client presence.
        /// </summary>
        readonly IDeviceListener _listener;
        readonly List<Connection> _connections = new List<Connection>();
        PendingIntent _incomingIntent;
        CancellationTokenSource _session, _channel;
        DateTimeOffset _expires;

        internal Device(string capabilityToken, IDeviceListener listener)
        {
            _listener = listener;
            UpdateCapabilityToken(capabilityToken);
        }

        internal string Token { get; private set; }

        public IDictionary<Capability, Java.Lang.Object> Capabilities { get; private set; }

        public void UpdateCapabilityToken(string capabilityToken)
        {
            JsonElement claims = JsonDocument.Parse(Base64Url.DecodeFromChars(capabilityToken)).RootElement;
            Token = capabilityToken;
            _expires = DateTimeOffset.FromUnixTimeSeconds(claims.GetProperty("exp").GetInt64());
            Capabilities = new Dictionary<Capability, Java.Lang.Object> {
                [Capability.Incoming] = new Java.Lang.Boolean(claims.GetProperty("incoming").GetBoolean()),
                [Capability.Outgoing] = new Java.Lang.Boolean(claims.GetProperty("outgoing").GetBoolean()),
            };
            Restart();
        }

        public void SetIncomingIntent(PendingIntent intent)
        {
            _incomingIntent = intent;
            Relisten();
        }

        /// <summary>Null when the token does not allow outgoing calls.</summary>
        public IConnection Connect(IDictionary<string, string> parameters, IConnectionListener listener)
        {
            if (!((Java.Lang.Boolean)Capabilities[Capability.Outgoing]).BooleanValue())
                return null;
            var connection = new Connection(this, new Dictionary<string, string>(parameters), listener, null);
            _connections.Add(connection);
            connection.Place();
            return connection;
        }

        public void DisconnectAll()
        {
            foreach (Connection connection in _connections.ToArray())
                connection.Disconnect();
        }

        internal void Remove(Connection connection) => _connections.Remove(connection);

        /// <summary>Arms the expiry timer of the current token (dropping the previous one) and reopens the channel.</summary>
        void Restart()
        {
            _session?.Cancel();
            var session = _session = new CancellationTokenSource();
            TimeSpan left = _expires - DateTimeOffset.UtcNow;
            Task.Delay(left < TimeSpan.Zero ? TimeSpan.Zero : left, session.Token).ContinueWith(t => Twilio.Post(() => {
                if (session != _session)
                    return;
                _channel?.Cancel();
                _listener?.OnStopListeningWithError(this, 31205, "JWT token expired");
            }), TaskContinuationOptions.OnlyOnRanToCompletion);
            Relisten();
        }

        /// <summary>Closes the device channel, then opens it again if the token is live, allows incoming calls and an incoming intent is set.</summary>
        void Relisten()
        {
            _channel?.Cancel();
            _channel = new CancellationTokenSource();
            if (_incomingIntent != null && _expires > DateTimeOffset.UtcNow && ((Java.Lang.Boolean)Capabilities[Capability.Incoming]).BooleanValue())
                _ = Listen(_channel.Token);
        }

        async Task Listen(CancellationToken stop)
        {
            string url = Twilio.Backend("twilio/device?token=" + Uri.EscapeDataString(Token));
            if (url == null)
                return;
            var uri = new Uri("ws" + url.Substring(4));
            while (!stop.IsCancellationRequested)
            {
                bool open = false;
                try
                {
                    using var socket = new ClientWebSocket();
                    await socket.ConnectAsync(uri, stop);
                    open = true;
                    Twilio.Post(() => { if (!stop.IsCancellationRequested) _listener?.OnStartListening(this); });
                    var buffer = new byte[4096];
                    while (true)
                    {
                        var message = new MemoryStream();
                        WebSocketReceiveResult result;
                        do
                        {
                            result = await socket.ReceiveAsync(buffer, stop);
                            message.Write(buffer, 0, result.Count);
                        } while (!result.EndOfMessage);
                        if (result.MessageType == WebSocketMessageType.Close)
                            break;
                        string text = Encoding.UTF8.GetString(message.ToArray());
                        Twilio.Post(() => { if (!stop.IsCancellationRequested) Receive(text); });
                    }
                }
                catch (Exception) { }
                if (open)
                    Twilio.Post(() => { if (!stop.IsCancellationRequested) _listener?.OnStopListening(this); });
                try { await Task.Delay(1000, stop); } catch (OperationCanceledException) { }
            }
        }

        void Receive(string text)
        {
            JsonElement message = JsonDocument.Parse(text).RootElement;
            string callSid = message.GetProperty("CallSid").GetString();
            if (message.GetProperty("Type").GetString() != "Incoming")
            {
                _connections.Find(c => c.CallSid == callSid)?.Cancel();
                return;
            }
            var parameters = new Dictionary<string, string> {
                ["From"] = message.GetProperty("From").GetString(),
                ["To"] = message.GetProperty("To").GetString(),
            };
            var connection = new Connection(this, parameters, null, callSid);
            _connections.Add(connection);
            var fillIn = new Intent();
            fillIn.PutExtra("com.twilio.client.Device", this);
            fillIn.PutExtra("com.twilio.client.Connection", connection);
            _incomingIntent.Send(Twilio.Context, 0, fillIn);
        }
    }
}
