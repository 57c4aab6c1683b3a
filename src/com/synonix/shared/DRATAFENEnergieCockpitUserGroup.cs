namespace com.synonix.shared
{
	/// <summary>
	/// The edition for package de.dratafen.energiecockpit: its own demo login, store ids and links and notification
	/// title; all else comes from DefaultUserGroup.
	/// </summary>
	public class DRATAFENEnergieCockpitUserGroup : DefaultUserGroup
	{
		public override string GetDemoUserName() { return "demo@demo.example"; }
		public override string GetDemoPassword() { return "<demo-password>"; }
		public override string GetAndroidAppId() { return "de.dratafen.energiecockpit"; }
		public override string GetAndroidUpdateUrl() { return "https://play.google.com/store/apps/details?id=de.dratafen.energiecockpit"; }
		public override string GetAndroidRateAppUrl() { return "market://details?id=de.dratafen.energiecockpit"; }
		public override string GetAndroidNotificationTitle() { return "DRATAFEN EnergieCockpit"; }
		public override string GetIosAppId() { return "<ios-app-id>"; }
		public override string GetIosUpdateUrl() { return ""; }
		public override string GetIosRateAppUrl() { return ""; }
	}
}
