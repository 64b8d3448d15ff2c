/*
 * Holds a named, typed rectangle given by its position and size in screen units.
 */
namespace Blendgine.Core
{
    /// <summary>
    /// Named rectangular bounds.
    /// </summary>
    public class Bounds
    {
        public string Type;
        public string Name;
        public ScreenUnit X;
        public ScreenUnit Y;
        public ScreenUnit Width;
        public ScreenUnit Height;
    }
}
