/*
 * Holds the data types filled from the API's JSON or built by the app: time ranges, consumption
 * series with raw and decoded values, containers, tariffs, alerts, the login result and
 * notifications. Newtonsoft.Json fills their public fields by name.
 * ConsumptionSeries.GetSeriesColor picks a series colour from the user group in GlobalState
 * according to seriesType.
 */
using System;
using System.Collections.Generic;
using Xamarin.Android.Net;
using System.Net.Http;
using Newtonsoft.Json;
using Android.Content;

namespace com.synonix.shared
{
    public class TimeRange
    {
        /// <summary>
        /// Both bounds are milliseconds since 1970. CalendarUtils sets to to the start of the next
        /// day, month or year, so a range includes from but not to.
        /// </summary>
        public readonly long from;
        public readonly long to;
        
        public TimeRange(long from, long to)
        {
            this.from = from;
            this.to = to;
        }
        
        public enum Scope
        { 
            /// <summary>
            /// CalendarUtils handles Day, Month and Year; for Live, its range methods return null.
            /// </summary>
            Live, Day, Month, Year
        }
    }
    
    // =======================
    // Consumption Series
    // =======================
    
    public class ConsumptionSeries
    {
        public string meterSerialNumber;
        public string seriesKey;
        public string seriesType; // either CONSUMPTION, PRODUCTION, FEED, ...
        public string type; // either integral, power, ...
        public string color;
        /// <summary>
        /// Raw API values, delta encoded: the first entry is absolute and each later one is the
        /// difference to the entry before it, which is how ProcessSeries decodes them.
        /// </summary>
        public IList<Value> values;
        /// <summary>
        /// Absolute points filled by ProcessSeries or Interpolation. x is a millisecond timestamp
        /// and y is the measurement.
        /// </summary>
        public IList<Value> valuesDecompressed;
        public double[] producersCost; // price per kWh per producer -> extra values
        public double[] producersCostPerKWh; // price per kWh per producer -> extra values
        /// <summary>
        /// GetTotalEnergyAndCost adds basePrice, totalConsumption and tariffIsNull to this
        /// dictionary. ProcessSeries, SetSeriesProperties and Clone pass the same dictionary on, so
        /// these keys appear in every copy.
        /// </summary>
        public Dictionary<string, double> extras;
        public double totalConsumption;
        public double totalCost;
        public string costKey;
        public bool fillArea;
        public double? tariff;
        public string tariffName;

        // new interface
        public double total;
        
        public double? cost;

        public string GetSeriesColor()
        {
            // When userGroup is null, every case that calls a method on it throws
            // NullReferenceException.
            var userGroup = GlobalState.GetInstance().userGroup;
            switch (seriesType)
            {
                case "CONSUMPTION":
                    return userGroup.GetConsumptionColor();
                case "OWN_CONSUMPTION":
                    return userGroup.GetOwnConsumptionColor();
                case "FEED":
                    return userGroup.GetFeedColor();
                case "PRODUCTION":
                    // Reads the selected container's producerType, so a PRODUCTION series needs a
                    // selected container.
                    return GlobalState.GetInstance().GetSelectedContainer().producerType.Equals("WATER_TURBINE") ? 
                        userGroup.GetWaterProducerColor() : 
                        userGroup.GetProductionColor();

                //three phase
                case "CONSUMPTION_PHASE1":
                    return userGroup.GetPhase1Color();
                case "CONSUMPTION_PHASE1_OUT":
                    return userGroup.GetPhase1Color();

                case "CONSUMPTION_PHASE2":
                    return userGroup.GetPhase2Color();
                case "CONSUMPTION_PHASE2_OUT":
                    return userGroup.GetPhase2Color();

                case "CONSUMPTION_PHASE3":
                    return userGroup.GetPhase3Color();
                case "CONSUMPTION_PHASE3_OUT":
                    return userGroup.GetPhase3Color();


                // These two labels and the _OUT label below return the same fixed colour string
                // instead of a user group colour.
                case "CONSUMPTION_UNKONWN_PHASE":
                case "CONSUMPTION_UNKNOWN_PHASE":
                    return "#34495E";
                case "CONSUMPTION_UNKNOWN_PHASE_OUT":
                    return "#34495E";

                //disaggregation
                case "CONSUMPTION_COLLECTIVE":
                    return userGroup.GetConsumptionCollectiveColor();
                case "CONSUMPTION_FROM_PRODUCER":
                    return userGroup.GetConsumptionFromProducerColor();
                case "CONSUMPTION_TARIFF2":
                    return userGroup.GetConsumptionTariff2Color();
                case "CONSUMPTION_DEVICE_BASE_LOAD":
                    return userGroup.GetBaseLoadColor();

                case "CONSUMPTION_DEVICE_DISHWASHER":
                    return userGroup.GetDishwasherColor();

                case "CONSUMPTION_DEVICE_OVEN":
                    return userGroup.GetOvenColor();

                case "CONSUMPTION_DEVICE_REFRIGERATOR":
                    return userGroup.GetRefrigeratorColor();

                case "CONSUMPTION_DEVICE_UNKNOWN":
                    return userGroup.GetUnknownColor();

                case "CONSUMPTION_DEVICE_WASHING_MACHINE":
                    return userGroup.GetWashingMachineColor();

                case "CONSUMPTION_DEVICE_WATER_HEATER":
                    return userGroup.GetWaterHeaterColor();
                // Any unmatched seriesType, including null, gets the primary colour.
                default:
                    return userGroup.GetPrimaryColor();
            }
        }

