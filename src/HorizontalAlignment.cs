/*
 * Byte-backed, values 0 to 4; the order matches VerticalAlignment, not TextAlignment.
 */
namespace Blendgine.Core
{
    public enum HorizontalAlignment : byte
    {
        Left,
        Center,
        Right,
        Stretch,
        None
    }
}
