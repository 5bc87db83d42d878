/*
 * Displays the bundled help page in a WebView, under a toolbar with an up arrow. Up and back both
 * close the screen.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Webkit;

namespace TelteVio.Droid.Activities
{
    [Activity(Icon = "@mipmap/icon", Theme = "@style/CustomTheme.Main", ScreenOrientation = ScreenOrientation.Portrait)]
    public class HelpCenterActivity : BaseActivity
    {
        protected override int LayoutResource
        {
            get { return Resource.Layout.help_center_layout; }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SetToolbarTitle(GetString(Resource.String.help_center_title));

            WebView helpCenterWebView = (WebView)FindViewById (Resource.Id.help_center_web_view);

            if (helpCenterWebView != null)
            {
                helpCenterWebView.LoadUrl("file:///android_asset/help_center.html");
            }
        }

        #region back

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int id = item.ItemId;

            //back button of the toolbar is pressed
            if (id == Android.Resource.Id.Home)
            {
                this.Finish();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        public override void OnBackPressed()
        {
            // Closes without calling the base implementation.
            Finish();
        }

        #endregion
    }
}
