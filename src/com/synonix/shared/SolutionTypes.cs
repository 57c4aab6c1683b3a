/*
 * String identifiers for a container's solution kind. MicrogridConsumerViews adds a grid total
 * only when the selected container's solution equals MICROGRID_CONSUMER.
 */
namespace com.synonix.shared
{
    public static class SolutionTypes
	{
        public const string STANDARD = "STANDARD";
        public const string PRODUCTION_CONSUMPTION = "PRODUCTION_CONSUMPTION";
        public const string BIDIRECTIONAL = "BIDIRECTIONAL";
        public const string PRODUCTION = "PRODUCTION";
        public const string TWO_TARIFF = "TWO_TARIFF";
        public const string MICROGRID_CONSUMER = "MICROGRID_CONSUMER";
        public const string STANDARD_GAS = "STANDARD_GAS";
        public const string STANDARD_WATER = "STANDARD_WATER";
        public const string STANDARD_HEAT = "STANDARD_GAS"; // no such thing as standard heat

    }
}
