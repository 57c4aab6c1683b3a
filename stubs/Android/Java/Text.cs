// Stand-in for Java.Text and the namespaces Java.Util and Java.Security, which the app only imports or names.
namespace Java.Text
{
    public partial class DecimalFormat : Java.Lang.Object
    {
        public DecimalFormat(string pattern) { }
    }
}

namespace Java.Util { internal static class NamespaceAnchor { } }
namespace Java.Security { internal static class NamespaceAnchor { } }
