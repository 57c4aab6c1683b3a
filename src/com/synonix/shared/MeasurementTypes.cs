/*
 * String names of the measured medium: electricity, gas or water.
 */
namespace com.synonix.shared
{
    public static class MeasurementTypes
    {
        public const string ELECTRICITY = "ELECTRICITY";
        public const string GAS = "GAS";
        public const string WATER = "WATER";
    }
}
