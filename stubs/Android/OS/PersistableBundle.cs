// Stand-in for Android.OS.PersistableBundle (only passed through Activity.OnCreate's overload).
namespace Android.OS
{
    public sealed class PersistableBundle : Java.Lang.Object { }
}
