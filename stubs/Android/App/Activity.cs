// Stand-in for Android.App.Activity: lifecycle driven by the device's activity stack (Android.App.ActivityThread) on the UI thread.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
    public partial class Activity : ContextWrapper
    {
        internal enum LifeState { Initialized, Created, Started, Resumed, Paused, Stopped, Destroyed }

        internal LifeState State;
        internal bool IsFinishing;
        internal Activity Caller;
        internal int RequestCode = -1;
        internal Result ResultCode = Result.Canceled;
        internal Intent ResultData;
        internal readonly List<(int request, Result result, Intent data)> PendingResults = new List<(int, Result, Intent)>();

        public Intent Intent { get; set; }
        public Android.Views.Window Window { get; } = new Android.Views.Window();

        protected virtual void OnCreate(Bundle savedInstanceState) => ActivityThread.Callbacks(c => c.OnActivityCreated(this, savedInstanceState));
        /// <summary>Called only for persistable activities on Android, so never here; the default forwards to OnCreate(Bundle).</summary>
        public virtual void OnCreate(Bundle savedInstanceState, PersistableBundle persistentState) => OnCreate(savedInstanceState);
        protected virtual void OnStart() => ActivityThread.Callbacks(c => c.OnActivityStarted(this));
        protected virtual void OnResume() => ActivityThread.Callbacks(c => c.OnActivityResumed(this));
        protected virtual void OnPause() => ActivityThread.Callbacks(c => c.OnActivityPaused(this));
        protected virtual void OnStop() => ActivityThread.Callbacks(c => c.OnActivityStopped(this));
        protected virtual void OnDestroy() => ActivityThread.Callbacks(c => c.OnActivityDestroyed(this));
        protected virtual void OnSaveInstanceState(Bundle outState) => ActivityThread.Callbacks(c => c.OnActivitySaveInstanceState(this, outState));
        protected virtual void OnNewIntent(Intent intent) { }
        protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) { }
        public virtual void OnBackPressed() => Finish();
        public virtual bool OnOptionsItemSelected(Android.Views.IMenuItem item) => false;

        public override void StartActivity(Intent intent) => ActivityThread.Start(this, intent, -1);
        public virtual void StartActivityForResult(Intent intent, int requestCode) => ActivityThread.Start(this, intent, requestCode);
        public void SetResult([GeneratedEnum] Result resultCode, Intent data) { ResultCode = resultCode; ResultData = data; }
        public virtual void Finish() => ActivityThread.Finish(this);
        public virtual void FinishAffinity() => ActivityThread.FinishAffinity(this);
        /// <summary>
        /// Here nonRoot is ignored and true is always returned. On Android, with nonRoot false, the
        /// call does nothing and returns false unless this activity is the root of its task.
        /// </summary>
        public bool MoveTaskToBack(bool nonRoot) => ActivityThread.MoveTaskToBack();

        public void RunOnUiThread(Action action)
        {
            if (Looper.MainLooper.IsCurrentThread) action();
            else new Handler(Looper.MainLooper).Post(action);
        }

        // Called by ActivityThread; fragment hosts (FragmentActivity) add their fragments' steps.
        internal virtual void PerformCreate() { State = LifeState.Created; OnCreate(null); }
        internal virtual void PerformStart() { OnStart(); State = LifeState.Started; }
        internal virtual void PerformResume() { OnResume(); State = LifeState.Resumed; }
        internal virtual void PerformPause() { OnPause(); State = LifeState.Paused; }
        internal virtual void PerformStop() { OnStop(); State = LifeState.Stopped; }
        internal virtual void PerformDestroy() { OnDestroy(); State = LifeState.Destroyed; Android.Host.Device.ActivityDestroyed(this); }
        /// <summary>
        /// The bundle filled here is thrown away, and PerformCreate always passes null. Unlike
        /// Android, saved state never reaches OnCreate.
        /// </summary>
        internal virtual void PerformSaveInstanceState() => OnSaveInstanceState(new Bundle());
        internal void PerformNewIntent(Intent intent) => OnNewIntent(intent);
        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
    }

    public partial class Application
    {
        public interface IActivityLifecycleCallbacks : IJavaObject
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityDestroyed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, Bundle outState);
            void OnActivityStarted(Activity activity);
            void OnActivityStopped(Activity activity);
        }

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => ActivityThread.LifecycleCallbacks.Add(callback);
        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => ActivityThread.LifecycleCallbacks.Remove(callback);
    }
}
