/*
 * Keeps one shared set of chart objects (live, day, month and year) behind a lazily created
 * singleton, along with a liveData flag, so every caller reads and changes the same instances.
 * CustomisedCategoryAxis overrides OxyPlot's tick calculation. On its first call it replaces the
 * base ticks with even values from 0 up to the axis maximum, and on every later call it returns
 * those cached lists without recomputing them.
 */
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using OxyPlot.Series;
using System.Collections.Generic;
using System.Timers;


namespace Synonix.Droid
{
    /// <summary>
    /// This is the chart object that's used throughout the application
    /// it has a singleton so that every of these should have all the properties
    /// that are required for the daily, monthly and yearly view
    /// </summary>
    public class ChartObjects
    {
        private static ChartObjects fragmentObjects;

        public bool liveData;

        public LiveChart live = new LiveChart();

        public DayChart day = new DayChart();

        public MonthChart month = new MonthChart();

        public YearChart year = new YearChart();

        private ChartObjects()
        {
        }
        /// <summary>
        /// Singelton method to access the object
        /// </summary>
        /// <returns></returns>
        public static ChartObjects getInstance()
        {
            // The instance is created on the first call, and every later call returns that same
            // object.
            if (fragmentObjects == null)
            {
                fragmentObjects = new ChartObjects();
            }

            return fragmentObjects;
        }
    }

    public class CustomisedCategoryAxis : CategoryAxis
    {
        private int tickCalculations = 0;
        private IList<double> majorLabelValues;
        private IList<double> majorTickValues;
        private IList<double> minorTickValues;

        public override void GetTickValues(out IList<double> majorLabelValues, out IList<double> majorTickValues, out IList<double> minorTickValues)
        {
            base.GetTickValues(out majorLabelValues, out majorTickValues, out minorTickValues);

            // Only the first call computes ticks. They are then cached for the life of the axis,
            // so a later change to ActualMaximum does not change them.
            if(tickCalculations==0)
            {
                this.minorTickValues =  minorTickValues = LimitTickValues(this.ActualMinimum, this.ActualMaximum);

                // The label list and the major-tick list are one shared list object. The minor
                // ticks are a separate list with the same values.
                this.majorLabelValues = this.majorTickValues = majorTickValues = majorLabelValues = LimitTickValues(this.ActualMinimum, this.ActualMaximum);
                tickCalculations++;
                return;
            }


            // Later calls return the cached lists. The labels get the major-tick list, which is
            // the same object stored for the labels on the first call.
            majorLabelValues = this.majorTickValues;
            majorTickValues = this.majorTickValues;
            minorTickValues = this.minorTickValues;


        }

        /// <summary>
        /// The method yields 0, 2, 4 and so on up to max inclusive, always starting at 0 whatever
        /// min is. For example, max 7 gives 0, 2, 4, 6, and max 23 gives the 12 values 0 to 22. A
        /// negative max gives an empty list.
        /// </summary>
        private IList<double> LimitTickValues(double min, double max)
        {
            List<double> ticks = new List<double>();

            for (int majorLabel = 0; majorLabel <= max; majorLabel=majorLabel+2)
            {
                ticks.Add(majorLabel);

            }

            return ticks;
        }
    }



}
