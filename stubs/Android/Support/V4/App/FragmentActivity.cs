// Stand-in for Android.Support.V4.App.FragmentActivity: an activity hosting support fragments; its lifecycle drives theirs.
namespace Android.Support.V4.App
{
    public class FragmentActivity : Android.App.Activity
    {
        FragmentManager _fragments;

        public FragmentManager SupportFragmentManager => _fragments ??= new FragmentManager(this);

        public override void OnBackPressed()
        {
            if (!SupportFragmentManager.PopBackStackImmediate()) base.OnBackPressed();
        }

        internal override void PerformCreate() { base.PerformCreate(); SupportFragmentManager.MoveTo(FragmentManager.Created); }
        internal override void PerformStart()
        {
            SupportFragmentManager.StateSaved = false;
            SupportFragmentManager.ExecutePendingTransactions();
            SupportFragmentManager.MoveTo(FragmentManager.ActivityCreated);
            base.PerformStart();
            SupportFragmentManager.MoveTo(FragmentManager.Started);
        }
        internal override void PerformResume()
        {
            SupportFragmentManager.StateSaved = false;
            base.PerformResume();
            SupportFragmentManager.ExecutePendingTransactions();
            SupportFragmentManager.MoveTo(FragmentManager.Resumed);
        }
        internal override void PerformPause() { SupportFragmentManager.MoveTo(FragmentManager.Started); base.PerformPause(); }
        /// <summary>
        /// Only marks the state as saved: no fragment state goes into the bundle in this stub,
        /// unlike Android, which saves the fragments so they return after the activity is
        /// recreated.
        /// </summary>
        internal override void PerformSaveInstanceState() { base.PerformSaveInstanceState(); SupportFragmentManager.StateSaved = true; }
        internal override void PerformStop() { SupportFragmentManager.MoveTo(FragmentManager.ActivityCreated); base.PerformStop(); }
        internal override void PerformDestroy() { SupportFragmentManager.MoveTo(FragmentManager.Initializing); base.PerformDestroy(); }
    }
}
