// Stand-in for the phone: starts the app on the stand-in host, runs the device's commands and prints the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Android.App;
using Android.Host;
using Android.Views;
using Android.Widget;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using Firebase.Iid;
using Firebase.Messaging;

namespace Synonix.Device
{
    public sealed class Phone : IDisposable
    {
        public static Assembly App => Assembly.Load(new AssemblyName("Synonix.Droid"));
        public bool Idle { get; private set; } = true;

        public static Phone Start(string dataDir = null, string packageName = null)
        {
            var p = new Phone();
            var res = typeof(Phone).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().FirstOrDefault(m => m.Key == "SynonixResources")?.Value;
            Host.Start(App, packageName, dataDir, Directory.Exists(res) ? Path.GetFullPath(res) : null);
            p.Idle = Host.WaitIdle();
            return p;
        }

        public void Stop() => Host.Stop();
        public void Dispose() => Stop();

        // Runs one command line, waits until the UI thread is idle and returns the screen (with the refusal, if any).
        public string Do(string line)
        {
            string refused;
            try { refused = Run(line.Trim()); }
            catch (BadCommand e) { refused = e.Message; }
            catch (Exception e) { Host.AddLog("E/AndroidRuntime: " + e); refused = "crash: " + e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n')[0].Trim(); }
            // After a finger goes down the next command follows at once, as a drag does; a long press needs `wait` (500 ms).
            Idle = Host.WaitIdle(line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries) is { Length: > 2 } w && w[0] == "touch" && w[2] == "down" ? 50 : 500);
            return (refused == null ? "" : "! " + refused + "\n") + (Idle ? "" : "! not idle after the time limit\n") + Screen();
        }

