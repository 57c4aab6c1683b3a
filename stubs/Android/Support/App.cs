// Stand-in for Xamarin.Android.Support.Fragment (Android.Support.V4.App): FragmentActivity, Fragment and the manager the pager adapter uses.
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.Support.V4.App
{
    using View = global::Android.Views.View;

    public class FragmentActivity : global::Android.App.Activity
    {
        FragmentManager manager;
        public FragmentManager SupportFragmentManager => manager ??= new FragmentManager(this);
    }

    public class Fragment : Java.Lang.Object
    {
        public Fragment() { }
        public Fragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public FragmentActivity Activity { get; private set; }
        public View View { get; private set; }
        public string GetString(int resId) => Activity.GetString(resId);
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

        // Attaches the fragment to the activity and creates its view in the container, once.
        internal View CreateView(FragmentActivity activity, ViewGroup container)
        {
            if (View != null) return View;
            Activity = activity;
            return View = OnCreateView(activity.LayoutInflater, container, null);
        }
    }

    public class DialogFragment : Fragment { }

    public class FragmentManager : Java.Lang.Object
    {
        internal readonly FragmentActivity Activity;
        internal FragmentManager(FragmentActivity activity) { Activity = activity; }
    }

    // Keeps every fragment it was given; the pager shows the current one's view.
    public abstract class FragmentPagerAdapter : global::Android.Support.V4.View.PagerAdapter
    {
        readonly FragmentManager manager;
        protected FragmentPagerAdapter(FragmentManager fm) { manager = fm; }
        public abstract Fragment GetItem(int position);
        internal override View PageView(ViewGroup container, int position) => GetItem(position).CreateView(manager.Activity, container);
    }
}
