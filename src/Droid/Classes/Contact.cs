using System.Collections.Generic;

namespace TelteVio.Droid.Classes
{
    /// <summary>
    /// A contact from the device's address book with its phone numbers.
    /// </summary>
    public class Contact
    {
        /// <summary>
        /// The contact's id in ContactsContract, which the photo URI is built from.
        /// </summary>
        public long Id { get; set; }

        public string DisplayName { get; set; }

        /// <summary>
        /// Null when the contact has no photo.
        /// </summary>
        public long? PhotoId { get; set; }

        public List<string> Numbers { get; set; } = new List<string>();
    }
}
