/*
 * Supplies the pages of the tour pager. It builds a fixed list of tour fragments once, in the
 * constructor, and the pager then asks it for the page count and for the fragment at each
 * position.
 */
using System.Collections.Generic;
using Android.Support.V4.App;
using Firebase.Analytics;

namespace Synonix.Droid
{
    public class DemoPagerAdapter : FragmentPagerAdapter
    {
        List<Android.Support.V4.App.Fragment> fragments;
        int fragmentCount;

        public DemoPagerAdapter(FragmentManager fm) : base(fm)
        {
            //list of fragments (the pages)
            fragments = new List<Android.Support.V4.App.Fragment>()
            {
                 new TourLiveReadings(),
                 new TourSpinner(),
                 new TourDatePicker(),
                 new TourChartTooltip(),
                 new TourCostInfo(),
                 new TourRangeSelection(),
                 new TourRectangleSelection(),
                 new TourThreePhase(),
                 new TourDisaggregation(),
                 new TourDisaggregationSeries(),
                 new TourDisaggregationActivities(),
                 new TourNotifications(),
                 new TourAbsoluteChart(),
                 new TourRelativeChart()
            };
            // List order is page order, with fourteen entries. The count is cached because nothing
            // in this class changes the list after construction.
            fragmentCount = fragments.Count;
        }

        public override int Count {
            get {  return fragmentCount; }
        }

        public override Android.Support.V4.App.Fragment GetItem(int position)
        {
            // Returns the same instance for a position every time it is asked. A position outside
            // 0 to Count-1 makes the list indexer throw.
            return fragments[position];
        }

    }
}
