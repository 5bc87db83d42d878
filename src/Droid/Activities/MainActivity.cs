/*
 * Runs the app's main screen: a navigation drawer, a toolbar with an optional action button, and a
 * bottom bar whose five tabs switch among home, dial, calls, conversations and voicemail
 * fragments. OnCreate builds the toolbar and drawer, then creates or recovers the five fragments
 * in one transaction, then attaches the bottom bar to the content layout that fragment setup
 * looked up. OnTabSelected then calls ShowFragment, which hides the current fragment and shows the
 * chosen one. Fragment events and UiManager singleton events drive tab changes, badge counts and
 * the toolbar button, and OnDestroy detaches each handler that setup attached. Other screens open
 * by building intents and handing them to UiManager.
 */
using System.Collections.Generic;
using Android.App;
using Android.Support.Design.Widget;
using TelteVio.Droid.BottomNavigationBar;
using Android.Support.V4.Widget;
using TelteVio.Droid.Classes.Adapters;
using TelteVio.Droid.Classes.Details;
using TelteVio.Droid.Listeners;
using Android.Net;
using Android.OS;
using Android.Support.V4.App;
using Android.Content;
using TelteVio.Droid.Fragments;
using Android.Graphics;
using Android.Support.V4.Content;
using Android.Database;
using TelteVio.Droid.Classes.ContactsManager;
using Android.Widget;
using Android.Views;
using Android.Content.PM;
using Android.Provider;

namespace TelteVio.Droid.Activities
{
    /// <summary>
    /// SingleTop means a new intent aimed at a running instance arrives through OnNewIntent instead
    /// of starting a second copy; the screen stays in portrait.
    /// </summary>
    [Activity(Icon = "@mipmap/icon", Theme = "@style/CustomTheme.Main", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop)]
    public class MainActivity : BaseActivity, IOnTabClickListener
    {
        /// <summary>
        /// Request code that OnActivityResult compares against; results carrying any other code,
        /// such as the 1 used for the purchase screen, pass through without being read.
        /// </summary>
        const int CONTACT_PICKER_RESULT = 1001;

        #region Properties

        /// <summary>
        /// Rows of the drawer list, built once in InitializeDrawerMenu; the same list is given to
        /// the adapter and indexed by listView_ItemClick.
        /// </summary>
        List<DrawerMenuItemDetails> _drawerMenuItems;
        BottomBar _bottomBar;
        Button _toolbarButton;
        DrawerLayout _drawerLayout;
        NavigationView _navigationView;
        /// <summary>
        /// Count badges on the calls and conversations tabs, set from the fragments' missed-count
        /// events.
        /// </summary>
        BottomBarBadge _badgeCalls;
        BottomBarBadge _badgeMessages;
        RelativeLayout _contentLayout;
        FrameLayout _contentFrame;
        /// <summary>
        /// The fragment ShowFragment hides on the next tab change; it starts as the home fragment,
        /// which is the one left visible after setup.
        /// </summary>
        Android.Support.V4.App.Fragment _currentFragment;
        HomeFragment _homeFragment;
        DialFragment _dialFragment;
        CallsFragment _callsFragment;
        ConversationsFragment _messagesFragment;
        VoicemailFragment _voicemailFragment;

        /// <summary>
        /// Bottom bar positions. They are compared with CurrentTabPosition, passed to
        /// SelectTabAtPosition and MakeBadgeForTabAt, and switched on in OnTabSelected, so each
        /// value has to match the tab's place in the bar.
        /// </summary>
        const int HOME_TAB_ID = 0;
        const int DIAL_TAB_ID = 1;
        const int CALLS_TAB_ID = 2;
        const int CONVERSATION_TAB_ID = 3;
        const int VOICEMAIL_TAB_ID = 4;

        #endregion

        /// <summary>
        /// Layout inflated for this activity; the drawer, navigation view and content views looked
        /// up below come from it.
        /// </summary>
        protected override int LayoutResource => Resource.Layout.Main;
        
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Order matters: InitializeFragments looks up _contentLayout, and InitializeBottomBar
            // skips all its work while that field is null, so the fragments have to be set up
            // before the bar.
            InitializeToolbar();
            InitializeFragments();
            InitializeBottomBar(savedInstanceState);

