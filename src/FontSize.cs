/*
 * Byte-backed size choice stored in TextObject.FontSize, numbered 0 to 2.
 */
namespace Blendgine.Core
{
    public enum FontSize : byte
    {
        Small,
        Medium,
        Large
    }
}
