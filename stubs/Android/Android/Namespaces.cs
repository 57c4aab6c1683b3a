// Stand-in: namespaces of the Android platform that the shared code only imports.
namespace Android.Content { internal static class NamespaceAnchor { } }
namespace Android.Graphics { internal static class NamespaceAnchor { } }
namespace Android.Net { internal static class NamespaceAnchor { } }
