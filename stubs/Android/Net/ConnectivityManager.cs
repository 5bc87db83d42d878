// Stand-in for Android.Net.ConnectivityManager / NetworkInfo: the network the device reports (Wi-Fi by default;
// Android.Host.Device.SetNetwork switches it and broadcasts ConnectivityAction).
namespace Android.Net
{
    public enum ConnectivityType { Mobile = 0, Wifi = 1 }

    public class ConnectivityManager : Java.Lang.Object
    {
        public const string ConnectivityAction = "android.net.conn.CONNECTIVITY_CHANGE";
        internal static readonly ConnectivityManager Instance = new ConnectivityManager();

        public NetworkInfo ActiveNetworkInfo => Android.Host.Device.Network switch
        {
            Android.Host.NetworkKind.Wifi => new NetworkInfo(ConnectivityType.Wifi),
            Android.Host.NetworkKind.Mobile => new NetworkInfo(ConnectivityType.Mobile),
            _ => null,
        };
    }

    public class NetworkInfo : Java.Lang.Object
    {
        internal NetworkInfo(ConnectivityType type) { Type = type; }
        public ConnectivityType Type { get; }
        /// <summary>
        /// Always true in this stub, unlike Android, where an active network can be reported while
        /// still connecting.
        /// </summary>
        public bool IsConnected => true;
    }
}
