/*
 * Shows the account screen inside the shared BaseActivity frame, with an up arrow and a localized
 * title in the toolbar. Both the up arrow and the system back key finish the activity, which
 * returns the user to whatever screen opened it.
 */
using Android.App;
using Android.Widget;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Support.V7.App;
using Android.Support.V7.AppCompat;
using TelteVio.Common;
using System;
using Android.Views;
using TelteVio.Droid.Classes;

namespace TelteVio.Droid.Activities
{
    [Activity(Icon = "@mipmap/icon", Theme = "@style/CustomTheme.Main", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class AccountInformationActivity : BaseActivity
    {
        /// <summary>
        /// This override gives the shared BaseActivity the layout for this screen.
        /// </summary>
        protected override int LayoutResource
        {
            get
            {
                return Resource.Layout.activity_account_information;
            }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SetToolbarTitle(GetString(Resource.String.account));
        }

        // toolbar back arrow button response
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int id = item.ItemId;
            // Android.Resource.Id.Home is the id the action bar gives the up arrow enabled in
            // OnCreate. Any other item falls through to the base handler.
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
    }
}
