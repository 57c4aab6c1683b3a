/*
 * Icon glyph, icon color and button border styling for drawing one appliance.
 */
namespace com.synonix.shared
{
    public class ApplianceAppearanceConfigurations
    {
        public string iconCode;
        public string iconColor;
        public string buttonBorderColor;
        public float buttonCornerRadius;
        public float buttonBorderWidth;
    }
}
