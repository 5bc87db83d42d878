// Stand-in for Android.Support.V4.Content.ContextCompat: colours from the app's Resources/values.
namespace Android.Support.V4.Content
{
    public static class ContextCompat
    {
        public static int GetColor(Android.Content.Context context, int id) => Android.Host.AppResources.GetColor(id);
    }
}
