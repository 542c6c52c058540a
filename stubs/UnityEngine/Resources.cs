// Stand-in for Unity (UnityEngine): Resources - assets registered by play/ (Engine.RegisterResource) and files under Engine.ResourcesPath: text files as TextAsset, images as blank Sprite/Texture2D, anything else as a blank placeholder. Written from what the game's scripts call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly string[] _textExtensions = { ".txt", ".json", ".csv", ".xml", ".bytes", ".html", ".htm", ".yaml", ".fnt" };
        private static readonly string[] _imageExtensions = { ".png", ".jpg", ".jpeg", ".tga", ".bmp", ".psd", ".gif", ".tif", ".tiff", ".exr" };

        // One instance per path and type, as Unity hands back the same asset each time.
        private static readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();

        // Non-generic: the asset at the path, or null.
        public static Object Load(string path)
        {
            path = Normalise(path);
            if (Engine.RegisteredResources.TryGetValue(path, out Object registered))
            {
                return registered;
            }
            string file = FindFile(path);
            return file == null ? null : FromFile(path, file, typeof(Object));
        }

        // Generic: the asset at the path, or a blank placeholder of that type named after the path's last part.
        public static T Load<T>(string path) where T : Object
        {
            path = Normalise(path);
            if (Engine.RegisteredResources.TryGetValue(path, out Object registered) && registered is T asset)
            {
                return asset;
            }
            string file = FindFile(path);
            return (file == null ? null : FromFile(path, file, typeof(T)) as T) ?? (T)Placeholder(path, typeof(T));
        }

        // Every asset of the type in the folder and its subfolders, in path order.
        public static T[] LoadAll<T>(string path) where T : Object
        {
            path = Normalise(path);
            string prefix = path.Length == 0 ? "" : path + "/";
            var found = new SortedDictionary<string, T>(StringComparer.Ordinal);
            foreach (KeyValuePair<string, Object> entry in Engine.RegisteredResources)
            {
                if (entry.Key.StartsWith(prefix, StringComparison.Ordinal) && entry.Value is T asset)
                {
                    found[entry.Key] = asset;
                }
            }
            string folder = Path.Combine(Engine.ResourcesPath, path);
            if (Directory.Exists(folder))
            {
                foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
                {
                    string relative = Path.GetRelativePath(Engine.ResourcesPath, file).Replace('\\', '/');
                    string key = relative.Substring(0, relative.Length - Path.GetExtension(relative).Length);
                    if (!found.ContainsKey(key) && !file.EndsWith(".meta", StringComparison.Ordinal) && FromFile(key, file, typeof(T)) is T asset)
                    {
                        found[key] = asset;
                    }
                }
            }
            return found.Values.ToArray();
        }

        private static string Normalise(string path) => path.Replace('\\', '/').Trim('/');

        private static string FindFile(string path)
        {
            string folder = Path.Combine(Engine.ResourcesPath, Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(folder))
            {
                return null;
            }
            string name = Path.GetFileName(path);
            string[] files = Directory.GetFiles(folder).Where(f => !f.EndsWith(".meta", StringComparison.Ordinal)).OrderBy(f => f, StringComparer.Ordinal).ToArray();
            return files.FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name)
                ?? files.FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase));
        }

        // The file as an asset of the wanted type, or null when the file is not of that kind.
        private static Object FromFile(string path, string file, Type type)
        {
            string extension = Path.GetExtension(file).ToLowerInvariant();
            if (_textExtensions.Contains(extension))
            {
                return type.IsAssignableFrom(typeof(TextAsset))
                    ? Cached(path, typeof(TextAsset), () => new TextAsset(File.ReadAllText(file)))
                    : null;
            }
            if (_imageExtensions.Contains(extension))
            {
                if (type == typeof(Sprite) || type == typeof(Cubemap))
                {
                    return Placeholder(path, type);
                }
                return type.IsAssignableFrom(typeof(Texture2D)) ? Placeholder(path, typeof(Texture2D)) : null;
            }
            return type == typeof(Object) ? null : Placeholder(path, type);
        }

        // A blank object of the type, named after the path's last part (a GameObject is an asset; a component comes on one).
        private static Object Placeholder(string path, Type type)
        {
            if (type.IsAbstract || type == typeof(Object))
            {
                return null;
            }
            return Cached(path, type, () =>
            {
                if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
                {
                    using (Engine.AssetScope())
                    {
                        var go = new GameObject();
                        return type == typeof(GameObject) ? go : go.AddComponent(type);
                    }
                }
                if (type == typeof(TextAsset))
                {
                    return new TextAsset("");
                }
                try
                {
                    return (Object)Activator.CreateInstance(type, true);
                }
                catch (MissingMethodException)
                {
                    return null;
                }
            });
        }

        private static Object Cached(string path, Type type, Func<Object> create)
        {
            string key = path + "|" + type.FullName;
            if (!_loaded.TryGetValue(key, out Object asset) || asset == null)
            {
                asset = create();
                if (asset == null)
                {
                    return null;
                }
                asset.name = Path.GetFileName(path);
                _loaded[key] = asset;
            }
            return asset;
        }

        internal static void Reset() => _loaded.Clear();
    }
}
