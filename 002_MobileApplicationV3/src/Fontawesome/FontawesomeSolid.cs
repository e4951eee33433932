/*
 * Font Awesome solid glyphs as one-character strings for labels that use that font.
 */
namespace Fontawesome
{
    public static class FontawesomeSolid
    {
        public const string AngleRight = "\uf105";
    }
}
