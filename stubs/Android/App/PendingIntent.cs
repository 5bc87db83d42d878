// Stand-in for Android.App.PendingIntent: an intent kept for later; Send starts its activity on the UI thread with fill-in extras.
using System;
using Android.Content;

namespace Android.App
{
    public enum Result { Canceled = 0, FirstUser = 1, Ok = -1 }

    [Flags]
    public enum PendingIntentFlags { OneShot = 0x40000000, NoCreate = 0x20000000, CancelCurrent = 0x10000000, UpdateCurrent = 0x08000000, Immutable = 0x04000000 }

    public sealed class PendingIntent : Java.Lang.Object
    {
        readonly Intent _intent;
        PendingIntent(Intent intent) { _intent = intent; }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(new Intent(intent));

        public void Send() => Send(null, Result.Ok, null);
        public void Send(Context context, Result code, Intent intent)
        {
            var i = new Intent(_intent);
            i.FillIn(intent, 0);
            ActivityThread.Start(null, i, -1);
        }

        public void Cancel() { }

        public class CanceledException : Java.Lang.Exception { }
    }
}
