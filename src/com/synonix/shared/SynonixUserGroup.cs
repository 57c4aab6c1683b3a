namespace com.synonix.shared
{
	/// <summary>
	/// The default edition, for any package LogIn.GetUserGroup does not name: its own demo login,
	/// store ids and links and notification title; all else comes from DefaultUserGroup.
	/// </summary>
	public class SynonixUserGroup : DefaultUserGroup
	{
		public override string GetDemoUserName() { return "demo@demo.example"; }
		public override string GetDemoPassword() { return "demo"; }
		public override string GetAndroidAppId() { return "com.synonix.mobile"; }
		public override string GetAndroidUpdateUrl() { return "https://play.google.com/store/apps/details?id=com.synonix.mobile"; }
		public override string GetAndroidRateAppUrl() { return "market://details?id=com.synonix.mobile"; }
		public override string GetAndroidNotificationTitle() { return "Synonix"; }
		public override string GetIosAppId() { return "<ios-app-id>"; }
		public override string GetIosUpdateUrl() { return ""; }
		public override string GetIosRateAppUrl() { return ""; }
	}
}
