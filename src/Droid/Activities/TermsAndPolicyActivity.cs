/*
 * Displays the bundled terms and privacy policy page in a WebView, under a toolbar with an up
 * arrow. Up and back both close the screen.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Webkit;

namespace TelteVio.Droid.Activities
{
    [Activity(Icon = "@mipmap/icon", Theme = "@style/CustomTheme.Main", ScreenOrientation = ScreenOrientation.Portrait)]
    public class TermsAndPolicyActivity : BaseActivity
    {
        protected override int LayoutResource
        {
            get { return Resource.Layout.terms_and_policy_layout; }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SetToolbarTitle(GetString(Resource.String.terms_and_policy_title));

            WebView termsPolicyWebView = (WebView)FindViewById(Resource.Id.terms_and_policy_web_view);

            if (termsPolicyWebView != null)
            {
                // The page is read from the app's packaged assets folder, so it shows without a
                // network connection.
                termsPolicyWebView.LoadUrl("file:///android_asset/terms_and_policy.html");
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
