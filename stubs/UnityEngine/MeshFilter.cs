// Stand-in for Unity (UnityEngine): MeshFilter - holds the object's mesh (`mesh` gives its own copy, as Unity does). Written from what the game's scripts call.
namespace UnityEngine
{
    public sealed class MeshFilter : Component
    {
        [SerializeField]
        private Mesh _sharedMesh;

        // The copy `mesh` made, if any.
        private Mesh _instance;

        public Mesh sharedMesh
        {
            get => _sharedMesh;
            set => _sharedMesh = value;
        }

        public Mesh mesh
        {
            get
            {
                if (_sharedMesh != null && _sharedMesh != _instance)
                {
                    _instance = new Mesh(_sharedMesh) { name = _sharedMesh.name + " Instance" };
                    _sharedMesh = _instance;
                }
                return _sharedMesh;
            }
            set
            {
                _sharedMesh = value;
                _instance = value;
            }
        }
    }
}
