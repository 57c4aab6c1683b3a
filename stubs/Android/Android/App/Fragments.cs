// Stand-in for Android.App's fragments: Fragment, DialogFragment, FragmentManager and FragmentTransaction (committed on the UI thread).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public partial class Fragment : Java.Lang.Object
    {
        internal FragmentManager.State HostState;
        internal int ContainerId;
        internal bool Removing;
        public Fragment() { }
        public Activity Activity { get; internal set; }
        public Context Context => Activity;
        public View View { get; internal set; }
        public string Tag { get; internal set; }
        public int Id => ContainerId;
        public bool IsAdded => Activity != null && !Removing;
        public bool IsVisible => IsAdded && View != null && View.IsShown;
        public Resources Resources => (Activity ?? throw new Java.Lang.IllegalStateException("Fragment " + GetType().Name + " not attached to Activity")).Resources;
        public FragmentManager FragmentManager => Activity?.FragmentManager;
        public string GetString(int resId) => Resources.GetString(resId);
        public virtual void OnAttach(Activity activity) { }
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
        public virtual void OnActivityCreated(Bundle savedInstanceState) { }
        public virtual void OnViewStateRestored(Bundle savedInstanceState) { }
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnStop() { }
        public virtual void OnDestroyView() { }
        public virtual void OnDestroy() { }
        public virtual void OnDetach() { }
        internal virtual void HostCreateView(ViewGroup container)
        {
            View = OnCreateView(new LayoutInflater(Activity), container, null);
            if (View != null) { container?.AddView(View); OnViewCreated(View, null); }
        }
        internal virtual void HostStart() => OnStart();
        internal virtual void HostStop() => OnStop();
        internal virtual void HostDestroyView() { OnDestroyView(); (View?.Parent as ViewGroup)?.RemoveView(View); View = null; }
    }


    public partial class DialogFragment : Fragment
    {
        public Dialog Dialog { get; private set; }
        public bool Cancelable { get; set; } = true;
        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity);
        public void Show(FragmentTransaction transaction, string tag) { transaction.Add(this, tag); transaction.Commit(); }
        public virtual void Dismiss()
        {
            Dialog?.Dismiss();
            if (IsAdded) { var ft = FragmentManager.BeginTransaction(); ft.Remove(this); ft.Commit(); }
        }
        internal override void HostCreateView(ViewGroup container)
        {
            Dialog = OnCreateDialog(null);
            Dialog.SetCancelable(Cancelable);
            Dialog.DismissEvent += (s, e) => { if (IsAdded && !Removing) Dismiss(); };
            View = OnCreateView(new LayoutInflater(Activity), null, null);
            if (View != null) { Dialog.SetContentView(View); OnViewCreated(View, null); }
        }
        internal override void HostStart() { OnStart(); Dialog?.Show(); }
        internal override void HostStop() { Dialog?.Hide(); OnStop(); }
        internal override void HostDestroyView() { OnDestroyView(); if (Dialog != null && Dialog.IsShowing) Dialog.Dismiss(); View = null; }
    }

    public partial class FragmentManager : Java.Lang.Object
    {
        internal enum State { None, Created, Started, Resumed }
        readonly Activity activity;
        internal readonly List<Fragment> Active = new List<Fragment>();
        State state;
        internal FragmentManager(Activity a) { activity = a; }
        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);
        public Fragment FindFragmentById(int id) => Active.LastOrDefault(f => f.ContainerId == id);

        internal void Schedule(FragmentTransaction t)
        {
            Host.Host.Loop.Post(t.Run, 0, null);
        }

        internal void DispatchState(State s)
        {
            state = s;
            foreach (var f in Active.ToList()) MoveTo(f, s);
        }

        internal void AddFragment(Fragment f, int containerId, string tag)
        {
            if (Active.Contains(f)) throw new Java.Lang.IllegalStateException("Fragment already added: " + f.GetType().Name);
            f.ContainerId = containerId; f.Tag = tag ?? f.Tag; f.Removing = false;
            Active.Add(f);
            MoveTo(f, state);
        }

        internal void RemoveFragment(Fragment f)
        {
            if (!Active.Contains(f)) return;
            f.Removing = true;
            MoveTo(f, State.None);
            Active.Remove(f);
        }

        void MoveTo(Fragment f, State target)
        {
            if (f.HostState < State.Created && target >= State.Created)
            {
                f.Activity = activity;
                f.OnAttach(activity);
                // Every lifecycle callback here gets a null savedInstanceState, so nothing is ever
                // restored; Android passes the saved Bundle when it re-creates a fragment.
                f.OnCreate(null);
                ViewGroup container = null;
                if (f.ContainerId != 0)
                {
                    container = activity.FindViewById(f.ContainerId) as ViewGroup;
                    // This throws .NET's ArgumentException, whereas Android throws Java's
                    // IllegalArgumentException with a similar message.
                    if (container == null) throw new ArgumentException("No view found for id 0x" + f.ContainerId.ToString("x") + " for fragment " + f.GetType().Name);
                }
                f.HostCreateView(container);
                f.OnActivityCreated(null);
                f.OnViewStateRestored(null);
                f.HostState = State.Created;
            }
            if (f.HostState < State.Started && target >= State.Started) { f.HostStart(); f.HostState = State.Started; }
            if (f.HostState < State.Resumed && target >= State.Resumed) { f.OnResume(); f.HostState = State.Resumed; }
            if (f.HostState == State.Resumed && target < State.Resumed) { f.OnPause(); f.HostState = State.Started; }
            if (f.HostState == State.Started && target < State.Started) { f.HostStop(); f.HostState = State.Created; }
            if (f.HostState == State.Created && target < State.Created)
            {
                f.HostDestroyView(); f.OnDestroy(); f.OnDetach();
                f.HostState = State.None; f.Activity = null;
            }
        }
    }

    public partial class FragmentTransaction : Java.Lang.Object
    {
        readonly FragmentManager manager;
        readonly List<Action> ops = new List<Action>();
        bool committed;
        internal FragmentTransaction(FragmentManager m) { manager = m; }
        public bool IsEmpty => ops.Count == 0;
        FragmentTransaction Op(Action a) { ops.Add(a); return this; }
        public FragmentTransaction Add(int containerViewId, Fragment fragment) => Add(containerViewId, fragment, null);
        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) => Op(() => manager.AddFragment(fragment, containerViewId, tag));
        public FragmentTransaction Add(Fragment fragment, string tag) => Add(0, fragment, tag);
        public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Replace(containerViewId, fragment, null);
        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) => Op(() =>
        {
            foreach (var f in manager.Active.Where(f => f.ContainerId == containerViewId && f != fragment).ToList()) manager.RemoveFragment(f);
            if (!manager.Active.Contains(fragment)) manager.AddFragment(fragment, containerViewId, tag);
        });
        public FragmentTransaction Remove(Fragment fragment) => Op(() => manager.RemoveFragment(fragment));
        /// <summary>
        /// Commit always returns 0 and never checks whether state was already saved. Android
        /// returns the back stack entry id, or a negative number if nothing was added to the back
        /// stack, and throws IllegalStateException after onSaveInstanceState.
        /// </summary>
        public int Commit()
        {
            if (committed) throw new Java.Lang.IllegalStateException("commit already called");
            committed = true;
            manager.Schedule(this);
            return 0;
        }
        internal void Run() { foreach (var op in ops) op(); }
    }
}
