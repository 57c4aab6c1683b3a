/*
 * Shows one page of the image tour: the notifications picture above its localized caption, using
 * the shared TourViewPagerImage layout. The other tour pages are built the same way with different
 * images and captions.
 */
using System;
using System.Net.Http;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Util;
using Newtonsoft.Json;
using Synonix.Droid;
using Android.Graphics;
using Android.Views.InputMethods;
using Android.Text;
using static Android.Widget.RadioGroup;
using Newtonsoft.Json.Linq;
using Android.Support.V4.Content;
using Android.Support.V4.Widget;
using Android.Support.V4.App;
using static Android.Widget.AdapterView;

namespace Synonix.Droid
{
	public class TourNotifications : Android.Support.V4.App.Fragment
	{
		/// <summary>
		/// Android uses the empty constructor to recreate the fragment itself; Xamarin.Android uses
		/// the handle constructor when it wraps an existing Java instance.
		/// </summary>
		public TourNotifications(){}
		public TourNotifications(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// The view is not attached to container because the fragment manager adds the returned
			// view.
			View view = inflater.Inflate(Resource.Layout.TourViewPagerImage, container, false);

			ImageView imageView = (ImageView)view.FindViewById(Resource.Id.customCaptionImageView);
			TextView captionText = (TextView)view.FindViewById(Resource.Id.captionTextView);

			// Activity must be attached here, because ContextCompat uses it as the context to load
			// the drawable.
			imageView.SetImageDrawable(ContextCompat.GetDrawable(Activity, Resource.Drawable.tour_notifications));
			captionText.Text = GetString(Resource.String.tourNotificationId);

			return view;
		}
	}
}
