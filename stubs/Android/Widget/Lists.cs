// Stand-in for Android.Widget.AdapterView, AbsListView, ListView, Spinner and ExpandableListView: the adapter is asked
// for every row whenever it is set or notifies a change, and the rows are the list's child views (GetChildAt(i) = row i).
// Host side: TapRow(n) taps row n (ItemClick; a spinner selects it; an expandable list opens or closes a group).
using System;
using System.Collections.Generic;
using System.Threading;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public abstract class AdapterView : ViewGroup
    {
        public const int InvalidPosition = -1;

        protected AdapterView(Context context) : base(context) { }
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        /// <summary>Number of rows (all of them are child views).</summary>
        public int Count => ChildCount;
        public int SelectedItemPosition { get; private protected set; } = InvalidPosition;

        public virtual void SetSelection(int position) => SelectedItemPosition = position;

        public bool PerformItemClick(View view, int position, long id)
        {
            if (ItemClick == null) return false;
            ItemClick(this, new ItemClickEventArgs(this, view, position, id));
            return true;
        }

        private protected void RaiseItemSelected(int position) =>
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, GetChildAt(position), position, RowId(position)));

        private protected abstract long RowId(int position);

        internal abstract void Refresh();

        public override bool TapRow(int index) =>
            index >= 0 && index < ChildCount && GetChildAt(index).IsShown && PerformItemClick(GetChildAt(index), index, RowId(index));

        protected internal override IEnumerable<string> HostState()
        {
            yield return "rows " + ChildCount;
            foreach (var s in base.HostState()) yield return s;
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }
    }

    public abstract class AdapterView<T> : AdapterView where T : class, IAdapter
    {
        T _adapter;

        protected AdapterView(Context context) : base(context) { }
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public virtual T Adapter
        {
            get => _adapter;
            set
            {
                if (_adapter is BaseAdapter old) old.DataSetChanged -= Refresh;
                _adapter = value;
                // Only a BaseAdapter is listened to, so a change in any other IAdapter never
                // rebuilds the rows; Android registers a data-set observer with every adapter.
                if (value is BaseAdapter adapter) adapter.DataSetChanged += Refresh;
                OnAdapterSet();
            }
        }

        private protected virtual void OnAdapterSet() => Refresh();

        internal override void Refresh()
        {
            RemoveAllViews();
            // Every row is built, each with a null convertView, while Android's lists build only
            // the rows on screen and hand recycled views back.
            for (int i = 0; _adapter != null && i < _adapter.Count; i++) AddView(_adapter.GetView(i, null, this));
        }

        private protected override long RowId(int position) => _adapter?.GetItemId(position) ?? position;
    }

    public abstract class AbsListView : AdapterView<IListAdapter>
    {
        protected AbsListView(Context context) : base(context) { }
        protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ListView : AbsListView
    {
        public ListView(Context context) : base(context) { }
        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public abstract class AbsSpinner : AdapterView<ISpinnerAdapter>
    {
        protected AbsSpinner(Context context) : base(context) { }
        protected AbsSpinner(Context context, IAttributeSet attrs) : base(context, attrs) { }

        /// <summary>A new adapter selects its first item; ItemSelected follows on the UI thread (as after the next layout).</summary>
        private protected override void OnAdapterSet()
        {
            Refresh();
            SelectedItemPosition = ChildCount > 0 ? 0 : InvalidPosition;
            if (ChildCount == 0) return;
            var ui = SynchronizationContext.Current;
            // With no synchronization context the event is raised before the setter returns, while
            // Android always delivers it afterwards.
            if (ui == null) RaiseItemSelected(0);
            else ui.Post(_ => { if (SelectedItemPosition == 0 && ChildCount > 0) RaiseItemSelected(0); }, null);
        }

        public override void SetSelection(int position)
        {
            if (position == SelectedItemPosition) return;
            SelectedItemPosition = position;
            // Raised at once in this stub, while Android delivers ItemSelected later, after the
            // next layout.
            RaiseItemSelected(position);
        }

        public override bool TapRow(int index)
        {
            if (index < 0 || index >= ChildCount) return false;
            SetSelection(index);
            return true;
        }

        protected internal override IEnumerable<string> HostState()
        {
            yield return "selected " + SelectedItemPosition;
            foreach (var s in base.HostState()) yield return s;
        }
    }

    public class Spinner : AbsSpinner
    {
        public Spinner(Context context) : base(context) { }
        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ExpandableListView : ListView
    {
        IExpandableListAdapter _adapter;
        IOnGroupExpandListener _onGroupExpand;
        readonly HashSet<int> _expanded = new HashSet<int>();
        readonly List<(int group, int child)> _rows = new List<(int, int)>();

        public ExpandableListView(Context context) : base(context) { }
        public ExpandableListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public void SetAdapter(IExpandableListAdapter adapter)
        {
            if (_adapter is BaseExpandableListAdapter old) old.DataSetChanged -= Refresh;
            _adapter = adapter;
            if (adapter is BaseExpandableListAdapter a) a.DataSetChanged += Refresh;
            _expanded.Clear();
            Refresh();
        }

        public void SetOnGroupExpandListener(IOnGroupExpandListener onGroupExpandListener) => _onGroupExpand = onGroupExpandListener;

        public bool IsGroupExpanded(int groupPosition) => _expanded.Contains(groupPosition);

        public bool ExpandGroup(int groupPos)
        {
            bool changed = _expanded.Add(groupPos);
            if (changed) Refresh();
            _onGroupExpand?.OnGroupExpand(groupPos);
            return changed;
        }

        public bool CollapseGroup(int groupPos)
        {
            bool changed = _expanded.Remove(groupPos);
            if (changed) Refresh();
            return changed;
        }

        internal override void Refresh()
        {
            RemoveAllViews();
            _rows.Clear();
            for (int g = 0; _adapter != null && g < _adapter.GroupCount; g++)
            {
                bool open = _expanded.Contains(g);
                AddView(_adapter.GetGroupView(g, open, null, this));
                _rows.Add((g, -1));
                int n = open ? _adapter.GetChildrenCount(g) : 0;
                for (int c = 0; c < n; c++)
                {
                    AddView(_adapter.GetChildView(g, c, c == n - 1, null, this));
                    _rows.Add((g, c));
                }
            }
        }

        private protected override long RowId(int position) =>
            _rows[position].child < 0 ? _adapter.GetGroupId(_rows[position].group) : _adapter.GetChildId(_rows[position].group, _rows[position].child);

        /// <summary>Tapping a group row opens or closes it; a child row takes no tap of its own.</summary>
        public override bool TapRow(int index)
        {
            if (index < 0 || index >= _rows.Count || _rows[index].child >= 0) return false;
            int g = _rows[index].group;
            if (IsGroupExpanded(g)) CollapseGroup(g); else ExpandGroup(g);
            return true;
        }

        public interface IOnGroupExpandListener
        {
            void OnGroupExpand(int groupPosition);
        }
    }
}
