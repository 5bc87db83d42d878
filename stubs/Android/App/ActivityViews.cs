// Stand-in for the view side of Android.App.Activity: its content view (inflated by the views' LayoutInflater) and lookups.
using Android.Views;

namespace Android.App
{
    public partial class Activity
    {
        View _content;

        /// <summary>The activity's content view (what SetContentView set), or null.</summary>
        internal View ContentView => _content;

        public void SetContentView(int layoutResID) => _content = LayoutInflater.From(this).Inflate(layoutResID, null);
        public T FindViewById<T>(int id) where T : View => _content?.FindViewById<T>(id);
        public View FindViewById(int id) => _content?.FindViewById(id);
    }
}
