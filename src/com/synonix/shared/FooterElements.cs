/*
 * A JSON response whose result holds the markup for the terms, privacy and imprint pages.
 */
namespace com.synonix.shared
{
    public class JsonResponseFooterElements : JsonResponse
    {
        public FooterElements result;
    }

    public class FooterElements
    {
        public string termsAndConditionsPageMarkup;
        public string privacyPageMarkup;
        public string imprintPageMarkup;
    }
}
