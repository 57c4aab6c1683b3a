/*
 * Contract mapping keys or attribute indexes to icon glyph strings, plus their font path.
 */
namespace Synonix.Droid
{
    public interface IIconSet
    {
        string UnicodeForKey(string key);
        string IconCodeForAttrIndex(int index);
        string FontPath { get; }
    }
}
