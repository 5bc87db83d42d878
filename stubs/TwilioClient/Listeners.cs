// Stand-in for the listener interfaces, PresenceEvent and the listener event-args classes of the Twilio Client SDK
// for Android binding (TwilioClient.Android). The event args keep only the members the app reads.
using System;
using global::Android.Runtime;

namespace TwilioClient.Android
{
    public interface IDeviceListener : IJavaObject
    {
        void OnPresenceChanged(Device device, PresenceEvent presenceEvent);
        void OnStartListening(Device device);
        void OnStopListening(Device device);
        void OnStopListeningWithError(Device device, int errorCode, string errorMessage);
        bool ReceivePresenceEvents(Device device);
    }

    public interface IConnectionListener : IJavaObject
    {
        void OnConnected(IConnection connection);
        void OnConnecting(IConnection connection);
        void OnDisconnected(IConnection connection);
        void OnDisconnectedWithError(IConnection connection, int errorCode, string errorMessage);
    }

    public class PresenceEvent : Java.Lang.Object { }

    public class ConnectedEventArgs : EventArgs { public ConnectedEventArgs(IConnection connection) { } }

    public class ConnectingEventArgs : EventArgs { public ConnectingEventArgs(IConnection connection) { } }

    public class DisconnectedEventArgs : EventArgs { public DisconnectedEventArgs(IConnection connection) { } }

    public class DisconnectedWithErrorEventArgs : EventArgs
    {
        public DisconnectedWithErrorEventArgs(IConnection connection, int errorCode, string errorMessage) { }
    }

    public class PresenceChangedEventArgs : EventArgs { public PresenceChangedEventArgs(Device device, PresenceEvent presenceEvent) { } }

    public class StartListeningEventArgs : EventArgs { public StartListeningEventArgs(Device device) { } }

    public class StopListeningEventArgs : EventArgs { public StopListeningEventArgs(Device device) { } }

    public class StopListeningWithErrorEventArgs : EventArgs
    {
        public StopListeningWithErrorEventArgs(Device device, int errorCode, string errorMessage) { ErrorCode = errorCode; }
        public int ErrorCode { get; }
    }

    public class ReceivePresenceEventsEventArgs : EventArgs
    {
        /// <summary>
        /// Handled is read-only here, while in Xamarin's generated args for a listener method that
        /// returns bool it is settable, and the value a handler leaves there becomes the method's
        /// result.
        /// </summary>
        public ReceivePresenceEventsEventArgs(bool handled, Device device) { Handled = handled; }
        public bool Handled { get; }
    }
}
