/*
 * A single shared WebSocket client that connects with a bearer token and turns incoming JSON
 * messages into typed events based on their "Type" field. It also retries lost connections on a
 * timer. Initialise must run first to build the socket and the timer, and OpenConnection then
 * opens the socket and enables reconnection. When reconnection is enabled, a socket error or close
 * starts the timer, and each tick calls OpenConnection until an Opened event stops it or the
 * attempts run out. The socket handlers and the timer callback share the reconnect flags and the
 * attempt counter.
 */
using System;
using System.Collections.Generic;

using WebSocket4Net;
using Newtonsoft.Json.Linq;

namespace TelteVio.Common
{
	public class WebSocketClient
	{
		/// <summary>
		/// The values are compared with ==, so the "Type" value must match exactly, including case.
		/// </summary>
		private const string MessageTypeKey = "Type";
		private const string MessageTypeCallStatusUpdate = "CallStatusUpdate";
		private const string MessageTypeSmsRecived = "SmsRecived";
		private const string MessageTypeSmsSent = "SmsSent";
		private const string MessageTypeNumberSettingsChanged = "NumberSettingsChanged";

		WebSocket _websocket;
		System.Timers.Timer _reconnectionTimer;
		/// <summary>
		/// Set by OpenConnection and cleared by CloseConnection; socket handlers and timer ticks
		/// act only while it is true.
		/// </summary>
		bool _isReconnectEnabled;
		/// <summary>
		/// True from StartReconnection until StopReconnection. It keeps a second Error or Closed
		/// event from restarting a reconnection that is already running, and it decides whether
		/// StopReconnection raises an outcome event.
		/// </summary>
		bool _isReconnectionStarted;
		int _reconnectAttemptsCount;

		public event EventHandler<CallStatusUpdateEventArgs> OnCallStatusUpdated;
		public event EventHandler<SmsRecivedEventArgs> OnSmsReceived;
		public event EventHandler<SmsSentEventArgs> OnSmsSent;
		public event EventHandler OnNumberSettingsChanged;
		public event EventHandler Connected;
		public event EventHandler Disconnected;
		public event EventHandler ReconnectionFailed;
		public event EventHandler ReconnectionSuccessfull;

		/// <summary>
		/// The constructor is private, so this static instance, exposed through Instance, is the
		/// only one.
		/// </summary>
		static readonly WebSocketClient instance = new WebSocketClient();

		private WebSocketClient()
		{
		}

		public static WebSocketClient Instance
		{
			get
			{
				return instance;
			}
		}

		public void Initialise()
		{
			Console.WriteLine("WebSocketClient - Initialise");
			LoginManager loginManager = LoginManager.Instance;
			List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
			headers.Add(new KeyValuePair<string, string>("Authorization", "Bearer " + loginManager.AuthToken));
			// Detaches the old socket's handlers first so it can no longer raise events here, then
			// closes it. The token is read only at this point, so a new token needs another Initialise.
			if (_websocket != null)
			{
				WebSocket oldWebsocket = _websocket;
				Uninitialise();
				oldWebsocket.Close();
			}
			_websocket = new WebSocket(CommonDefs.WebSocketUrl, "", null, headers, "", "", WebSocketVersion.Rfc6455);

			_websocket.Opened += new EventHandler(OpenedHandler);
			_websocket.Error += new EventHandler<SuperSocket.ClientEngine.ErrorEventArgs>(ErrorHandler);
			_websocket.Closed += new EventHandler(ClosedHandler);
			_websocket.MessageReceived += new EventHandler<MessageReceivedEventArgs>(MessageReceivedHandler);

			// AutoReset defaults to true, so Elapsed keeps firing every 5000 ms while the timer is
			// enabled, not just once.
			_reconnectionTimer = new System.Timers.Timer();
			if (_reconnectionTimer != null)
			{
				_reconnectionTimer.Elapsed += new System.Timers.ElapsedEventHandler(ReconnectionTimerElapsed);
				_reconnectionTimer.Interval = 5000;
			}
		}

		/// <summary>
		/// Detaches handlers and disposes the reconnection timer without closing the socket.
		/// </summary>
		public void Uninitialise()
		{
			Console.WriteLine("WebSocketClient - Uninitialise");
			if (_websocket != null)
			{
				_websocket.Opened -= OpenedHandler;
				_websocket.Error -= ErrorHandler;
				_websocket.Closed -= ClosedHandler;
				_websocket.MessageReceived -= MessageReceivedHandler;
				_websocket = null;
			}
			if (_reconnectionTimer != null)
			{
				_reconnectionTimer.Elapsed -= ReconnectionTimerElapsed;
				_reconnectionTimer.Dispose();
				_reconnectionTimer = null;
			}
		}

		/// <summary>
		/// Each reconnection tick also calls this method, so every retry goes through the same Open
		/// path.
		/// </summary>
		public void OpenConnection()
		{
			Console.WriteLine("WebSocketClient - OpenConnection");
			_isReconnectEnabled = true;
			if (_websocket != null)
			{
				_websocket.Open();
			}
		}

		/// <summary>
		/// The flag is cleared before Close so the Closed event that follows does not start a new
		/// reconnection. If a reconnection was running, StopReconnection(false) reports it as
		/// failed.
		/// </summary>
		public void CloseConnection()
		{
			Console.WriteLine("WebSocketClient - CloseConnection");
			_isReconnectEnabled = false;
			StopReconnection(false);
			if (_websocket != null)
			{
				_websocket.Close();
			}
		}

