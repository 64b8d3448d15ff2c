/*
 * Holds a child element placed inside another element and can push its settings onto an existing
 * instance. CopyTo writes the four fields declared here, plus the layout, transform, alignment and
 * frame values inherited from BaseObject.
 */
namespace Blendgine.Core
{
    public class ChildElement : BaseObject
    {
        public string File;
        public string InitialState = "default";
        public short InitialFrame;
        public bool IgnoreMargins;

        /// <summary>
        /// Overwrites each listed field of an existing target instead of returning a new object.
        /// Any BaseObject field not named here keeps the target's old value.
        /// </summary>
        public void CopyTo(ChildElement childElement)
        {
            childElement.Name = Name;
            childElement.Type = Type;
            childElement.File = File;
            childElement.InitialState = InitialState;
            childElement.Left = Left;
            childElement.Top = Top;
            childElement.Right = Right;
            childElement.Bottom = Bottom;
            childElement.Width = Width;
            childElement.Height = Height;
            childElement.ScaleX = ScaleX;
            childElement.ScaleY = ScaleY;
            childElement.OriginX = OriginX;
            childElement.OriginY = OriginY;
            childElement.TranslateX = TranslateX;
            childElement.TranslateY = TranslateY;
            childElement.MaxFrame = MaxFrame;
            childElement.Alpha = Alpha;
            childElement.Rotate = Rotate;
            childElement.FlipHorizontal = FlipHorizontal;
            childElement.FlipVertical = FlipVertical;
            childElement.HorizontalAlignment = HorizontalAlignment;
            childElement.VerticalAlignment = VerticalAlignment;
            childElement.IgnoreMargins = IgnoreMargins;
            childElement.InitialFrame = InitialFrame;
            childElement.Frames = Frames;
        }
    }
}
