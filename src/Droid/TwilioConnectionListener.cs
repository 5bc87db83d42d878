/*
 * Adapts the SDK's connection callbacks to .NET delegates. Each callback wraps the connection,
 * plus the error code and message on failure, in event args and invokes the matching field if it
 * is set. The fields are public delegates rather than events, so any holder can invoke or
 * overwrite them.
 */
using System;

using TwilioClient.Android;
using Javax.Net.Ssl;
using Org.Apache.Http.Conn.Scheme;
using Android.Util;

namespace TelteVio.Droid
{
	public class TwilioConnectionListener : Java.Lang.Object, IConnectionListener
	{
		public EventHandler<ConnectedEventArgs> Connected;
		public EventHandler<ConnectingEventArgs> Connecting;
		public EventHandler<DisconnectedEventArgs> Disconnected;
		public EventHandler<DisconnectedWithErrorEventArgs> DisconnectedWithError;

		#region IConnectionListener
		public void OnConnected(IConnection connection)
		{
			ConnectedEventArgs e = new ConnectedEventArgs(connection);
			Connected?.Invoke(this, e);
		}

		public void OnConnecting(IConnection connection)
		{
			ConnectingEventArgs e = new ConnectingEventArgs(connection);
			Connecting?.Invoke(this, e);
		}

		public void OnDisconnected(IConnection connection)
		{
			DisconnectedEventArgs e = new DisconnectedEventArgs(connection);
			Disconnected?.Invoke(this, e);
		}

		/// <summary>
		/// The error code and message are passed on unchanged inside the args.
		/// </summary>
		public void OnDisconnectedWithError(IConnection connection, int errorCode, string errorMessage)
		{
			DisconnectedWithErrorEventArgs e = new DisconnectedWithErrorEventArgs(connection, errorCode, errorMessage);
			DisconnectedWithError?.Invoke(this, e);
		}
		#endregion
	}
}
