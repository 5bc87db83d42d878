// Stand-in for Android.Content.Res.Resources: only its NotFoundException (what a lookup of an unknown resource id throws).
namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        public class NotFoundException : Java.Lang.Exception
        {
            public NotFoundException(string message) : base(message) { }
        }
    }
}
