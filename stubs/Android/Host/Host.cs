// Stand-in for the phone's system side: starts the app, runs its UI thread and delivers the device's commands.
//
// HOST API (used by stubs/Device and the tests; namespace Android.Host):
//   Host.Start(Assembly app, string packageName = null, string dataDir = null, string resDir = null)
//       loads Resources/ (resDir; default: found from the app assembly's folder upwards, e.g. src/Synonix/Droid/Resources),
//       the package name (default: package of Properties/AndroidManifest.xml next to Resources), the data folder
//       (default: <temp>/synonix-device/<package>; SharedPreferences live in <data>/shared_prefs), starts the UI thread
//       and launches the [Activity(MainLauncher = true)] class.
//   Host.Stop()                         ends the app (activities destroyed, UI thread stopped); Start may be called again.
//   Host.Run(Action) / Host.Run<T>(Func<T>)  runs on the UI thread and waits; exceptions are rethrown to the caller.
//   Host.WaitIdle(int quietMs = 500, int timeoutMs = 30000) -> bool
//       true once nothing is due on the UI thread and no HTTP request is in flight for quietMs; false on the time limit.
//   Host.Current                        the resumed (top) Activity, or null when none is left.
//   Host.Root                           Current's window content (a View tree: ViewGroup.ChildCount/GetChildAt).
//   Host.ActionBar                      Current's ActionBar (IsShowing, TabCount, GetTabAt(i).Text, SelectedTab).
//   Host.MenuItems                      Current's options-menu items that are visible (IMenuItem: ItemId).
//   Host.Dialogs                        open dialogs, oldest first (Dialog; AlertDialog has HostTitle, HostMessage,
//                                       HostItems, HostButton(which) with which = "positive"|"negative"|"neutral").
//   Host.Popups                         shown PopupWindows (ContentView).
//   Host.Events() -> List<string>       the events since last asked, each "kind: text" (toast, intent,
//                                       analytics, crash). Anyone may add one: Events.Add(kind, text).
//   Host.IdOf(string name) -> int / Host.NameOf(int id) -> string   the app's Resource.Id (framework ids as "android:x").
//   Host.Find(string idName) -> View    the view with that id: topmost dialog, then popups, then Current (incl. action views).
//   Host.IsShown(View) -> bool          visible itself and all its parents.
//   Host.TextOf(View) -> string         the text of a view (TextView.Text) or the texts of its subtree, joined by " ".
//   Host.Rows(View) -> List<string>     the rows of a ListView/Spinner (AdapterView) from its adapter's GetView.
//   Host.FindService(string action) -> Type   the class whose [IntentFilter] has that action (e.g.
//                                       "com.google.firebase.MESSAGING_EVENT", "com.google.firebase.INSTANCE_ID_EVENT").
//   Host.Log -> List<string>            the device log (Android.Util.Log, lock it to read); also <data>/logcat.txt. AddLog(line) adds.
//   Commands (any thread; they run on the UI thread; each returns null when done, or the reason it was refused):
//     Tap(id, nth = 0) (the nth view with that id) · Type(id, text) · Submit(id) (EditorAction ImeAction.Done) · Pick(id, n) (spinner item, list row or
//     IPageable page) · Tab(n) · Menu(id) · DialogButton("positive"|"negative"|"neutral") · DialogItem(n) ·
//     Date(DateTime) (sets the open date picker and confirms) · Touch(id, "down"|"move"|"up", x, y[, x2, y2]) (view-relative px; x2 y2: a second finger, down and lifted with the first) ·
//     Link(id, url) · Back() · Rotate() · Launch(IDictionary<string,string> extras) (the launcher again, with extras).
//   IPageable { int PageCount; void SetPage(int n); }  implemented by paging views (ViewPager).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Android.Host
{
    public interface IPageable { int PageCount { get; } void SetPage(int n); }

    public static class Events
    {
        static readonly List<string> list = new List<string>();
        public static void Add(string kind, string text) { lock (list) list.Add(kind + ": " + text); }
        public static List<string> Drain() { lock (list) { var r = new List<string>(list); list.Clear(); return r; } }
    }

    public static class Host
    {
        public static Assembly App { get; private set; }
        public static string PackageName { get; private set; }
        public static string DataDir { get; private set; }
        public static string ResDir { get; private set; }
        public static List<string> Log { get; } = new List<string>();
        internal static UiLoop Loop;
        internal static int HttpInFlight;
        internal static Application Application;

        public static void Start(Assembly app, string packageName = null, string dataDir = null, string resDir = null)
        {
            App = app;
            ResDir = resDir ?? FindResDir(app);
            PackageName = packageName ?? ReadPackage() ?? "com.synonix.mobile";
            DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "synonix-device", PackageName);
            Directory.CreateDirectory(DataDir);
            lock (Log) Log.Clear();
            Android.Host.Events.Drain();
            ResTable.Load(app, ResDir);
            Loop = new UiLoop();
            Run(() => { Application = new Application(); ActivityManager.Reset(); });
            Launch(null);
        }

        public static void Stop()
        {
            if (Loop == null) return;
            try { Run(() => ActivityManager.DestroyAll()); } catch (Exception) { }
            Loop.Quit();
            Loop = null;
        }

        static string FindResDir(Assembly app)
        {
            for (var d = new DirectoryInfo(Path.GetDirectoryName(app.Location) ?? "."); d != null; d = d.Parent)
            {
                foreach (var c in new[] { Path.Combine(d.FullName, "Resources"), Path.Combine(d.FullName, "src", "Synonix", "Droid", "Resources") })
                    if (Directory.Exists(Path.Combine(c, "layout"))) return c;
            }
            return "Resources";
        }

        static string ReadPackage()
        {
            var f = Path.Combine(ResDir, "..", "Properties", "AndroidManifest.xml");
            return File.Exists(f) ? (string)XDocument.Load(f).Root.Attribute("package") : null;
        }

        public static void Run(Action a) => Run<object>(() => { a(); return null; });
        public static T Run<T>(Func<T> f)
        {
            if (Loop.IsUiThread) return f();
            T r = default; Exception ex = null;
            using (var done = new ManualResetEventSlim())
            {
                Loop.Post(() => { try { r = f(); } catch (Exception e) { ex = e; } finally { done.Set(); } }, 0, null);
                done.Wait();
            }
            if (ex != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex).Throw();
            return r;
        }

        public static bool WaitIdle(int quietMs = 500, int timeoutMs = 30000)
        {
            var start = DateTime.UtcNow; var quietSince = DateTime.UtcNow;
            while ((DateTime.UtcNow - start).TotalMilliseconds < timeoutMs)
            {
                if (Loop.Busy || Volatile.Read(ref HttpInFlight) > 0) quietSince = DateTime.UtcNow;
                else if ((DateTime.UtcNow - quietSince).TotalMilliseconds >= quietMs) return true;
                Thread.Sleep(10);
            }
            return false;
        }

        public static Activity Current => ActivityManager.Top;
        public static View Root => Run(() => Current?.Window.DecorView);
        public static ActionBar ActionBar => Current?.ActionBar;
        public static List<IMenuItem> MenuItems => Run(() => Current?.HostMenu?.Items.Where(i => i.IsVisible).Cast<IMenuItem>().ToList() ?? new List<IMenuItem>());
        public static List<Dialog> Dialogs => Run(() => Dialog.Open.ToList());
        public static List<PopupWindow> Popups => Run(() => PopupWindow.Shown.ToList());
        public static List<string> Events() => Android.Host.Events.Drain();
        public static int IdOf(string name) => ResTable.Id("id", name);
        public static string NameOf(int id) => ResTable.Name("id", id);

        public static void AddLog(string line)
        {
            lock (Log) Log.Add(line);
            try { if (DataDir != null) File.AppendAllText(Path.Combine(DataDir, "logcat.txt"), line + "\n"); } catch (IOException) { }
        }

        internal static void Crash(Exception e)
        {
            AddLog("E/AndroidRuntime: FATAL EXCEPTION: main " + e);
            Android.Host.Events.Add("crash", e.GetType().FullName + ": " + e.Message);
        }

        public static View Find(string idName, int nth = 0)
        {
            var id = IdOf(idName);
            if (id == 0) return null;
            return Run(() =>
            {
                // the nth view with that id (e.g. a button in list row nth), in tree order: topmost dialog, popups, Current
                if (nth > 0) return Dialog.Open.AsEnumerable().Reverse().Select(d => d.Window.DecorView).Concat(PopupWindow.Shown.Select(p => p.ContentView))
                    .Append(Current?.Window.DecorView).Where(r => r != null).SelectMany(r => r.Walk()).Where(v => v.Id == id).ElementAtOrDefault(nth);
                for (int i = Dialog.Open.Count - 1; i >= 0; i--) { var v = Dialog.Open[i].Window.DecorView.FindViewById(id); if (v != null) return v; }
                foreach (var p in PopupWindow.Shown) { var v = p.ContentView?.FindViewById(id); if (v != null) return v; }
                return Current?.FindViewById(id);
            });
        }

        public static bool IsShown(View v) => v != null && v.IsShown;

        public static string TextOf(View v)
        {
            if (v is TextView t) return t.Text;
            if (v is Android.Webkit.WebView w) return w.HostText;
            if (v is ViewGroup g)
            {
                var parts = new List<string>();
                for (int i = 0; i < g.ChildCount; i++) { var c = g.GetChildAt(i); if (c.Visibility == ViewStates.Visible) { var s = TextOf(c); if (!string.IsNullOrEmpty(s)) parts.Add(s); } }
                return string.Join(" ", parts);
            }
            return "";
        }

        public static List<string> Rows(View v) => Run(() =>
        {
            var r = new List<string>();
            if (v is AdapterView av && av.RawAdapter != null)
                for (int i = 0; i < av.RawAdapter.Count; i++) r.Add(TextOf(av.RawAdapter is ISpinnerAdapter sa && av is Spinner ? sa.GetDropDownView(i, null, av) : av.RawAdapter.GetView(i, null, av)));
            return r;
        });

        public static Type FindService(string action) =>
            App.GetTypes().FirstOrDefault(t => t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(action)));

        // --- commands ---
        static string OnView(string id, Func<View, string> act, int nth = 0) => Run(() =>
        {
            var v = Find(id, nth);
            if (v == null) return "no view " + id;
            return act(v);
        });

        public static string Tap(string id, int nth = 0) => OnView(id, v =>
        {
            if (!v.IsShown) return "not visible: " + id;
            if (!v.Enabled) return "not enabled: " + id;
            v.PerformClick();
            return null;
        }, nth);

        public static string Type(string id, string text) => OnView(id, v =>
        {
            if (!(v is TextView t)) return "not a text field: " + id;
            if (!v.IsShown || !v.Enabled) return "not usable: " + id;
            v.RequestFocus();
            t.Text = text;
            return null;
        });

        public static string Submit(string id) => OnView(id, v =>
        {
            if (!(v is TextView t)) return "not a text field: " + id;
            t.OnEditorAction(Android.Views.InputMethods.ImeAction.Done);
            return null;
        });

        public static string Pick(string id, int n) => OnView(id, v =>
        {
            if (!v.IsShown || !v.Enabled) return "not usable: " + id;
            if (v is IPageable p) { if (n < 0 || n >= p.PageCount) return "no page " + n; p.SetPage(n); return null; }
            if (!(v is AdapterView av) || av.RawAdapter == null) return "not a list: " + id;
            if (n < 0 || n >= av.RawAdapter.Count) return "no item " + n;
            if (v is Spinner s) { if (s.RawAdapter is IListAdapter la && !la.IsEnabled(n)) return "item not enabled: " + n; s.SetSelection(n); return null; }
            av.HostItemClick(n);
            return null;
        });

        public static string Tab(int n) => Run(() =>
        {
            var ab = Current?.ActionBar;
            if (ab == null || !ab.IsShowing || n < 0 || n >= ab.TabCount) return "no tab " + n;
            ab.SelectTab(ab.GetTabAt(n));
            return null;
        });

        public static string Menu(string id) => Run(() =>
        {
            var a = Current; var num = IdOf(id);
            var item = a?.HostMenu?.Items.FirstOrDefault(i => i.ItemId == num && i.IsVisible);
            if (item == null) return "no menu item " + id;
            a.OnMenuItemSelectedHost(item);
            return null;
        });

        public static string DialogButton(string which) => Run(() =>
        {
            if (Dialog.Open.LastOrDefault() is AlertDialog d) return d.HostPress(which) ? null : "no " + which + " button";
            return "no dialog";
        });

        public static string DialogItem(int n) => Run(() =>
        {
            if (Dialog.Open.LastOrDefault() is AlertDialog d) return d.HostPickItem(n) ? null : "no item " + n;
            return "no dialog";
        });

        public static string Date(DateTime date) => Run(() =>
        {
            if (!(Dialog.Open.LastOrDefault() is DatePickerDialog d)) return "no date picker";
            d.DatePicker.UpdateDate(date.Year, date.Month - 1, date.Day);
            d.HostPress("positive");
            return null;
        });

        public static string Touch(string id, string action, float x, float y, float[] second = null) => OnView(id, v =>
        {
            if (!v.IsShown) return "not visible: " + id;
            var act = action == "down" ? MotionEventActions.Down : action == "move" ? MotionEventActions.Move : action == "up" ? MotionEventActions.Up : MotionEventActions.Cancel;
            if (second != null && act != MotionEventActions.Move)
            {
                // Two fingers: the first one down, then the second; the second one up, then the first.
                float[] xs = { x, second[0] }, ys = { y, second[1] };
                if (act == MotionEventActions.Down) v.DispatchTouchEvent(MotionEvent.Obtain(act, new[] { x }, new[] { y }));
                v.DispatchTouchEvent(MotionEvent.Obtain(act == MotionEventActions.Down ? MotionEventActions.Pointer2Down : MotionEventActions.Pointer2Up, xs, ys));
                if (act != MotionEventActions.Up) return null;
            }
            v.DispatchTouchEvent(second != null && act == MotionEventActions.Move ? MotionEvent.Obtain(act, new[] { x, second[0] }, new[] { y, second[1] })
                : MotionEvent.Obtain(Java.Lang.JavaSystem.CurrentTimeMillis(), Java.Lang.JavaSystem.CurrentTimeMillis(), act, x, y, 0));
            return null;
        });

        public static string Link(string id, string url) => OnView(id, v =>
        {
            if (!(v is Android.Webkit.WebView w)) return "not a web view: " + id;
            w.HostTapLink(url);
            return null;
        });

        public static string Back() => Run(() =>
        {
            var d = Dialog.Open.LastOrDefault();
            if (d != null) { if (d.HostCancelable) d.Cancel(); return null; }
            if (Current == null) return "no activity";
            Current.OnBackPressed();
            return null;
        });

        public static string Rotate() => Run(() => { ActivityManager.Rotate(); return (string)null; });

        public static void Launch(IDictionary<string, string> extras) => Run(() =>
        {
            var launcher = App.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            if (launcher == null) throw new InvalidOperationException("no MainLauncher activity");
            var i = new Intent(Application, launcher);
            i.SetAction(Intent.ActionMain);
            if (extras != null) foreach (var kv in extras) i.PutExtra(kv.Key, kv.Value);
            ActivityManager.Start(i, null);
        });
    }
}
