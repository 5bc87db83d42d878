/*
 * Acts as the launcher screen: on each resume it waits five seconds on a background task, then
 * opens the next screen. The next screen is LoginActivity if SettingsManager records a successful
 * first login, and WelcomeActivity otherwise. NoHistory keeps the splash off the back stack, and
 * the back key is ignored while it shows.
 */
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Util;
using Android.Support.V7.App;
using TelteVio.Common;

namespace TelteVio.Droid.Activities
{
    [Activity(MainLauncher = true, Icon="@mipmap/icon", Theme="@style/CustomTheme.Splash", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, NoHistory = true)]
    public class SplashActivity : AppCompatActivity
    {
        static readonly string TAG = "X:" + typeof(SplashActivity).Name;

        public override void OnCreate(Bundle savedInstanceState, PersistableBundle persistentState)
        {
            base.OnCreate(savedInstanceState, persistentState);

            Log.Debug(TAG, "SplashActivity.OnCreate");
        }

        /// <summary>
        /// The wait starts over each time the activity resumes.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();

            // The work waits out the delay, so the splash screen shows for 5 s.
            Task startupWork = new Task(() => {
                    Log.Debug(TAG, "Performing some startup work that takes a bit of time.");
                    Task.Delay(5000).Wait();
                    Log.Debug(TAG, "Working in the background - important stuff.");
                });

            // The continuation is scheduled on the synchronization context captured here on the UI
            // thread, so ShowActivity runs on the UI thread once the background delay ends.
            startupWork.ContinueWith(t => {
                    Log.Debug(TAG, "Work is finished - start LoginActivity.");
                    ShowActivity();
                }, TaskScheduler.FromCurrentSynchronizationContext());

            startupWork.Start();
        }

        void ShowActivity()
        {
            // For example, once a first login has succeeded, every later launch goes straight to
            // LoginActivity instead of the welcome screen.
            bool firstLoginSucceeded = SettingsManager.IsFirstLoginSuccess();

            Intent intent = null;
            if (firstLoginSucceeded)
            {
                intent = new Intent(Application.Context, typeof(LoginActivity));
            }
            else
            {
                intent = new Intent(Application.Context, typeof(WelcomeActivity));
            }
            UiManager.Instance.ShowActivity(intent);
        }

        /// <summary>
        /// This empty override makes back do nothing while the splash is waiting.
        /// </summary>
        public override void OnBackPressed() { }
    }
}
