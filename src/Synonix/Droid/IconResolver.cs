using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Graphics;
using Android.Text;

namespace Synonix.Droid
{
    /// <summary>
    /// Turns markdown such as "{disco_OVEN} Oven" into BootstrapText: each {disco_KEY} becomes the
    /// glyph SynonixAndroidFont gives for KEY, drawn in the icon font; all other text stays as is.
    /// </summary>
    public static class IconResolver
    {
        private static readonly IIconSet iconSet = new SynonixAndroidFont();
        private static Typeface typeface;

        /// <summary>
        /// editMode is a view's IsInEditMode (the layout designer), where the font asset cannot be
        /// loaded, so the glyphs are left without the icon font. Unknown keys throw
        /// KeyNotFoundException from UnicodeForKey.
        /// </summary>
        public static BootstrapText ResolveMarkdown(Context context, string markdown, bool editMode = false)
        {
            // Split keeps the captured keys at the odd indexes, between the plain text parts.
            string[] parts = Regex.Split(markdown, @"\{disco_([^}]*)\}");
            var text = new StringBuilder();
            var glyphs = new List<(int start, int end)>();
            for (int i = 0; i < parts.Length; i++)
            {
                if (i % 2 == 0)
                {
                    text.Append(parts[i]);
                    continue;
                }
                int start = text.Length;
                text.Append(iconSet.UnicodeForKey(parts[i]));
                glyphs.Add((start, text.Length));
            }

            var bootstrapText = new BootstrapText(text.ToString());
            if (!editMode)
            {
                typeface = typeface ?? Typeface.CreateFromAsset(context.Assets, iconSet.FontPath);
                foreach (var glyph in glyphs)
                {
                    bootstrapText.SetSpan(new AwesomeTypefaceSpan(typeface), glyph.start, glyph.end, SpanTypes.InclusiveInclusive);
                }
            }
            return bootstrapText;
        }
    }
}
