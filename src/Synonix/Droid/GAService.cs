/*
 * Wraps one Google Analytics tracker used for screen views, events and exceptions. GetGASInstance
 * lazily creates one shared object. Initialize must run before any Track method, because it
 * creates the tracker. The tracker and flags are static, so every caller shares them.
 */
using Android.App;
using Android.Content;
using Android.Gms.Analytics;
using Android.Runtime;
using Android.Util;

namespace Synonix.Droid
{
    public class GAService
    {
        static GoogleAnalytics GAInstance;
        static Tracker GATracker;
        public static bool IsServiceInitiated;
        static GAService thisRef;
        public string TrackingId = "UA-XXXXXXXX-X";

        GAService()
        {
        }

        public static GAService GetGASInstance()
        {
            if (thisRef == null)
            {
                thisRef = new GAService();
            }

            return thisRef;
        }

        public void Initialize(Context AppContext)
        {
            // Later calls return at once, so a TrackingId changed after the first call has no
            // effect.
            if (IsServiceInitiated)
                return;

            IsServiceInitiated = true;
            GAInstance = GoogleAnalytics.GetInstance(AppContext.ApplicationContext);
            GAInstance.SetLocalDispatchPeriod(10); //10 sec local dispatch
            GATracker = GAInstance.NewTracker(TrackingId);
            GATracker.EnableExceptionReporting(true);
            // The advertising ID is not collected and activities are not tracked automatically, so
            // screens are recorded only through TrackAppPage.
            GATracker.EnableAdvertisingIdCollection(false);
            GATracker.EnableAutoActivityTracking(false);
        }

        public void TrackAppPage(string PageNameToTrack)
        {
            Log.Info("SP", "Current Page: " + PageNameToTrack);
            // The screen name stays set on the tracker, so later events and exceptions are sent
            // with it too.
            GATracker.SetScreenName(PageNameToTrack);
            GATracker.Send(new HitBuilders.ScreenViewBuilder().Build());
        }

        public void TrackAppEvent(string GAEventCategory, string EventToTrack, string EventLabel = "")
        {
            Log.Info("SP", "New Event: [Group:" + GAEventCategory + ";Name: " + EventToTrack + "; Label:" + EventLabel + "]");

            HitBuilders.EventBuilder EventBuilder = new HitBuilders.EventBuilder();
            EventBuilder.SetCategory(GAEventCategory);
            EventBuilder.SetAction(EventToTrack);

            // The default empty label is still set; only a null label is left off the hit.
            if (EventLabel != null) { EventBuilder.SetLabel(EventLabel); }

            GATracker.Send(EventBuilder.Build());
        }

        public void TrackAppException(string ExceptionMessageToTrack, bool isFatalException)
        {
            HitBuilders.ExceptionBuilder ExceptionBuilder = new HitBuilders.ExceptionBuilder();
            ExceptionBuilder.SetDescription(ExceptionMessageToTrack);
            ExceptionBuilder.SetFatal(isFatalException);
            GATracker.Send(ExceptionBuilder.Build());
        }
    }
}
