namespace com.synonix.shared
{
	/// <summary>
	/// The edition for package de.ixnenix.SWS-SmartMeter: its own demo login, store ids and links and notification
	/// title; all else comes from DefaultUserGroup.
	/// </summary>
	public class IxneNix : DefaultUserGroup
	{
		public override string GetDemoUserName() { return "demo@demo.example"; }
		public override string GetDemoPassword() { return "<demo-password>"; }
		public override string GetAndroidAppId() { return "de.ixnenix.SWS-SmartMeter"; }
		public override string GetAndroidUpdateUrl() { return "https://play.google.com/store/apps/details?id=de.ixnenix.SWS-SmartMeter"; }
		public override string GetAndroidRateAppUrl() { return "market://details?id=de.ixnenix.SWS-SmartMeter"; }
		public override string GetAndroidNotificationTitle() { return "IxneNix"; }
		public override string GetIosAppId() { return "<ios-app-id>"; }
		public override string GetIosUpdateUrl() { return ""; }
		public override string GetIosRateAppUrl() { return ""; }
	}
}
