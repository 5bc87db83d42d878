using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;

namespace TelteVio.Droid.BottomNavigationBar
{
    /// <summary>
    /// A count shown on a bottom bar tab. A count of 0 hides it; a higher count shows it unless
    /// its tab is selected.
    /// </summary>
    public class BottomBarBadge : TextView
    {
        readonly BottomBar _bottomBar;
        readonly int _tabPosition;
        int _count;

        /// <summary>
        /// Whether the badge comes back, with a count above 0, when its tab is left.
        /// </summary>
        public bool AutoShowAfterUnSelection { get; set; }

        internal BottomBarBadge(Context context, BottomBar bottomBar, int tabPosition, Color backgroundColor) : base(context)
        {
            _bottomBar = bottomBar;
            _tabPosition = tabPosition;

            SetBackgroundColor(backgroundColor);
        }

        /// <summary>
        /// Must run on the UI thread.
        /// </summary>
        public void UpdateCount(int count)
        {
            _count = count;
            Text = count.ToString();

            if (count > 0 && _bottomBar.CurrentTabPosition != _tabPosition)
                Show();
            else
                Hide();
        }

        internal void OnTabUnselected()
        {
            if (AutoShowAfterUnSelection && _count > 0)
                Show();
            else
                Hide();
        }

        internal void Show()
        {
            Visibility = ViewStates.Visible;
        }

        internal void Hide()
        {
            Visibility = ViewStates.Gone;
        }
    }
}
