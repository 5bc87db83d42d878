using System.Collections.Generic;

using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using TelteVio.Droid.Listeners;

namespace TelteVio.Droid.BottomNavigationBar
{
    /// <summary>
    /// A bar of tabs below the screen's content, one tab per item of a menu resource (a port of
    /// the BottomBar library). Attach puts the bar in the place of the content view and the content
    /// above the tabs. Selecting a tab, by tap or by code, notifies the IOnTabClickListener.
    /// </summary>
    public class BottomBar : LinearLayout
    {
        const string STATE_CURRENT_SELECTED_TAB = "STATE_CURRENT_SELECTED_TAB";

        readonly LinearLayout _itemContainer;
        readonly Dictionary<int, BottomBarBadge> _badgeMap = new Dictionary<int, BottomBarBadge>();

        IOnTabClickListener _listener;
        Color _activeTabColor;
        readonly Color _inActiveTabColor = new Color(unchecked((int)0x8A000000));
        bool _isFixedMode;
        int _currentTabPosition;

        public BottomBar(Context context) : base(context)
        {
            Orientation = Orientation.Vertical;

            _itemContainer = new LinearLayout(context);
            _itemContainer.Orientation = Orientation.Horizontal;
        }

        public int CurrentTabPosition
        {
            get { return _currentTabPosition; }
        }

        /// <summary>
        /// Replaces child 0 of the view's parent (the view itself, normally) with the bar, which
        /// then holds that child above its tabs. The tab selected before a restart comes back from
        /// savedInstanceState.
        /// </summary>
        public static BottomBar Attach(View view, Bundle savedInstanceState)
        {
            BottomBar bottomBar = new BottomBar(view.Context);

            if (savedInstanceState != null)
            {
                bottomBar._currentTabPosition = savedInstanceState.GetInt(STATE_CURRENT_SELECTED_TAB, 0);
            }

            View userContent = view;
            ViewGroup contentView = view.Parent as ViewGroup;

            if (contentView != null)
            {
                userContent = contentView.GetChildAt(0);
                contentView.RemoveView(userContent);
                contentView.AddView(bottomBar, 0);
            }

            bottomBar.AddView(userContent);
            bottomBar.AddView(bottomBar._itemContainer);

            return bottomBar;
        }

        /// <summary>
        /// Every tab shows its title, not only the selected one.
        /// </summary>
        public void UseFixedMode()
        {
            _isFixedMode = true;
            UpdateTabs();
        }

        public void SetActiveTabColor(Color color)
        {
            _activeTabColor = color;
            UpdateTabs();
        }

        /// <summary>
        /// Builds one tab per menu item, in menu order. A tab's view id is its menu item id.
        /// </summary>
        public void SetItems(int menuRes)
        {
            IMenu menu = new PopupMenu(Context, null).Menu;
            new MenuInflater(Context).Inflate(menuRes, menu);

            _itemContainer.RemoveAllViews();

            for (int i = 0; i < menu.Size(); i++)
            {
                IMenuItem item = menu.GetItem(i);

                LinearLayout tab = new LinearLayout(Context);
                tab.Orientation = Orientation.Vertical;
                tab.Id = item.ItemId;

                TextView title = new TextView(Context);
                title.Text = item.TitleFormatted?.ToString();
                tab.AddView(title);

                int position = i;
                tab.Click += (sender, e) => SelectTabAtPosition(position, true);

                _itemContainer.AddView(tab);
            }

            UpdateTabs();
        }

        /// <summary>
        /// The listener is told of the current tab at once, and of every selection after.
        /// </summary>
        public void SetOnTabClickListener(IOnTabClickListener listener)
        {
            _listener = listener;

            if (_listener != null && _itemContainer.ChildCount > 0)
            {
                _listener.OnTabSelected(_currentTabPosition);
            }
        }

        /// <summary>
        /// Puts a badge with the given colour and count on a tab.
        /// </summary>
        public BottomBarBadge MakeBadgeForTabAt(int tabPosition, Color backgroundColor, int initialCount)
        {
            BottomBarBadge badge = new BottomBarBadge(Context, this, tabPosition, backgroundColor);

            ((ViewGroup)_itemContainer.GetChildAt(tabPosition)).AddView(badge);
            _badgeMap[tabPosition] = badge;

            badge.UpdateCount(initialCount);

            return badge;
        }

        /// <summary>
        /// Selects a tab as a tap on it does: OnTabSelected for another tab, OnTabReSelected for the
        /// current one. animate is kept for the library's signature; nothing is animated.
        /// </summary>
        public void SelectTabAtPosition(int position, bool animate)
        {
            if (position != _currentTabPosition)
            {
                int oldPosition = _currentTabPosition;
                _currentTabPosition = position;

                UpdateTabs();
                HandleBadgeVisibility(oldPosition, position);

                _listener?.OnTabSelected(position);
            }
            else
            {
                _listener?.OnTabReSelected(position);
            }
        }

        public void OnSaveInstanceState(Bundle outState)
        {
            outState.PutInt(STATE_CURRENT_SELECTED_TAB, _currentTabPosition);
        }

        /// <summary>
        /// The badge of the tab left may come back; the badge of the tab selected hides.
        /// </summary>
        void HandleBadgeVisibility(int oldPosition, int newPosition)
        {
            BottomBarBadge badge;

            if (_badgeMap.TryGetValue(oldPosition, out badge))
            {
                badge.OnTabUnselected();
            }

            if (_badgeMap.TryGetValue(newPosition, out badge))
            {
                badge.Hide();
            }
        }

        void UpdateTabs()
        {
            for (int i = 0; i < _itemContainer.ChildCount; i++)
            {
                bool selected = i == _currentTabPosition;
                TextView title = (TextView)((ViewGroup)_itemContainer.GetChildAt(i)).GetChildAt(0);

                title.SetTextColor(selected ? _activeTabColor : _inActiveTabColor);
                title.Visibility = _isFixedMode || selected ? ViewStates.Visible : ViewStates.Gone;
            }
        }
    }
}
