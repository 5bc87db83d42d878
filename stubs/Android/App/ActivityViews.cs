// Stand-in for the view side of Android.App.Activity: its content view (inflated by the views' LayoutInflater), lookups, inflaters.
using Android.Views;

namespace Android.App
{
    public partial class Activity
    {
        View _content;

        /// <summary>The activity's content view (what SetContentView set), or null.</summary>
        internal View ContentView => _content;

        public virtual void SetContentView(int layoutResID) => SetContentView(LayoutInflater.Inflate(layoutResID, null));
        public virtual void SetContentView(View view) => _content = view;
        public View FindViewById(int id) => _content?.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => _content?.FindViewById<T>(id);
        public LayoutInflater LayoutInflater => LayoutInflater.From(this);
        public virtual MenuInflater MenuInflater => new MenuInflater(this);
        public virtual void InvalidateOptionsMenu() { }
    }
}
