/*
 * Byte-backed, values 0 to 4, numbered like HorizontalAlignment, so Stretch is 3 in both.
 */
namespace Blendgine.Core
{
    public enum VerticalAlignment : byte
    {
        Top,
        Center,
        Bottom,
        Stretch,
        None
    }
}
