// Stand-in for Android.Provider.ContactsContract: the URIs and column names of the contacts provider the app queries.
namespace Android.Provider
{
    public static class ContactsContract
    {
        public static class Contacts
        {
            public static readonly Android.Net.Uri ContentUri = Android.Net.Uri.Parse("content://com.android.contacts/contacts");

            public static class InterfaceConsts
            {
                public const string DisplayName = "display_name";
                public const string PhotoId = "photo_id";
            }

            public static class Photo
            {
                public const string ContentDirectory = "photo";
            }
        }

        public static class CommonDataKinds
        {
            public static class Phone
            {
                public static readonly Android.Net.Uri ContentUri = Android.Net.Uri.Parse("content://com.android.contacts/data/phones");
                public const string Number = "data1";

                public static class InterfaceConsts
                {
                    public const string ContactId = "contact_id";
                }
            }
        }
    }
}
