/*
 * Holds the placement, transform and appearance settings of one stage object as public fields,
 * plus a frames dictionary keyed by short that is created on first read, and renders position,
 * size, transform and frames as a labelled multi-line listing.
 */
using System.Collections.Generic;
using System.Text;

namespace Blendgine.Core
{
    /// <summary>
    /// Base object for any object that can exist on the stage.
    /// </summary>
    public class BaseObject
    {
        #region Member Variables
        /// <summary>
        /// Backing store for Frames; stays null until Frames is first read or assigned.
        /// </summary>
        private Dictionary<short, Frame> _frames;
        #endregion

        #region Public Member Variables
        public string Name;
        public string Type;
        public ScreenUnit Left;
        public ScreenUnit Top;
        public ScreenUnit Right;
        public ScreenUnit Bottom;
        /// <summary>
        /// Nullable, so width and height can be left without a value, unlike the four edge fields.
        /// </summary>
        public ScreenUnit? Width;
        public ScreenUnit? Height;
        public float OriginX;
        public float OriginY;
        /// <summary>
        /// Defaults of 1 leave the object unscaled until set.
        /// </summary>
        public float ScaleX = 1.0f;
        public float ScaleY = 1.0f;
        public ScreenUnit TranslateX;
        public ScreenUnit TranslateY;
        public short MaxFrame;
        public float Rotate;
        /// <summary>
        /// Starts at 255, the top of the byte range, so a new object is fully opaque.
        /// </summary>
        public byte Alpha = 255;
        public HorizontalAlignment HorizontalAlignment;
        public VerticalAlignment VerticalAlignment;
        public bool FlipHorizontal;
        public bool FlipVertical;
        #endregion

        #region Properties
        public Dictionary<short, Frame> Frames
        {
            // Creates and keeps an empty dictionary on first read, so callers can add frames
            // without a null check; assigning null makes the next read create a fresh one.
            get { return _frames ?? (_frames = new Dictionary<short, Frame>()); }
            set { _frames = value; }
        }
        #endregion

        #region Overrides
        public override string ToString()
        {
            var output = new StringBuilder();
            output.AppendLine("[BaseObject]");
            output.Append("Name: ");
            output.AppendLine(this.Name);
            output.Append("Left: ");
            output.AppendLine(this.Left.ToString());
            output.Append("Top: ");
            output.AppendLine(this.Top.ToString());
            output.Append("Right: ");
            output.AppendLine(this.Right.ToString());
            output.Append("Bottom: ");
            output.AppendLine(this.Bottom.ToString());
            output.Append("Width: ");
            // An unset nullable width prints as nothing after its label.
            output.AppendLine(this.Width.ToString());
            output.Append("Height: ");
            output.AppendLine(this.Height.ToString());
            output.Append("OriginX: ");
            output.AppendLine(this.OriginX.ToString());
            output.Append("OriginY: ");
            output.AppendLine(this.OriginY.ToString());
            output.Append("ScaleX: ");
            output.AppendLine(this.ScaleX.ToString());
            output.Append("ScaleY: ");
            output.AppendLine(this.ScaleY.ToString());
            output.Append("TranslateX: ");
            output.AppendLine(this.TranslateX.ToString());
            output.Append("TranslateY: ");
            output.AppendLine(this.TranslateY.ToString());
            output.AppendLine("Frames: ");
            foreach (KeyValuePair<short, Frame> frame in this.Frames)
            {
                // Each KeyValuePair prints as "[key, value]", with the frame's own ToString giving
                // the value.
                output.AppendLine(frame.ToString());
            }
            return output.ToString();
        }
        #endregion
    }
}
