// Stand-in for namespaces the app imports without using a member (Javax.Net.Ssl, Org.Apache.Http.Conn.Scheme, Android.Telephony):
// one real type each so the usings resolve.
namespace Javax.Net.Ssl { public abstract class HttpsURLConnection : Java.Lang.Object { } }
namespace Org.Apache.Http.Conn.Scheme { public sealed class SchemeRegistry : Java.Lang.Object { } }
namespace Android.Telephony { public class PhoneNumberUtils : Java.Lang.Object { } }
namespace Java.IO { public class File : Java.Lang.Object { } }
