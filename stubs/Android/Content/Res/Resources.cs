// Stand-in for Android.Content.Res.Resources: strings and colours of the app's Resources/values (see Android.Host.AppResources).
namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        internal static readonly Resources Instance = new Resources();
        public string GetString(int id) => Android.Host.AppResources.GetString(id);
        public int GetColor(int id) => Android.Host.AppResources.GetColor(id);

        public class NotFoundException : Java.Lang.Exception
        {
            public NotFoundException(string message) : base(message) { }
        }
    }
}
