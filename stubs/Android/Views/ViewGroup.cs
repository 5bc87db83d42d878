// Stand-in for Android.Views.ViewGroup of Mono.Android: a view holding an ordered list of child views (no layout pass).
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;

namespace Android.Views
{
    public abstract class ViewGroup : View, IViewParent
    {
        readonly List<View> _children = new List<View>();

        protected ViewGroup(Context context) : base(context) { }
        protected ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public int ChildCount => _children.Count;
        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;
        public int IndexOfChild(View child) => _children.IndexOf(child);

        public virtual void AddView(View child) => AddView(child, -1);

        public virtual void AddView(View child, int index)
        {
            if (child.Parent != null) throw new System.InvalidOperationException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            _children.Insert(index < 0 ? _children.Count : index, child);
            child.Parent = this;
            OnChildAdded(child);
        }

        public virtual void RemoveView(View view)
        {
            if (_children.Remove(view)) view.Parent = null;
        }

        public virtual void RemoveAllViews()
        {
            foreach (var c in _children) c.Parent = null;
            _children.Clear();
        }

        private protected virtual void OnChildAdded(View child) { }

        /// <summary>Whether this group shows that child now (a pager shows only its current page).</summary>
        protected internal virtual bool ShowsChild(View child) => true;

        internal override View FindViewTraversal(int id)
        {
            if (id == Id) return this;
            foreach (var c in _children)
                if (c.FindViewTraversal(id) is View v) return v;
            return null;
        }

        public override IReadOnlyList<View> HostChildren => _children.Where(ShowsChild).ToList();

        /// <summary>Host side: taps child N (a list overrides this to tap its row N).</summary>
        public virtual bool TapRow(int index) => GetChildAt(index)?.Tap() ?? false;
    }
}
