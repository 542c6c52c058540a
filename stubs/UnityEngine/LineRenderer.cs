// Stand-in for Unity (UnityEngine): LineRenderer - holds its points and width. Written from what the game's scripts call.
using System;

namespace UnityEngine
{
    public sealed class LineRenderer : Renderer
    {
        [SerializeField]
        private Vector3[] _positions = new Vector3[2];

        [SerializeField]
        private float _widthMultiplier = 1f;

        public int positionCount
        {
            get => _positions.Length;
            set => Array.Resize(ref _positions, Math.Max(0, value));
        }

        public float widthMultiplier
        {
            get => _widthMultiplier;
            set => _widthMultiplier = value;
        }

        public void SetPosition(int index, Vector3 position) => _positions[index] = position;
    }
}