            // UiManager is a singleton, so these subscriptions hold a reference to this activity
            // until OnDestroy removes them.
            UiManager.Instance.ShowMessagesTab += HandleShowMessagesTab;
            UiManager.Instance.ShowCallsTab += HandleShowCallsTab;
            UiManager.Instance.ShowCallsHistoryToolbarButton += HandleShowCallsHistoryToolbarButton;
            UiManager.Instance.ShowConversationsToolbarButton += HandleShowConversationsToolbarButton;
        }
        
        /// <summary>
        /// Removes each handler that OnCreate and InitializeFragments attached. The fragment checks
        /// mirror the ones at attach time, so a fragment that was never assigned is skipped in both
        /// places.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (_callsFragment != null)
            {
                _callsFragment.DialButtonPressed -= HandleDialButtonPressed;
                _callsFragment.AllMissedCallsCountUpdated -= HandleAllMissedCallsCountUpdated;
            }

            if (_messagesFragment != null)
            {
                _messagesFragment.AllMissedMessagesCountUpdated -= HandleAllMissedMessagesCountUpdated;
            }

            if (_homeFragment != null)
            {
                _homeFragment.MyNumbersSliderCallButtonPressed -= HandleMyNumbersSliderCallButtonPressed;
                _homeFragment.MyNumbersSliderSMSButtonPressed -= HandleMyNumbersSliderSMSButtonPressed;
                _homeFragment.MyNumbersSliderLogsButtonPressed -= HandleMyNumbersSliderLogsButtonPressed;
                _homeFragment.MyNumbersSliderSettingsButtonPressed -= HandleMyNumbersSliderSettingsButtonPressed;
            }

