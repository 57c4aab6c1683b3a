// Stand-in for Android.Content.PM: the package's version (from the manifest) and the manifest enums the app names.
using System;
using System.IO;
using System.Xml.Linq;

namespace Android.Content.PM
{
    [Flags] public enum PackageInfoFlags { Activities = 1, MetaData = 128 }

    [Flags]
    public enum ConfigChanges { Mcc = 1, Mnc = 2, Locale = 4, Touchscreen = 8, Keyboard = 16, KeyboardHidden = 32, Navigation = 64, Orientation = 128,
        ScreenLayout = 256, UiMode = 512, ScreenSize = 1024, SmallestScreenSize = 2048, LayoutDirection = 8192, FontScale = 1073741824 }

    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1, User = 2, Behind = 3, Sensor = 4, Nosensor = 5 }

    public partial class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; }
        public int VersionCode { get; set; }
    }

    public partial class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager Instance = new PackageManager();
        public partial class NameNotFoundException : Java.Lang.Exception { public NameNotFoundException(string m) : base(m) { } }
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            // Only the app's own package is known and the flags are ignored. Android looks up any
            // installed package by name.
            if (packageName != Host.Host.PackageName) throw new NameNotFoundException(packageName);
            var f = Path.Combine(Host.Host.ResDir, "..", "Properties", "AndroidManifest.xml");
            XNamespace a = "http://schemas.android.com/apk/res/android";
            var m = File.Exists(f) ? XDocument.Load(f).Root : null;
            return new PackageInfo { PackageName = packageName, VersionName = (string)m?.Attribute(a + "versionName") ?? "1.0", VersionCode = (int?)m?.Attribute(a + "versionCode") ?? 1 };
        }
    }
}
