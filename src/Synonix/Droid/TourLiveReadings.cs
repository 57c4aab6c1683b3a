/*
 * First tour page, as placed by DemoPagerAdapter. It fills the shared tour page layout with the
 * online analytics image and the live readings text.
 */
using Android;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Views;
using Android.Widget;

namespace Synonix.Droid
{
    public class TourLiveReadings : Fragment
    {
        public TourLiveReadings() { }
        /// <summary>
        /// The Xamarin runtime uses this when it wraps an existing Java object. Android needs the
        /// empty constructor to recreate the fragment.
        /// </summary>
        public TourLiveReadings(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.TourPageLayout, container, false);

            ImageView icon = (ImageView)view.FindViewById(Resource.Id.tourImageView);
            TextView message = (TextView)view.FindViewById(Resource.Id.tourMessage);

            icon.SetImageDrawable(ContextCompat.GetDrawable(Activity, Resource.Drawable.online_analytics));
            message.Text = GetString(Resource.String.live);

            return view;
        }
    }
}
