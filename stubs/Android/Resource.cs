// Stand-in for the AppCompat library's resource class (the app imports Android.Support.V7.AppCompat but uses no member).
namespace Android.Support.V7.AppCompat
{
    public sealed partial class Resource { }
}
