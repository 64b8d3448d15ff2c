/*
 * Static screen settings; ScreenUnit applies Scale only when built, so changing Scale later leaves
 * existing values unchanged.
 */
namespace Blendgine.Core
{
    public class Screen
    {
        public static float Width = 960;
        public static float Height = 640;

        public static float OriginalWidth = 960;
        public static float OriginalHeight = 640;

        public static float Scale = 1;

        public static bool Fullscreen = false;
    }
}