        string Run(string line)
        {
            var sp = line.IndexOf(' ');
            var cmd = sp < 0 ? line : line.Substring(0, sp);
            var rest = sp < 0 ? "" : line.Substring(sp + 1).Trim();
            var a = Split(rest);
            string Arg(int i) => i < a.Count ? a[i] : throw new BadCommand("missing argument " + (i + 1) + " of " + cmd);
            int Num(int i) => int.TryParse(Arg(i), NumberStyles.Integer, CultureInfo.InvariantCulture, out var n) ? n : throw new BadCommand("not a number: " + Arg(i));
            float Flt(int i) => float.TryParse(Arg(i), NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : throw new BadCommand("not a number: " + Arg(i));
            switch (cmd)
            {
                case "tap": return Host.Tap(Arg(0), a.Count > 1 ? Num(1) : 0);
                case "type":
                    var text = a.Count > 0 ? rest.Substring(rest.IndexOf(a[0], StringComparison.Ordinal) + a[0].Length).TrimStart() : "";
                    if (text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"') text = text.Substring(1, text.Length - 2);
                    return Host.Type(Arg(0), text);
                case "pick": return Host.Pick(Arg(0), Num(1));
                case "tab": return Host.Tab(Num(0));
                case "menu": return Host.Menu(Arg(0));
                case "dialog": return Arg(0) == "item" ? Host.DialogItem(Num(1)) : Host.DialogButton(Arg(0));
                case "date": return Host.Date(DateTime.TryParseExact(Arg(0), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : throw new BadCommand("not a date: " + Arg(0)));
                case "touch": return Host.Touch(Arg(0), Arg(1), Flt(2), Flt(3), a.Count > 4 ? new[] { Flt(4), Flt(5) } : null);
                case "link": return Host.Link(Arg(0), Arg(1));
                case "back": return Host.Back();
                case "rotate": return Host.Rotate();
                case "launch": Host.Launch(Pairs(a)); return null;
                case "push":
                    var bundle = Pairs(a);
                    if (!bundle.ContainsKey("google.sent_time")) bundle["google.sent_time"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString(CultureInfo.InvariantCulture);
                    return Service<FirebaseMessagingService>("com.google.firebase.MESSAGING_EVENT", s => s.OnMessageReceived(new RemoteMessage(bundle)));
                case "token":
                    FirebaseInstanceId.Instance.NewToken();
                    return Service<FirebaseInstanceIdService>("com.google.firebase.INSTANCE_ID_EVENT", s => s.OnTokenRefresh());
                case "wait": Thread.Sleep(Num(0)); return null;
                case "svg": return Svg(Arg(0), Arg(1));
                case "show": case "quit": case "": return null;
                default: return "unknown command: " + cmd;
            }
        }

        sealed class BadCommand : Exception { public BadCommand(string m) : base(m) { } }

        // Words split at spaces; "double quotes" keep spaces (also inside KEY="two words").
        static List<string> Split(string s)
        {
            var r = new List<string>(); var w = new StringBuilder(); bool q = false, any = false;
            foreach (var c in s)
            {
                if (c == '"') { q = !q; any = true; }
                else if (c == ' ' && !q) { if (any) r.Add(w.ToString()); w.Clear(); any = false; }
                else { w.Append(c); any = true; }
            }
            if (any) r.Add(w.ToString());
            return r;
        }

        static Dictionary<string, string> Pairs(List<string> a)
        {
            var d = new Dictionary<string, string>();
            foreach (var kv in a.Select(x => x.Split('=', 2))) d[kv[0]] = kv.Length > 1 ? kv[1] : "";
            return d;
        }

        static string Service<T>(string action, Action<T> call) where T : class
        {
            var type = Host.FindService(action);
            if (type == null) return "no service for " + action;
            // Each call constructs a fresh service without calling OnCreate, where Android calls
            // OnCreate first and can reuse a running service.
            Host.Run(() => call((T)Activator.CreateInstance(type)));
            return null;
        }

        static string Svg(string id, string file) => Host.Run(() =>
        {
            if (!(Host.Find(id) is OxyPlot.Xamarin.Android.PlotView pv)) return "no plot view " + id;
            if (pv.Model == null) return "no plot model in " + id;
            pv.SaveSvg(file);
            return (string)null;
        });

        // --- the screen ---
        public string Screen() => Host.Run(() =>
        {
            var o = new StringBuilder();
            var act = Host.Current;
            o.Append("== ").Append(act == null ? "(no activity)" : act.GetType().Name).Append('\n');
            var ab = Host.ActionBar;
            if (ab != null && ab.IsShowing && ab.TabCount > 0)
                o.Append("tabs:").Append(string.Concat(Enumerable.Range(0, ab.TabCount).Select(i => { var t = ab.GetTabAt(i); return " " + i + ":" + (t.CustomView != null ? Host.TextOf(t.CustomView) : t.Text) + (t == ab.SelectedTab ? "*" : ""); }))).Append('\n');
            var menu = Host.MenuItems;
            if (menu.Count > 0) o.Append("menu: ").Append(string.Join(" ", menu.Select(m => Host.NameOf(m.ItemId) ?? m.ItemId.ToString()))).Append('\n');
            foreach (var m in menu) Tree(o, m.ActionView, 1); // action views (the live readings) under the menu line
            if (act != null) Tree(o, Host.Root, 0);
            foreach (var d in Host.Dialogs)
            {
                o.Append("-- dialog ").Append(d.GetType().Name).Append('\n');
                if (d is AlertDialog ad)
                {
                    if (!string.IsNullOrEmpty(ad.HostTitle)) o.Append("  title ").Append(Q(ad.HostTitle)).Append('\n');
                    if (!string.IsNullOrEmpty(ad.HostMessage)) o.Append("  message ").Append(Q(ad.HostMessage)).Append('\n');
                    var items = ad.HostItems;
                    if (items != null) for (int i = 0; i < items.Count; i++) o.Append("  item ").Append(i).Append(' ').Append(Q(items[i])).Append('\n');
                    foreach (var w in new[] { "positive", "negative", "neutral" })
                        if (ad.HostButton(w) != null) o.Append("  button ").Append(w).Append(' ').Append(Q(ad.HostButton(w))).Append('\n');
                }
                Tree(o, d.Window.DecorView, 1);
            }
            foreach (var p in Host.Popups) { o.Append("-- popup\n"); Tree(o, p.ContentView, 1); }
            var ev = Host.Events();
            if (ev.Count > 0) o.Append("-- events\n").Append(string.Concat(ev.Select(e => "  " + e.Replace("\n", "\\n") + "\n")));
            return o.ToString();
        });

        static string Q(string s) => "\"" + (s ?? "").Replace("\n", "\\n") + "\"";

        static void Tree(StringBuilder o, View v, int depth)
        {
            if (v == null || v.Visibility != ViewStates.Visible) return;
            var id = v.Id > 0 ? Host.NameOf(v.Id) : null;
            var text = (v as TextView)?.Text;
            var line = new StringBuilder();
            if (id != null || !string.IsNullOrEmpty(text) || v is AdapterView || v is OxyPlot.Xamarin.Android.PlotView || v is DatePicker)
            {
                line.Append(new string(' ', 2 * depth)).Append(id ?? "-").Append(' ').Append(v.GetType().Name);
                if (v is TextView tv)
                {
                    line.Append(' ').Append(Q(text));
                    if (!string.IsNullOrEmpty(tv.Hint)) line.Append(" hint ").Append(Q(tv.Hint));
                }
                if (v is CompoundButton cb) line.Append(cb.Checked ? " [x]" : " [ ]");
                if (!v.Enabled) line.Append(" disabled");
                if (v is Spinner sp) line.Append(" selected ").Append(sp.SelectedItemPosition);
                if (v is AntonKozyriatskyi.CircularProgressIndicatorLib.CircularProgressIndicator cp) line.Append(" progress ").Append(cp.ProgressText).Append('/').Append(N(cp.MaxProgress));
                if (v is DatePicker dp) line.Append(" date ").Append(new DateTime(dp.Year, dp.Month + 1, dp.DayOfMonth).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                if (v is Android.Webkit.WebView wv) { line.Append(" url ").Append(Q(wv.Url)); var page = Host.TextOf(wv); if (page != (wv.Url ?? "")) line.Append(" text ").Append(Q(page)); }
                o.Append(line).Append('\n');
                depth++;
            }
            if (v is AdapterView)
            {
                var rows = Host.Rows(v);
                for (int i = 0; i < rows.Count; i++) o.Append(new string(' ', 2 * depth)).Append(i).Append(": ").Append(Q(rows[i])).Append('\n');
                return;
            }
            if (v is OxyPlot.Xamarin.Android.PlotView pv) { Plot(o, pv.Model, new string(' ', 2 * depth)); return; }
            if (v is ViewGroup g) for (int i = 0; i < g.ChildCount; i++) Tree(o, g.GetChildAt(i), depth);
        }

        static void Plot(StringBuilder o, PlotModel m, string ind)
        {
            if (m == null) { o.Append(ind).Append("(no model)\n"); return; }
            if (!string.IsNullOrEmpty(m.Title)) o.Append(ind).Append("title ").Append(Q(m.Title)).Append('\n');
            foreach (var s in m.Series.Where(s => s.IsVisible))
            {
                var pts = s is DataPointSeries dp ? dp.Points.Select(p => P(s, p.X, p.Y)).ToList()
                    : s is ColumnSeries cs ? cs.Items.Select(c => "(" + c.CategoryIndex + ", " + N(c.Value) + ")").ToList()
                    : new List<string>();
                o.Append(ind).Append(s.GetType().Name).Append(' ').Append(Q(s.Title)).Append(' ').Append(pts.Count).Append(" points");
                if (pts.Count > 0) o.Append(' ').Append(pts[0]).Append(" .. ").Append(pts[pts.Count - 1]);
                o.Append('\n');
            }
            foreach (var ax in m.Axes.Where(x => x.IsAxisVisible))
                o.Append(ind).Append(ax.GetType().Name).Append(' ').Append(ax.Position).Append(' ')
                    .Append(Val(ax, ax.ActualMinimum)).Append(" .. ").Append(Val(ax, ax.ActualMaximum)).Append('\n');
        }

        static string N(double d) => d.ToString("0.###", CultureInfo.InvariantCulture);
        static string Val(Axis ax, double v) => ax is DateTimeAxis ? DateTimeAxis.ToDateTime(v).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) : N(v);
        static string P(Series s, double x, double y) =>
            "(" + (s is XYAxisSeries xs && xs.XAxis is DateTimeAxis ? DateTimeAxis.ToDateTime(x).ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture) : N(x)) + ", " + N(y) + ")";
    }
}
