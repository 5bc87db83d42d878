// Stand-in for Android.Util.IAttributeSet: the attributes of one layout XML element, as the inflater passes them
// to a view's (Context, IAttributeSet) constructor.
using System.Linq;
using System.Xml.Linq;

namespace Android.Util
{
    public interface IAttributeSet
    {
        int AttributeCount { get; }
        string GetAttributeName(int index);
        string GetAttributeValue(int index);
        string GetAttributeValue(string namespaceURI, string name);
    }

    sealed class XmlAttributeSet : Java.Lang.Object, IAttributeSet
    {
        internal const string AndroidNs = "http://schemas.android.com/apk/res/android";
        readonly XAttribute[] _attrs;

        public XmlAttributeSet(XElement element) { _attrs = element.Attributes().Where(a => !a.IsNamespaceDeclaration).ToArray(); }

        public int AttributeCount => _attrs.Length;
        public string GetAttributeName(int index) => _attrs[index].Name.LocalName;
        public string GetAttributeValue(int index) => _attrs[index].Value;
        public string GetAttributeValue(string namespaceURI, string name) =>
            _attrs.FirstOrDefault(a => a.Name.LocalName == name && (namespaceURI == null || a.Name.NamespaceName == namespaceURI))?.Value;

        /// <summary>An android: attribute, "@string/x" resolved to its text.</summary>
        internal string AndroidAttr(string name) => Host.AppResources.Resolve(GetAttributeValue(AndroidNs, name));
    }
}
