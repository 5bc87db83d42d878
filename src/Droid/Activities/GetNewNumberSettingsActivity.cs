/*
 * Shows the number passed in the "Number" intent extra as the toolbar title, with a button that
 * closes the screen. Up and back also just close it.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace TelteVio.Droid.Activities
{
    [Activity(Icon = "@mipmap/icon", Theme = "@style/CustomTheme.Main", ScreenOrientation = ScreenOrientation.Portrait)]
    public class GetNewNumberSettingsActivity : BaseActivity
    {
        //controls
        Button _getThisNumberButton;

        //private members
        string _number;

        #region lifecycle

        protected override int LayoutResource
        {
            get { return Resource.Layout.get_new_number_settings; }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            // A missing extra leaves the title empty.
            _number = this.Intent?.GetStringExtra("Number") ?? "";

            SetToolbarTitle(_number);
            InitializeControls();
        }

        #endregion

        #region controls

        void InitializeControls()
        {
            _getThisNumberButton = (Button)FindViewById(Resource.Id.get_new_number_settings_button);
            handleControls();
        }

        void handleControls()
        {
            if (_getThisNumberButton != null)
            {
                // Clicking only finishes this activity.
                _getThisNumberButton.Click += (object a, System.EventArgs c) =>
                {
                    Finish();
                };
            }
        }

        #endregion

        #region back

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int id = item.ItemId;

            //back button of the toolbar is pressed
            if (id == Android.Resource.Id.Home)
            {
                Finish();
                return true;
            }

            return base.OnOptionsItemSelected(item);

        }

        public override void OnBackPressed()
        {
            Finish();
        }

        #endregion
    }
}
