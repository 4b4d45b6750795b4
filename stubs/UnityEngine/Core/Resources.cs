// Stand-in for UnityEngine.Resources: assets are files under Resources.RootPath (stand-in only setting); the file's
// extension decides the asset (text, prefab description, blank art placeholders). Loaded assets are cached by path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public sealed class Resources
    {
        private static string sRootPath;
        private static readonly Dictionary<string, Object> sCache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        // Stand-in only: the folder that plays Unity's Assets/Resources (default: "Resources" beside the program).
        public static string RootPath
        {
            get { return sRootPath ?? Path.Combine(AppContext.BaseDirectory, "Resources"); }
            set
            {
                sRootPath = value;
                ClearCache();
            }
        }

        internal static void ClearCache()
        {
            sCache.Clear();
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            Type type = systemTypeInstance ?? typeof(Object);
            foreach (string file in AssetFiles.FindFiles(RootPath, path.Replace('\\', '/')))
            {
                Object asset = LoadFile(file, type);
                if (asset != null)
                {
                    return asset;
                }
            }
            return null;
        }

        // Loads (or takes from the cache) the asset of a file when it can serve the requested type.
        private static Object LoadFile(string file, Type type)
        {
            if (!AssetFiles.CanServe(file, type))
            {
                return null;
            }
            Object asset;
            if (!sCache.TryGetValue(file, out asset) || asset == null)
            {
                asset = AssetFiles.CreateAsset(file, File.ReadAllBytes(file));
                if (asset == null)
                {
                    return null;
                }
                sCache[file] = asset;
            }
            return AssetFiles.AsType(asset, type);
        }

        public static Object[] LoadAll(string path)
        {
            return LoadAll(path, typeof(Object));
        }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance ?? typeof(Object);
            List<Object> list = new List<Object>();
            string dir = AssetFiles.FindDirectory(RootPath, (path ?? string.Empty).Replace('\\', '/'));
            List<string> files = new List<string>();
            if (dir != null)
            {
                files.AddRange(Directory.GetFiles(dir, "*", SearchOption.AllDirectories));
                files.Sort(StringComparer.Ordinal);
            }
            else
            {
                files.AddRange(AssetFiles.FindFiles(RootPath, path));
            }
            foreach (string file in files)
            {
                Object asset = LoadFile(file, type);
                if (asset != null)
                {
                    list.Add(asset);
                }
            }
            Array result = Array.CreateInstance(typeof(Object).IsAssignableFrom(type) ? type : typeof(Object), list.Count);
            for (int i = 0; i < list.Count; i++)
            {
                result.SetValue(list[i], i);
            }
            return (Object[])result;
        }

        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            List<Object> list = new List<Object>(EngineLoop.EnumerateSceneObjects(type, true));
            foreach (Object asset in sCache.Values)
            {
                // Of a cached prefab only the prefab itself or one component of its root is found
                // here, unlike Unity, which also returns the child objects and the other
                // components of loaded prefab assets.
                Object typed = AssetFiles.AsType(asset, type);
                if (typed != null && EngineLoop.IndexOfRef(list, typed) < 0)
                {
                    list.Add(typed);
                }
            }
            Array result = Array.CreateInstance(type, list.Count);
            for (int i = 0; i < list.Count; i++)
            {
                result.SetValue(list[i], i);
            }
            return (Object[])result;
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            return (T[])FindObjectsOfTypeAll(typeof(T));
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Nothing is unloaded in this stub: the operation completes at once and every cached
            // asset stays in the cache, unlike Unity, which frees assets that are no longer
            // referenced.
            AsyncOperation op = new AsyncOperation();
            op.Complete();
            return op;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            // This stub only drops the asset from the cache, so a later Load builds a new object
            // from the file; Unity instead unloads the asset's data and reloads it into the same
            // object when it is used again.
            List<string> keys = new List<string>();
            foreach (KeyValuePair<string, Object> pair in sCache)
            {
                if (ReferenceEquals(pair.Value, assetToUnload))
                {
                    keys.Add(pair.Key);
                }
            }
            foreach (string key in keys)
            {
                sCache.Remove(key);
            }
        }

        internal static string DecodeText(byte[] bytes)
        {
            using (StreamReader reader = new StreamReader(new MemoryStream(bytes), Encoding.UTF8, true))
            {
                return reader.ReadToEnd();
            }
        }
    }

    // What a file under Resources (or inside an asset bundle) becomes, decided by its extension.
    internal static class AssetFiles
    {
        internal static Type AssetType(string file)
        {
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".prefab":
                case ".fbx":
                    return typeof(GameObject);
                case ".png":
                case ".tga":
                case ".jpg":
                case ".jpeg":
                case ".psd":
                    return typeof(Texture2D);
                case ".wav":
                case ".ogg":
                case ".mp3":
                    return typeof(AudioClip);
                case ".anim":
                    return typeof(AnimationClip);
                case ".mat":
                    return typeof(Material);
                case ".shader":
                    return typeof(Shader);
                case ".asset":
                    return typeof(ScriptableObject);
                default:
                    // Any other extension becomes a TextAsset here, unlike Unity, which makes text
                    // assets only of a fixed set of text extensions such as .txt, .json, .xml and
                    // .bytes.
                    return typeof(TextAsset);
            }
        }

        internal static bool CanServe(string file, Type type)
        {
            Type assetType = AssetType(file);
            if (type.IsAssignableFrom(assetType) || assetType.IsAssignableFrom(type))
            {
                return true;
            }
            return assetType == typeof(GameObject) && (typeof(Component).IsAssignableFrom(type) || type.IsInterface);
        }

        // The asset itself, or the component of that type on a prefab, or null when it doesn't fit.
        internal static Object AsType(Object asset, Type type)
        {
            if (type.IsInstanceOfType(asset))
            {
                return asset;
            }
            GameObject go = asset as GameObject;
            if (go != null && (typeof(Component).IsAssignableFrom(type) || type.IsInterface))
            {
                return go.GetComponent(type);
            }
            return null;
        }

        internal static Object CreateAsset(string file, byte[] bytes)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            Type type = AssetType(file);
            if (type == typeof(TextAsset))
            {
                return new TextAsset(name, bytes);
            }
            if (type == typeof(GameObject))
            {
                return PrefabLoader.BuildPrefab(name, bytes, file);
            }
            if (type == typeof(ScriptableObject))
            {
                return PrefabLoader.BuildDescribedAsset(name, bytes, file, null);
            }
            Object asset = (Object)Activator.CreateInstance(type);
            Texture2D texture = asset as Texture2D;
            if (texture != null)
            {
                texture.LoadImage(bytes);
            }
            AudioClip clip = asset as AudioClip;
            if (clip != null)
            {
                // Only .wav data sets a clip's length here; an .ogg or .mp3 clip is not decoded,
                // unlike in Unity, where every imported clip has its real length.
                ReadWaveLength(bytes, clip);
            }
            asset.name = name;
            if (bytes.Length > 0 && bytes[0] == (byte)'<')
            {
                PrefabLoader.BuildDescribedAsset(name, bytes, file, asset);
            }
            return asset;
        }

        // A .wav placeholder gives its clip the real sample count and rate of its data chunk.
        private static void ReadWaveLength(byte[] b, AudioClip clip)
        {
            if (b.Length < 12 || Encoding.ASCII.GetString(b, 0, 4) != "RIFF" || Encoding.ASCII.GetString(b, 8, 4) != "WAVE")
            {
                return;
            }
            int channels = 1;
            int bits = 16;
            int rate = 0;
            for (int pos = 12; pos + 8 <= b.Length;)
            {
                string id = Encoding.ASCII.GetString(b, pos, 4);
                int size = BitConverter.ToInt32(b, pos + 4);
                if (id == "fmt " && pos + 24 <= b.Length)
                {
                    channels = Math.Max(1, (int)BitConverter.ToInt16(b, pos + 10));
                    rate = BitConverter.ToInt32(b, pos + 12);
                    bits = Math.Max(8, (int)BitConverter.ToInt16(b, pos + 22));
                }
                else if (id == "data" && rate > 0)
                {
                    clip.frequency = rate;
                    clip.samples = Math.Min(size, b.Length - pos - 8) / (channels * bits / 8);
                    return;
                }
                pos += 8 + size + (size & 1);
            }
        }

        // The folder for a path under root, matching names without regard to case as Unity does.
        internal static string FindDirectory(string root, string path)
        {
            string current = root;
            if (!Directory.Exists(current))
            {
                return null;
            }
            foreach (string part in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string next = Path.Combine(current, part);
                if (!Directory.Exists(next))
                {
                    next = null;
                    foreach (string d in Directory.GetDirectories(current))
                    {
                        if (string.Equals(Path.GetFileName(d), part, StringComparison.OrdinalIgnoreCase))
                        {
                            next = d;
                            break;
                        }
                    }
                    if (next == null)
                    {
                        return null;
                    }
                }
                current = next;
            }
            return current;
        }

        // The files for an asset path (no extension, or with one), exact case first.
        internal static List<string> FindFiles(string root, string path)
        {
            List<string> result = new List<string>();
            int slash = path.LastIndexOf('/');
            string dir = FindDirectory(root, slash < 0 ? string.Empty : path.Substring(0, slash));
            if (dir == null)
            {
                return result;
            }
            string leaf = path.Substring(slash + 1);
            string[] files = Directory.GetFiles(dir);
            Array.Sort(files, StringComparer.Ordinal);
            foreach (bool exact in new[] { true, false })
            {
                StringComparison cmp = exact ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
                foreach (string f in files)
                {
                    string fileName = Path.GetFileName(f);
                    // A leaf that includes the file's extension also matches here, unlike Unity's
                    // Resources.Load, which finds nothing when the path includes the extension.
                    if ((string.Equals(Path.GetFileNameWithoutExtension(f), leaf, cmp) || string.Equals(fileName, leaf, cmp))
                        && !result.Contains(f) && !fileName.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
                    {
                        result.Add(f);
                    }
                }
            }
            return result;
        }
    }
}
