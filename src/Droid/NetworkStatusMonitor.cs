using System;
using Android.App;
using Android.Content;
using Android.Net;

namespace TelteVio.Droid
{
    /// <summary>
    /// Follows the device's connectivity through ConnectivityManager: no network, Wi-Fi or mobile
    /// data. NetworkStatusChanged is raised when that kind changes.
    /// </summary>
    public class NetworkStatusMonitor : BroadcastReceiver
    {
        private static readonly NetworkStatusMonitor instance = new NetworkStatusMonitor();

        private TelteVio.Common.NetworkStatus _lastStatus;

        public static event EventHandler NetworkStatusChanged;

        public static NetworkStatusMonitor Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Starts listening for the system's connectivity broadcasts.
        /// </summary>
        public void Start()
        {
            _lastStatus = GetNetworkStatus();

            Application.Context.RegisterReceiver(this, new IntentFilter(ConnectivityManager.ConnectivityAction));
        }

        public override void OnReceive(Context context, Intent intent)
        {
            TelteVio.Common.NetworkStatus status = GetNetworkStatus();

            // The broadcast also comes for changes that keep the same kind of network, which are
            // not reported.
            if (status != _lastStatus)
            {
                _lastStatus = status;
                NetworkStatusChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public static TelteVio.Common.NetworkStatus GetNetworkStatus()
        {
            ConnectivityManager connectivityManager = (ConnectivityManager)Application.Context.GetSystemService(Context.ConnectivityService);
            NetworkInfo networkInfo = connectivityManager?.ActiveNetworkInfo;

            if (networkInfo == null || !networkInfo.IsConnected)
                return TelteVio.Common.NetworkStatus.NotReachable;

            if (networkInfo.Type == ConnectivityType.Wifi)
                return TelteVio.Common.NetworkStatus.ReachableViaWiFiNetwork;

            return TelteVio.Common.NetworkStatus.ReachableViaCarrierDataNetwork;
        }
    }
}
