/*
 * Turns delta-encoded consumption series into absolute chart points and derives totals from them.
 * ProcessAllSeries can keep only rate-type series and runs each one through ProcessSeries, which
 * rebuilds x, y, reading and cost fields as running sums. RectangleEnergyAndCost integrates the
 * decoded points inside the value window held in GlobalState. GetTotalEnergyAndCost adds base
 * price and phase totals to a series' extras, and FormatDecimal and GetActivityMap prepare values
 * for display.
 */
using System;
using System.Collections.Generic;

namespace com.synonix.shared
{
    public class DataProcessing
    {
        
        public static IList<ConsumptionSeries> ProcessAllSeries(IList<ConsumptionSeries> series, bool filterPower  = false ) {

            IList<ConsumptionSeries> processedSeries = new List<ConsumptionSeries>();
            for(int i = 0; i < series.Count; i++)
            {
                // With filterPower, only series whose type is exactly POWER, VOLUME_FLOW or
                // VOLTAGE are kept. The comparison is case-sensitive.
                if (filterPower) 
                {
                    if(series[i].type.Equals("POWER") || series[i].type.Equals("VOLUME_FLOW") || 
                       series[i].type.Equals("VOLTAGE") )
                    {
                        processedSeries.Add(ProcessSeries(series[i]));
                    }
                } else 
                {
                    processedSeries.Add(ProcessSeries(series[i]));
                }
            }
            return processedSeries;
        }

        public static ConsumptionSeries ProcessSeries(ConsumptionSeries series) 
        {
            // Metadata is copied by reference, so extras remains the source's dictionary and later
            // additions show up in both.
            var processedSeries = new ConsumptionSeries();
            processedSeries.seriesKey = series.seriesKey;
            processedSeries.seriesType = series.seriesType;
            processedSeries.color = series.color;
            processedSeries.type = series.type;
            processedSeries.producersCostPerKWh = series.producersCostPerKWh;
            processedSeries.extras = series.extras;
            processedSeries.total = series.total;
            processedSeries.cost = series.cost;

            processedSeries.valuesDecompressed = new List<Value>();
            // An empty values list yields a series with an empty, non-null valuesDecompressed.
            if(series.values.Count == 0) 
            {
                return processedSeries;
            }
            Value value = new Value();
            value.x = series.values[0].time;
            value.y = series.values[0].value;
            value.reading = series.values[0].reading;
            value.cost = series.values[0].cost;
            value.selfConsumptionReward = series.values[0].selfConsumptionReward;
            processedSeries.valuesDecompressed.Add(value);
            // Each raw entry holds the difference to the entry before it, so every field is its
            // delta plus the previous decoded field. Example: times 1000, 60, 60 give x values
            // 1000, 1060, 1120. Index i-1 is always valid because one decoded value is added per
            // step.
            for(int i = 1; i < series.values.Count; i++) 
            {
                value = new Value();
                value.x = processedSeries.valuesDecompressed[i - 1].x + series.values[i].time;
                value.y = processedSeries.valuesDecompressed[i - 1].y + series.values[i].value;
                value.reading = processedSeries.valuesDecompressed[i - 1].reading + series.values[i].reading;
                value.cost = processedSeries.valuesDecompressed[i - 1].cost + series.values[i].cost;
                value.selfConsumptionReward = processedSeries.valuesDecompressed[i - 1].selfConsumptionReward + series.values[i].selfConsumptionReward;
                processedSeries.valuesDecompressed.Add(value);
            }
            return processedSeries;
        }

