/*
 * Tour page that fills the shared tour page layout with the online image and the absolute chart
 * text. DemoPagerAdapter places it near the end of the pager.
 */
using Android;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Views;
using Android.Widget;

namespace Synonix.Droid
{
    public class TourAbsoluteChart : Fragment
    {
        public TourAbsoluteChart() { }
        /// <summary>
        /// The Xamarin runtime calls this constructor when it wraps an existing Java object. The
        /// empty constructor lets Android recreate the fragment.
        /// </summary>
        public TourAbsoluteChart(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.TourPageLayout, container, false);

            ImageView icon = (ImageView)view.FindViewById(Resource.Id.tourImageView);
            TextView message = (TextView) view.FindViewById(Resource.Id.tourMessage);

            icon.SetImageDrawable(ContextCompat.GetDrawable(Activity, Resource.Drawable.online));
            message.Text = GetString(Resource.String.absolute);

            return view;
        }
    }
}
