// Stand-in for Android.Content.IDialogInterface and DialogClickEventArgs (dialog button callbacks).
using System;

namespace Android.Content
{
    /// <summary>
    /// Declares no members, unlike Android's dialog interface, which has Cancel and Dismiss.
    /// </summary>
    public interface IDialogInterface : Android.Runtime.IJavaObject { }

    static class DialogInterface
    {
        public const int ButtonPositive = -1;
        public const int ButtonNegative = -2;
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }
}
