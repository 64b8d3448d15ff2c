/*
 * Holds one named state of an element: its child objects, bounds, short-keyed events, and loop and
 * follow-on state settings. Each collection is created on first access, and a dump lists the
 * children.
 */
using System.Collections.Generic;
using System.Text;

namespace Blendgine.Core
{
    public class ElementState
    {
        private List<BaseObject> _children;
        private List<Bounds> _bounds;
        private Dictionary<short, Event> _events;
        public string Name;
        public string GoToState;
        public string ClickState;
        public bool Loops;
        public short? LoopStart;
        public short? LoopEnd;
        public short? LoopCount;
        public short MaxFrame;

        public List<BaseObject> Children
        {
            get { return _children ?? (_children = new List<BaseObject>()); }
            set { _children = value; }
        }

        public List<Bounds> Bounds
        {
            get { return _bounds ?? (_bounds = new List<Bounds>()); }
            set { _bounds = value; }
        }

        /// <summary>
        /// Keyed by a short, so each key maps to at most one Event; adding a duplicate key with Add
        /// throws.
        /// </summary>
        public Dictionary<short, Event> Events
        {
            get { return _events ?? (_events = new Dictionary<short, Event>()); }
            set { _events = value; }
        }

        /// <summary>
        /// Prints only the name and the children under a "Sprites" label, whatever the children's
        /// actual type. Loop settings, bounds and events are not written.
        /// </summary>
        public override string ToString()
        {
            StringBuilder writer = new StringBuilder();
            writer.AppendLine("[ElementState]");
            writer.Append("Name: ");
            writer.AppendLine(Name);
            writer.AppendLine("Sprites: ");
            foreach (var child in Children)
            {
                writer.AppendLine(child.ToString());
            }

            return writer.ToString();
        }
    }
}
