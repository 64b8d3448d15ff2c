/*
 * Describes an image-backed child object with a texture name plus tiling and margin flags. Its
 * dump shows the name, texture, inherited layout and transform values, then each frame's dump.
 */
using System.Text;

namespace Blendgine.Core
{
    public class Sprite : BaseObject
    {
        public string Texture;
        public bool Tiled;
        public bool IgnoreMargins;

        /// <summary>
        /// Unlike the Element and Frame dumps, writes every label unconditionally instead of
        /// checking for a value first. Tiled, IgnoreMargins, Alpha and the flips are not part of
        /// this dump.
        /// </summary>
        public override string ToString()
        {
            var writer = new StringBuilder();
            writer.AppendLine("[Sprite]");
            writer.Append("Name: ");
            writer.AppendLine(Name);
            writer.Append("Texture: ");
            writer.AppendLine(Texture);
            writer.Append("Left: ");
            writer.AppendLine(Left.ToString());
            writer.Append("Top: ");
            writer.AppendLine(Top.ToString());
            writer.Append("Right: ");
            writer.AppendLine(Right.ToString());
            writer.Append("Bottom: ");
            writer.AppendLine(Bottom.ToString());
            writer.Append("Width: ");
            writer.AppendLine(Width.ToString());
            writer.Append("Height: ");
            writer.AppendLine(Height.ToString());
            writer.Append("Rotate: ");
            writer.AppendLine(Rotate.ToString());
            writer.Append("OriginX: ");
            writer.AppendLine(OriginX.ToString());
            writer.Append("OriginY: ");
            writer.AppendLine(OriginY.ToString());
            writer.Append("ScaleX: ");
            writer.AppendLine(ScaleX.ToString());
            writer.Append("ScaleY: ");
            writer.AppendLine(ScaleY.ToString());
            writer.Append("TranslateX: ");
            writer.AppendLine(TranslateX.ToString());
            writer.Append("TranslateY: ");
            writer.AppendLine(TranslateY.ToString());

            writer.AppendLine("Frames: ");
            foreach (var frame in Frames)
            {
                writer.AppendLine(frame.ToString());
            }

            return writer.ToString();
        }
    }
}
