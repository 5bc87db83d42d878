// Stand-in for Android.App.Application: the app's process-wide context; the device creates the app's [Application] class first.
using System;
using Android.Runtime;

namespace Android.App
{
    public partial class Application : Android.Content.ContextWrapper
    {
        static Application _default;

        public Application() { }
        public Application(IntPtr javaReference, JniHandleOwnership transfer) { }

        /// <summary>The running app's Application object (a plain one when no app has been started, e.g. in tests of Common).</summary>
        public static Android.Content.Context Context => Android.Host.Device.Application ?? (_default ??= new Application());

        public virtual void OnCreate() { }
        public virtual void OnTerminate() { }
    }
}
