// Stand-in for Xamarin.Firebase.Analytics: FirebaseAnalytics writes its events to the device log (Events "analytics").
using System.Linq;
using Android.App;
using Android.Content;
using Android.Host;
using Android.OS;

namespace Firebase.Analytics
{
    public sealed class FirebaseAnalytics : Java.Lang.Object
    {
        static readonly FirebaseAnalytics instance = new FirebaseAnalytics();
        public static FirebaseAnalytics GetInstance(Context context) => instance;

        /// <summary>
        /// Event names are not checked here, unlike the library, which drops reserved or malformed
        /// names.
        /// </summary>
        public void LogEvent(string name, Bundle parameters) =>
            Events.Add("analytics", name + (parameters == null ? "" : " {" + string.Join(", ", parameters.KeySet().OrderBy(k => k).Select(k => k + "=" + parameters.GetString(k))) + "}"));

        public void SetCurrentScreen(Activity activity, string screenName, string screenClassOverride) =>
            Events.Add("analytics", "screen " + screenName + " (" + (screenClassOverride ?? activity?.GetType().Name) + ")");
    }
}
