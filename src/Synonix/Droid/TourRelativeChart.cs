/*
 * A tour page for the relative chart: its image and localized caption are placed in the shared
 * TourViewPagerImage layout.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Support.V4.Content;
using Android.Support.V4.App;

namespace Synonix.Droid
{
	public class TourRelativeChart : Android.Support.V4.App.Fragment
	{
		public TourRelativeChart(){}
		public TourRelativeChart(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View view = inflater.Inflate(Resource.Layout.TourViewPagerImage, container, false);

			ImageView imageView = (ImageView)view.FindViewById(Resource.Id.customCaptionImageView);
			TextView captionText = (TextView)view.FindViewById(Resource.Id.captionTextView);

			// Both ids must exist in TourViewPagerImage, because FindViewById returns null
			// otherwise and these calls would then throw.
			imageView.SetImageDrawable(ContextCompat.GetDrawable(Activity, Resource.Drawable.tour_relativeChart));
			captionText.Text = GetString(Resource.String.tourRelativeId);

			return view;
		}
	}
}
