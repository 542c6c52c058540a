// Stand-in for Unity (UnityEngine): Input - keyboard keys pressed by play/ (Engine.PressKey), held for one frame. Written from what the game's scripts call.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly HashSet<KeyCode> _pressed = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) => _down.Contains(key);

        public static bool GetKeyDown(KeyCode key) => _down.Contains(key);

        internal static void Press(KeyCode key) => _pressed.Add(key);

        // At the start of a frame: keys pressed since the last frame are down for this one.
        internal static void BeginFrame()
        {
            _down.Clear();
            _down.UnionWith(_pressed);
            _pressed.Clear();
        }

        internal static void Reset()
        {
            _pressed.Clear();
            _down.Clear();
        }
    }
}
