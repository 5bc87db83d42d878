// Stand-in for Android.Content.Context / ContextWrapper: the app's window on the stand-in device (Android.Host.Device).
namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string AudioService = "audio";
        public const string ConnectivityService = "connectivity";
        public const string LayoutInflaterService = "layout_inflater";

        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => new SharedPreferences(name);
        public virtual Java.Lang.Object GetSystemService(string name) => Android.Host.Device.GetSystemService(this, name);
        public virtual ContentResolver ContentResolver => ContentResolver.Instance;
        public string GetString(int resId) => Android.Host.AppResources.GetString(resId);
        public virtual void StartActivity(Intent intent) => Android.App.ActivityThread.Start(this, intent, -1);
        /// <summary>
        /// This always gives null. Android returns the current sticky broadcast matching the
        /// filter, if there is one.
        /// </summary>
        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) { Android.Host.Device.RegisterReceiver(receiver, filter); return null; }
    }

    public class ContextWrapper : Context { }
}
