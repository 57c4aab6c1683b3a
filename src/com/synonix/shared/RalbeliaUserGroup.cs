/*
 * Supplies one user group's branding and app-store settings by overriding DefaultUserGroup. Every
 * color and icon getter passes the base value through unchanged, so this group looks like the
 * default. The demo login, Android and iOS app ids, store URLs and Android notification title come
 * from this class's private constants instead. No state changes, so each getter returns the same
 * value on every call, in any order.
 */
namespace com.synonix.shared
{
	public class RalbeliaUserGroup: DefaultUserGroup
	{
		// Demo data.
		private const string demoUserId = "demo@demo.example";
		private const string demoPassword = "<demo-password>";

		// Android constants.
		private const string androidAppId = "<android-app-id>";
		private const string androidNotificationTitle = "Ralbelia";
		private const string androidUpdateUrl = "https://play.google.com/store/apps/details?id=com.ralbelia.mobile";
		private const string androidRateUrl = "market://details?id=com.ralbelia.mobile";

		// iOS constants.
		private const string iosAppId = "<ios-app-id>";
		private const string iosUpdateUrl = "";
		private const string iosRateUrl = "";

		/// <summary>
		/// The empty body still runs the parameterless DefaultUserGroup constructor, which C# calls
		/// implicitly.
		/// </summary>
		public RalbeliaUserGroup()
		{
		}

		/// <summary>
		/// This and every override through the water heater icon getter returns the base result
		/// untouched. To give this group its own color or icon, replace that getter's base call
		/// with a value; otherwise the default keeps applying.
		/// </summary>
		public override string GetBaseLoadColor()
		{
			return base.GetBaseLoadColor();
		}

		public override string GetBaseLoadIconCode()
		{
			return base.GetBaseLoadIconCode();
		}

		public override string GetConsumptionCollectiveColor()
		{
			return base.GetConsumptionCollectiveColor();
		}

		public override string GetConsumptionColor()
		{
			return base.GetConsumptionColor();
		}

		public override string GetConsumptionFromProducerColor()
		{
			return base.GetConsumptionFromProducerColor();
		}

		public override string GetConsumptionTariff2Color()
		{
			return base.GetConsumptionTariff2Color();
		}

		public override string GetDishwasherColor()
		{
			return base.GetDishwasherColor();
		}

		public override string GetDishwasherIconCode()
		{
			return base.GetDishwasherIconCode();
		}

		public override string GetFeedColor()
		{
			return base.GetFeedColor();
		}

		public override string GetOvenColor()
		{
			return base.GetOvenColor();
		}

		public override string GetOvenIconCode()
		{
			return base.GetOvenIconCode();
		}

		public override string GetOwnConsumptionColor()
		{
			return base.GetOwnConsumptionColor();
		}

		public override string GetPhase1Color()
		{
			return base.GetPhase1Color();
		}

		public override string GetPhase2Color()
		{
			return base.GetPhase2Color();
		}

		public override string GetPhase3Color()
		{
			return base.GetPhase3Color();
		}

		public override string GetPrimaryColor()
		{
			return base.GetPrimaryColor();
		}

		public override string GetProductionColor()
		{
			return base.GetProductionColor();
		}

		public override string GetRefrigeratorColor()
		{
			return base.GetRefrigeratorColor();
		}

		public override string GetRefrigeratorIconCode()
		{
			return base.GetRefrigeratorIconCode();
		}

		public override string GetSecondaryColor()
		{
			return base.GetSecondaryColor();
		}

		public override string GetUnknownColor()
		{
			return base.GetUnknownColor();
		}

		public override string GetUnknownIconCode()
		{
			return base.GetUnknownIconCode();
		}

		public override string GetVoltage1Color()
		{
			return base.GetVoltage1Color();
		}

		public override string GetVoltage2Color()
		{
			return base.GetVoltage2Color();
		}

		public override string GetVoltage3Color()
		{
			return base.GetVoltage3Color();
		}

		public override string GetWashingMachineColor()
		{
			return base.GetWashingMachineColor();
		}

		public override string GetWashingMachineIconCode()
		{
			return base.GetWashingMachineIconCode();
		}

		public override string GetWaterHeaterColor()
		{
			return base.GetWaterHeaterColor();
		}

		public override string GetWaterHeaterIconCode()
		{
			return base.GetWaterHeaterIconCode();
		}

		/// <summary>
		/// The demo credentials are both fixed constants, so each instance of this group reports
		/// the same login.
		/// </summary>
		public override string GetDemoUserName()
		{
			return demoUserId;
		}

		public override string GetDemoPassword()
		{
			return demoPassword;
		}

		public override string GetAndroidAppId()
		{
			return androidAppId;
		}

		public override string GetAndroidUpdateUrl()
		{
			return androidUpdateUrl;
		}

		/// <summary>
		/// Two separate constants feed the update and rate getters, so changing one link leaves the
		/// other as it is.
		/// </summary>
		public override string GetAndroidRateAppUrl()
		{
			return androidRateUrl;
		}

		public override string GetAndroidNotificationTitle()
		{
			return androidNotificationTitle;
		}

		public override string GetIosAppId()
		{
			return iosAppId;
		}

		/// <summary>
		/// Like the Android getters, these return their constants unchanged; callers get whatever
		/// the iOS constants above hold.
		/// </summary>
		public override string GetIosUpdateUrl()
		{
			return iosUpdateUrl;
		}

		public override string GetIosRateAppUrl()
		{
			return iosRateUrl;
		}
	}
}
