/*
 * Tour page on disaggregation activities. It shows the new activity image and its text in the
 * shared tour page layout.
 */
using Android;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Views;
using Android.Widget;

namespace Synonix.Droid
{
    public class TourDisaggregationActivities : Fragment
    {
        public TourDisaggregationActivities() { }
        /// <summary>
        /// Constructor the Xamarin runtime uses for an existing Java object. The parameterless one
        /// lets Android rebuild the fragment after a restart.
        /// </summary>
        public TourDisaggregationActivities(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.TourPageLayout, container, false);

            ImageView icon = (ImageView)view.FindViewById(Resource.Id.tourImageView);
            TextView message = (TextView)view.FindViewById(Resource.Id.tourMessage);

            icon.SetImageDrawable(ContextCompat.GetDrawable(Activity, Resource.Drawable.new_activity));
            message.Text = GetString(Resource.String.disagg_actv);

            return view;
        }
    }
}
