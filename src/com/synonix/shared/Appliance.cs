/*
 * Holds one appliance's display data as public fields: identity, label, consumption and percentage
 * figures, an optional cost, a selection flag and its activity list. GetApplianceFont maps an
 * appliance key to an icon glyph and color, taken from the user group that GlobalState held when
 * the object was created.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace com.synonix.shared
{
    public class Appliance
    {
        public long applianceId;
        public String label;
        public String key;
        public String iconCode;
        public String color;
        public double consumption;
        public double percentage;
        public double? cost;
        /// <summary>
        /// Starts true, so a new appliance counts as selected until something sets it otherwise.
        /// </summary>
        public bool isSelected = true;
        /// <summary>
        /// Starts as an empty list, so reads never meet null unless a caller or a deserializer
        /// assigns null.
        /// </summary>
        public IList<ApplianceActivity> activities = new List<ApplianceActivity>();
        public ApplianceAppearanceConfigurations applianceAppearanceConfigurations;
        /// <summary>
        /// Read once per instance at creation, so a later change of GlobalState's user group does
        /// not reach appliances that already exist. If it is null, GetApplianceFont throws
        /// NullReferenceException on its first line.
        /// </summary>
        IUserGroup userGroup = GlobalState.GetInstance().userGroup;

        

        /// <summary>
        /// Starts from the base-load icon and color, then overwrites both when the key matches. The
        /// match is exact and case-sensitive: "OVEN" gets the oven pair, while "oven", "DRYER" or
        /// null fall through to the base-load pair. Border color stays null, and corner radius and
        /// border width stay 0. Each call returns a new object.
        /// </summary>
        public ApplianceAppearanceConfigurations GetApplianceFont(String iconName)
        {
            ApplianceAppearanceConfigurations applianceAppearance = new ApplianceAppearanceConfigurations { iconCode = userGroup.GetBaseLoadIconCode(), iconColor = userGroup.GetBaseLoadColor() };
            switch (iconName)
            {
                case "BASE_LOAD":
                    applianceAppearance.iconCode = userGroup.GetBaseLoadIconCode();
                    applianceAppearance.iconColor = userGroup.GetBaseLoadColor();
                    return applianceAppearance;
                case "DISHWASHER":
                    applianceAppearance.iconCode = userGroup.GetDishwasherIconCode();
                    applianceAppearance.iconColor = userGroup.GetDishwasherColor();
                    return applianceAppearance;
                case "OVEN":
                    applianceAppearance.iconCode = userGroup.GetOvenIconCode();
                    applianceAppearance.iconColor = userGroup.GetOvenColor();
                    return applianceAppearance;
                case "REFRIGERATOR":
                    applianceAppearance.iconCode = userGroup.GetRefrigeratorIconCode();
                    applianceAppearance.iconColor = userGroup.GetRefrigeratorColor();
                    return applianceAppearance;
                case "UNKNOWN":
                    applianceAppearance.iconCode = userGroup.GetUnknownIconCode();
                    applianceAppearance.iconColor = userGroup.GetUnknownColor();
                    return applianceAppearance;
                case "WATER_HEATER":
                    applianceAppearance.iconCode = userGroup.GetWaterHeaterIconCode();
                    applianceAppearance.iconColor = userGroup.GetWaterHeaterColor();
                    return applianceAppearance;
                case "WASHING_MACHINE":
                    applianceAppearance.iconCode = userGroup.GetWashingMachineIconCode();
                    applianceAppearance.iconColor = userGroup.GetWashingMachineColor();
                    return applianceAppearance;
                default:
                    return applianceAppearance;
            }
        }
    }
}
