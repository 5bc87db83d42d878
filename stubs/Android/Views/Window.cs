// Stand-in for Android.Views.Window, the window flags/soft-input modes and the gravity flags the app sets: values are only kept.
using System;

namespace Android.Views
{
    [Flags]
    public enum WindowManagerFlags { KeepScreenOn = 0x80, ShowWhenLocked = 0x80000, TurnScreenOn = 0x200000, DismissKeyguard = 0x400000 }

    [Flags]
    public enum SoftInput { StateUnspecified = 0, StateHidden = 2, AdjustPan = 0x20 }

    [Flags]
    public enum GravityFlags { CenterHorizontal = 1, Left = 3, Right = 5, CenterVertical = 16, Center = 17 }

    public class Window : Java.Lang.Object
    {
        public WindowManagerFlags Flags { get; private set; }
        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;
    }
}
