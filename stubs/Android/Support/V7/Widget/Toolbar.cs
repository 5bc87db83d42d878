// Stand-in for Android.Support.V7.Widget.Toolbar: a view group with a title (the activity's action bar writes it).
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Support.V7.Widget
{
    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context) : base(context) { }
        public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public string Title { get; set; }

        public override string HostText => string.IsNullOrEmpty(Title) ? null : Title;
    }
}
