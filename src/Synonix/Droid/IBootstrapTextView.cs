/*
 * Contract for a view that holds formatted bootstrap text or markdown.
 */
using System;
namespace Synonix.Droid
{
    public interface IBootstrapTextView
    {
        void SetBootstrapText(BootstrapText bootstrapText);
        BootstrapText GetBootstrapText();
        void SetMarkdownText(String text);
    }
}
