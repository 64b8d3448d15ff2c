/*
 * Describes a top-level element: its source file, layout and transform values, playback rate and a
 * lazily created list of states. It also renders a readable text dump that nests each state's own
 * dump.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Blendgine.Core
{
    public class Element
    {
        /// <summary>
        /// Backing list for States; it stays null until the getter first runs.
        /// </summary>
        private List<ElementState> _states;
        public string File;
        public string Name;
        public string InitialState = "default";
        public string Type;
        public byte Alpha = 255;
        public short FramesPerSecond = 30;
        public float? ScaleX;
        public float? ScaleY;
        public float? Rotate;
        public ScreenUnit? Left;
        public ScreenUnit? Top;
        public ScreenUnit? Right;
        public ScreenUnit? Bottom;
        public float? OriginX;
        public float? OriginY;
        public ScreenUnit? Width;
        public ScreenUnit? Height;
        public HorizontalAlignment HorizontalAlignment;
        public VerticalAlignment VerticalAlignment;
        public bool FlipHorizontal;
        public bool FlipVertical;
        public bool AltFlip;

        public List<ElementState> States
        {
            // Creates and stores an empty list on first read, and again after null is assigned, so
            // callers can iterate or add without a null check.
            get { return _states ?? (_states = new List<ElementState>()); }
            set { _states = value; }
        }

        /// <summary>
        /// Always prints File, Name, Type, initial state and FPS, but prints Left, Top, Width,
        /// Height, ScaleX and ScaleY only when they have a value. Right, Bottom, Rotate, origins,
        /// alpha and flips are left out, and a null string field yields just a line break.
        /// </summary>
        public override string ToString()
        {
            StringBuilder writer = new StringBuilder();
            writer.AppendLine("[Element]");
            writer.Append("File: ");
            writer.AppendLine(File);
            writer.Append("Name: ");
            writer.AppendLine(Name);
            writer.Append("Type: ");
            writer.AppendLine(Type);
            writer.Append("Initial State: ");
            writer.AppendLine(InitialState);
            writer.Append("FPS: ");
            writer.AppendLine(FramesPerSecond.ToString());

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

            writer.AppendLine("States: ");
            // Reading States here allocates the list if none exists, so dumping an element has
            // that side effect.
            foreach (var state in States)
            {
                writer.AppendLine(state.ToString());
            }

            return writer.ToString();
        }
    }
}
