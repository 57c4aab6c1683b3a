// Stand-in for Android.Content's Context, ContextWrapper and Intent: system services, resources, preferences, activity starts.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Util;
using Android.Views;

namespace Android.Content
{
    public enum FileCreationMode { Private = 0, WorldReadable = 1, WorldWriteable = 2, Append = 32768, MultiProcess = 4 }

    public abstract partial class Context : Java.Lang.Object
    {
        public const string LayoutInflaterService = "layout_inflater", ConnectivityService = "connectivity", NotificationService = "notification",
            InputMethodService = "input_method", WindowService = "window";
        public virtual Resources Resources => Resources.Instance;
        public virtual string PackageName => Host.Host.PackageName;
        public virtual PackageManager PackageManager => PackageManager.Instance;
        public virtual Context ApplicationContext => Host.Host.Application;
        public virtual Resources.Theme Theme => Resources.Theme.Instance;
        public AssetManager Assets => new AssetManager();
        public string GetString(int resId) => Resources.GetString(resId);
        public string GetString(int resId, params Java.Lang.Object[] formatArgs) => Resources.GetString(resId, formatArgs);
        public virtual Java.Lang.Object GetSystemService(string name) => name switch
        {
            LayoutInflaterService => new LayoutInflater(this),
            ConnectivityService => new Android.Net.ConnectivityManager(),
            NotificationService => NotificationManager.Instance,
            InputMethodService => new Android.Views.InputMethods.InputMethodManager(),
            WindowService => new WindowManagerImpl(),
            _ => null
        };
        /// <summary>
        /// The mode is ignored and every name maps to one cached file. Current Android rejects
        /// WorldReadable and WorldWriteable with a SecurityException.
        /// </summary>
        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferences.Get(name);
        public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs) => TypedArray.From(set, attrs);
        public virtual void StartActivity(Intent intent) => ActivityManager.Start(intent, this as Activity);
        public virtual void StartActivity(Type type) => StartActivity(new Intent(this, type));
    }

    public partial class ContextWrapper : Context
    {
        public ContextWrapper() { BaseContext = new ContextImpl(); }
        public ContextWrapper(Context context) { BaseContext = context; }
        public Context BaseContext { get; protected set; }
    }

    // the system's context behind every activity, service and the application
    internal sealed class ContextImpl : Context { }

    public partial class Intent : Java.Lang.Object
    {
        public const string ActionMain = "android.intent.action.MAIN", ActionView = "android.intent.action.VIEW", ActionDial = "android.intent.action.DIAL",
            ActionCall = "android.intent.action.CALL", ActionSend = "android.intent.action.SEND", ActionSendto = "android.intent.action.SENDTO",
            ExtraEmail = "android.intent.extra.EMAIL";
        Bundle extras;
        internal Type Component;
        public Intent() { }
        /// <summary>
        /// packageContext is ignored and only the class is kept. Android builds a ComponentName
        /// from the context's package and the class.
        /// </summary>
        public Intent(Context packageContext, Type type) { Component = type; }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string Type { get; set; }
        public Bundle Extras => extras == null ? null : new Bundle(extras);
        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetType(string type) { Type = type; return this; }
        Intent Put(string name, object value) { (extras ??= new Bundle()).Map[name] = value; return this; }
        public Intent PutExtra(string name, string value) => Put(name, value);
        public Intent PutExtra(string name, string[] value) => Put(name, value);
        public Intent ReplaceExtras(Intent src) { extras = src?.extras == null ? null : new Bundle(src.extras); return this; }
        /// <summary>
        /// This prints each extra's key and value and gives cmp as the bare class name. Android
        /// shows cmp as package/class and reports extras only as "(has extras)".
        /// </summary>
        public override string ToString() => "Intent { " + string.Join(" ", new[] { Action == null ? null : "act=" + Action, Data == null ? null : "dat=" + Data, Type == null ? null : "typ=" + Type,
            Component == null ? null : "cmp=" + Component.Name, extras == null ? null : "extras=" + string.Join(",", extras.Map.Select(kv => kv.Key + "=" + (kv.Value is string[] a ? "[" + string.Join(",", a) + "]" : kv.Value))) }.Where(s => s != null)) + " }";
    }

    public partial class ActivityNotFoundException : Java.Lang.RuntimeException
    {
        public ActivityNotFoundException(string message) : base(message) { }
    }

    public interface IDialogInterface : Android.Runtime.IJavaObject { void Cancel(); void Dismiss(); }

    public partial class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }
}
