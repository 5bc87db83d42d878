// Stand-in for com.twilio.client.Connection of the Twilio Client SDK for Android (binding TwilioClient.Android:
// IConnection, ConnectionState) and for what Twilio's cloud tells the backend replacement about a call: placing it
// (POST /twilio/calls) and its status (POST /twilio/calls/{sid}/status). Listener callbacks run on the UI thread.
// Muted and the digits sent are kept, readable and written to the device log (what the far end would notice).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using global::Android.OS;
using global::Android.Runtime;
using global::Android.Util;

namespace TwilioClient.Android
{
    public enum ConnectionState { Pending, Connecting, Connected, Disconnected }

    public interface IConnection : IJavaObject
    {
        ConnectionState State { get; }
        IDictionary<string, string> Parameters { get; }
        bool Muted { get; set; }
        void Accept();
        void Reject();
        void Ignore();
        void Disconnect();
        void SendDigits(string digits);
        void SetConnectionListener(IConnectionListener listener);
    }

    public class Connection : Java.Lang.Object, IConnection, IParcelable
    {
        readonly Device _device;
        IConnectionListener _listener;
        Task _reports = Task.CompletedTask;

        internal Connection(Device device, IDictionary<string, string> parameters, IConnectionListener listener, string callSid)
        {
            _device = device;
            Parameters = parameters;
            _listener = listener;
            CallSid = callSid;
        }

        internal string CallSid { get; private set; }

        public ConnectionState State { get; private set; }

        public IDictionary<string, string> Parameters { get; }

        public bool Muted
        {
            get => _muted;
            set { _muted = value; Log.Debug("Twilio", "call " + CallSid + (value ? " muted" : " unmuted")); }
        }
        bool _muted;

        /// <summary>All digits sent on this connection, in order.</summary>
        public string Digits { get; private set; } = "";

        public void SetConnectionListener(IConnectionListener listener) => _listener = listener;

        public void SendDigits(string digits)
        {
            Digits += digits;
            Log.Debug("Twilio", "call " + CallSid + " digits " + digits);
        }

        public void Accept()
        {
            if (State != ConnectionState.Pending)
                return;
            State = ConnectionState.Connecting;
            Report("in-progress", Connected);
        }

        public void Reject() => End("rejected");

        public void Ignore() => End("ignored");

        public void Disconnect() => End("completed");

        /// <summary>Places an outgoing call: Connecting, then Connected once Twilio's side has it. The callee's phone rings a
        /// second before it answers, as on a real network (so the app's call screen is up before the answer comes).</summary>
        internal void Place()
        {
            State = ConnectionState.Connecting;
            Twilio.Post(() => { if (State == ConnectionState.Connecting) _listener?.OnConnecting(this); });
            Chain(async () => {
                await Task.Delay(1000);
                string token = _device.Token;
                string body = await Send("twilio/calls", new Dictionary<string, string> {
                    ["Token"] = token, ["To"] = Parameters["To"], ["From"] = Parameters["From"] });
                CallSid = JsonDocument.Parse(body).RootElement.GetProperty("CallSid").GetString();
                Twilio.Post(Connected);
            });
        }

        /// <summary>The caller hung up before the call was answered.</summary>
        internal void Cancel()
        {
            if (State == ConnectionState.Disconnected)
                return;
            State = ConnectionState.Disconnected;
            _device.Remove(this);
            _listener?.OnDisconnected(this);
        }

        void Connected()
        {
            if (State != ConnectionState.Connecting)
                return;
            State = ConnectionState.Connected;
            _listener?.OnConnected(this);
        }

        void End(string status)
        {
            if (State == ConnectionState.Disconnected)
                return;
            State = ConnectionState.Disconnected;
            _device.Remove(this);
            Report(status, null);
            _listener?.OnDisconnected(this);
        }

        void Report(string status, Action done)
        {
            string token = _device.Token;
            Chain(async () => {
                if (CallSid == null)
                    return;
                await Send("twilio/calls/" + CallSid + "/status", new Dictionary<string, string> { ["Token"] = token, ["Status"] = status });
                if (done != null)
                    Twilio.Post(done);
            });
        }

        /// <summary>Reports reach the backend replacement one after another; a failed one ends a live call with an error.</summary>
        void Chain(Func<Task> report)
        {
            _reports = _reports.ContinueWith(async _ => {
                try
                {
                    await report();
                }
                catch (Exception e)
                {
                    Twilio.Post(() => Fail(e.Message));
                }
            }, TaskScheduler.Default).Unwrap();
        }

        static async Task<string> Send(string path, Dictionary<string, string> form)
        {
            HttpResponseMessage response = await Twilio.Http.PostAsync(Twilio.Backend(path), new FormUrlEncodedContent(form));
            string body = await response.Content.ReadAsStringAsync();
            if (!response.IsSuccessStatusCode)
                throw new HttpRequestException((int)response.StatusCode + " " + body);
            return body;
        }

        void Fail(string message)
        {
            if (State == ConnectionState.Disconnected)
                return;
            State = ConnectionState.Disconnected;
            _device.Remove(this);
            _listener?.OnDisconnectedWithError(this, 31000, message);
        }
    }
}
