// Stand-in for Android.Support.Design.Widget (TabLayout, NavigationView): a tab strip of tappable title views that
// follows a ViewPager, and a navigation drawer panel holding its layout children.
using Android.Content;
using Android.Support.V4.View;
using Android.Util;
using Android.Widget;

namespace Android.Support.Design.Widget
{
    public class TabLayout : FrameLayout
    {
        ViewPager _pager;

        public TabLayout(Context context) : base(context) { }
        public TabLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public void SetupWithViewPager(ViewPager viewPager)
        {
            if (_pager != null) _pager.Changed -= Populate;
            _pager = viewPager;
            if (viewPager != null) viewPager.Changed += Populate;
            Populate();
        }

        void Populate()
        {
            RemoveAllViews();
            var adapter = _pager?.Adapter;
            for (int i = 0; adapter != null && i < adapter.Count; i++)
            {
                int position = i;
                // Each tab is a plain TextView, and the whole strip is rebuilt on every pager
                // change, unlike Android's TabLayout.Tab objects.
                var tab = new TextView(Context) { Text = adapter.GetPageTitle(i), Selected = i == _pager.CurrentItem };
                tab.Click += (s, e) => _pager.CurrentItem = position;
                AddView(tab);
            }
        }
    }

    public class NavigationView : FrameLayout
    {
        public NavigationView(Context context) : base(context) { }
        public NavigationView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}
