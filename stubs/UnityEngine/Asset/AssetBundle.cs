// Stand-in for Unity's AssetBundle and Caching: a bundle file is UTF-8 text, one asset name a line; each asset loads as a blank object of the asked type.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        private readonly string[] _names;
        private readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();
        private bool _unloaded;

        private AssetBundle(string[] names) { _names = names; }

        internal static AssetBundle FromBytes(string url, byte[] bytes)
        {
            var names = new List<string>();
            foreach (string line in Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF').Split('\n'))
            {
                if (line.Trim().Length > 0) names.Add(line.Trim());
            }
            string path = new Uri(url).AbsolutePath;
            return new AssetBundle(names.ToArray()) { name = path.Substring(path.LastIndexOf('/') + 1) };
        }

        /// <summary>As Unity: a name matches the whole asset path or its file name, with or without extension, in any case.</summary>
        private string Find(string assetName)
        {
            if (_unloaded || string.IsNullOrEmpty(assetName)) return null;
            foreach (string n in _names)
            {
                if (string.Equals(n, assetName, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(Path.GetFileName(n), assetName, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(Path.GetFileNameWithoutExtension(n), assetName, StringComparison.OrdinalIgnoreCase))
                    return n;
            }
            return null;
        }

        public T LoadAsset<T>(string name) where T : Object => LoadAsset(name, typeof(T)) as T;

        public Object LoadAsset(string name, Type type)
        {
            string found = Find(name);
            // Any name found here loads as whatever type is asked for. Unity instead gives null
            // when the stored asset is not of that type.
            return found == null ? null : Load(found, type);
        }

        public T[] LoadAllAssets<T>() where T : Object
        {
            var list = new List<T>();
            if (!_unloaded)
            {
                // Unity's LoadAllAssets<T> returns only the bundle's assets of type T. Here every
                // listed name yields a blank T, and the entry is null when T is abstract.
                foreach (string n in _names) list.Add(Load(n, typeof(T)) as T);
            }
            return list.ToArray();
        }

        private Object Load(string assetName, Type type)
        {
            string key = assetName + "|" + type.FullName;
            Object asset;
            if (!_loaded.TryGetValue(key, out asset) || asset == null)
            {
                asset = Blank(type, Path.GetFileNameWithoutExtension(assetName));
                _loaded[key] = asset;
            }
            return asset;
        }

        /// <summary>A blank asset of that type: a prefab (no scene) for a GameObject or a component, otherwise a new object.</summary>
        private static Object Blank(Type type, string assetName)
        {
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                var prefab = new GameObject(assetName, (Runtime.SceneData)null);
                return type == typeof(GameObject) ? prefab : (Object)(prefab.GetComponent(type) ?? prefab.AddComponent(type));
            }
            if (type.IsAbstract) return null;
            Object o = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : (Object)Activator.CreateInstance(type, true);
            o.name = assetName;
            return o;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (Object o in _loaded.Values)
                {
                    if (o != null) Destroy(o);
                }
            }
            _loaded.Clear();
            _unloaded = true;
        }
    }

    public static class Caching
    {
        /// <summary>
        /// This is a fixed value that is always true. Unity reports whether the cache system has
        /// finished initialising.
        /// </summary>
        public static bool ready => true;

        private static string Folder => Engine.DataFolder != null
            ? Path.Combine(Engine.DataFolder, "Cache")
            : Path.Combine(Path.GetTempPath(), "UnityStandInCache-" + Environment.ProcessId);

        internal static string PathFor(string url, int version)
        {
            string hash = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(url)));
            return Path.Combine(Folder, hash + "_" + version);
        }

        internal static void Store(string file, byte[] bytes)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            string temp = file + "." + Guid.NewGuid().ToString("N");
            File.WriteAllBytes(temp, bytes);
            File.Move(temp, file, true);
        }
    }
}
