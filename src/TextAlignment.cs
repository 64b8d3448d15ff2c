/*
 * Byte-backed; Center is 2 here but 1 in HorizontalAlignment, so numeric casts between them
 * mismatch.
 */
namespace Blendgine.Core
{
    public enum TextAlignment : byte
    {
        Left,
        Right,
        Center
    }
}
