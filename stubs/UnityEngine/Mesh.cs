// Stand-in for Unity (UnityEngine): Mesh - holds its vertices, normals and triangles and works out its bounds. Written from what the game's scripts call.
using System;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0];
        private Vector3[] _normals = new Vector3[0];
        private int[] _triangles = new int[0];

        public Mesh()
        {
        }

        internal Mesh(Mesh source)
        {
            name = source.name;
            _vertices = (Vector3[])source._vertices.Clone();
            _normals = (Vector3[])source._normals.Clone();
            _triangles = (int[])source._triangles.Clone();
            bounds = source.bounds;
        }

        // As in Unity, the arrays are copies both ways.
        public Vector3[] vertices
        {
            get => (Vector3[])_vertices.Clone();
            set => _vertices = (Vector3[])value.Clone();
        }

        public Vector3[] normals
        {
            get => (Vector3[])_normals.Clone();
            // An array of any length is taken here; Unity requires as many normals as there are
            // vertices.
            set => _normals = (Vector3[])value.Clone();
        }

        // Setting triangles recalculates the bounds, as in Unity.
        public int[] triangles
        {
            get => (int[])_triangles.Clone();
            // Indices are not checked against the vertex count here; Unity rejects an out-of-range
            // index with an error and keeps the old triangles.
            set
            {
                _triangles = (int[])value.Clone();
                RecalculateBounds();
            }
        }

        public Bounds bounds { get; set; }

        public void RecalculateBounds()
        {
            if (_vertices.Length == 0)
            {
                bounds = new Bounds(Vector3.zero, Vector3.zero);
                return;
            }
            float minX = float.MaxValue, minY = float.MaxValue, minZ = float.MaxValue;
            float maxX = float.MinValue, maxY = float.MinValue, maxZ = float.MinValue;
            foreach (var v in _vertices)
            {
                minX = Math.Min(minX, v.x);
                minY = Math.Min(minY, v.y);
                minZ = Math.Min(minZ, v.z);
                maxX = Math.Max(maxX, v.x);
                maxY = Math.Max(maxY, v.y);
                maxZ = Math.Max(maxZ, v.z);
            }
            bounds = new Bounds(
                new Vector3((minX + maxX) * 0.5f, (minY + maxY) * 0.5f, (minZ + maxZ) * 0.5f),
                new Vector3(maxX - minX, maxY - minY, maxZ - minZ));
        }
    }
}
