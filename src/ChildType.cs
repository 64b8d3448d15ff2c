/*
 * Byte-backed kind tag, values 0 to 2, named like the Sprite, ChildElement and TextObject classes.
 */
namespace Blendgine.Core
{
    public enum ChildType : byte
    {
        Sprite,
        ChildElement,
        TextObject
    }
}
