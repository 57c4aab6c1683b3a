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
        public string GetString(string key) => Map.TryGetValue(key, out var v) ? v?.ToString() : null;
        public ICollection<string> KeySet() => Map.Keys.ToList();
        public override string ToString() => "Bundle[{" + string.Join(", ", Map.Select(kv => kv.Key + "=" + kv.Value)) + "}]";
    }

    public sealed partial class Looper : Java.Lang.Object
    {
        static readonly Looper main = new Looper();
        public static Looper MyLooper() => Host.Host.Loop != null && Host.Host.Loop.IsUiThread ? main : null;
    }

    public partial class Message : Java.Lang.Object
    {
        public int What { get; set; }
        internal Handler Target;
    }

    public partial class Handler : Java.Lang.Object
    {
        public Handler() { if (Looper.MyLooper() == null) throw new Java.Lang.RuntimeException("Can't create handler inside thread that has not called Looper.prepare()"); }
        public virtual void HandleMessage(Message msg) { }
        public bool Post(Action action) => PostDelayed(action, 0);
        public bool PostDelayed(Action action, long delayMillis) { Host.Host.Loop.Post(action, delayMillis, this); return true; }
        public bool SendEmptyMessageDelayed(int what, long delayMillis) => SendMessageDelayed(new Message { What = what }, delayMillis);
        bool SendMessageDelayed(Message msg, long delayMillis)
        {
            msg.Target = this;
            Host.Host.Loop.Post(() => HandleMessage(msg), delayMillis, msg);
            return true;
        }
    }

    public enum BuildVersionCodes { Base = 1, IceCreamSandwich = 14, JellyBean = 16, Kitkat = 19, Lollipop = 21, M = 23, N = 24, O = 26, P = 28, Q = 29 }

    public static partial class Build
    {
        public static string Serial => "STANDIN0001";
        public static partial class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.P;
        }
    }

    public sealed partial class Parcel : Java.Lang.Object { }
}
