// Stand-in for Android.App.PendingIntent: an intent kept for later; Send starts its activity on the UI thread with fill-in extras.
using Android.Content;

namespace Android.App
{
    public enum Result { Canceled = 0, Ok = -1 }

    public enum PendingIntentFlags { UpdateCurrent = 0x08000000 }

    public sealed class PendingIntent : Java.Lang.Object
    {
        readonly Intent _intent;
        PendingIntent(Intent intent) { _intent = intent; }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(new Intent(intent));

        public void Send(Context context, Result code, Intent intent)
        {
            var i = new Intent(_intent);
            i.FillIn(intent);
            ActivityThread.Start(null, i, -1);
        }
    }
}
