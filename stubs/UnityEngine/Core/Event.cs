// Part of the plain stand-in of the Unity engine: the GUI event that OnGUI reads (the host loop makes one per key or mouse press).
namespace UnityEngine
{
    public class Event
    {
        public static Event current { get; internal set; }

        public bool isKey { get; internal set; }
        public bool isMouse { get; internal set; }
        public KeyCode keyCode { get; internal set; }
        public int button { get; internal set; }
        public bool shift { get; internal set; }
    }
}
