// Stand-in for Unity (UnityEngine): Material - holds the properties set on it, by property ID. Written from what the game's scripts call.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unity's Material also has SetInt, SetVector, mainTexture, EnableKeyword and other members,
    /// which this stub lacks. It keeps only colour, float, texture and texture-offset values, each
    /// in its own dictionary keyed by property ID.
    /// </summary>
    public class Material : Object
    {
        private static readonly int ColorId = Shader.PropertyToID("_Color");

        private readonly Dictionary<int, Color> _colors = new Dictionary<int, Color>();
        private readonly Dictionary<int, float> _floats = new Dictionary<int, float>();
        private readonly Dictionary<int, Texture> _textures = new Dictionary<int, Texture>();
        private readonly Dictionary<int, Vector2> _textureOffsets = new Dictionary<int, Vector2>();

        // Blank material (Resources placeholders): white, as a new material of the standard shader.
        internal Material()
        {
            _colors[ColorId] = Color.white;
            renderQueue = 2000;
        }

        public Material(Shader shader) : this()
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            renderQueue = source.renderQueue;
            _colors = new Dictionary<int, Color>(source._colors);
            _floats = new Dictionary<int, float>(source._floats);
            _textures = new Dictionary<int, Texture>(source._textures);
            _textureOffsets = new Dictionary<int, Vector2>(source._textureOffsets);
        }

        public Shader shader { get; set; }

        public int renderQueue { get; set; }

        public Color color
        {
            get => GetColor(ColorId);
            set => SetColor(ColorId, value);
        }

        // No shader source to read: a material has the properties that were set on it.
        public bool HasProperty(int nameID) =>
            _colors.ContainsKey(nameID) || _floats.ContainsKey(nameID) || _textures.ContainsKey(nameID) || _textureOffsets.ContainsKey(nameID);

        public bool HasProperty(string name) => HasProperty(Shader.PropertyToID(name));

        public void SetColor(int nameID, Color value) => _colors[nameID] = value;

        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);

        public Color GetColor(int nameID) => _colors.TryGetValue(nameID, out var value) ? value : default;

        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));

        public void SetFloat(int nameID, float value) => _floats[nameID] = value;

        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);

        public float GetFloat(int nameID) => _floats.TryGetValue(nameID, out var value) ? value : 0f;

        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));

        public void SetTexture(int nameID, Texture value) => _textures[nameID] = value;

        public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);

        public Texture GetTexture(int nameID) => _textures.TryGetValue(nameID, out var value) ? value : null;

        public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));

        public void SetTextureOffset(int nameID, Vector2 value) => _textureOffsets[nameID] = value;

        public void SetTextureOffset(string name, Vector2 value) => SetTextureOffset(Shader.PropertyToID(name), value);

        public Vector2 GetTextureOffset(int nameID) => _textureOffsets.TryGetValue(nameID, out var value) ? value : Vector2.zero;

        public Vector2 GetTextureOffset(string name) => GetTextureOffset(Shader.PropertyToID(name));
    }
}
