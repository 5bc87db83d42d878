// Stand-in for Android.Support.V4.App.FragmentPagerAdapter: each page is a fragment added to the pager (by its id)
// through the given FragmentManager, tagged "android:switcher:<pager id>:<position>" as on Android.
using System;
using Android.Runtime;
using Android.Views;

namespace Android.Support.V4.App
{
    public abstract class FragmentPagerAdapter : Android.Support.V4.View.PagerAdapter
    {
        readonly FragmentManager _manager;
        FragmentTransaction _transaction;

        /// <summary>
        /// Keeps no manager in this stub, so this adapter cannot instantiate or destroy pages; in
        /// Mono.Android this constructor binds an existing Java adapter.
        /// </summary>
        protected FragmentPagerAdapter(IntPtr javaReference, JniHandleOwnership transfer) { }
        public FragmentPagerAdapter(FragmentManager fm) { _manager = fm; }

        public abstract Fragment GetItem(int position);
        public virtual long GetItemId(int position) => position;

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            _transaction ??= _manager.BeginTransaction();
            string name = "android:switcher:" + container.Id + ":" + GetItemId(position);
            var fragment = _manager.FindFragmentByTag(name);
            if (fragment != null) _transaction.Attach(fragment);
            else _transaction.Add(container.Id, fragment = GetItem(position), name);
            return fragment;
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            _transaction ??= _manager.BeginTransaction();
            _transaction.Detach((Fragment)@object);
        }

        public override void FinishUpdate(ViewGroup container)
        {
            if (_transaction == null) return;
            var t = _transaction;
            _transaction = null;
            t.CommitNowAllowingStateLoss();
        }

        public override bool IsViewFromObject(Android.Views.View view, Java.Lang.Object @object) => ((Fragment)@object).View == view;
    }
}
