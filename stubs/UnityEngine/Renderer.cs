// Stand-in for Unity (UnityEngine): Renderer, MeshRenderer, SkinnedMeshRenderer - hold their materials; nothing is drawn. Written from what the game's scripts call.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField]
        private bool _enabled = true;

        [SerializeField]
        private Material[] _materials = new Material[0];

        // Materials this renderer made for itself (the `material` getter copies a shared one once, as Unity does).
        private HashSet<Material> _instances;

        /// <summary>
        /// In this stub it is only a stored flag, while in Unity turning it off stops the object
        /// being drawn.
        /// </summary>
        public bool enabled
        {
            get => _enabled;
            set => _enabled = value;
        }

        public Material sharedMaterial
        {
            get => _materials.Length > 0 ? _materials[0] : null;
            set
            {
                if (_materials.Length == 0)
                {
                    _materials = new Material[1];
                }
                _materials[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get => (Material[])_materials.Clone();
            set => _materials = value == null ? new Material[0] : (Material[])value.Clone();
        }

        public Material material
        {
            get
            {
                if (_materials.Length == 0)
                {
                    return null;
                }
                return Instance(0);
            }
            set => sharedMaterial = value;
        }

        public Material[] materials
        {
            get
            {
                var result = new Material[_materials.Length];
                for (int i = 0; i < result.Length; i++)
                {
                    result[i] = Instance(i);
                }
                return result;
            }
            set => sharedMaterials = value;
        }

        private Material Instance(int index)
        {
            var shared = _materials[index];
            _instances ??= new HashSet<Material>();
            if (shared == null || _instances.Contains(shared))
            {
                return shared;
            }
            var instance = new Material(shared) { name = shared.name + " (Instance)" };
            _instances.Add(instance);
            _materials[index] = instance;
            return instance;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    /// <summary>
    /// Empty in this stub, while Unity's SkinnedMeshRenderer also holds the mesh and bones it
    /// skins, such as sharedMesh and rootBone.
    /// </summary>
    public class SkinnedMeshRenderer : Renderer
    {
    }
}