        public ConsumptionSeries Clone()
        {
            // Copies metadata only. values, valuesDecompressed, totals, cost and tariff fields
            // keep their defaults, while extras and the price arrays are shared with the original.
            var clone = new ConsumptionSeries();
            clone.color = color;
            clone.extras = extras;
            clone.meterSerialNumber = meterSerialNumber;
            clone.producersCost = producersCost;
            clone.producersCostPerKWh = producersCostPerKWh;
            clone.seriesKey = seriesKey;
            clone.seriesType = seriesType;
            clone.type = type;
            return clone;
        }
            
    }

    // ====================
    // Value
    // ====================

    public class Value
    {
        /// <summary>
        /// time, value and reading hold raw deltas from an API reply, while x and y hold absolute
        /// values after decoding.
        /// </summary>
        public long time;
        public long value;
        public long reading;
        public long x;
        public long y;
        public double cost;
        public double selfConsumptionReward;
        // for raw request -> time & timestamp will be set

        public Value(long x, long y)
        {
            this.x = x;
            this.y = y;
        }
        
        /// <summary>
        /// Used by ProcessSeries and InterpolateMeasurement, which set the fields one by one.
        /// </summary>
        public Value() { }
    }

    // ===================
    // Containers Class
    // ===================

    public class Container
    {
        public string id;
        public string description;

        /// <summary>
        /// CalendarUtils.IsValidRange uses these bounds to decide whether a range overlaps the
        /// container's data.
        /// </summary>
        public long firstMeasurementTime;
        public long lastMeasurementTime;
        public long liveCycleStartTime;
        /// <summary>
        /// In milliseconds. It is the lower bound for the day-view grid step and sets GlobalState's
        /// sleepTime.
        /// </summary>
        public long measurementInterval;
        public string loadProfileType;
        public string producerType;
        public string type;
        public string producerKey;
        public string measurementType;

        public bool offline;
        /// <summary>
        /// When this is null, GetTotalEnergyAndCost uses a monthly base price of 8 and adds
        /// tariffIsNull to extras.
        /// </summary>
        public Tariff tariff;
        public string solution;
        public bool hasThreePhase;
        public bool disaggregationEnabled;
        public bool disaggregationDataAvailable;

        public double? tariff_monthlyBasePrice;
        public double? tariff_pricePerkWh;
        public double? tariff_secondaryPricePerkWh;
    }

    public class Tariff
    {
        public long id;
        public string providerName;
        public string tariffName;
        public double? monthlyBasePrice;
        public double? pricePerKWh;
        public double? secondaryPricePerKWh;

        /// <summary>
        /// Sets only the three prices; id and the name fields keep their defaults.
        /// </summary>
        public Tariff(double? monthlyBaseCharge, double? pricePerUnit, double? secondaryPricePerUnit)
        {
            this.monthlyBasePrice = monthlyBaseCharge;
            this.pricePerKWh = pricePerUnit;
            this.secondaryPricePerKWh = secondaryPricePerUnit;
        }
    }

    public class DAlert {
        public string uuid;
        public string containerDescription;
        public string thresholdType;
        public string type;
        public long threshold;
    }

    public class JsonResponseApiToken : JsonResponse
    {
        public ApiTokenAndUserPreferences result;
        
        public override void Validate()
        {
            // FetchData reads result.apiToken after this check, so a reply without a result fails
            // here with NoDataException.
            base.Validate();
            if (result == null)
            {
                throw new NoDataException("No token assigned");
            }
        }
    }

    public class ApiTokenAndUserPreferences
    {
        public string apiToken;
        /// <summary>
        /// FetchData turns on analytics collection only when this flag and the user group flag are
        /// both true.
        /// </summary>
        public bool analyticsEnabledAtUserLevel;
        
        public bool analyticsEnabledAtUserGroupLevel;
    }

    public class DNotification
    {
        public string uuid;
        public string startTime;
        public string endTime;
        public string body;
        public string title;
    }
    
    public class SynonixPushNotification
    {
        public string uuid = "";
        public string startTime = "";
        public string body = "";
        public string title = "";
        public long sentTime;
    }
}
