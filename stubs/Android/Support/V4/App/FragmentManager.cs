// Stand-in for Android.Support.V4.App.FragmentManager / FragmentTransaction: transactions run on the UI thread
// (Commit posts them), fragments follow their host's state, views go into the container found by id at view creation.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Views;

namespace Android.Support.V4.App
{
    public class FragmentManager : Java.Lang.Object
    {
        internal const int Initializing = 0, Created = 1, ActivityCreated = 2, Started = 3, Resumed = 4;

        internal readonly FragmentActivity Host;
        internal readonly List<Fragment> Active = new List<Fragment>();
        readonly List<FragmentTransaction> _pending = new List<FragmentTransaction>();
        readonly List<FragmentTransaction> _backStack = new List<FragmentTransaction>();
        int _state;
        bool _executing;
        internal bool StateSaved;

        internal FragmentManager(FragmentActivity host) { Host = host; }

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);
        public Fragment FindFragmentByTag(string tag) => Active.LastOrDefault(f => f.TagName == tag);

        public bool ExecutePendingTransactions()
        {
            if (_executing) throw new Java.Lang.IllegalStateException("FragmentManager is already executing transactions");
            bool any = false;
            _executing = true;
            try
            {
                while (_pending.Count > 0)
                {
                    var t = _pending[0];
                    _pending.RemoveAt(0);
                    t.Run(false);
                    if (t.BackStack) _backStack.Add(t);
                    any = true;
                }
            }
            finally { _executing = false; }
            return any;
        }

        public bool PopBackStackImmediate()
        {
            ExecutePendingTransactions();
            if (_backStack.Count == 0) return false;
            var t = _backStack[^1];
            _backStack.RemoveAt(_backStack.Count - 1);
            t.Run(true);
            return true;
        }

        internal void Enqueue(FragmentTransaction t, bool allowStateLoss)
        {
            if (StateSaved && !allowStateLoss) throw new Java.Lang.IllegalStateException("Can not perform this action after onSaveInstanceState");
            _pending.Add(t);
            new Handler(Looper.MainLooper).Post(() => { if (_pending.Contains(t) && !_executing) ExecutePendingTransactions(); });
        }

        /// <summary>Moves the manager (and its fragments, and theirs) to a host state.</summary>
        internal void MoveTo(int state)
        {
            _state = state;
            foreach (var f in Active.ToList()) Refresh(f);
        }

        internal void Refresh(Fragment f) => MoveFragment(f, f.Added && !f.Detached ? _state : Math.Min(_state, Created));

        internal void AddFragment(Fragment f)
        {
            if (!Active.Contains(f)) Active.Add(f);
            f.Manager = this; f.Added = true; f.Detached = false;
            MoveFragment(f, _state);
        }

        internal void RemoveFragment(Fragment f)
        {
            f.Added = false;
            // A removed fragment is always destroyed in this stub, even in a back-stack
            // transaction, where Android only keeps it created; popping then calls OnCreate on it
            // again.
            MoveFragment(f, Initializing);
            Active.Remove(f);
        }

        /// <summary>
        /// No hidden-state callback reaches the fragment in this stub, unlike Android's
        /// onHiddenChanged.
        /// </summary>
        internal void SetHidden(Fragment f, bool hidden)
        {
            if (f.Hidden == hidden) return;
            f.Hidden = hidden;
            if (f.View != null) f.View.Visibility = hidden ? ViewStates.Gone : ViewStates.Visible;
        }

        ViewGroup Container(int id) =>
            id == 0 ? null : Host.FindViewById(id) as ViewGroup
                ?? throw new Java.Lang.IllegalArgumentException("No view found for id 0x" + id.ToString("x") + " (" + Android.Host.AppResources.NameOf(id) + ") for fragment " + GetType().Name);

        void MoveFragment(Fragment f, int target)
        {
            while (f.State < target)
            {
                switch (f.State)
                {
                    case Initializing:
                        f.Manager = this;
                        // The saved state is always null in this stub, since the activity saves no
                        // fragment state.
                        f.OnCreate(null);
                        break;
                    case Created:
                        var container = Container(f.ContainerId);
                        f.View = f.OnCreateView(LayoutInflater.From(Host), container, null);
                        if (f.View != null)
                        {
                            container?.AddView(f.View);
                            if (f.Hidden) f.View.Visibility = ViewStates.Gone;
                        }
                        break;
                    case Started: f.OnResume(); break;
                }
                f.State++;
            }
            while (f.State > target)
            {
                switch (f.State)
                {
                    case ActivityCreated:
                        f.OnDestroyView();
                        if (f.View?.Parent is ViewGroup parent) parent.RemoveView(f.View);
                        f.View = null;
                        break;
                    case Created:
                        f.OnDestroy();
                        f.Manager = null;
                        break;
                }
                f.State--;
            }
        }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        enum Op { Add, Remove, Hide, Show, Detach, Attach, Replace }

