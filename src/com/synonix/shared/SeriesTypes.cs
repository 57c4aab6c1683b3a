/*
 * String identifiers for kinds of data series, matched with Equals against each ConsumptionSeries'
 * seriesType. They cover plain consumption, production and feed, microgrid shares, per-phase in
 * and out flows, and appliance breakdowns. Because the match is by exact text, each value must
 * equal what the data carries.
 */
namespace com.synonix.shared
{
    public static class SeriesTypes 
	{
        public const string CONSUMPTION = "CONSUMPTION";
        public const string PRODUCTION = "PRODUCTION";
        public const string FEED = "FEED";
        public const string OWN_CONSUMPTION = "OWN_CONSUMPTION";

        // Microgrids
        public const string CONSUMPTION_COLLECTIVE = "CONSUMPTION_COLLECTIVE";
        public const string CONSUMPTION_FROM_PRODUCER = "CONSUMPTION_FROM_PRODUCER";
        public const string CONSUMPTION_TARIFF2 = "CONSUMPTION_TARIFF2";

        // Three Phase
        public const string CONSUMPTION_PHASE1 = "CONSUMPTION_PHASE1";
        public const string CONSUMPTION_PHASE2 = "CONSUMPTION_PHASE2";
        public const string CONSUMPTION_PHASE3 = "CONSUMPTION_PHASE3";
        public const string CONSUMPTION_UNKNOWN_PHASE = "CONSUMPTION_UNKONWN_PHASE";
        public const string CONSUMPTION_PHASE1_OUT = "CONSUMPTION_PHASE1_OUT";
        public const string CONSUMPTION_PHASE2_OUT = "CONSUMPTION_PHASE2_OUT";
        public const string CONSUMPTION_PHASE3_OUT = "CONSUMPTION_PHASE3_OUT";
        public const string CONSUMPTION_UNKNOWN_PHASE_OUT = "CONSUMPTION_UNKNOWN_PHASE_OUT";

        // Appliances
        public const string CONSUMPTION_DEVICE_BASE_LOAD = "CONSUMPTION_DEVICE_BASE_LOAD";
        public const string CONSUMPTION_DEVICE_DISHWASHER = "CONSUMPTION_DEVICE_DISHWASHER";
        public const string CONSUMPTION_DEVICE_OVEN = "CONSUMPTION_DEVICE_OVEN";
        public const string CONSUMPTION_DEVICE_REFRIGERATOR = "CONSUMPTION_DEVICE_REFRIGERATOR";
        public const string CONSUMPTION_DEVICE_UNKNOWN = "CONSUMPTION_DEVICE_UNKNOWN";
        public const string CONSUMPTION_DEVICE_WASHING_MACHINE = "CONSUMPTION_DEVICE_WASHING_MACHINE";
        public const string CONSUMPTION_DEVICE_WATER_HEATER = "CONSUMPTION_DEVICE_WATER_HEATER";
    }
}
