/*
 * Fixed tag strings for labelling debug output by kind: API request, response, UI flow, exception,
 * warning, navigation, info.
 */
namespace com.synonix.shared
{
    public static class DebugTags
    {
        public const string API_REQUEST = "API_REQUEST";
        public const string API_RESPONSE = "API_RESPONSE";
        public const string UIFLOW = "UI_FLOW";
        public const string EXCEPTION = "EXCEPTION";
        public const string WARNING = "WARNING";
        public const string CODENAV = "CODE_NAVIGATION";
        public const string INFO = "INFO";
    }
}
