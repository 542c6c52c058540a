// Stand-in for Unity (UnityEngine): Shader - a named shader and the table of property IDs. Written from what the game's scripts call.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        // Property IDs live for the whole process: the game caches them in static readonly fields.
        private static readonly Dictionary<string, int> _propertyIds = new Dictionary<string, int>();
        private static readonly Dictionary<string, Shader> _shaders = new Dictionary<string, Shader>();

        internal Shader()
        {
        }

        public static int PropertyToID(string name)
        {
            lock (_propertyIds)
            {
                if (!_propertyIds.TryGetValue(name, out var id))
                {
                    id = _propertyIds.Count + 1;
                    _propertyIds[name] = id;
                }
                return id;
            }
        }

        // No shader files here: every name stands for a shader of that name, one object per name.
        public static Shader Find(string name)
        {
            // Never null here, unlike Unity, where a shader it can't find gives null.
            lock (_shaders)
            {
                if (!_shaders.TryGetValue(name, out var shader))
                {
                    shader = new Shader { name = name };
                    _shaders[name] = shader;
                }
                return shader;
            }
        }
    }
}
