// Stand-in for Android.OS: Bundle, the main Looper's Handler and Message, Build.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Host;

namespace Android.OS
{
    public partial class Bundle : Java.Lang.Object
    {
        internal readonly Dictionary<string, object> Map = new Dictionary<string, object>();
        public Bundle() { }
        public Bundle(Bundle b) { if (b != null) foreach (var kv in b.Map) Map[kv.Key] = kv.Value; }
        public void PutString(string key, string value) => Map[key] = value;
        public void PutInt(string key, int value) => Map[key] = value;
        public void PutLong(string key, long value) => Map[key] = value;
        public void PutBoolean(string key, bool value) => Map[key] = value;
        public void PutDouble(string key, double value) => Map[key] = value;
        public string GetString(string key) => Map.TryGetValue(key, out var v) ? v?.ToString() : null;
        public string GetString(string key, string defaultValue) => GetString(key) ?? defaultValue;
        public int GetInt(string key, int defaultValue = 0) => Map.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public long GetLong(string key, long defaultValue = 0) => Map.TryGetValue(key, out var v) && v is long i ? i : defaultValue;
        public bool GetBoolean(string key, bool defaultValue = false) => Map.TryGetValue(key, out var v) && v is bool b ? b : defaultValue;
        public bool ContainsKey(string key) => Map.ContainsKey(key);
        public ICollection<string> KeySet() => Map.Keys.ToList();
        public int Size() => Map.Count;
        public bool IsEmpty => Map.Count == 0;
        public void Remove(string key) => Map.Remove(key);
        public Java.Lang.Object Get(string key) => Map.TryGetValue(key, out var v) ? v as Java.Lang.Object ?? (v is string s ? (Java.Lang.Object)s : null) : null;
        public override string ToString() => "Bundle[{" + string.Join(", ", Map.Select(kv => kv.Key + "=" + kv.Value)) + "}]";
    }

    public sealed partial class Looper : Java.Lang.Object
    {
        static readonly Looper main = new Looper();
        public static Looper MainLooper => main;
        public static Looper MyLooper() => Host.Host.Loop != null && Host.Host.Loop.IsUiThread ? main : null;
    }

    public partial class Message : Java.Lang.Object
    {
        public int What { get; set; }
        public int Arg1 { get; set; }
        public int Arg2 { get; set; }
        public Java.Lang.Object Obj { get; set; }
        internal Handler Target;
    }

    public partial class Handler : Java.Lang.Object
    {
        readonly Action<Message> callback;
        public Handler() { if (Looper.MyLooper() == null) throw new Java.Lang.RuntimeException("Can't create handler inside thread that has not called Looper.prepare()"); }
        public Handler(Looper looper) { }
        public Handler(Action<Message> handler) : this() { callback = handler; }
        public virtual void HandleMessage(Message msg) => callback?.Invoke(msg);
        public virtual void DispatchMessage(Message msg) => HandleMessage(msg);
        public bool Post(Action action) => PostDelayed(action, 0);
        public bool PostDelayed(Action action, long delayMillis) { Host.Host.Loop.Post(action, delayMillis, this); return true; }
        public bool SendEmptyMessage(int what) => SendEmptyMessageDelayed(what, 0);
        public bool SendEmptyMessageDelayed(int what, long delayMillis) => SendMessageDelayed(new Message { What = what }, delayMillis);
        public bool SendMessage(Message msg) => SendMessageDelayed(msg, 0);
        public bool SendMessageDelayed(Message msg, long delayMillis)
        {
            msg.Target = this;
            Host.Host.Loop.Post(() => DispatchMessage(msg), delayMillis, msg);
            return true;
        }
        public void RemoveMessages(int what) => Host.Host.Loop.Remove(null, t => t is Message m && m.Target == this && m.What == what);
        public void RemoveCallbacksAndMessages(Java.Lang.Object token) => Host.Host.Loop.Remove(this, t => t is Message m && m.Target == this);
        public bool HasMessages(int what) => Host.Host.Loop.Has(t => t is Message m && m.Target == this && m.What == what);
        public Message ObtainMessage(int what) => new Message { What = what, Target = this };
    }

    public enum BuildVersionCodes { Base = 1, IceCreamSandwich = 14, JellyBean = 16, Kitkat = 19, Lollipop = 21, M = 23, N = 24, O = 26, P = 28, Q = 29 }

    public static partial class Build
    {
        public static string Manufacturer => "Synonix";
        public static string Model => "Stand-in Phone";
        public static string Serial => "STANDIN0001";
        public static partial class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.P;
            public static string Release => "9";
        }
    }

    public interface IParcelable : Android.Runtime.IJavaObject { }
    public sealed partial class Parcel : Java.Lang.Object { }
}
