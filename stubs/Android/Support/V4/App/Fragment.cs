// Stand-in for Android.Support.V4.App.Fragment: a plain object whose lifecycle its FragmentManager drives on the UI thread.
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.Support.V4.App
{
    public class Fragment : Java.Lang.Object
    {
        internal FragmentManager Manager;
        internal int State;
        internal int ContainerId;
        internal string TagName;
        internal bool Added, Hidden, Detached;

        public Fragment() { }

        public FragmentActivity Activity => Manager?.Host;
        public Context Context => Manager?.Host;
        public Android.Views.View View { get; internal set; }
        public FragmentManager FragmentManager => Manager;
        public bool IsVisible => Added && !Hidden && View != null && View.Visibility == ViewStates.Visible;
        public string GetString(int resId) => Context.GetString(resId);

        /// <summary>
        /// Only these callbacks are called in this stub; Android also calls OnAttach,
        /// OnActivityCreated, OnStart, OnPause, OnStop and OnDetach.
        /// </summary>
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnResume() { }
        public virtual void OnDestroyView() { }
        public virtual void OnDestroy() { }
    }
}
