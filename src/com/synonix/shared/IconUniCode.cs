using System.Collections.Generic;

namespace com.synonix.shared
{
    public class IconUniCode
    {
        /// <summary>
        /// Icon key (appliance label or category, their _JALMEFEN variants, and the {disco_KEY}
        /// keys of the markdown) → glyph in the icon font. DefaultUserGroup's icon getters and
        /// SynonixAndroidFont index it directly.
        /// </summary>
        public static Dictionary<string, string> ApplianceIconCodes { get; set; } = new Dictionary<string, string>
        {
            { "BASE_LOAD", "\ue900" }, { "DISHWASHER", "\ue901" }, { "OVEN", "\ue902" }, { "REFRIGERATOR", "\ue903" },
            { "UNKNOWN", "\ue904" }, { "WASHING_MACHINE", "\ue905" }, { "WATER_HEATER", "\ue906" }, { "BASE_LOAD_JALMEFEN", "\ue907" },
            { "DISHWASHER_JALMEFEN", "\ue908" }, { "OVEN_JALMEFEN", "\ue909" }, { "REFRIGERATOR_JALMEFEN", "\ue90a" }, { "UNKNOWN_JALMEFEN", "\ue90b" },
            { "WASHING_MACHINE_JALMEFEN", "\ue90c" }, { "WATER_HEATER_JALMEFEN", "\ue90d" }, { "AIR_CONDITIONER", "\ue90e" }, { "CHARGER", "\ue90f" },
            { "COFFEE-MACHINE", "\ue910" }, { "DRYER", "\ue911" }, { "ELECTRIC_VEHICLE", "\ue912" }, { "GRINDER", "\ue913" },
            { "HAIR_DRYER", "\ue914" }, { "IRON", "\ue915" }, { "LIGHT", "\ue916" }, { "MICROWAVE", "\ue917" },
            { "RADIATOR", "\ue918" }, { "ROUTER", "\ue919" }, { "WATER_HEATING", "\ue91a" }, { "OTHERS", "\ue91b" },
            { "GHOST2", "\ue91c" }, { "house-gas", "\ue91d" }, { "house-bulb", "\ue91e" }, { "faucet", "\ue91f" },
            { "diagram_icon", "\ue920" }, { "sea-waves", "\ue921" }, { "light-bulb", "\ue922" },
        };

    }
}
