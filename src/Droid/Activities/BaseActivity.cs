using Android.OS;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;

namespace TelteVio.Droid.Activities
{
    /// <summary>
    /// Base of the screens with the app's toolbar: sets the subclass layout, makes its toolbar the
    /// action bar and gives access to the toolbar's title and its one button.
    /// </summary>
    public abstract class BaseActivity : AppCompatActivity
    {
        /// <summary>
        /// The layout set as content view; it includes the toolbar.
        /// </summary>
        protected abstract int LayoutResource { get; }

        public Android.Support.V7.Widget.Toolbar Toolbar { get; private set; }

        /// <summary>
        /// The title is shown in title_textView, so the action bar's own title is turned off. The
        /// Up button is on; a screen without a way back turns it off.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(LayoutResource);

            Toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            if (Toolbar != null)
            {
                SetSupportActionBar(Toolbar);
                SupportActionBar.SetDisplayShowTitleEnabled(false);
                SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            }

            ShowToolbarButton(false);
        }

        public void SetToolbarTitle(string title)
        {
            TextView titleTextView = Toolbar?.FindViewById<TextView>(Resource.Id.title_textView);
            if (titleTextView != null)
            {
                titleTextView.Text = title;
            }
        }

        public Button ToolbarButton()
        {
            return Toolbar?.FindViewById<Button>(Resource.Id.toolbar_button);
        }

        public void SetToolbarButtonText(string text)
        {
            Button button = ToolbarButton();
            if (button != null)
            {
                button.Text = text;
            }
        }

        public void ShowToolbarButton(bool show)
        {
            Button button = ToolbarButton();
            if (button != null)
            {
                button.Visibility = show ? ViewStates.Visible : ViewStates.Gone;
            }
        }
    }
}
