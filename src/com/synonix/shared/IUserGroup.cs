/*
 * Contract for the branding and settings of one app user group. It covers chart colors for each
 * series kind, phase and voltage, plus colors and icon codes for appliance kinds. It also gives
 * appliance corner radius and border width, demo login values, and store IDs, update and rating
 * URLs and a notification title for Android and iOS.
 */
using System;

namespace com.synonix.shared
{
    public interface IUserGroup
    {
        // Get App-specific info
        String GetPrimaryColor();
        String GetSecondaryColor();
        String GetConsumptionColor();
        String GetOwnConsumptionColor();
        String GetFeedColor();
        String GetProductionColor();
        String GetWaterProducerColor();
        /// <summary>
        /// MicrogridConsumerViews passes these two colors to Color.ParseColor, so they must be
        /// strings Android can parse as colors.
        /// </summary>
        String GetConsumptionCollectiveColor();
        String GetConsumptionFromProducerColor();
        String GetConsumptionTariff2Color();
        String GetPhase1Color();
        String GetPhase2Color();
        String GetPhase3Color();
        String GetVoltage1Color();
        String GetVoltage2Color();
        String GetVoltage3Color();

        string GetBaseLoadColor();
        string GetOvenColor();
        string GetWaterHeaterColor();
        string GetRefrigeratorColor();
        string GetWashingMachineColor();
        string GetDishwasherColor();
        string GetUnknownColor();

        string GetBaseLoadIconCode();
        string GetOvenIconCode();
        string GetWaterHeaterIconCode();
        string GetRefrigeratorIconCode();
        string GetWashingMachineIconCode();
        string GetDishwasherIconCode();
        string GetUnknownIconCode();

        // Appliance settings
        float GetApplianceCornerRadius();
        float GetApplianceBorderWidth();

        // Demo logins
        String GetDemoUserName();
        String GetDemoPassword();

        // Urls
        String GetAndroidAppId();
        String GetAndroidUpdateUrl();
        String GetAndroidRateAppUrl();
        String GetAndroidNotificationTitle();
        String GetIosAppId();
        String GetIosUpdateUrl();
        String GetIosRateAppUrl();
    }
}
