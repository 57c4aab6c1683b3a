/*
 * Holds the consumption series passed to its constructor, together with a nested list of OxyPlot
 * data points that starts out empty.
 */
using System.Collections.Generic;
using OxyPlot;

namespace Synonix.Droid
{
    public class LiveData
    {
        public IList<com.synonix.shared.ConsumptionSeries> consumptionSeries;

        public List<List<DataPoint>> dataPoints = new List<List<DataPoint>>();

        public LiveData(IList<com.synonix.shared.ConsumptionSeries> consumptionSeries)
        {
            this.consumptionSeries = consumptionSeries;
        }

        public void GetDataPointsPerSeries()
        {
            foreach (var consumptionSeriesItem in consumptionSeries)
            {
            }     
        }

    }
}
