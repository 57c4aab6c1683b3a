// Stand-in for Xamarin.GooglePlayServices.Base: Play Services are always available on the device.
using Android.Content;

namespace Android.Gms.Common
{
    public class ConnectionResult : Java.Lang.Object
    {
        public const int Success = 0;
    }

    public class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();
        public virtual int IsGooglePlayServicesAvailable(Context context) => ConnectionResult.Success;
        public virtual bool IsUserResolvableError(int errorCode) => false;
        /// <summary>
        /// Only SUCCESS is named here; the library names other known codes too.
        /// </summary>
        public virtual string GetErrorString(int errorCode) => errorCode == ConnectionResult.Success ? "SUCCESS" : "UNKNOWN_ERROR_CODE(" + errorCode + ")";
    }
}
