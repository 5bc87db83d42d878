// Stand-in for Android's main thread: Looper (one UI thread with a message queue), Handler, and the SynchronizationContext
// that makes async code started on the UI thread resume there. Also counts outstanding async-void operations for idle detection.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Android.OS
{
    public sealed class Looper : Java.Lang.Object
    {
        static Looper _main;
        static readonly object MainGate = new object();

        readonly Queue<Action> _queue = new Queue<Action>();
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
        internal bool IsCurrentThread => Thread.CurrentThread == Thread;

        internal void Enqueue(Action action)
        {
            lock (_queue)
            {
                _queue.Enqueue(action);
                Monitor.PulseAll(_queue);
            }
        }

        /// <summary>True when nothing runs on the UI thread, nothing is queued and no async-void operation is outstanding.</summary>
        internal bool IsIdle
        {
            get { lock (_queue) return !_running && _queue.Count == 0 && Volatile.Read(ref Operations) == 0; }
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
                    while (_queue.Count == 0) Monitor.Wait(_queue);
                    action = _queue.Dequeue();
                    _running = true;
                }
                try { action(); }
                catch (System.Exception e)
                {
                    Android.Host.Device.WriteLog("E/AndroidRuntime: FATAL EXCEPTION: main\n" + e);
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
        public Handler(Looper looper) { _looper = looper; }
        public bool Post(Action action) { _looper.Enqueue(action); return true; }
    }
}
