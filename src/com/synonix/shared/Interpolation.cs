/*
 * Builds the day-view chart series from GlobalState.rawDaySeries, either by resampling them onto
 * an even time grid or by copying the raw points inside a window. The window and point count come
 * from InterpolationUtils, and the chosen step is written back to
 * GlobalState.dayMeasurementInterval. SetSeriesProperties copies each source series' metadata, so
 * the new series keep their key, type, colour and extras.
 */
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Net;
using static com.synonix.shared.SynonixConstants;

namespace com.synonix.shared
{
    public class Interpolation
    {
        private GlobalState appState = GlobalState.GetInstance();
        private Dictionary<string, SortedListWithFloorAndCeiling<Value>> cache = new Dictionary<string, SortedListWithFloorAndCeiling<Value>>();
        /// <summary>
        /// Resamples every raw day series onto an even grid from dataFrom, with a step of axisSpan
        /// seconds divided by measurementCount, but never finer than the container interval. When
        /// axisSpan is under 60 during pan or zoom, the raw points inside the data window are used instead.
        /// </summary>
        public IList<ConsumptionSeries> InterpolateConsumptionSeries(IList<ConsumptionSeries> interpolatedSeriesList, float axisSpan, InterpolationUtils interpolationUtils) 
        {
            // The caller's list is emptied and refilled, and the same instance is returned.
            interpolatedSeriesList.Clear();

            if (axisSpan <60 && appState.dayPanOrZoom)
            {
                interpolatedSeriesList = CopyConsumptionSeriesList(appState.rawDaySeries, interpolatedSeriesList, interpolationUtils);
                return interpolatedSeriesList;
            }

            // axisSpan is in seconds, so multiplying by 1000 gives milliseconds per grid step.
            // Example: 86400 seconds over 288 points is 300,000 ms, and a container interval of
            // 60,000 leaves the step at 300,000.
            var interval = (long)(axisSpan  * 1000 / interpolationUtils.measurementCount);
            interval = Math.Max(interval, appState.GetSelectedContainer().measurementInterval);
            appState.dayMeasurementInterval = interval;

            foreach (var series in appState.rawDaySeries)
            {
                var newSeries = new ConsumptionSeries();
                newSeries.valuesDecompressed = new List<Value>();

                var interpolationTimeStamp = interpolationUtils.dataFrom;

                // Each raw series needs at least one point, or this index throws. Index 0 seeds
                // lastMeasurement without a window check, so it can be the left neighbour for the
                // first grid stamp.
                var lastMeasurement = series.valuesDecompressed[0];

                for(int i=1; i<series.valuesDecompressed.Count; i++) 
                {
                    // prepvent duplicated values
                    if (series.valuesDecompressed[i].x >= interpolationUtils.dataFrom && series.valuesDecompressed[i].x <= interpolationUtils.dataTo)
                    {
                        // When the previous point sits on the stamp, it is emitted and the stamp
                        // advances. The i-- makes the loop test the same current point against the
                        // next stamp.
                        if (lastMeasurement.x == interpolationTimeStamp)
                        {
                            interpolationTimeStamp = interpolationTimeStamp + interval;
                            newSeries.valuesDecompressed.Add(lastMeasurement);
                            i--;
                        }
                        else if(series.valuesDecompressed[i].x == interpolationTimeStamp)
                        {
                            interpolationTimeStamp = interpolationTimeStamp + interval;
                            newSeries.valuesDecompressed.Add(series.valuesDecompressed[i]);
                            lastMeasurement = series.valuesDecompressed[i];

                        } 
                        else if (series.valuesDecompressed[i].x > interpolationTimeStamp)
                        {
                            // The stamp lies between lastMeasurement and the current point, so a
                            // linear value is emitted and i-- retries the point. With a positive
                            // step, each retry moves the stamp forward, so the loop ends. Example:
                            // points (0, 0) and (600000, 600) with a step of 300,000 emit (0, 0),
                            // then (300000, 300), then the raw point at 600,000.
                            var value = InterpolateMeasurement(lastMeasurement, 
                                                       series.valuesDecompressed[i], interpolationTimeStamp);
                            interpolationTimeStamp = interpolationTimeStamp + interval;
                            newSeries.valuesDecompressed.Add(value);
                            i--;

                        } else {
                            // A point before the stamp only becomes the new left neighbour.
                            lastMeasurement = series.valuesDecompressed[i];
                            
                        }

                    } else
                    {
                        // Points outside the window still update the neighbour, so the first stamp
                        // at dataFrom can be interpolated from a point before it. No stamps are
                        // produced past the last raw point.
                        lastMeasurement = series.valuesDecompressed[i];
                        
                    }
                }
                newSeries = SetSeriesProperties(series, newSeries);
                interpolatedSeriesList.Add(newSeries);
            }

            return interpolatedSeriesList;
        }