		private void StartReconnection()
		{
			Console.WriteLine("WebSocketClient - StartReconnection");
			if (_isReconnectEnabled)
			{
				_isReconnectionStarted = true;
				StartTimer();
			}
		}

		/// <summary>
		/// An outcome event is raised only if a reconnection was running. A first successful open
		/// therefore raises Connected but not ReconnectionSuccessfull.
		/// </summary>
		private void StopReconnection(bool success)
		{
			Console.WriteLine("WebSocketClient - StopReconnection( " + success.ToString() + " )");
			StopTimer();
			_reconnectAttemptsCount = 0;
			if (_isReconnectionStarted)
			{
				_isReconnectionStarted = false;
				if (success)
				{
					this.ReconnectionSuccessfull?.Invoke(this, null);
				}
				else
				{
					this.ReconnectionFailed?.Invoke(this, null);
				}
			}
		}

		/// <summary>
		/// Trace: the count goes 0 to 4 over five ticks, and each of those ticks opens the socket;
		/// on the sixth tick the count is 5, so the reconnection stops as failed. A successful
		/// attempt resets the count earlier through OpenedHandler.
		/// </summary>
		private void ReconnectionTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			Console.WriteLine("WebSocketClient - ReconnectionTimerElapsed. Atemmpts performed = " + _reconnectAttemptsCount);
			// At most 5 attempts per outage, 5000 ms apart, so about 25 s. The tick after the last
			// attempt ends the reconnection as failed, so a later drop starts a new one.
			if (_isReconnectEnabled && _reconnectAttemptsCount < 5)
			{
				_reconnectAttemptsCount++;
				OpenConnection();
			}
			else if (_isReconnectEnabled)
			{
				StopReconnection(false);
			}
		}

		/// <summary>
		/// Returns false when there is no timer, for example before Initialise or after
		/// Uninitialise; no reconnection ticks happen in that case.
		/// </summary>
		private bool StartTimer()
		{
			Console.WriteLine("WebSocketClient - StertTimer");
			if (_reconnectionTimer != null)
			{
				_reconnectionTimer.Enabled = true;
				return true;
			}
			return false;
		}

		private bool StopTimer()
		{
			Console.WriteLine("WebSocketClient - StopTimer");
			if (_reconnectionTimer != null)
			{
				_reconnectionTimer.Enabled = false;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Reconnection is stopped before Connected is raised, so the timer is off by the time
		/// subscribers react.
		/// </summary>
		private void OpenedHandler(object sender, EventArgs e)
		{
			Console.WriteLine("WebSocketClient - OpenedHandler");
			StopReconnection(true);
			this.Connected?.Invoke(this, null);
		}

		/// <summary>
		/// An error does not raise Disconnected. If an attempt fails while a reconnection is
		/// already running, the guard leaves the timer ticking instead of restarting it.
		/// </summary>
		private void ErrorHandler(object sender, SuperSocket.ClientEngine.ErrorEventArgs e)
		{
			Console.WriteLine("WebSocketClient - ErrorHandler" + e.Exception.Message);
			if (_isReconnectEnabled && !_isReconnectionStarted)
			{
				StartReconnection();
			}
		}

		/// <summary>
		/// Disconnected is raised on every close, including one requested through CloseConnection.
		/// </summary>
		private void ClosedHandler(object sender, EventArgs e)
		{
			Console.WriteLine("WebSocketClient - ClosedHandler");
			this.Disconnected?.Invoke(this, null);
			if (_isReconnectEnabled && !_isReconnectionStarted)
			{
				StartReconnection();
			}
		}

		/// <summary>
		/// Text that fails to parse, including valid JSON that is not an object such as an array,
		/// is logged and dropped. If "Type" is missing, messageType is null and matches no branch.
		/// ToObject fills the event args from the message's properties by name.
		/// </summary>
		private void MessageReceivedHandler(object sender, MessageReceivedEventArgs e)
		{
			string message = e.Message;
			Console.WriteLine("WebSocketClient - MessageReceivedHandler: " + message);
			JObject o;
			try
			{
				o = JObject.Parse(message);
			}
			catch (Exception ex)
			{
				Console.WriteLine("WebSocketClient - message parsing exception: " + ex.Message);
				return;
			}
			// An empty object like {}, or one without a Type, is ignored.
			if (o.HasValues)
			{
				string messageType = o[MessageTypeKey]?.ToString();

				if (messageType == MessageTypeCallStatusUpdate)
				{
					var eventArgs = o.ToObject<CallStatusUpdateEventArgs>();
					this.OnCallStatusUpdated?.Invoke(this, eventArgs);
					Console.WriteLine("WebSocketClient - OnCallStatusUpdated: " + message);
				}

				if (messageType == MessageTypeSmsRecived)
				{
					var eventArgs = o.ToObject<SmsRecivedEventArgs>();
					this.OnSmsReceived?.Invoke(this, eventArgs);
					Console.WriteLine("WebSocketClient - OnSmsReceived: " + message);
				}

				if (messageType == MessageTypeSmsSent)
				{
					var eventArgs = o.ToObject<SmsSentEventArgs>();
					this.OnSmsSent?.Invoke(this, eventArgs);
					Console.WriteLine("WebSocketClient - OnSmsSent: " + message);
				}

				if (messageType == MessageTypeNumberSettingsChanged)
				{
					// This message carries no payload to subscribers; they get null event args.
					this.OnNumberSettingsChanged?.Invoke(this, null);
					Console.WriteLine("WebSocketClient - OnNumberSettingsChanged: " + message);
				}
			}
		}
	}
}
