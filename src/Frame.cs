/*
 * Holds a frame index and optional transform, position, size and flip values, each nullable so it
 * can stay unset. Its text dump lists only the values that are set, in a fixed order.
 */
using System.Text;

namespace Blendgine.Core
{
    public class Frame
    {
        /// <summary>
        /// Index is not nullable, so it is always printed, even when it is 0.
        /// </summary>
        public short Index;
        public float? Rotate;
        public byte? Alpha;
        /// <summary>
        /// ScreenUnit values are scaled by Screen.Scale when created, so a Left built from 10f
        /// while Scale is 2 holds and prints 20.
        /// </summary>
        public ScreenUnit? Left;
        public ScreenUnit? Top;
        public ScreenUnit? Right;
        public ScreenUnit? Bottom;
        public ScreenUnit? Width;
        public ScreenUnit? Height;
        public float? OriginX;
        public float? OriginY;
        public float? ScaleX; // no units
        public float? ScaleY; // no units
        public ScreenUnit? TranslateX;
        public ScreenUnit? TranslateY;
        public bool? FlipHorizontal;
        public bool? FlipVertical;

        /// <summary>
        /// Writes each set value as a labelled line, but FlipHorizontal and FlipVertical are never
        /// written even when set. Floats and ScreenUnits print with the current culture, so 0.5
        /// shows as 0,5 under a German culture.
        /// </summary>
        public override string ToString()
        {
            StringBuilder writer = new StringBuilder();
            writer.AppendLine("[Frame]");
            writer.Append("Index: ");
            writer.AppendLine(Index.ToString());

            // Nullable ToString on a set value returns the inner value's text, so a label here
            // never pairs with an empty string.
            if (Rotate.HasValue)
            {
                writer.Append("Rotate: ");
                writer.AppendLine(Rotate.ToString());
            }
            if (Alpha.HasValue)
            {
                writer.Append("Alpha: ");
                writer.AppendLine(Alpha.ToString());
            }
            if (Left.HasValue)
            {
                writer.Append("Left: ");
                writer.AppendLine(Left.ToString());
            }
            if (Top.HasValue)
            {
                writer.Append("Top: ");
                writer.AppendLine(Top.ToString());
            }
            if (Right.HasValue)
            {
                writer.Append("Right: ");
                writer.AppendLine(Right.ToString());
            }
            if (Bottom.HasValue)
            {
                writer.Append("Bottom: ");
                writer.AppendLine(Bottom.ToString());
            }
            if (Width.HasValue)
            {
                writer.Append("Width: ");
                writer.AppendLine(Width.ToString());
            }
            if (Height.HasValue)
            {
                writer.Append("Height: ");
                writer.AppendLine(Height.ToString());
            }
            if (OriginX.HasValue)
            {
                writer.Append("OriginX: ");
                writer.AppendLine(OriginX.ToString());
            }
            if (OriginY.HasValue)
            {
                writer.Append("OriginY: ");
                writer.AppendLine(OriginY.ToString());
            }
            if (ScaleX.HasValue)
            {
                writer.Append("ScaleX: ");
                writer.AppendLine(ScaleX.ToString());
            }
            if (ScaleY.HasValue)
            {
                writer.Append("ScaleY: ");
                writer.AppendLine(ScaleY.ToString());
            }
            if (TranslateX.HasValue)
            {
                writer.Append("TranslateX: ");
                writer.AppendLine(TranslateX.ToString());
            }
            if (TranslateY.HasValue)
            {
                writer.Append("TranslateY: ");
                writer.AppendLine(TranslateY.ToString());
            }

            // A frame with every optional value null yields only the header and the index line.
            return writer.ToString();
        }
    }
}
