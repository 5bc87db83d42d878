// Stand-in for Android's activity manager: one task (a stack of activities), starts, results, finishing, back-grounding.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Android.App
{
    static class ActivityThread
    {
        internal static readonly List<Activity> Stack = new List<Activity>();
        internal static readonly List<Application.IActivityLifecycleCallbacks> LifecycleCallbacks = new List<Application.IActivityLifecycleCallbacks>();
        /// <summary>True while the task is moved to the back (the home screen shows).</summary>
        internal static bool InBackground;

        internal static Activity Top => Stack.Count == 0 ? null : Stack[^1];

        internal static void Callbacks(Action<Application.IActivityLifecycleCallbacks> call)
        {
            foreach (var c in LifecycleCallbacks.ToArray()) call(c);
        }

        static void Post(Action action) => new Handler(Looper.MainLooper).Post(action);

        internal static void Start(Context from, Intent intent, int requestCode) => Post(() => DoStart(from as Activity, new Intent(intent), requestCode));
        internal static void Finish(Activity a) { a.IsFinishing = true; Post(() => DoFinish(a, true)); }

        internal static void FinishAffinity(Activity a)
        {
            // Every activity from the bottom of the stack up to this one is finished, whatever its
            // affinity, and none hands back a result. Android finishes only those below with the
            // same affinity.
            var doomed = Stack.Take(Stack.IndexOf(a) + 1).Reverse().ToList();
            doomed.ForEach(d => d.IsFinishing = true);
            Post(() => doomed.ForEach(d => DoFinish(d, false)));
        }

        internal static bool MoveTaskToBack()
        {
            Post(() =>
            {
                if (InBackground || Top == null) return;
                InBackground = true;
                Hide(Top);
            });
            return true;
        }

        /// <summary>The launcher icon: brings the task to the front, or starts the MainLauncher activity when the task is empty.</summary>
        internal static void Launch(Type mainLauncher)
        {
            if (Top == null) { InBackground = false; DoStart(null, new Intent(Application.Context, mainLauncher), -1); }
            else if (InBackground) { InBackground = false; Show(Top); }
        }

        internal static void Hide(Activity a)
        {
            if (a.State == Activity.LifeState.Resumed) a.PerformPause();
            if (a.State == Activity.LifeState.Paused)
            {
                a.PerformSaveInstanceState();
                a.PerformStop();
            }
        }

        internal static void Show(Activity a)
        {
            if (a.State == Activity.LifeState.Stopped) a.PerformStart();
            foreach (var r in a.PendingResults.ToArray()) a.PerformActivityResult(r.request, r.result, r.data);
            a.PendingResults.Clear();
            if (a.State != Activity.LifeState.Resumed && !a.IsFinishing) a.PerformResume();
        }

        static void DoStart(Activity caller, Intent intent, int requestCode)
        {
            if (intent.Component == null) { Android.Host.Device.External(caller, intent, requestCode); return; }
            var type = intent.Component;
            var attr = type.GetCustomAttribute<ActivityAttribute>();
            bool wasBackground = InBackground;
            InBackground = false;
            var top = Top;
            if (attr?.LaunchMode == LaunchMode.SingleTop && top != null && top.GetType() == type && !top.IsFinishing)
            {
                if (top.State == Activity.LifeState.Resumed) top.PerformPause();
                top.PerformNewIntent(intent);
                Show(top);
                return;
            }
            var a = (Activity)Activator.CreateInstance(type);
            a.Intent = intent;
            if (requestCode >= 0) { a.Caller = caller; a.RequestCode = requestCode; }
            if (top != null && top.State == Activity.LifeState.Resumed) top.PerformPause();
            Stack.Add(a);
            a.PerformCreate();
            if (a.IsFinishing) { Stack.Remove(a); a.PerformDestroy(); if (top != null && !wasBackground) Show(top); return; }
            a.PerformStart();
            a.PerformResume();
            if (top != null)
            {
                if (top.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true) { top.IsFinishing = true; DoFinish(top, true); }
                else Hide(top);
            }
        }

        static void DoFinish(Activity a, bool giveResult)
        {
            if (a.State == Activity.LifeState.Destroyed || !Stack.Contains(a)) return;
            bool wasTop = a == Top;
            Stack.Remove(a);
            if (a.State == Activity.LifeState.Resumed) a.PerformPause();
            if (giveResult && a.Caller != null && Stack.Contains(a.Caller))
                a.Caller.PendingResults.Add((a.RequestCode, a.ResultCode, a.ResultData));
            if (wasTop && !InBackground && Top != null) Show(Top);
            if (a.State != Activity.LifeState.Stopped) a.PerformStop();
            a.PerformDestroy();
        }

        /// <summary>Ends every activity (device reset for a fresh start in the same process).</summary>
        internal static void Clear()
        {
            foreach (var a in Stack.AsEnumerable().Reverse().ToList())
            {
                Stack.Remove(a);
                a.IsFinishing = true;
                try
                {
                    if (a.State == Activity.LifeState.Resumed) a.PerformPause();
                    if (a.State != Activity.LifeState.Stopped) a.PerformStop();
                    a.PerformDestroy();
                }
                catch (Exception e) { Android.Host.Device.WriteLog("E/AndroidRuntime: while ending " + a.GetType().Name + ": " + e); }
            }
            LifecycleCallbacks.Clear();
            InBackground = false;
        }
    }
}
