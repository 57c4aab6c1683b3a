using Android.Text;

namespace Synonix.Droid
{
    /// <summary>
    /// Text with icon glyphs, built by IconResolver.ResolveMarkdown and shown through TextFormatted.
    /// </summary>
    public class BootstrapText : SpannableString
    {
        public BootstrapText(string text) : base(text)
        {
        }
    }
}