            UiManager.Instance.ShowMessagesTab -= HandleShowMessagesTab;
            UiManager.Instance.ShowCallsTab -= HandleShowCallsTab;
            UiManager.Instance.ShowCallsHistoryToolbarButton -= HandleShowCallsHistoryToolbarButton;
            UiManager.Instance.ShowConversationsToolbarButton -= HandleShowConversationsToolbarButton;
        }

        #region Handle click events
        /// <summary>
        /// Lets other code jump to the calls tab for a given number: the tab is selected first,
        /// then the calls fragment's line switcher is moved to that number.
        /// </summary>
        void HandleShowCallsTab(object sender, string number)
        {
            _bottomBar?.SelectTabAtPosition(CALLS_TAB_ID, false);

            if (_callsFragment != null)
            {
                _callsFragment.SwitchLineSwitcher(number);
            }
        }

        /// <summary>
        /// Same pattern as HandleShowCallsTab, for the conversations tab and the conversations
        /// fragment's line switcher.
        /// </summary>
        void HandleShowMessagesTab(object sender, string number)
        {
            _bottomBar?.SelectTabAtPosition(CONVERSATION_TAB_ID, false);

            if (_messagesFragment != null)
            {
                _messagesFragment.SwitchLineSwitcher(number);
            }
        }

        /// <summary>
        /// The flag changes the toolbar button only while the calls tab is the current one; a
        /// request that comes in while another tab is showing is dropped rather than kept for
        /// later.
        /// </summary>
        void HandleShowCallsHistoryToolbarButton(object sender, bool e)
        {
            if (_bottomBar != null && CALLS_TAB_ID == _bottomBar.CurrentTabPosition)
            {
                ShowToolbarButton(e);
            }
        }

        /// <summary>
        /// Like HandleShowCallsHistoryToolbarButton, but the flag applies only while the
        /// conversations tab is current.
        /// </summary>
        void HandleShowConversationsToolbarButton(object sender, bool e)
        {
            if (_bottomBar != null && CONVERSATION_TAB_ID == _bottomBar.CurrentTabPosition)
            {
                ShowToolbarButton(e);
            }
        }
        #endregion

        #region Toolbar

        /// <summary>
        /// The menu icon replaces the up arrow on the action bar's Home button, and
        /// OnOptionsItemSelected turns a tap on that button into opening the drawer.
        /// </summary>
        void InitializeToolbar()
        {
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_menu);

            InitializeNavigationView();
        }
       
        /// <summary>
        /// Everything after the drawer lookup hangs off the navigation view: when it is missing,
        /// neither the toolbar button nor the drawer menu is created or wired.
        /// </summary>
        void InitializeNavigationView()
        {
            _drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_menu);

            _navigationView = FindViewById<NavigationView>(Resource.Id.left_drawer);
            if (_navigationView != null)
            {
                InitializeToolbarButton();
                HandledToolbarButtonClicks();
               
                InitializeDrawerMenu();
                HandledDrawerMenuButtonsClicks();
            }
        }

        /// <summary>
        /// The button always gets the "clear" string; OnTabSelected hides it on every tab change,
        /// and the UiManager handlers show it again for the calls or conversations tab.
        /// </summary>
        void InitializeToolbarButton()
        {
            _toolbarButton = ToolbarButton();
            SetToolbarButtonText(GetString(Resource.String.clear));
        }

        /// <summary>
        /// A single click handler serves both tabs by reading the bar's current position when the
        /// click happens. On calls it opens the call history editor, on conversations the
        /// conversation editor, and on any other tab it only writes to the console.
        /// </summary>
        void HandledToolbarButtonClicks()
        {
            if (_toolbarButton != null)
            {
                _toolbarButton.Click += (a, c) =>
                {
                    if (_bottomBar != null)
                    {
                        switch (_bottomBar.CurrentTabPosition)
                        {
                            case CALLS_TAB_ID:
                                UiManager.Instance.ShowCallsHistoryEditActivity();
                                break;

                            case CONVERSATION_TAB_ID:
                                UiManager.Instance.ShowConversationsEditActivity();
                                break;

                            default:
                                System.Console.WriteLine("Current toolbar don't have button");
                                break;

                        }
                    }
                };
            }
        }

        /// <summary>
        /// Wires the fixed buttons in the drawer. Country choice and credit purchase close the
        /// drawer after opening their screen; logout only asks UiManager for a confirmation alert
        /// and leaves the drawer open.
        /// </summary>
        void HandledDrawerMenuButtonsClicks()
        {
            Button chooseCountryButton = _navigationView.FindViewById<Button>(Resource.Id.chooseCountryButton);
            Button purchaseCreditButton = _navigationView.FindViewById<Button>(Resource.Id.purchaseCreditButton);
            LinearLayout logoutButton = _navigationView.FindViewById<LinearLayout>(Resource.Id.logoutButton);

            if (chooseCountryButton != null)
            {
                chooseCountryButton.Click += (a, c) =>
                {
                    ShowChooseCountryActivity();
                    OpenDrawer(false);
                };

            }

            if (purchaseCreditButton != null)
            {
                purchaseCreditButton.Click += (a, c) =>
                {
                    ShowPurchaseCreditActivity();
                    OpenDrawer(false);
                };
            }

            if (logoutButton != null)
            {
                logoutButton.Click += (a, c) =>
                {
                    MakeLogOut();
                };
            }
        }
       
        /// <summary>
        /// Each row's Tag holds the same string resource id as its text, and listView_ItemClick
        /// switches on that id. Four rows are added here: account settings, help center, terms and
        /// policy, and contact us.
        /// </summary>
        void InitializeDrawerMenu()
        {
            _drawerMenuItems = new List<DrawerMenuItemDetails>();

            if (_drawerMenuItems != null)
            {
                _drawerMenuItems.Add(new DrawerMenuItemDetails()
                {
                    Tag = Resource.String.accountSettings,
                    ItemIconId = Resource.Drawable.ic_account,
                    ItemTextId = GetString(Resource.String.accountSettings)
                });

                _drawerMenuItems.Add(new DrawerMenuItemDetails()
                {
                    Tag = Resource.String.helpCenter,
                    ItemIconId = Resource.Drawable.ic_help_center,
                    ItemTextId = GetString(Resource.String.helpCenter)
                });

                _drawerMenuItems.Add(new DrawerMenuItemDetails()
                {
                    Tag = Resource.String.termsPolicy,
                    ItemIconId = Resource.Drawable.ic_terms,
                    ItemTextId = GetString(Resource.String.termsPolicy)
                });

                _drawerMenuItems.Add(new DrawerMenuItemDetails()
                {
                    Tag = Resource.String.contactUs,
                    ItemIconId = Resource.Drawable.ic_contact,
                    ItemTextId = GetString(Resource.String.contactUs)
                });

                DrawerMenuListAdapter drawerMenuList = new DrawerMenuListAdapter(this, _drawerMenuItems);
                if (drawerMenuList != null)
                {
                    var listView = _navigationView.FindViewById<ListView>(Resource.Id.drawerMenuList);
                    if (listView != null)
                    {
                        listView.Adapter = drawerMenuList;
                        listView.ItemClick += listView_ItemClick;
                    }
                }
            }
        }

        /// <summary>
        /// The clicked position indexes _drawerMenuItems directly, so the adapter is expected to
        /// show rows in list order. Example: tapping the second row gives position 1, whose Tag is
        /// helpCenter, which opens the help center screen. The drawer is closed after every tap,
        /// even when the tag matches no case.
        /// </summary>
        void listView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            int menuItemID = _drawerMenuItems[e.Position].Tag;

            switch (menuItemID)
            {
                case Resource.String.accountSettings:
                    ShowAccountSettingsActivity();
                    break;

                case Resource.String.languages:
                    ShowLanguagesActivity();
                    break;
                    
                case Resource.String.helpCenter:
                    ShowHelpCenterActivity();
                    break;

                case Resource.String.termsPolicy:
                    ShowTermsPolicyActivity();
                    break;

                case Resource.String.contactUs:
                    ShowContactActivity();
                    break;                    

                default:
                    System.Console.WriteLine("Drawer menu item is unknown");
                    break;
            }

            OpenDrawer(false);
        }

        /// <summary>
        /// Both extras are always set. With only ownNumber given, OtherNumber is an empty string
        /// and ConversationId is the text "-1", because the id is sent as a string rather than a
        /// long.
        /// </summary>
        void ShowConversationActivity(string ownNumber, string otherNumber = "", long conversationId = -1)
        {
            Intent intent = new Intent(Android.App.Application.Context, typeof(ConversationActivity));
            intent.PutExtra("OwnNumber", ownNumber);
            intent.PutExtra("OtherNumber", otherNumber);
            intent.PutExtra("ConversationId", conversationId.ToString());

            UiManager.Instance.ShowActivity(intent);
        }

        /// <summary>
        /// The number travels as the "Number" extra; the home slider's logs button is the caller
        /// here.
        /// </summary>
        void ShowLogsActivity(string number)
        {
            Intent intent = new Intent(Android.App.Application.Context, typeof(LogsActivity));
            intent.PutExtra("Number", number);

            UiManager.Instance.ShowActivity(intent);
        }

        void ShowChooseCountryActivity()
        {
            Intent intent = new Intent(Android.App.Application.Context, typeof(ChooseCountryActivity));

            UiManager.Instance.ShowActivity(intent);
        }

        /// <summary>
        /// Started for a result with request code 1, which OnActivityResult here does not act on
        /// because it only accepts CONTACT_PICKER_RESULT.
        /// </summary>
        void ShowPurchaseCreditActivity()
        {
            Intent intent = new Intent(Android.App.Application.Context, typeof(PurchaseCreditActivity));

            UiManager.Instance.StartActivityForResult(intent, 1);
        }

        void ShowAccountSettingsActivity()
        {
            Intent intent = new Intent(Android.App.Application.Context, typeof(AccountSettingsActivity));

            UiManager.Instance.ShowActivity(intent);
        }

        /// <summary>
        /// Only writes the localized "languages" string to the console; no screen is opened.
        /// </summary>
        void ShowLanguagesActivity()
        {
            System.Console.WriteLine(GetString(Resource.String.languages));
        }

        void ShowHelpCenterActivity()
        {
            Intent intent = new Intent(Android.App.Application.Context, typeof(HelpCenterActivity));

            UiManager.Instance.ShowActivity(intent);
        }

        void ShowTermsPolicyActivity()
        {
            Intent intent = new Intent(Android.App.Application.Context, typeof(TermsAndPolicyActivity));

            UiManager.Instance.ShowActivity(intent);
        }

        /// <summary>
        /// Builds a send intent with the RFC 822 mail MIME type, so apps that handle e-mail can
        /// take it, and fills the recipient from the contact_email string resource. It is started
        /// directly with StartActivity rather than through UiManager, unlike the other screens in
        /// this region.
        /// </summary>
        void ShowContactActivity()
        {
            Intent emailIntent = new Intent(Intent.ActionSend);
            if (emailIntent != null)
            {
                string email = GetString(Resource.String.contact_email);
                if (email != null)
                {
                    emailIntent.PutExtra(Intent.ExtraEmail, new string[] { email });
                }
                emailIntent.SetType("message/rfc822");

                StartActivity(emailIntent);
            }
        }

        /// <summary>
        /// Logout is not done here: UiManager shows an alert with the localized title and message,
        /// and whatever happens after that lives with the alert.
        /// </summary>
        void MakeLogOut()
        {
             string title = GetString(Resource.String.logOut);
             string message = GetString(Resource.String.logOutMessage);

             UiManager.Instance.ShowLogOutAlert(title, message);
        }
        #endregion

        #region Fragments

        /// <summary>
        /// Creates the five tab fragments, or reuses ones the fragment manager kept under their
        /// tags, for example after the activity is recreated. Reusing avoids adding a second copy
        /// to the container. New fragments are added hidden, except home, which stays visible.
        /// </summary>
        void InitializeFragments()
        {
            _contentLayout = FindViewById<RelativeLayout>(Resource.Id.content);
            _contentFrame = FindViewById<FrameLayout>(Resource.Id.contentLayout);

            // One transaction collects every add and hide, so the fragments appear together when
            // it is committed.
            Android.Support.V4.App.FragmentTransaction fragmentTransaction = SupportFragmentManager.BeginTransaction();
            if (fragmentTransaction != null)
            {
                string voicemailFragmentTag = GetString(Resource.String.voicemail_fragment_tag);
                string messageFragmentTag = GetString(Resource.String.messages_fragment_tag);
                string callsFragmentTag = GetString(Resource.String.calls_fragment_tag);
                string dialFragmentTag = GetString(Resource.String.dial_fragment_tag);
                string homeFragmentTag = GetString(Resource.String.home_fragment_tag);

                // Looked up by tag first, since a recreated activity gets back fragments that are
                // still attached; only when none is found is a new one added.
                if (SupportFragmentManager.FindFragmentByTag(voicemailFragmentTag) != null)
                {
                    _voicemailFragment = SupportFragmentManager.FindFragmentByTag(voicemailFragmentTag) as VoicemailFragment;
                }
                else
                {
                    _voicemailFragment = new VoicemailFragment();
                    if (_voicemailFragment != null)
                    {
                        fragmentTransaction.Add(Resource.Id.contentLayout, _voicemailFragment, voicemailFragmentTag);
                        fragmentTransaction.Hide(_voicemailFragment);
                    }
                }

                if (SupportFragmentManager.FindFragmentByTag(messageFragmentTag) != null)
                {
                    _messagesFragment = SupportFragmentManager.FindFragmentByTag(messageFragmentTag) as ConversationsFragment;
                }
                else
                {
                    _messagesFragment = new ConversationsFragment();
                    if (_messagesFragment != null)
                    {
                        fragmentTransaction.Add(Resource.Id.contentLayout, _messagesFragment, messageFragmentTag);
                        fragmentTransaction.Hide(_messagesFragment);
                    }
                }

                if (SupportFragmentManager.FindFragmentByTag(callsFragmentTag) != null)
                {
                    _callsFragment = SupportFragmentManager.FindFragmentByTag(callsFragmentTag) as CallsFragment;
                }
                else
                {
                    _callsFragment = new CallsFragment();
                    if (_callsFragment != null)
                    {
                        fragmentTransaction.Add(Resource.Id.contentLayout, _callsFragment, callsFragmentTag);
                        fragmentTransaction.Hide(_callsFragment);
                    }
                }

                if (SupportFragmentManager.FindFragmentByTag(dialFragmentTag) != null)
                {
                    _dialFragment = SupportFragmentManager.FindFragmentByTag(dialFragmentTag) as DialFragment;
                }
                else
                {
                    _dialFragment = new DialFragment();
                    if (_dialFragment != null)
                    {
                        fragmentTransaction.Add(Resource.Id.contentLayout, _dialFragment, dialFragmentTag);
                        fragmentTransaction.Hide(_dialFragment);
                    }
                }

                if (SupportFragmentManager.FindFragmentByTag(homeFragmentTag) != null)
                {
                    _homeFragment = SupportFragmentManager.FindFragmentByTag(homeFragmentTag) as HomeFragment;
                }
                else
                {
                    _homeFragment = new HomeFragment();
                    if (_homeFragment != null)
                    {
                        fragmentTransaction.Add(Resource.Id.contentLayout, _homeFragment, homeFragmentTag);
                        // The commit sits in the home fragment's branch, after the other four have
                        // been queued into the same transaction.
                        fragmentTransaction.Commit();
                    }
                }
            }

            // New or restored with the activity, each fragment gets this activity's handlers here;
            // OnDestroy removes them.
            if (_callsFragment != null)
            {
                _callsFragment.DialButtonPressed += HandleDialButtonPressed;
                _callsFragment.AllMissedCallsCountUpdated += HandleAllMissedCallsCountUpdated;
            }

            if (_messagesFragment != null)
            {
                _messagesFragment.AllMissedMessagesCountUpdated += HandleAllMissedMessagesCountUpdated;
            }

            if (_homeFragment != null)
            {
                _homeFragment.MyNumbersSliderCallButtonPressed += HandleMyNumbersSliderCallButtonPressed;
                _homeFragment.MyNumbersSliderSMSButtonPressed += HandleMyNumbersSliderSMSButtonPressed;
                _homeFragment.MyNumbersSliderLogsButtonPressed += HandleMyNumbersSliderLogsButtonPressed;
                _homeFragment.MyNumbersSliderSettingsButtonPressed += HandleMyNumbersSliderSettingsButtonPressed;
            }

            // Home is the fragment left visible, so ShowFragment's first call hides home before
            // showing the chosen one.
            _currentFragment = _homeFragment;
        }

        /// <summary>
        /// A dial request from the calls fragment moves the bar to the dial tab, which then runs
        /// OnTabSelected for that position.
        /// </summary>
        void HandleDialButtonPressed(object sender, System.EventArgs e)
        {
            _bottomBar?.SelectTabAtPosition(DIAL_TAB_ID, false);
        }

        /// <summary>
        /// The badge shows the new missed-message count, and the home fragment rebuilds its numbers
        /// list, presumably so per-number figures there follow the same change.
        /// </summary>
        void HandleAllMissedMessagesCountUpdated(object sender, int e)
        {
            _badgeMessages?.UpdateCount(e);

            if (_homeFragment != null)
            {
                _homeFragment.UpdateMyNumbersList();
            }
        }

        /// <summary>
        /// The calls counterpart of HandleAllMissedMessagesCountUpdated: it updates the calls badge
        /// and refreshes the home numbers list.
        /// </summary>
        void HandleAllMissedCallsCountUpdated(object sender, int e)
        {
            _badgeCalls?.UpdateCount(e);

            if (_homeFragment != null)
            {
                _homeFragment.UpdateMyNumbersList();
            }
        }

        /// <summary>
        /// A non-empty number becomes the active number before the dial tab opens; a null or empty
        /// one leaves the active number unchanged, but the dial tab is still selected.
        /// </summary>
        void HandleMyNumbersSliderCallButtonPressed(object sender, string e)
        {
            if (!string.IsNullOrEmpty(e))
            {
                AppCore.Instance.SetActiveNumber(e);
            }

            _bottomBar?.SelectTabAtPosition(DIAL_TAB_ID, false);
        }

        /// <summary>
        /// Opens a new conversation for the chosen own number, with no other number and the default
        /// id of -1.
        /// </summary>
        void HandleMyNumbersSliderSMSButtonPressed(object sender, string e)
        {
            string ownNumber = e;
            ShowConversationActivity(ownNumber);
        }

        void HandleMyNumbersSliderLogsButtonPressed(object sender, string e)
        {
            string number = e;
            ShowLogsActivity(number);
        }

        void HandleMyNumbersSliderSettingsButtonPressed(object sender, string e)
        {
            string number = e;
            ShowNumberSettingsActivity(number);
        }
        #endregion

        #region Bottom Bar

        /// <summary>
        /// Works only when _contentLayout was found, because the bar is attached to that view. The
        /// saved state passed in lets the bar restore what OnSaveInstanceState stored.
        /// </summary>
        void InitializeBottomBar(Bundle savedInstanceState)
        {
            if (_contentLayout != null)
            {
                _bottomBar = BottomBar.Attach(_contentLayout, savedInstanceState);
                if (_bottomBar != null)
                {
                    _bottomBar.UseFixedMode();
                    Color colorActiveTab = new Color(ContextCompat.GetColor(this, Resource.Color.platinum));
                    _bottomBar.SetActiveTabColor(colorActiveTab);
                    _bottomBar.SetItems(Resource.Menu.bottombar_menu);
                    _bottomBar.SetOnTabClickListener(this);    
                }  

                // Both badges start at zero and, with AutoShowAfterUnSelection on, are meant to
                // return when their tab stops being selected.
                Color colorBadge = new Color(ContextCompat.GetColor(this, Resource.Color.tomato));
                _badgeCalls = _bottomBar.MakeBadgeForTabAt(CALLS_TAB_ID, colorBadge, 0);
                if (_badgeCalls != null)
                {
                    _badgeCalls.AutoShowAfterUnSelection = true;
                }

                _badgeMessages = _bottomBar.MakeBadgeForTabAt(CONVERSATION_TAB_ID, colorBadge, 0);
                if (_badgeMessages != null)
                {
                    _badgeMessages.AutoShowAfterUnSelection = true;
                }

            }
        }

        /// <summary>
        /// Swaps the visible fragment without re-creating it: the current one is hidden, the new
        /// one shown, and _currentFragment updated. A null fragment, or one that is already
        /// visible, returns early, so selecting the shown tab again does nothing.
        /// </summary>
        void ShowFragment(Android.Support.V4.App.Fragment fragment)
        {
            if (fragment == null)
            {
                return;
            }

            if (fragment.IsVisible)
            {
                return;
            }

            Android.Support.V4.App.FragmentTransaction fragmentTransaction = this.SupportFragmentManager.BeginTransaction();
            if (fragmentTransaction != null)
            {
                fragmentTransaction.Hide(_currentFragment);
                fragmentTransaction.Show(fragment);
                // The swap is recorded on the back stack, but OnBackPressed sends the task to the
                // background instead of popping it.
                fragmentTransaction.AddToBackStack(null);
                // Commits even if the activity state has already been saved, instead of throwing;
                // in that case the change may not survive a restore.
                fragmentTransaction.CommitAllowingStateLoss();
            }

            _currentFragment = fragment;
        }
        #endregion

        /// <summary>
        /// Unlike the other launchers, this intent is built with the activity as context rather
        /// than the application context; the number goes in the "Number" extra.
        /// </summary>
        void ShowNumberSettingsActivity(string number)
        {
            Intent intent = new Intent(this, typeof(NumberSettingsActivity));
            intent.PutExtra("Number", number);
            UiManager.Instance.ShowActivity(intent);
        }

        #region Event Handlers
        
        /// <summary>
        /// The Home button, showing the menu icon set during toolbar setup, opens the drawer; every
        /// other item goes to the base class.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    OpenDrawer(true);
                    return true;
                
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }

        /// <summary>
        /// Handles only a successful result with CONTACT_PICKER_RESULT. It reads the returned
        /// contact's phone number from the first row of a query on the returned URI and passes it
        /// to ContactsManager; a null intent or URI ends it early.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (resultCode == Result.Ok && requestCode == CONTACT_PICKER_RESULT)
            {
                if (data == null || data.Data == null)
                {
                    return;
                }
                Android.Net.Uri contactData = data.Data;
                // A null projection asks the provider for all columns, so both the phone number
                // and display name columns can be looked up by name.
                ICursor cursor = ContentResolver.Query(contactData, null, null, null, null);
                if (cursor != null)
                {
                    cursor.MoveToFirst();
                    int indexPhone = cursor.GetColumnIndex(ContactsContract.CommonDataKinds.Phone.Number);
                    int indexName = cursor.GetColumnIndex(Android.Provider.ContactsContract.Contacts.InterfaceConsts.DisplayName);

                    string number = cursor.GetString(indexPhone);
                    string name = cursor.GetString(indexName);
                    // The cursor is closed as soon as both values are read, before the number is
                    // handed on.
                    cursor.Close();

                    ContactsManager.Instance.OnNumberSelected(number);
                }
            }
        }
        #endregion

        #region Helper methods
        /// <summary>
        /// Opening uses the start edge; closing targets the navigation view, so it needs that view
        /// as well as the drawer layout.
        /// </summary>
        void OpenDrawer(bool open)
        {
            if (_drawerLayout != null)
            {
                if (open)
                {
                    _drawerLayout.OpenDrawer(Android.Support.V4.View.GravityCompat.Start);   
                }
                else if (_navigationView != null)
                {
                    _drawerLayout.CloseDrawer(_navigationView);
                }
            }
        }

        /// <summary>
        /// The bar writes its own state into the bundle, and InitializeBottomBar passes that bundle
        /// back to BottomBar.Attach when the activity is recreated.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            if (_bottomBar != null)
            {
                _bottomBar.OnSaveInstanceState(outState);
            }
        }
        #endregion

        /// <summary>
        /// Back moves the whole task to the background, so the activity is kept rather than
        /// finished and the fragment back stack is never popped from here.
        /// </summary>
        public override void OnBackPressed()
        {
            MoveTaskToBack(true);
        }

        /// <summary>
        /// With SingleTop launching, a new intent for this instance lands here. Replacing Intent
        /// makes the next OnResume, which follows in the lifecycle, handle this newest intent
        /// instead of the one that first started the activity.
        /// </summary>
        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            Intent = intent;
        }

        /// <summary>
        /// AppCore receives the current intent on every resume, so the launch intent is also passed
        /// again on later resumes.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();

            AppCore.Instance.HandleIntent(Intent);
        }

        #region IOnTabClickListener implementation
        /// <summary>
        /// Each tab hides the toolbar button, shows its fragment and sets the title. Calls also
        /// resets its line switcher and reloads its content, and conversations resets its line
        /// switcher. A position outside 0 to 4, such as 7, falls to the default case and shows
        /// home.
        /// </summary>
        public void OnTabSelected(int position)
        {
            switch (position)
            {
                case HOME_TAB_ID:   
                    {
                        ShowToolbarButton(false);
                        ShowFragment(_homeFragment);
                        SetToolbarTitle(GetString(Resource.String.home));
                    }
                    break;

                case DIAL_TAB_ID:   
                    {
                        ShowToolbarButton(false);
                        ShowFragment(_dialFragment);
                        SetToolbarTitle(GetString(Resource.String.dial));
                    }
                    break;

                case CALLS_TAB_ID:   
                    {
                        ShowToolbarButton(false);
                        ShowFragment(_callsFragment);
                        SetToolbarTitle(GetString(Resource.String.calls));
                        _callsFragment?.SetUpLineSwitcherDefaultState();
                        _callsFragment?.UpdateContent();
                    }
                    break;

                case CONVERSATION_TAB_ID:   
                    {
                        ShowToolbarButton(false);
                        ShowFragment(_messagesFragment);
                        SetToolbarTitle(GetString(Resource.String.messages));
                        _messagesFragment?.SetUpLineSwitcherDefaultState();
                    }
                    break;

                case VOICEMAIL_TAB_ID:   
                    {
                        ShowToolbarButton(false);
                        ShowFragment(_voicemailFragment);
                        SetToolbarTitle(GetString(Resource.String.voicemail));
                    }
                    break;

                default: 
                    {
                        ShowToolbarButton(false);
                        ShowFragment(_homeFragment);
                        SetToolbarTitle(GetString(Resource.String.home));
                    }
                    break;
            }
        }

        /// <summary>
        /// Selecting the tab that is already current does nothing here.
        /// </summary>
        public void OnTabReSelected(int position)
        {
        }
        #endregion

    }
}
