// Stand-in for Xamarin.Firebase.Messaging: the messaging service base class and the received RemoteMessage.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Firebase.Messaging
{
    public class FirebaseMessagingService : Android.App.Service
    {
        public virtual void OnMessageReceived(RemoteMessage message) { }
    }

    // Built by the device from the pushed key/values, as FCM builds it from its bundle: "from", "google.sent_time"
    // (ms), "google.message_id", "gcm.notification.title"/"gcm.notification.body" (the notification part); the rest is Data.
    public class RemoteMessage : Java.Lang.Object
    {
        readonly IDictionary<string, string> bundle;
        readonly Notification notification;

        public RemoteMessage(IDictionary<string, string> bundle)
        {
            this.bundle = new Dictionary<string, string>(bundle);
            Data = this.bundle.Where(kv => !kv.Key.StartsWith("google.") && !kv.Key.StartsWith("gcm.") && kv.Key != "from")
                .ToDictionary(kv => kv.Key, kv => kv.Value);
            if (this.bundle.ContainsKey("gcm.notification.title") || this.bundle.ContainsKey("gcm.notification.body"))
                notification = new Notification(Get("gcm.notification.title"), Get("gcm.notification.body"));
        }

        string Get(string key) => bundle.TryGetValue(key, out var v) ? v : null;
        public string From => Get("from");
        public string MessageId => Get("google.message_id");
        public IDictionary<string, string> Data { get; }
        public long SentTime => long.TryParse(Get("google.sent_time"), out var t) ? t : 0;
        public Notification GetNotification() => notification;

        public class Notification : Java.Lang.Object
        {
            public Notification(string title, string body) { Title = title; Body = body; }
            public string Title { get; }
            public string Body { get; }
        }
    }
}
