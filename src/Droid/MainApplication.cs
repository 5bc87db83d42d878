using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using TelteVio.Droid.Classes.CurrentActivity;

namespace TelteVio.Droid
{
    /// <summary>
    /// The app's process entry: keeps CrossCurrentActivity on the activity in front and starts the
    /// app core before any activity is created.
    /// </summary>
    [Application]
    public class MainApplication : Application, Application.IActivityLifecycleCallbacks
    {
        public MainApplication(IntPtr handle, JniHandleOwnership transer) : base(handle, transer)
        {
        }

        /// <summary>
        /// The application context, for code that has no activity at hand.
        /// </summary>
        public static Context getAppContext()
        {
            return Application.Context;
        }

        public override void OnCreate()
        {
            base.OnCreate();

            // The callbacks are registered before the core starts, so the launcher activity is
            // already tracked when it is created.
            RegisterActivityLifecycleCallbacks(this);

            AppCore.Instance.Initialise();
        }

        public override void OnTerminate()
        {
            base.OnTerminate();

            UnregisterActivityLifecycleCallbacks(this);
        }

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityStarted(Activity activity)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityResumed(Activity activity)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityPaused(Activity activity)
        {
        }

        public void OnActivityStopped(Activity activity)
        {
        }

        public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
        {
        }

        /// <summary>
        /// A destroyed activity is no longer in front; the next one to start or resume takes its
        /// place.
        /// </summary>
        public void OnActivityDestroyed(Activity activity)
        {
            if (CrossCurrentActivity.Current.Activity == activity)
                CrossCurrentActivity.Current.Activity = null;
        }
    }
}
