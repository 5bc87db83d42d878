using Android.App;
using Android.Content;

namespace TelteVio.Droid.Controls
{
    /// <summary>
    /// Progress dialog that Back does not close; the code that showed it hides it.
    /// </summary>
    public class CustomProgressDialog : ProgressDialog
    {
        public CustomProgressDialog(Context context, int theme) : base(context, theme)
        {
        }

        public override void OnBackPressed()
        {
        }
    }
}
