/*
 * Wraps the Twilio client SDK for voice calls. Initialize starts the SDK and creates the device
 * and connection listeners. InitDeviceWithCapabilityToken then builds the Device with that device
 * listener, and Connect or HandleTwilioIntent sets the single current IConnection, wired to the
 * connection listener. Listener callbacks are relayed as this class's own events, mostly with null
 * args, and Initialize must run first because device creation, outgoing connects and Uninitialize
 * all use the listener fields. Incoming-call details, meaning the incoming flag and the looked-up
 * original number, are cleared when the call ends or the SDK reports an error.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Android.App;
using Android.Util;
using Android.Content;
using Android.Runtime;

using Javax.Net.Ssl;
using Org.Apache.Http.Conn.Scheme;

using TwilioClient.Android;
using TelteVio.Common;
using TelteVio.Droid.Activities;

namespace TelteVio.Droid
{
	public class TwilioClientManager : Java.Lang.Object, Twilio.IInitListener
	{
		public event EventHandler OnConnectionConnected;
		public event EventHandler OnConnectionFailedToConnect;
		public event EventHandler OnConnectionDisconnected;
		public event EventHandler OnConnectionConnecting;

		public event EventHandler OnDeviceStartedListeningForIncomingConnections;
		public event EventHandler OnDeviceStoppedListeningForIncomingConnections;
		public event EventHandler<StopListeningWithErrorEventArgs> OnDeviceStoppedListeningWithError;

		public event EventHandler<IncomingCallReceivedEventArgs> OnIncomingConnectionReceived;

		/// <summary>
		/// These are static: a later Initialize from any instance replaces them, while a Device or
		/// connection already created keeps the listener it was given.
		/// </summary>
		private static TwilioDeviceListener _deviceListener = null;
		private static TwilioConnectionListener _connectionListener = null;
		private static string _currentClientId = "";

		private Device _device;
		private IConnection _connection;

		private Context _applicationContext;

		/// <summary>
		/// Set only after a Device is created and cleared by Uninitialize; it decides whether a new
		/// token builds a device or updates the existing one.
		/// </summary>
		private bool isDeviceInitialised;
		private bool _isIncomingConnection;

		public void Initialize()
		{
			_applicationContext = MainApplication.getAppContext();
			// The manager itself receives OnInitialized and OnError from the SDK.
			Twilio.Initialize(_applicationContext, this);

			_deviceListener = new TwilioDeviceListener();
			_deviceListener.StartListening += DeviceStartedListeningForIncomingConnectionsHandler;
			_deviceListener.StopListening += DeviceStoppedListeningForIncomingConnectionsHandler;
			_deviceListener.StopListeningWithError += DeviceStoppedListeningWithErrorHandler;

			_connectionListener = new TwilioConnectionListener();
			_connectionListener.Connected += ConnectionConnectedHandler;
			_connectionListener.Disconnected += ConnectionDisconnectedHandler;
			_connectionListener.Connecting += ConnectionStartedConnecting;
			_connectionListener.DisconnectedWithError += ConnectionFailedHandler;
		}

		public void Uninitialize()
		{
			// Depends on Initialize having run, since both listeners are dereferenced without a
			// null check.
			_deviceListener.StopListeningWithError -= DeviceStoppedListeningWithErrorHandler;
			_deviceListener.StartListening -= DeviceStartedListeningForIncomingConnectionsHandler;
			_deviceListener.StopListening -= DeviceStoppedListeningForIncomingConnectionsHandler;
			_deviceListener = null;

			// Handlers are detached before the current call is disconnected below, so that hang-up
			// raises none of this class's events.
			_connectionListener.Connected -= ConnectionConnectedHandler;
			_connectionListener.Disconnected -= ConnectionDisconnectedHandler;
			_connectionListener.Connecting -= ConnectionStartedConnecting;
			_connectionListener.DisconnectedWithError -= ConnectionFailedHandler;
			_connectionListener = null;

			if (_device != null) {
				_device.DisconnectAll();
				// Clears the pending intent, so incoming calls no longer launch MainActivity.
				_device.SetIncomingIntent(null);
				_device = null;
			}

			if (_connection != null) {
				Disconnect();
				_connection = null;
			}

			isDeviceInitialised = false;
		}

		public void InitDeviceWithCapabilityToken(string clientId, string token)
		{
			// Once a device exists, a new token is applied to it instead of building another
			// device.
			if (IsDeviceInitialised ()) {
				UpdateCapabilityToken (clientId, token);
				return;
			}

			_currentClientId = clientId;

			if (_device != null)
			{
				_device.DisconnectAll();
			}

			_device = Twilio.CreateDevice(token, _deviceListener);
			// Incoming calls are routed to MainActivity through this pending intent; UpdateCurrent
			// keeps a single pending intent for request code 0 and refreshes its extras.
			var intent = new Intent(_applicationContext, typeof(MainActivity));
			var pending = PendingIntent.GetActivity (_applicationContext, 0, intent, PendingIntentFlags.UpdateCurrent);
			_device.SetIncomingIntent(pending);

			isDeviceInitialised = true;
		}

		/// <summary>
		/// Returns false and only records the client id when no device exists yet.
		/// </summary>
		public bool UpdateCapabilityToken(string clientId, string token)
		{
			bool success = false;

			_currentClientId = clientId;

			if (_device != null)
			{
				_device.UpdateCapabilityToken(token);
				success = true;
			}

			return success;
		}

		public bool IsDeviceInitialised()
		{
			return isDeviceInitialised;
		}

		public IDictionary<Device.Capability, Java.Lang.Object> Capabilities()
		{
			if (_device != null)
			{
				return _device.Capabilities;
			}

			return null;
		}

		public bool CanAcceptIncoming()
		{
			bool canAcceptIncoming = false;
			IDictionary<Device.Capability, Java.Lang.Object> capabilities = Capabilities();

			if (capabilities != null && capabilities.Count > 0)
			{
				if (capabilities.ContainsKey(Device.Capability.Incoming))
				{
					// The SDK stores capability values as Java Boolean objects; a missing key, an
					// empty map or no device all yield false.
					canAcceptIncoming = (capabilities[Device.Capability.Incoming] as Java.Lang.Boolean).BooleanValue();
				}
			}

			return canAcceptIncoming;
		}

		public bool CanMakeOutgoing()
		{
			bool canMakeOutgoing = false;
			IDictionary<Device.Capability, Java.Lang.Object> capabilities = Capabilities();

			if (capabilities != null && capabilities.Count > 0)
			{
				if (capabilities.ContainsKey(Device.Capability.Outgoing))
				{
					canMakeOutgoing = (capabilities[Device.Capability.Outgoing] as Java.Lang.Boolean).BooleanValue();
				}
			}

			return canMakeOutgoing;
		}

		public bool Connect(string toNumber)
		{
			bool success = false;

			if (CanMakeOutgoing()) {

				var parameters = new Dictionary<string, string>();
				parameters.Add ("To", toNumber);
				// The caller ID is AppCore's active number at the moment of the call.
				parameters.Add ("From", AppCore.Instance.GetActiveNumber ());

				if (_device != null)
				{
					// A live call is hung up before the new one replaces it in _connection.
					if (_connection != null && _connection.State != ConnectionState.Disconnected)
					{
						Disconnect();
					}

					// Returns true once the connect has started, not when the call is up; that
					// arrives later as OnConnectionConnected.
					_connection = _device.Connect(parameters, _connectionListener);
					success = true;
				}
			}

			return success;
		}

		public void Disconnect()
		{
			// This and the call controls below do nothing when there is no current connection.
			if (_connection != null)
			{
				_connection.Disconnect();										
			}
		}

		public void Accept()
		{
			if (_connection != null)
			{				
				_connection.Accept();
			}
		}

		public void Reject()
		{
			if (_connection != null)
			{				
				_connection.Reject();
			}
		}

		public void Ignore()
		{
			if (_connection != null) {				
				_connection.Ignore();
			}
		}

		public void SetMuted(bool muted)
		{
			if (_connection != null)
			{
				_connection.Muted = muted;
			}
		}

		public void SendDigits(string digits)
		{
			if (_connection != null)
			{
				_connection.SendDigits(digits);
			}
		}

		public string GetConnectionToNumber()
		{
			var toNumber = "";

			if (_connection != null)
			{
				var parameters = _connection.Parameters;
				// Reads the "To" parameter of the current connection, or returns an empty string
				// when there is none.
				toNumber = parameters["To"];
			}

			return toNumber;
		}

		public string GetConnectionFromNumber()
		{
			var fromNumber = "";

			if (_connection != null)
			{
				var parameters = _connection.Parameters;
				fromNumber = parameters["From"];
			}

			return fromNumber;
		}

		public string GetConnectionOriginalToNumber()
		{
			// Filled by the lookup in HandleIncomingConnection and reset to empty when the call
			// ends or the SDK reports an error.
			return _originalToNumber;
		}

		public bool IsIncomingConnection()
		{
			return _isIncomingConnection;
		}

		private void ResetCurrentConnectionInfo()
		{
			_originalToNumber = "";
			_isIncomingConnection = false;
		}

		public string GetCurrentClientId()
		{
			return _currentClientId;
		}

		#region IInitListener

		public void OnError(Java.Lang.Exception p0)
		{
			Console.WriteLine("TwilioClientManager - OnError");
			// An SDK initialisation error also clears the incoming-call details.
			ResetCurrentConnectionInfo();
		}

		public void OnInitialized()
		{
			Console.WriteLine("TwilioClientManager - OnInitialized");
		}

		#endregion

		#region IConnectionListener

		void ConnectionStartedConnecting (object sender, ConnectingEventArgs e)
		{
			if (OnConnectionConnecting != null)
			{
				// Connection events are relayed with null args; subscribers read call details
				// through the getter methods.
				OnConnectionConnecting(this, null);
			}
		}

		/// <summary>
		/// Both failure and normal hang-up reset the incoming flag and original number before
		/// subscribers run, so handlers already see the cleared state. A late callback of a call
		/// dropped for a newer one leaves the newer call's state alone.
		/// </summary>
		void ConnectionFailedHandler (object sender, DisconnectedWithErrorEventArgs e)
		{
			if (_connection == null || _connection.State == ConnectionState.Disconnected)
				ResetCurrentConnectionInfo();

			if (OnConnectionFailedToConnect != null)
			{
				OnConnectionFailedToConnect(this, null);
			}
		}

		void ConnectionDisconnectedHandler (object sender, DisconnectedEventArgs e)
		{
			if (_connection == null || _connection.State == ConnectionState.Disconnected)
				ResetCurrentConnectionInfo();

			if (OnConnectionDisconnected != null)
			{
				OnConnectionDisconnected(this, null);
			}
		}

		void ConnectionConnectedHandler (object sender, ConnectedEventArgs e)
		{
			if (OnConnectionConnected != null)
			{
				OnConnectionConnected(this, null);
			}
		}

		#endregion

		#region IDeviceListener

		void DeviceStoppedListeningForIncomingConnectionsHandler (object sender, StopListeningEventArgs e)
		{
			if (OnDeviceStoppedListeningForIncomingConnections != null)
			{
				OnDeviceStoppedListeningForIncomingConnections(this, null);
			}
		}

		void DeviceStartedListeningForIncomingConnectionsHandler (object sender, StartListeningEventArgs e)
		{
			if (OnDeviceStartedListeningForIncomingConnections != null)
			{
				OnDeviceStartedListeningForIncomingConnections(this, null);
			}
		}

		void DeviceStoppedListeningWithErrorHandler (object sender, StopListeningWithErrorEventArgs args)
		{
			if (OnDeviceStoppedListeningWithError != null)
			{
				// Unlike the other relays, this one passes the SDK's error args through.
				OnDeviceStoppedListeningWithError(this, args);
			}
		}

		#endregion

		#region Incoming

		public void HandleTwilioIntent(Intent intent)
		{
			// The SDK puts the device and connection into these extras; both must be present for
			// the intent to be treated as an incoming call.
			Device device = intent.GetParcelableExtra("com.twilio.client.Device") as Device;
			IConnection connection = intent.GetParcelableExtra("com.twilio.client.Connection").JavaCast<IConnection>();

			if(device != null && connection != null)
			{
				// With the extras removed, handling the same intent object again finds nothing and
				// does nothing.
				intent.RemoveExtra("com.twilio.client.Device");
				intent.RemoveExtra("com.twilio.client.Connection");

				HandleIncomingConnection(device, connection);
			}
		}

		/// <summary>
		/// Result of AppCore's lookup for the caller; stays empty until that lookup completes for
		/// the current call.
		/// </summary>
		private string _originalToNumber = "";

		/// <summary>
		/// async void: exceptions from the number lookup are not observable by callers, and
		/// OnIncomingConnectionReceived fires only after that lookup returns, and only while the
		/// call is still the current one and not ended.
		/// </summary>
		private async void HandleIncomingConnection(Device device, IConnection connection)
		{
			// An incoming call replaces any current one, which is hung up first.
			if (_connection != null)
			{
				_connection.Disconnect();
			}

			_connection = connection;
			// Attaching the shared listener makes this call's state changes reach the connection
			// handlers above.
			_connection.SetConnectionListener(_connectionListener);
			_isIncomingConnection = true;

			var parameters = _connection.Parameters;

			var fromNumber = parameters["From"];
			var toNumber = parameters["To"];
			// The lookup is keyed on the caller's From number.
			var originalToNumber = await AppCore.Instance.RequestCalledPhoneNumber(fromNumber);
			if (_connection != connection || connection.State == ConnectionState.Disconnected)
				return;
			_originalToNumber = originalToNumber;

			Console.WriteLine ("[TwilioClientManager] ReceivedIncomingConnectionHandler: from \"{0}\", to \"{1}\", originalTo \"{2}\"", fromNumber, toNumber, _originalToNumber);

			var incomingObj = new IncomingCallReceivedEventArgs();
			incomingObj.From = fromNumber;
			incomingObj.To = toNumber;
			incomingObj.OriginalTo = _originalToNumber;

			if (OnIncomingConnectionReceived != null)
			{
				OnIncomingConnectionReceived(this, incomingObj);
			}
		}

		#endregion
	}
}
