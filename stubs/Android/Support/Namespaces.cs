// Stand-in for Xamarin.Android.Support (v4, v7, Design): the namespaces the app only imports, and the TabLayout type it aliases.
namespace Android.Support.Design.Widget { public class TabLayout : Java.Lang.Object { } }
namespace Android.Support.Design.Internal { internal static class NamespaceAnchor { } }
namespace Android.Support.V4.Widget { internal static class NamespaceAnchor { } }
namespace Android.Support.V4.Graphics.Drawable { internal static class NamespaceAnchor { } }
namespace Android.Support.V7.Preferences { internal static class NamespaceAnchor { } }
namespace Xamarin.Android.Support.V4 { internal static class NamespaceAnchor { } }
namespace Xamarin.Android.Support.V4.Content { internal static class NamespaceAnchor { } }
