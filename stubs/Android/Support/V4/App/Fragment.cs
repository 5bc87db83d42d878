// Stand-in for Android.Support.V4.App.Fragment: a plain object whose lifecycle its FragmentManager drives on the UI thread.
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.Support.V4.App
{
    public class Fragment : Java.Lang.Object
    {
        internal FragmentManager Manager;
        internal int State;
        internal int ContainerId;
        internal string TagName;
        internal bool Added, Hidden, Detached, Removing;
        FragmentManager _children;

        public Fragment() { }

        public FragmentActivity Activity => Manager?.Host;
        public Context Context => Manager?.Host;
        public Android.Views.View View { get; internal set; }
        public FragmentManager FragmentManager => Manager;
        public FragmentManager ChildFragmentManager => _children ??= new FragmentManager(Manager?.Host, this);
        public Fragment ParentFragment => Manager?.Parent;
        public Bundle Arguments { get; set; }
        public string Tag => TagName;
        public int Id => ContainerId;
        public bool IsAdded => Manager != null && Added;
        public bool IsHidden => Hidden;
        public bool IsDetached => Detached;
        public bool IsRemoving => Removing;
        public bool IsResumed => State == FragmentManager.Resumed;
        public bool IsVisible => IsAdded && !Hidden && View != null && View.Visibility == ViewStates.Visible;
        public bool RetainInstance { get; set; }
        public virtual bool UserVisibleHint { get; set; } = true;
        public Android.Content.Res.Resources Resources => Context.Resources;
        public LayoutInflater LayoutInflater => LayoutInflater.From(Context);
        public string GetString(int resId) => Context.GetString(resId);
        public void SetHasOptionsMenu(bool hasMenu) { }
        public void StartActivity(Intent intent) => Activity.StartActivity(intent);
        public void StartActivityForResult(Intent intent, int requestCode) => Activity.StartActivityForResult(intent, requestCode);

        internal FragmentManager ChildManagerOrNull => _children;

        public virtual void OnAttach(Context context) { }
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnViewCreated(Android.Views.View view, Bundle savedInstanceState) { }
        public virtual void OnActivityCreated(Bundle savedInstanceState) { }
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnStop() { }
        public virtual void OnDestroyView() { }
        public virtual void OnDestroy() { }
        public virtual void OnDetach() { }
        public virtual void OnHiddenChanged(bool hidden) { }
        public virtual void OnSaveInstanceState(Bundle outState) { }
        public virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) { }
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
    }
}
