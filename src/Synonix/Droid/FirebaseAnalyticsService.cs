/*
 * Sends one Firebase Analytics event named eventName, attaching the trigger and content type as
 * the string parameters "Trigger" and "ContentType".
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Firebase.Analytics;
using Java.Lang;


namespace Synonix.Droid
{
    public class FirebaseAnalyticsService
    {
        public void LogEvent(Context context, string Trigger, string eventName, string contentType)
        {
            // The analytics instance is looked up from the given context on every call.
            var analytics = FirebaseAnalytics.GetInstance(context);

            Bundle param = new Bundle();
            param.PutString("Trigger", Trigger);
            param.PutString("ContentType", contentType);
            analytics.LogEvent(eventName, param);
        }
    }
}
