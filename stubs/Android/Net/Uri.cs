// Stand-in for Android.Net.Uri: an immutable string (content and asset URIs).
namespace Android.Net
{
    public abstract class Uri : Java.Lang.Object
    {
        /// <summary>
        /// A null string is kept in this stub, unlike Android, where Uri.parse throws
        /// NullPointerException.
        /// </summary>
        public static Uri Parse(string uriString) => new StringUri(uriString);
        public static Uri WithAppendedPath(Uri baseUri, string pathSegment) => Parse(baseUri.ToString().TrimEnd('/') + "/" + pathSegment);

        sealed class StringUri : Uri
        {
            readonly string _value;
            public StringUri(string value) { _value = value; }
            public override string ToString() => _value;
            public override bool Equals(object obj) => obj is StringUri u && u._value == _value;
            public override int GetHashCode() => _value.GetHashCode();
        }
    }
}
