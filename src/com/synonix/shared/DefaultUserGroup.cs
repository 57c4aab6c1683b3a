/*
 * Supplies a fixed default look for a user group. It returns hex color strings for chart series,
 * phases and appliances, icon glyphs looked up by key in IconUniCode.ApplianceIconCodes, and the
 * appliance button corner radius and border width. Color and size getters return constants, while
 * icon getters read the shared dictionary on every call. The class is abstract, so it is used
 * through subclasses, which inherit these values and can override any of them.
 * Appliance.GetApplianceFont pairs each appliance icon getter with its color getter.
 */
using System;

namespace com.synonix.shared
{
    public abstract class DefaultUserGroup : AbstractUserGroup
    {

        /// <summary>
        /// Consumption and consumption-from-producer return this same green. Each getter holds its
        /// own literal, so changing one leaves the others as they are.
        /// </summary>
        public override String GetPrimaryColor()
        {
            return "#008739";
        }

        public override String GetSecondaryColor()
        {
            return "#54B46A";
        }

        public override String GetPhase1Color()
        {
            return "#C0392B";
        }

        public override String GetPhase2Color()
        {
            return "#27AE60";
        }

        public override String GetPhase3Color()
        {
            return "#2980B9";
        }

        public override String GetConsumptionColor()
        {
            return "#008739";
        }

        /// <summary>
        /// This orange is shared with GetFeedColor, and GetWaterProducerColor returns the same blue
        /// as GetConsumptionTariff2Color.
        /// </summary>
        public override String GetProductionColor()
        {
            return "#FF8C00";
        }

        public override String GetOwnConsumptionColor()
        {
            return "#FFD700";
        }

        public override String GetWaterProducerColor()
        {
            return "#086FA7";
        }

        public override String GetConsumptionTariff2Color()
        {
            return "#086FA7";
        }

        public override String GetConsumptionCollectiveColor()
        {
            return "#CC232A";
        }

        public override String GetConsumptionFromProducerColor()
        {
            return "#008739";
        }

        public override String GetFeedColor()
        {
            return "#FF8C00";
        }

        public override String GetVoltage1Color()
        {
            return "#F39C12";
        }

        public override String GetVoltage2Color()
        {
            return "#8CA13E";
        }

        public override String GetVoltage3Color()
        {
            return "#1FD1D1";
        }

        /// <summary>
        /// Icon getters index the shared dictionary on every call. Its setter is public, so
        /// replacing the dictionary with one that lacks this key makes the getter throw
        /// KeyNotFoundException.
        /// </summary>
        public override String GetDishwasherIconCode()
        {
            return IconUniCode.ApplianceIconCodes["DISHWASHER"];
        }

        public override String GetDishwasherColor()
        {
            return "#EF9FFD";
        }

        public override String GetOvenIconCode()
        {
            return IconUniCode.ApplianceIconCodes["OVEN"];
        }

        public override String GetOvenColor()
        {
            return "#E91E63";
        }

        public override String GetRefrigeratorIconCode()
        {
            return IconUniCode.ApplianceIconCodes["REFRIGERATOR"];
        }

        public override String GetRefrigeratorColor()
        {
            return "#0288D1";
        }

        public override String GetUnknownIconCode()
        {
            return IconUniCode.ApplianceIconCodes["UNKNOWN"];
        }

        public override String GetUnknownColor()
        {
            return "#000000";
        }

        public override String GetWaterHeaterIconCode()
        {
            return IconUniCode.ApplianceIconCodes["WATER_HEATER"];
        }

        public override String GetWaterHeaterColor()
        {
            return "#F57F17";
        }

        public override String GetWashingMachineIconCode()
        {
            return IconUniCode.ApplianceIconCodes["WASHING_MACHINE"];
        }

        public override String GetWashingMachineColor()
        {
            return "#4DD0E1";
        }

        /// <summary>
        /// Appliance.GetApplianceFont also uses this base-load pair as its fallback for any key it
        /// does not know.
        /// </summary>
        public override String GetBaseLoadIconCode()
        {
            return IconUniCode.ApplianceIconCodes["BASE_LOAD"];
        }

        public override String GetBaseLoadColor()
        {
            return "#757575";
        }

        /// <summary>
        /// GetApplianceFont does not copy this radius or the border width below into the
        /// configuration it builds.
        /// </summary>
        public override float GetApplianceCornerRadius()
        {
            return 7f;
        }

        public override float GetApplianceBorderWidth()
        {
            return 1f;
        }
    }
}
