// Stand-in for Android.Webkit.WebView: keeps the URL it is asked to load and its settings; renders nothing.
using System.Collections.Generic;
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

        public void LoadUrl(string url) => Url = url;

        public override string HostText => Url;

        protected internal override IEnumerable<string> HostState()
        {
            if (Settings.JavaScriptEnabled) yield return "javascript";
            foreach (var s in base.HostState()) yield return s;
        }
    }
}
