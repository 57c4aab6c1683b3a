// Stand-in for Android.App.Activity and the system's activity manager: the back stack, lifecycle, options menu and managed dialogs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public partial class Activity : ContextThemeWrapper
    {
        internal bool Created, Resumed, Started, Destroyed, finishing;
        internal HostMenu HostMenu;
        ActionBar actionBar; Window window; FragmentManager fragments;
        readonly Dictionary<int, Dialog> managedDialogs = new Dictionary<int, Dialog>();

        public Activity() { }
        public Activity(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { }
        public Intent Intent { get; set; }
        public override Context ApplicationContext => Host.Host.Application;
        public ActionBar ActionBar => actionBar ??= new ActionBar(this);
        public Window Window => window ??= new Window(this);
        public IWindowManager WindowManager => new WindowManagerImpl();
        public FragmentManager FragmentManager => fragments ??= new FragmentManager(this);
        public LayoutInflater LayoutInflater => new LayoutInflater(this);
        public MenuInflater MenuInflater => new MenuInflater(this);

        protected virtual void OnCreate(Bundle savedInstanceState) => Created = true;
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPostResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        public virtual void OnConfigurationChanged(Configuration newConfig) { }
        public virtual void OnBackPressed() => Finish();
        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        internal void OnMenuItemSelectedHost(IMenuItem item) => OnOptionsItemSelected(item);
        [Obsolete("deprecated")] protected virtual Dialog OnCreateDialog(int id) => null;
        [Obsolete("deprecated")] protected virtual void OnPrepareDialog(int id, Dialog dialog) { }

        public void SetContentView(int layoutResID) { Window.Content.RemoveAllViews(); LayoutInflater.Inflate(layoutResID, Window.Content, true); }
        public void SetContentView(View view) { Window.Content.RemoveAllViews(); Window.Content.AddView(view); }
        public View FindViewById(int id) => Window.DecorView.FindViewById(id) ?? HostMenu?.FindActionView(id);
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
        public void RunOnUiThread(Action action)
        {
            if (Host.Host.Loop.IsUiThread) action(); else Host.Host.Loop.Post(action, 0, null);
        }
        public virtual void Finish() => ActivityManager.Finish(this);
        public void InvalidateOptionsMenu() => Host.Host.Loop.Post(() => { if (!Destroyed) CreateMenu(); }, 0, null);

        internal void CreateMenu()
        {
            var m = new HostMenu(this);
            HostMenu = OnCreateOptionsMenu(m) ? m : null;
        }

        [Obsolete("deprecated")]
        public void ShowDialog(int id)
        {
            if (!managedDialogs.TryGetValue(id, out var d))
            {
                d = OnCreateDialog(id);
                if (d == null) throw new ArgumentException("Activity#onCreateDialog did not create a dialog for id " + id);
                managedDialogs[id] = d;
            }
            OnPrepareDialog(id, d);
            d.Show();
        }
        [Obsolete("deprecated")]
        public void DismissDialog(int id)
        {
            if (!managedDialogs.TryGetValue(id, out var d)) throw new ArgumentException("no dialog with id " + id + " was ever shown via Activity#showDialog");
            d.Dismiss();
        }

        internal void PerformCreate(Bundle b) { OnCreate(b); if (!Created) throw new InvalidOperationException(GetType().Name + " did not call through to base.OnCreate()"); FragmentManager.DispatchState(FragmentManager.State.Created); }
        internal void PerformStart() { OnStart(); Started = true; FragmentManager.DispatchState(FragmentManager.State.Started); }
        internal void PerformResume() { OnResume(); Resumed = true; FragmentManager.DispatchState(FragmentManager.State.Resumed); OnPostResume(); }
        internal void PerformPause() { if (!Resumed) return; FragmentManager.DispatchState(FragmentManager.State.Started); OnPause(); Resumed = false; }
        internal void PerformStop() { if (!Started) return; FragmentManager.DispatchState(FragmentManager.State.Created); OnStop(); Started = false; }
        internal void PerformDestroy()
        {
            if (Destroyed) return;
            PerformPause(); PerformStop();
            FragmentManager.DispatchState(FragmentManager.State.None);
            OnDestroy(); Destroyed = true;
            foreach (var d in Dialog.Open.Where(d => d.OwnerActivity == this).ToList()) d.Dismiss();
            foreach (var p in Widget.PopupWindow.Shown.Where(p => p.Owner == this).ToList()) p.Dismiss();
        }
    }

    // The system side: the back stack of activities, started by intents and finished on the UI thread.
    internal static class ActivityManager
    {
        static readonly List<Activity> stack = new List<Activity>();
        public static Activity Top => stack.LastOrDefault(a => !a.finishing) ?? stack.LastOrDefault();
        public static void Reset() { stack.Clear(); Resources.Reset(); NotificationManager.Instance.Clear(); Dialog.Open.Clear(); Widget.PopupWindow.Shown.Clear(); SharedPreferences.Reset(); }

        public static void Start(Intent intent, Activity from)
        {
            // Implicit intents resolve here only for the actions and schemes listed in External,
            // and a resolved intent is only logged. On a device, whether an intent resolves
            // depends on the installed apps, and a resolved intent opens the matching app.
            if (intent.Component == null) { External(intent); return; }
            if (!typeof(Activity).IsAssignableFrom(intent.Component) || intent.Component.GetCustomAttribute<ActivityAttribute>() == null)
                throw new ActivityNotFoundException("Unable to find explicit activity class {" + Host.Host.PackageName + "/" + intent.Component.FullName + "}; have you declared this activity in your AndroidManifest.xml?");
            Host.Host.Loop.Post(() => Launch(intent), 0, null);
        }

        static void External(Intent intent)
        {
            var scheme = intent.Data?.Scheme ?? "";
            bool handled = intent.Action switch
            {
                Intent.ActionView => scheme == "http" || scheme == "https" || scheme == "tel" || scheme == "mailto" || scheme == "market", // market: the Play Store app
                Intent.ActionDial or Intent.ActionCall => scheme == "tel",
                Intent.ActionSendto => scheme == "mailto" || scheme == "sms",
                Intent.ActionSend => true,
                _ => false
            };
            if (!handled) throw new ActivityNotFoundException("No Activity found to handle " + intent);
            Host.Events.Add("intent", intent.ToString());
        }

        static void Launch(Intent intent)
        {
            var prev = stack.LastOrDefault();
            prev?.PerformPause();
            var a = (Activity)Activator.CreateInstance(intent.Component);
            a.Intent = intent;
            stack.Add(a);
            a.PerformCreate(null);
            if (a.finishing) { Remove(a); return; }
            a.PerformStart();
            a.PerformResume();
            a.CreateMenu();
            if (prev != null && stack.Contains(prev) && !prev.finishing)
            {
                prev.PerformStop();
                if (prev.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true) { prev.finishing = true; Remove(prev); }
            }
        }

        public static void Finish(Activity a)
        {
            if (a.finishing) return;
            a.finishing = true;
            Host.Host.Loop.Post(() => Remove(a), 0, null);
        }

        static void Remove(Activity a)
        {
            if (!stack.Contains(a)) return;
            bool wasTop = stack.Last() == a;
            a.PerformPause();
            stack.Remove(a);
            if (wasTop && stack.Count > 0) { var t = stack.Last(); if (!t.finishing && !t.Resumed) { if (!t.Started) { t.OnRestartHost(); t.PerformStart(); } t.PerformResume(); } }
            a.PerformDestroy();
        }

        public static void DestroyAll() { foreach (var a in stack.AsEnumerable().Reverse().ToList()) a.PerformDestroy(); stack.Clear(); }

        /// <summary>
        /// Recreate passes a null bundle to the new instance's OnCreate and never asks the old one
        /// to save its state. Android first saves the instance state and hands that bundle to the
        /// new OnCreate.
        /// </summary>
        public static void Recreate(Activity a)
        {
            var i = stack.IndexOf(a); if (i < 0) return;
            a.PerformDestroy();
            var n = (Activity)Activator.CreateInstance(a.GetType());
            n.Intent = a.Intent; stack[i] = n;
            n.PerformCreate(null); n.PerformStart(); n.PerformResume(); n.CreateMenu();
        }

        public static void Rotate()
        {
            var a = Top; if (a == null) return;
            var attr = a.GetType().GetCustomAttribute<ActivityAttribute>();
            if (attr != null && (attr.ScreenOrientation == ScreenOrientation.Portrait || attr.ScreenOrientation == ScreenOrientation.Landscape)) return;
            var c = Resources.Instance.Configuration; var dm = Resources.Instance.DisplayMetrics;
            c.Orientation = c.Orientation == Orientation.Landscape ? Orientation.Portrait : Orientation.Landscape;
            (dm.WidthPixels, dm.HeightPixels) = (dm.HeightPixels, dm.WidthPixels);
            if (attr != null && attr.ConfigurationChanges.HasFlag(ConfigChanges.Orientation) && attr.ConfigurationChanges.HasFlag(ConfigChanges.ScreenSize))
                a.OnConfigurationChanged(new Configuration(c));
            else Recreate(a);
        }
    }

    public partial class Activity { internal void OnRestartHost() => OnRestart(); }
}