        readonly FragmentManager _manager;
        readonly List<(Op op, Fragment f)> _ops = new List<(Op, Fragment)>();
        readonly List<(Op op, Fragment f)> _done = new List<(Op, Fragment)>();
        bool _committed;
        internal bool BackStack;

        internal FragmentTransaction(FragmentManager manager) { _manager = manager; }

        FragmentTransaction Do(Op op, Fragment f) { _ops.Add((op, f)); return this; }

        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag)
        {
            fragment.ContainerId = containerViewId;
            if (tag != null) fragment.TagName = tag;
            return Do(Op.Add, fragment);
        }
        public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Replace(containerViewId, fragment, null);
        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag)
        {
            fragment.ContainerId = containerViewId;
            if (tag != null) fragment.TagName = tag;
            return Do(Op.Replace, fragment);
        }
        public FragmentTransaction Hide(Fragment fragment) => Do(Op.Hide, fragment);
        public FragmentTransaction Show(Fragment fragment) => Do(Op.Show, fragment);
        public FragmentTransaction Detach(Fragment fragment) => Do(Op.Detach, fragment);
        public FragmentTransaction Attach(Fragment fragment) => Do(Op.Attach, fragment);
        /// <summary>
        /// The name is ignored in this stub, so entries cannot be popped by name as on Android.
        /// </summary>
        public FragmentTransaction AddToBackStack(string name) { BackStack = true; return this; }

        public int Commit() => Commit(false);
        public int CommitAllowingStateLoss() => Commit(true);
        /// <summary>
        /// Runs every pending transaction and accepts AddToBackStack in this stub, unlike Android's
        /// commitNow, which runs only this transaction and throws if it was added to the back
        /// stack.
        /// </summary>
        public void CommitNowAllowingStateLoss() { Commit(true); _manager.ExecutePendingTransactions(); }

        int Commit(bool allowStateLoss)
        {
            if (_committed) throw new Java.Lang.IllegalStateException("commit already called");
            _committed = true;
            _manager.Enqueue(this, allowStateLoss);
            // Always -1 in this stub, even after AddToBackStack, where Android returns the
            // back-stack entry's id.
            return -1;
        }

        /// <summary>Runs the operations (or, popping, undoes what they did in reverse).</summary>
        internal void Run(bool pop)
        {
            if (pop)
            {
                for (int i = _done.Count - 1; i >= 0; i--) Apply(Inverse(_done[i].op), _done[i].f);
                return;
            }
            _done.Clear();
            foreach (var (op, f) in _ops)
            {
                if (op == Op.Replace)
                    foreach (var old in _manager.Active.Where(a => a.Added && a.ContainerId == f.ContainerId && a != f).ToList())
                        Record(Op.Remove, old);
                if ((op == Op.Add || op == Op.Replace) && f.Added && _manager.Active.Contains(f)) continue;
                Record(op == Op.Replace ? Op.Add : op, f);
            }
        }

        void Record(Op op, Fragment f) { Apply(op, f); _done.Add((op, f)); }

        static Op Inverse(Op op) => op switch
        {
            Op.Add => Op.Remove, Op.Remove => Op.Add, Op.Hide => Op.Show, Op.Show => Op.Hide, Op.Detach => Op.Attach, _ => Op.Detach,
        };

        void Apply(Op op, Fragment f)
        {
            switch (op)
            {
                case Op.Add: _manager.AddFragment(f); break;
                case Op.Remove: _manager.RemoveFragment(f); break;
                case Op.Hide: _manager.SetHidden(f, true); break;
                case Op.Show: _manager.SetHidden(f, false); break;
                case Op.Detach: f.Detached = true; _manager.Refresh(f); break;
                case Op.Attach: f.Detached = false; _manager.Refresh(f); break;
            }
        }
    }
}
