// Stand-in for the Xamarin.Android manifest attributes ([Activity], [Application]) and Android.Content.PM enums; the device reads them.
using System;

namespace Android.Content.PM
{
    /// <summary>
    /// Only two of Android's launch modes and orientations; SingleTask, SingleInstance and
    /// Landscape are absent.
    /// </summary>
    public enum LaunchMode { Multiple = 0, SingleTop = 1 }
    public enum ScreenOrientation { Unspecified = -1, Portrait = 1 }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public Android.Content.PM.LaunchMode LaunchMode { get; set; }
        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
        public Android.Views.SoftInput WindowSoftInputMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ApplicationAttribute : Attribute { }
}
