namespace TelteVio.Droid.SMS
{
    /// <summary>
    /// One row of a conversation: Kind 0 is a date header, 1 an incoming message and 2 a message
    /// from the user's own line.
    /// </summary>
    public class OneComment
    {
        public int Kind { get; private set; }

        public string Comment { get; private set; }

        public OneComment(int kind, string comment)
        {
            Kind = kind;
            Comment = comment;
        }
    }
}
