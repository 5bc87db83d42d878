// Stand-in for Android.Net.Uri: an immutable string with the parts content and asset URIs need.
namespace Android.Net
{
    public abstract class Uri : Java.Lang.Object
    {
        public static Uri Parse(string uriString) => new StringUri(uriString);
        public static Uri WithAppendedPath(Uri baseUri, string pathSegment) => Parse(baseUri.ToString().TrimEnd('/') + "/" + pathSegment);
        public abstract string Scheme { get; }
        public abstract string LastPathSegment { get; }

        sealed class StringUri : Uri
        {
            readonly string _value;
            public StringUri(string value) { _value = value; }
            public override string Scheme => _value.Contains(':') ? _value.Substring(0, _value.IndexOf(':')) : null;
            public override string LastPathSegment => _value.TrimEnd('/').Substring(_value.TrimEnd('/').LastIndexOf('/') + 1);
            public override string ToString() => _value;
            public override bool Equals(object obj) => obj is StringUri u && u._value == _value;
            public override int GetHashCode() => _value.GetHashCode();
        }
    }
}
