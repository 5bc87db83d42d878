// Stand-in for Android.Util.Log (logcat): lines go to Android.Host.Device.Log and, when enabled, to stderr.
namespace Android.Util
{
    public static class Log
    {
        public static int Debug(string tag, string msg)
        {
            Android.Host.Device.WriteLog("D/" + tag + ": " + msg);
            return 0;
        }
    }
}
