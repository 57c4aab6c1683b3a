// Stand-in for Xamarin.GooglePlayServices.Analytics: trackers write their hits to the device log (Events "analytics").
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Host;

namespace Android.Gms.Analytics
{
    public class GoogleAnalytics : Java.Lang.Object
    {
        static readonly GoogleAnalytics instance = new GoogleAnalytics();
        public static GoogleAnalytics GetInstance(Context context) => instance;
        /// <summary>
        /// Ignored here; each hit goes to Events at once instead of being batched.
        /// </summary>
        public void SetLocalDispatchPeriod(int seconds) { }
        public Tracker NewTracker(string trackingId) => new Tracker(trackingId);
    }

    public class Tracker : Java.Lang.Object
    {
        readonly string id;
        string screen;
        internal Tracker(string trackingId) { id = trackingId; }
        /// <summary>
        /// Nothing is installed here, unlike the library, which sends uncaught exceptions as
        /// exception hits.
        /// </summary>
        public void EnableExceptionReporting(bool enabled) { }
        public void EnableAdvertisingIdCollection(bool enabled) { }
        public void EnableAutoActivityTracking(bool enabled) { }
        public void SetScreenName(string name) { screen = name; }
        public void Send(IDictionary<string, string> hit) =>
            Events.Add("analytics", "GA " + id + " " + string.Join(" ", new Dictionary<string, string>(hit) { ["&cd"] = screen }.Where(kv => kv.Value != null).Select(kv => kv.Key + "=" + kv.Value)));
    }

    public class HitBuilders
    {
        public class HitBuilder : Java.Lang.Object
        {
            protected readonly Dictionary<string, string> Map = new Dictionary<string, string>();
            protected HitBuilder(string type) { Map["&t"] = type; }
            public IDictionary<string, string> Build() => new Dictionary<string, string>(Map);
        }

        public class ScreenViewBuilder : HitBuilder { public ScreenViewBuilder() : base("screenview") { } }

        public class EventBuilder : HitBuilder
        {
            public EventBuilder() : base("event") { }
            public EventBuilder SetCategory(string s) { Map["&ec"] = s; return this; }
            public EventBuilder SetAction(string s) { Map["&ea"] = s; return this; }
            public EventBuilder SetLabel(string s) { Map["&el"] = s; return this; }
        }

        public class ExceptionBuilder : HitBuilder
        {
            public ExceptionBuilder() : base("exception") { }
            public ExceptionBuilder SetDescription(string s) { Map["&exd"] = s; return this; }
            public ExceptionBuilder SetFatal(bool f) { Map["&exf"] = f ? "1" : "0"; return this; }
        }
    }
}
