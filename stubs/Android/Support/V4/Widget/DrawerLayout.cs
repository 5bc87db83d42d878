// Stand-in for Android.Support.V4.Widget.DrawerLayout: child 0 is the content, later children are drawers, shown
// only while open.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Support.V4.Widget
{
    using View = Android.Views.View;

    public class DrawerLayout : ViewGroup
    {
        readonly HashSet<View> _open = new HashSet<View>();

        public DrawerLayout(Context context) : base(context) { }
        public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        View Drawer(int gravity)
        {
            // Picks drawers by child position in this stub: End or 5 gives the last child,
            // anything else child 1; Android matches each child's layout_gravity.
            bool end = gravity == Android.Support.V4.View.GravityCompat.End || gravity == 5;
            return ChildCount > 1 ? GetChildAt(end ? ChildCount - 1 : 1) : throw new ArgumentException("No drawer view found with gravity " + gravity);
        }

        public void OpenDrawer(int gravity) => OpenDrawer(Drawer(gravity));
        public void OpenDrawer(View drawerView) => _open.Add(drawerView);
        public void CloseDrawer(View drawerView) => _open.Remove(drawerView);
        public bool IsDrawerOpen(int drawerGravity) => IsDrawerOpen(Drawer(drawerGravity));
        public bool IsDrawerOpen(View drawer) => _open.Contains(drawer);

        protected internal override bool ShowsChild(View child) => IndexOfChild(child) == 0 || _open.Contains(child);

        protected internal override IEnumerable<string> HostState()
        {
            if (_open.Count > 0) yield return "drawer open";
            foreach (var s in base.HostState()) yield return s;
        }
    }
}
