/*
 * Records File and Sheet strings with signed 16-bit X, Y, Width and Height, each limited to -32768
 * to 32767, and dumps them as labelled lines.
 */
using System.Text;

namespace Blendgine.Core
{
    public class SpriteTile
    {
        public string Sheet;
        public string File;
        public short X;
        public short Y;
        public short Width;
        public short Height;

        public override string ToString()
        {
            StringBuilder writer = new StringBuilder();
            writer.AppendLine("[SpriteTile]");

            // File is printed before Sheet, the reverse of their declaration order.
            writer.Append("File: ");
            writer.AppendLine(File);
            writer.Append("Sheet: ");
            writer.AppendLine(Sheet);
            writer.Append("X: ");
            writer.AppendLine(X.ToString());
            writer.Append("Y: ");
            writer.AppendLine(Y.ToString());
            writer.Append("Width: ");
            writer.AppendLine(Width.ToString());
            writer.Append("Height: ");
            writer.AppendLine(Height.ToString());
            
            return writer.ToString();
        }
    }
}
