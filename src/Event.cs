/*
 * A short index, a name and a parameter string; ElementState.Events holds these.
 */
namespace Blendgine.Core
{
    public class Event
    {
        public short Index;
        public string Name;
        public string Parameter;
    }
}
