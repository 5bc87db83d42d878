// Stand-in for Android.Webkit.WebView: keeps the URL it is asked to load and its settings; renders nothing, but names the
// page an app asset URL loads (its <title>), or tells that the page is not available.
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Util;

namespace Android.Webkit
{
    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
    }

    public class WebView : Android.Views.ViewGroup
    {
        public WebView(Context context) : base(context) { }
        public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public string Url { get; private set; }
        public WebSettings Settings { get; } = new WebSettings();

        public void LoadUrl(string url)
        {
            Url = url;
            const string assets = "file:///android_asset/";
            var file = url.StartsWith(assets) ? Path.Combine(Android.Host.AppResources.Root, "Assets", url.Substring(assets.Length)) : null;
            _page = file == null ? null : File.Exists(file)
                ? "page \"" + Regex.Match(File.ReadAllText(file), "<title>(.*?)</title>", RegexOptions.Singleline).Groups[1].Value + "\""
                : "page not available";
        }

        string _page;

        public override string HostText => Url;

        protected internal override IEnumerable<string> HostState()
        {
            if (_page != null) yield return _page;
            if (Settings.JavaScriptEnabled) yield return "javascript";
            foreach (var s in base.HostState()) yield return s;
        }
    }
}
