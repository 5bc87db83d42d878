// Stand-in for the framework's Android.Resource ids that the app names (android.R.id.home, android.R.layout.simple_list_item_1).
namespace Android
{
    public sealed partial class Resource
    {
        public sealed partial class Id
        {
            public const int Home = 16908332;
            public const int Text1 = 16908308;
        }

        public sealed partial class Layout
        {
            public const int SimpleListItem1 = 17367043;
        }
    }
}
