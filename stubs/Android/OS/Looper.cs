// Stand-in for Android's main thread: Looper (one UI thread with a message queue), Handler, and the SynchronizationContext
// that makes async code started on the UI thread resume there. Also tracks outstanding async-void operations for idle detection.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Android.OS
{
    public sealed class Looper : Java.Lang.Object
    {
        static Looper _main;
        static readonly object MainGate = new object();

        readonly SortedSet<(long due, long seq, Action action)> _queue = new SortedSet<(long, long, Action)>(
            Comparer<(long due, long seq, Action action)>.Create((a, b) => a.due != b.due ? a.due.CompareTo(b.due) : a.seq.CompareTo(b.seq)));
        readonly Stopwatch _clock = Stopwatch.StartNew();
        long _seq;
        bool _running;
        internal int Operations;
        internal Thread Thread { get; }
        internal UiSynchronizationContext Context { get; }
        /// <summary>Raised on the UI thread with an exception the app's code threw there (the app would crash on a phone).</summary>
        internal event Action<System.Exception> Crashed;

        Looper()
        {
            Context = new UiSynchronizationContext(this);
            Thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            Thread.Start();
        }

        public static Looper MainLooper { get { lock (MainGate) return _main ??= new Looper(); } }
        public static Looper MyLooper() => _main != null && Thread.CurrentThread == _main.Thread ? _main : null;
        public bool IsCurrentThread => Thread.CurrentThread == Thread;

        internal long Now => _clock.ElapsedMilliseconds;

        internal void Enqueue(Action action, long delayMillis = 0)
        {
            lock (_queue)
            {
                _queue.Add((Now + Math.Max(0, delayMillis), ++_seq, action));
                Monitor.PulseAll(_queue);
            }
        }

        internal void Remove(Action action)
        {
            lock (_queue) _queue.RemoveWhere(e => e.action == action);
        }

        /// <summary>True when nothing runs on the UI thread, no posted work is due and no async-void operation is outstanding.</summary>
        internal bool IsIdle
        {
            get
            {
                lock (_queue)
                    return !_running && Volatile.Read(ref Operations) == 0 && (_queue.Count == 0 || _queue.Min.due > Now);
            }
        }

        void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(Context);
            while (true)
            {
                Action action;
                lock (_queue)
                {
                    _running = false;
                    while (true)
                    {
                        if (_queue.Count > 0)
                        {
                            long wait = _queue.Min.due - Now;
                            if (wait <= 0) break;
                            Monitor.Wait(_queue, (int)Math.Min(wait, int.MaxValue));
                        }
                        else Monitor.Wait(_queue);
                    }
                    var first = _queue.Min;
                    _queue.Remove(first);
                    action = first.action;
                    _running = true;
                }
                try { action(); }
                catch (System.Exception e)
                {
                    Android.Util.Log.Error("AndroidRuntime", "FATAL EXCEPTION: main\n" + e);
                    Crashed?.Invoke(e);
                }
            }
        }
    }

    sealed class UiSynchronizationContext : SynchronizationContext
    {
        readonly Looper _looper;
        public UiSynchronizationContext(Looper looper) { _looper = looper; }
        public override void Post(SendOrPostCallback d, object state) => _looper.Enqueue(() => d(state));
        public override void Send(SendOrPostCallback d, object state)
        {
            if (_looper.IsCurrentThread) { d(state); return; }
            using var done = new ManualResetEventSlim();
            System.Exception error = null;
            _looper.Enqueue(() => { try { d(state); } catch (System.Exception e) { error = e; } finally { done.Set(); } });
            done.Wait();
            if (error != null) throw error;
        }
        public override void OperationStarted() => Interlocked.Increment(ref _looper.Operations);
        public override void OperationCompleted() => Interlocked.Decrement(ref _looper.Operations);
        public override SynchronizationContext CreateCopy() => this;
    }

    public class Handler : Java.Lang.Object
    {
        readonly Looper _looper;
        public Handler() : this(Looper.MyLooper() ?? Looper.MainLooper) { }
        public Handler(Looper looper) { _looper = looper; }
        public Looper Looper => _looper;
        public bool Post(Action action) { _looper.Enqueue(action); return true; }
        public bool Post(Java.Lang.IRunnable r) => Post(r.Run);
        public bool PostDelayed(Action action, long delayMillis) { _looper.Enqueue(action, delayMillis); return true; }
        public bool PostDelayed(Java.Lang.IRunnable r, long delayMillis) => PostDelayed(r.Run, delayMillis);
        public void RemoveCallbacks(Action action) => _looper.Remove(action);
    }
}
