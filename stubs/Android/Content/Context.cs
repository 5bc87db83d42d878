// Stand-in for Android.Content.Context / ContextWrapper: the app's window on the stand-in device (Android.Host.Device).
using Android.Content.Res;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string AudioService = "audio";
        public const string ConnectivityService = "connectivity";
        public const string LayoutInflaterService = "layout_inflater";

        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => new SharedPreferences(name);
        public virtual Java.Lang.Object GetSystemService(string name) => Android.Host.Device.GetSystemService(this, name);
        public virtual Context ApplicationContext => Android.App.Application.Context;
        public virtual string PackageName => Android.Host.AppResources.PackageName;
        public virtual Resources Resources => Resources.Instance;
        public virtual ContentResolver ContentResolver => ContentResolver.Instance;
        public virtual void SendBroadcast(Intent intent) => Android.Host.Device.SendBroadcast(intent);
        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) { Android.Host.Device.RegisterReceiver(receiver, filter); return null; }
        public virtual void UnregisterReceiver(BroadcastReceiver receiver) => Android.Host.Device.UnregisterReceiver(receiver);
        public string GetString(int resId) => Resources.GetString(resId);
        public virtual void StartActivity(Intent intent) => Android.App.ActivityThread.Start(this, intent, -1);
    }

    public class ContextWrapper : Context { }
}
