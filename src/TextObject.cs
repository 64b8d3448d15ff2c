/*
 * Adds text settings on top of the inherited BaseObject layout: font, size, key, colour as three
 * 0–255 bytes, alignment and wrapping.
 */
namespace Blendgine.Core
{
    public class TextObject : BaseObject
    {
        public string Font;
        public FontSize FontSize;
        public string TextKey;
        public byte Red;
        public byte Green;
        public byte Blue;
        public TextAlignment TextAlignment;
        public bool TextWrap;
        public bool IsLiteral;
        public bool IgnoreSpecialLanguageFlags;
        public float? ScaleForeignLatin;
    }
}
