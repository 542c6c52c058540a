// Stand-in for Unity (UnityEngine): LayerMask and the project's layer names. Written from what the game's scripts call.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        // The layers of Unity's TagManager: the built-in ones and the project's own (src/ names Pathways, BookRaycast).
        private static readonly string[] _names =
        {
            "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
            "Pathways", "BookRaycast",
        };

        private int _mask;

        public int value
        {
            get => _mask;
            set => _mask = value;
        }

        public static int NameToLayer(string layerName) => Array.IndexOf(_names, layerName);

        public static implicit operator int(LayerMask mask) => mask._mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { _mask = intVal };
    }
}
