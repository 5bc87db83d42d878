// Stand-in for Android.Support.V4.View (ViewPager, PagerAdapter, GravityCompat): the pager instantiates every page of
// its adapter at once (FragmentPagerAdapter adds each fragment's view as a child) and shows only the current one.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Support.V4.View
{
    public static class GravityCompat
    {
        public const int Start = 8388611;
        public const int End = 8388613;
    }

    public abstract class PagerAdapter : Java.Lang.Object
    {
        internal event Action DataSetChanged;

        public abstract int Count { get; }
        public abstract bool IsViewFromObject(Android.Views.View view, Java.Lang.Object @object);
        public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position) => throw new NotSupportedException("Required method instantiateItem was not overridden");
        public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object) => throw new NotSupportedException("Required method destroyItem was not overridden");
        public virtual void StartUpdate(ViewGroup container) { }
        public virtual void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object @object) { }
        public virtual void FinishUpdate(ViewGroup container) { }
        public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) => null;
        public string GetPageTitle(int position) => GetPageTitleFormatted(position)?.ToString();
        public virtual void NotifyDataSetChanged() => DataSetChanged?.Invoke();
    }

    public class ViewPager : ViewGroup
    {
        PagerAdapter _adapter;
        readonly List<Java.Lang.Object> _items = new List<Java.Lang.Object>();
        int _current;

        public ViewPager(Context context) : base(context) { }
        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { }

        /// <summary>Raised when the adapter, its pages or the current page change (TabLayout follows it).</summary>
        internal event Action Changed;

        public PagerAdapter Adapter
        {
            get => _adapter;
            set
            {
                if (_adapter != null) _adapter.DataSetChanged -= Populate;
                _adapter = value;
                // Old pages are dropped without DestroyItem in this stub, so their fragments stay
                // attached, unlike Android, which destroys the previous adapter's items.
                _items.Clear();
                _current = 0;
                if (value != null) value.DataSetChanged += Populate;
                Populate();
            }
        }

        public int CurrentItem { get => _current; set => SetCurrentItem(value, true); }

        /// <summary>
        /// smoothScroll is ignored and no page-change listener exists in this stub; the page
        /// switches at once.
        /// </summary>
        public void SetCurrentItem(int item, bool smoothScroll)
        {
            item = Math.Max(0, Math.Min(item, _items.Count - 1));
            if (item == _current || _adapter == null) return;
            _current = item;
            _adapter.StartUpdate(this);
            _adapter.SetPrimaryItem(this, _current, _items[_current]);
            _adapter.FinishUpdate(this);
            Changed?.Invoke();
        }

        /// <summary>Instantiates the pages not instantiated yet (all of them: no offscreen limit here).</summary>
        void Populate()
        {
            if (_adapter != null)
            {
                _adapter.StartUpdate(this);
                // Only appends new pages in this stub: pages removed or moved in the adapter are
                // kept, unlike Android, which asks GetItemPosition.
                for (int i = _items.Count; i < _adapter.Count; i++) _items.Add(_adapter.InstantiateItem(this, i));
                if (_items.Count > 0) _adapter.SetPrimaryItem(this, _current, _items[_current]);
                _adapter.FinishUpdate(this);
            }
            Changed?.Invoke();
        }

        protected internal override bool ShowsChild(Android.Views.View child) =>
            _current < _items.Count && _adapter.IsViewFromObject(child, _items[_current]);

        protected internal override IEnumerable<string> HostState()
        {
            yield return "page " + _current + " of " + _items.Count;
            foreach (var s in base.HostState()) yield return s;
        }
    }
}
