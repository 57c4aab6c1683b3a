/*
 * Declares as abstract every setting an app edition must supply: chart and appliance colours,
 * appliance icon codes, corner radius and border width, a demo login, and the store ids, links and
 * notification title for Android and iOS. Every edition shown derives from DefaultUserGroup and
 * overrides only the login, store and title members, so its colours, icons and sizes come from
 * DefaultUserGroup.
 */
using System;

namespace com.synonix.shared
{
    /// <summary>
    /// Base of the user groups: every IUserGroup member is left to DefaultUserGroup and the groups themselves.
    /// </summary>
    public abstract class AbstractUserGroup : IUserGroup
    {
        /// <summary>
        /// Adding an abstract member here stops every concrete subclass from compiling until that
        /// subclass implements it.
        /// </summary>
        public abstract String GetPrimaryColor();
        public abstract String GetSecondaryColor();
        public abstract String GetConsumptionColor();
        public abstract String GetOwnConsumptionColor();
        public abstract String GetFeedColor();
        public abstract String GetProductionColor();
        public abstract String GetWaterProducerColor();
        public abstract String GetConsumptionCollectiveColor();
        public abstract String GetConsumptionFromProducerColor();
        public abstract String GetConsumptionTariff2Color();
        public abstract String GetPhase1Color();
        public abstract String GetPhase2Color();
        public abstract String GetPhase3Color();
        public abstract String GetVoltage1Color();
        public abstract String GetVoltage2Color();
        public abstract String GetVoltage3Color();
        public abstract string GetBaseLoadColor();
        public abstract string GetOvenColor();
        public abstract string GetWaterHeaterColor();
        public abstract string GetRefrigeratorColor();
        public abstract string GetWashingMachineColor();
        public abstract string GetDishwasherColor();
        public abstract string GetUnknownColor();
        public abstract string GetBaseLoadIconCode();
        public abstract string GetOvenIconCode();
        public abstract string GetWaterHeaterIconCode();
        public abstract string GetRefrigeratorIconCode();
        public abstract string GetWashingMachineIconCode();
        public abstract string GetDishwasherIconCode();
        public abstract string GetUnknownIconCode();
        public abstract float GetApplianceCornerRadius();
        public abstract float GetApplianceBorderWidth();
        public abstract String GetDemoUserName();
        public abstract String GetDemoPassword();
        /// <summary>
        /// In each edition shown, the update URL is the Play Store details page for the Android app
        /// id, and the rate URL is the market: link for the same id.
        /// </summary>
        public abstract String GetAndroidAppId();
        public abstract String GetAndroidUpdateUrl();
        public abstract String GetAndroidRateAppUrl();
        public abstract String GetAndroidNotificationTitle();
        /// <summary>
        /// Every edition shown returns empty strings from the two iOS URL members below.
        /// </summary>
        public abstract String GetIosAppId();
        public abstract String GetIosUpdateUrl();
        public abstract String GetIosRateAppUrl();
    }
}