        public Value InterpolateMeasurement(Value lastMeasurement, Value nextMeasurement, long desiredTime) 
        {
            Value value = new Value();
            double y;
            long x = desiredTime;
            // Linear interpolation between the two points; the cast truncates y toward zero. Only
            // x and y are set, so reading, cost and reward stay 0.
            y = lastMeasurement.y + (double)(nextMeasurement.y - lastMeasurement.y) * (x - lastMeasurement.x)  / (nextMeasurement.x - lastMeasurement.x);
            value.x = x;
            value.y = (long) y;
            return value;
        }

        public IList<ConsumptionSeries> CopyConsumptionSeriesList(IList<ConsumptionSeries> source, IList<ConsumptionSeries> destination, 
            InterpolationUtils interpolationUtils)
        {
            foreach (var series in source)
            {
                var newSeries = new ConsumptionSeries();
                newSeries.valuesDecompressed = new List<Value>();
                newSeries = SetSeriesProperties(series, newSeries);
                for (int i = 0; i < series.valuesDecompressed.Count; i++)
                {
                    // Both window bounds are inclusive, and the Value objects are shared with the
                    // source rather than copied.
                    if (series.valuesDecompressed[i].x >= interpolationUtils.dataFrom && series.valuesDecompressed[i].x <= interpolationUtils.dataTo)
                    {
                        newSeries.valuesDecompressed.Add(series.valuesDecompressed[i]);
                    }
                }
                destination.Add(newSeries);
            }
            return destination;
        }

        public ConsumptionSeries SetSeriesProperties(ConsumptionSeries sourceSeries, ConsumptionSeries destinationSeries) 
        {
            destinationSeries.color = sourceSeries.color;
            // extras and the cost arrays are assigned by reference, and no values are copied.
            destinationSeries.extras = sourceSeries.extras;
            destinationSeries.meterSerialNumber = sourceSeries.meterSerialNumber;
            destinationSeries.producersCost = sourceSeries.producersCost;
            destinationSeries.producersCostPerKWh = sourceSeries.producersCostPerKWh;
            destinationSeries.seriesKey = sourceSeries.seriesKey;
            destinationSeries.seriesType = sourceSeries.seriesType;
            destinationSeries.type = sourceSeries.type;
            return destinationSeries;
        }

        #region Deprecated

        private IList<Value> Interpolate(SortedListWithFloorAndCeiling<Value> sortedData, IList<long> timestamps) {
            
            IList<Value> result = new List<Value>();
            foreach(var timestamp in timestamps) {
                try {
                    // GetInterpolatedValue throws for a timestamp it cannot resolve. The error is
                    // printed and that timestamp is left out of the result.
                    result.Add(new Value(timestamp, GetInterpolatedValue(sortedData,timestamp)));
                } catch (Exception e) {
                    Console.WriteLine(e);
                }
            }
            return result;
        }

        private long GetInterpolatedValue(SortedListWithFloorAndCeiling<Value> data, long time) {
            Value floor = data.FloorValueFor(time);
            Value ceiling = data.CeilingValueFor(time);

            // An exact time match on either neighbour is returned as it is, before any
            // interpolation is tried.
            if (floor != null && floor.x == time) {
                return floor.y;
            } else if (ceiling != null && ceiling.x == time) {
                return ceiling.y;
            } else if (floor != null && ceiling != null) {
                return (long) (floor.y + (time - floor.x) * (ceiling.y - floor.y * 1.0) / (ceiling.x - floor.x));
            } else {
                throw new Exception("not enough values for interpolation");
            }
        }
        #endregion



    }
}
