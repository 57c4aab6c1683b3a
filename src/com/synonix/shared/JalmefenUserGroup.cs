namespace com.synonix.shared
{
	/// <summary>
	/// The edition for package de.vellario.jalmefen: its own demo login, store ids and links and
	/// notification title; all else comes from DefaultUserGroup. Callers test for this class to
	/// show the _JALMEFEN icons and primary-colour borders.
	/// </summary>
	public class JalmefenUserGroup : DefaultUserGroup
	{
		public override string GetDemoUserName() { return "demo@demo.example"; }
		public override string GetDemoPassword() { return "<demo-password>"; }
		public override string GetAndroidAppId() { return "de.vellario.jalmefen"; }
		public override string GetAndroidUpdateUrl() { return "https://play.google.com/store/apps/details?id=de.vellario.jalmefen"; }
		public override string GetAndroidRateAppUrl() { return "market://details?id=de.vellario.jalmefen"; }
		public override string GetAndroidNotificationTitle() { return "Jalmefen"; }
		public override string GetIosAppId() { return "<ios-app-id>"; }
		public override string GetIosUpdateUrl() { return ""; }
		public override string GetIosRateAppUrl() { return ""; }
	}
}