        public static Dictionary<string, double> GetTotalEnergyAndCost(ref IList<ConsumptionSeries> consumptionSeries, DateTime date) 
        {
            var state = GlobalState.GetInstance();
            var tariff = state.GetSelectedContainer().tariff;
            // Without a tariff, or with a tariff that has no monthly price, a base price of 8 per
            // month is used.
            var basePrice = tariff?.monthlyBasePrice ?? 8;
            var basePriceToApply = basePrice;
            foreach (var series in consumptionSeries) {
                // Only the first series whose extras exist and lack basePrice is filled and
                // returned. When no series qualifies, for example once each series with extras
                // already has basePrice, the method returns null.
                if (series.extras != null && !series.extras.ContainsKey("basePrice"))
                {
                    if (state.selectedTimeSpan == SynonixConstants.SelectedTimeSpan.DAY)
                    {
                        // Example: a monthly base of 8 in a 28-day February gives about 0.286 per
                        // day. MONTH and LIVE keep the monthly figure.
                        basePriceToApply = basePrice / DateTime.DaysInMonth(date.Year, date.Month); 
                        
                    }
                    
                    
                    if (state.selectedTimeSpan == SynonixConstants.SelectedTimeSpan.YEAR)
                    {
                        basePriceToApply = basePrice * 12; 
                    }
                    series.extras.Add("basePrice", basePriceToApply);

                    if (series.extras.ContainsKey("totalConsumptionPhase1"))
                    {
                        // Expects all three phase keys once the phase 1 key exists; a missing
                        // phase 2 or 3 key throws KeyNotFoundException.
                        var totalConsumption = series.extras["totalConsumptionPhase1"] + series.extras["totalConsumptionPhase2"] + series.extras["totalConsumptionPhase3"];
                        series.extras.Add("totalConsumption", totalConsumption);
                    }

                    if (tariff == null && !series.extras.ContainsKey("tariffIsNull"))
                    {
                        series.extras.Add("tariffIsNull", 0);
                    }
                    // Returns the series' own dictionary, changed in place, not a copy.
                    return series.extras;
                } 
            }
            return null;
        }

        public static double RectangleEnergyAndCost(ConsumptionSeries cs, int sign = -1) 
        {
            var appState = GlobalState.GetInstance();
            var energyInKWh = 0.0;
            var cap = appState.valueWindowTo;
            var bottom = appState.valueWindowFrom;

            // Each interval from point i-1 to point i is a rectangle. Its height is point i's
            // value above the window bottom, capped at the window top; values below the bottom add
            // nothing. The time difference is in milliseconds, and dividing by 3.6E+6 turns it
            // into hours.
            for (int i = 1; i < cs.valuesDecompressed.Count; i++) {
                // y is scaled by 10^-3 and made positive before it is compared with the window, so
                // negative values count by their size.
                var value = cs.valuesDecompressed[i].y * Math.Pow(10, -3);
                value = Math.Abs(value);
                if (value >= appState.valueWindowFrom && value <= appState.valueWindowTo) {
                    // Example: a y of 2,000,000 gives 2000. With a window from 0 to 5000 and one
                    // hour between points, this adds 2000, and the electricity scaling below turns
                    // it into 2.
                    energyInKWh += Math.Abs(((value - bottom) * (cs.valuesDecompressed[i].x - cs.valuesDecompressed[i-1].x)) / 3.6E+6);
                } else if (value > appState.valueWindowTo) {
                    energyInKWh += ((cap - bottom) * (cs.valuesDecompressed[i].x - cs.valuesDecompressed[i-1].x)) / 3.6E+6;
                }
            }
            // power is always showing in W, volt is always showing in mV
            return appState.showThreePhase || appState.GetSelectedContainer().measurementType.Equals("ELECTRICITY")  ? energyInKWh * Math.Pow(10, -3): energyInKWh;
        }

        public static double FormatDecimal(double value) {
            double ret;
            // Keeps fewer decimals as the size grows: four below 0.001, three below 1, two below
            // 10, one below 100, and none above that. Math.Round rounds midpoints to even.
            // Example: 3.14159 becomes 3.14.
            if (Math.Abs(value) <  0.001)
            {
                ret =  Math.Round(value * 10000) / 10000;
            } else if (Math.Abs(value) < 1) 
            {
                ret =  Math.Round(value * 1000) / 1000;
            } 
            else if (Math.Abs(value) < 10) 
            {
                ret =  Math.Round(value * 100) / 100;
            }
            else if (Math.Abs(value) < 100) 
            {
                ret = Math.Round(value * 10) / 10;
            }
            else 
            {
                ret = Math.Round(value);
            }

            return ret;
        }

        public static IDictionary<string,IList<ApplianceActivity>> GetActivityMap(IList<ApplianceActivity> activities) 
        {
            Dictionary<string, IList<ApplianceActivity>> deviceTypeToActivitiesMap = new Dictionary<string, IList<ApplianceActivity>>();
            foreach (var activity in activities) {
                // TryAdd creates a list only for the first activity of each device type.
                // Activities keep their input order within each list.
                deviceTypeToActivitiesMap.TryAdd(activity.deviceType, new List<ApplianceActivity>());
                deviceTypeToActivitiesMap[activity.deviceType].Add(activity);
            }
            return deviceTypeToActivitiesMap;
        }
        
    }
    
}
