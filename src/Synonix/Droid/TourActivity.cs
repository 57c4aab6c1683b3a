/*
 * First-run tour screen. It marks the tour as seen in preferences and shows the tour pages from
 * DemoPagerAdapter in a ViewPager, with a circle indicator in the user group's colour. Pressing
 * the next button moves on to LogIn. It raises GlobalState's androidActivityCount in OnCreate and
 * lowers it in OnStop.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.View;
using DK.Ostebaronen.Droid.ViewPagerIndicator;
using Firebase.Analytics;

namespace Synonix.Droid
{
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait, NoHistory = true)]
    public class TourActivity : FragmentActivity
    {
        private FirebaseAnalytics firebaseAnalytics;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            firebaseAnalytics = Firebase.Analytics.FirebaseAnalytics.GetInstance(this);
            if(com.synonix.shared.GlobalState.GetInstance().release) {
            firebaseAnalytics.SetCurrentScreen(this, com.synonix.shared.AnalyticsKeysAndValues.SCREEN, com.synonix.shared.AnalyticsKeysAndValues.TOUR);
            }
            // Balanced by the decrement in OnStop.
            com.synonix.shared.GlobalState.GetInstance().androidActivityCount++;

            //for disabling tour from beginning
            LogIn.showTour = false;
            // Saving false under Tour in LogIn.preferences keeps the tour from showing again once
            // it has been opened.
            ISharedPreferences prefs = GetSharedPreferences("LogIn.preferences", FileCreationMode.Private);
            var prefEditor = prefs.Edit();
            prefEditor.PutBoolean("Tour", LogIn.showTour);
            prefEditor.Commit();


            // Hides the action bar so the tour layout takes the whole screen.
            this.ActionBar.Hide();

            SetContentView(Resource.Layout.TourActivity);

            DemoPagerAdapter adapter = new DemoPagerAdapter(this.SupportFragmentManager);

            ViewPager viewPager = FindViewById<ViewPager>(Resource.Id.tourPageView);
            viewPager.Adapter = adapter;

            // next button
            Android.Views.View nextButton = FindViewById(Resource.Id.nextButton);
            nextButton.Click += delegate
            {
                // NoHistory already keeps this activity off the back stack, and Finish ends it at
                // once as well.
                StartActivity(new Android.Content.Intent(this, typeof(LogIn)));
                Finish();
            };

            CirclePageIndicator titleIndicator = FindViewById<CirclePageIndicator>(Resource.Id.titles);
            // The dimension comes back in pixels, and dividing by density gives dp. For example,
            // 12 pixels at density 2 gives 6.
            titleIndicator.Radius = this.Resources.GetDimension(Resource.Dimension.current_point_circle_indicator) / Resources.DisplayMetrics.Density;
            titleIndicator.Centered = true;
            titleIndicator.PageColor = Color.ParseColor(com.synonix.shared.GlobalState.GetInstance().userGroup.GetPrimaryColor());

            // Binding the indicator to the pager makes its dots follow page swipes, and the pager
            // then starts on the first page.
            titleIndicator.SetViewPager(viewPager);
            viewPager.SetCurrentItem(0, true);
        }

        protected override void OnStop()
        {
            com.synonix.shared.GlobalState.GetInstance().androidActivityCount--;
            base.OnStop();
        }


    }
}
