/*
 * Adapts the SDK's device callbacks to .NET delegates, wrapping the device and any presence event
 * or error details in event args before invoking the matching field. A callback with no handler
 * set is dropped, except ReceivePresenceEvents, which must return an answer to the SDK.
 */
using System;

using TwilioClient.Android;
using Javax.Net.Ssl;
using Org.Apache.Http.Conn.Scheme;
using Android.Util;

namespace TelteVio.Droid
{
	public class TwilioDeviceListener : Java.Lang.Object, IDeviceListener
	{
		public EventHandler<PresenceChangedEventArgs> PresenceChanged;
		public EventHandler<StartListeningEventArgs> StartListening;
		public EventHandler<StopListeningEventArgs> StopListening;
		public EventHandler<StopListeningWithErrorEventArgs> StopListeningWithError;
		public EventHandler<ReceivePresenceEventsEventArgs> ReceivePresence;

		#region IDeviceListener
		public void OnPresenceChanged(Device device, PresenceEvent presenceEvent)
		{
			PresenceChangedEventArgs eventArgs = new PresenceChangedEventArgs(device, presenceEvent);
			if (PresenceChanged != null)
			{
				PresenceChanged(this, eventArgs);
			}
		}

		public void OnStartListening(Device device)
		{
			StartListeningEventArgs eventArgs = new StartListeningEventArgs(device);
			if (StartListening != null)
			{
				StartListening(this, eventArgs);
			}
		}

		public void OnStopListening(Device device)
		{
			StopListeningEventArgs eventArgs = new StopListeningEventArgs(device);
			if (StopListening != null)
			{
				StopListening(this, eventArgs);
			}
		}

		public void OnStopListeningWithError(Device device, int errorCode, string errorMessage)
		{
			// The stop-with-error case is also written to the console under the manager's tag
			// before handlers run.
			Console.WriteLine ("[TwilioClientManager] OnStopListeningWithError: errorCode \"{0}\", errorMessage \"{1}\"", errorCode, errorMessage);

			StopListeningWithErrorEventArgs e = new StopListeningWithErrorEventArgs(device, errorCode, errorMessage);
			if (StopListeningWithError != null)
			{
				StopListeningWithError(this, e);
			}
		}

		/// <summary>
		/// Without a handler the SDK gets false; otherwise handlers receive args constructed with
		/// true, and the SDK gets whatever Handled value they leave on them.
		/// </summary>
		public bool ReceivePresenceEvents(Device device)
		{
			if (ReceivePresence == null) {
				return false;
			} else {
				ReceivePresenceEventsEventArgs e = new ReceivePresenceEventsEventArgs (true, device);
				ReceivePresence (this, e);
				return e.Handled;
			}
		}
		#endregion
	}
}
