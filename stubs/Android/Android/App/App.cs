// Stand-in for the rest of Android.App: the manifest attributes, Application, Service and NotificationManager with channels.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed partial class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; } = ScreenOrientation.Unspecified;
        public ConfigChanges ConfigurationChanges { get; set; }
    }


    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed partial class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed partial class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
    }

    public partial class Application : ContextWrapper { }

    public abstract partial class Service : ContextWrapper
    {
        protected Service() { }
        protected Service(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { }
    }

    public enum NotificationImportance { None = 0, Min = 1, Low = 2, Default = 3, High = 4, Max = 5 }

    public partial class NotificationChannel : Java.Lang.Object
    {
        /// <summary>
        /// Name and importance are dropped in this stub; Android's NotificationChannel keeps both.
        /// </summary>
        public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; }
        public string Id { get; }
        public string Description { get; set; }
    }

    public partial class NotificationManager : Java.Lang.Object
    {
        internal static readonly NotificationManager Instance = new NotificationManager();
        internal readonly Dictionary<string, NotificationChannel> Channels = new Dictionary<string, NotificationChannel>();
        internal void Clear() => Channels.Clear();
        /// <summary>
        /// A repeated id replaces the stored channel here, while Android keeps the existing channel
        /// and updates only its name and description.
        /// </summary>
        public void CreateNotificationChannel(NotificationChannel channel) => Channels[channel.Id] = channel;
    }
}
