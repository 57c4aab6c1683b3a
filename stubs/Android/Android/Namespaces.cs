// Stand-in: namespaces of the Android platform that the app only imports.
namespace Android.Animation { internal static class NamespaceAnchor { } }
namespace Android.Media { internal static class NamespaceAnchor { } }
namespace Android.Icu.Util { internal static class NamespaceAnchor { } }
