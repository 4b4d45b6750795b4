// Stand-in for UnityEngine.AssetBundle: a bundle is a zip archive (or a folder) of asset files laid out like
// Resources/, whose extensions decide the assets as they do there. Assets are found by path or by file name.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        private readonly Dictionary<string, Func<byte[]>> mFiles = new Dictionary<string, Func<byte[]>>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Object> mLoaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        public AssetBundle()
        {
        }

        public static AssetBundle CreateFromFile(string path)
        {
            AssetBundle bundle = new AssetBundle();
            bundle.name = Path.GetFileNameWithoutExtension(path);
            if (Directory.Exists(path))
            {
                foreach (string file in Directory.GetFiles(path, "*", SearchOption.AllDirectories))
                {
                    string f = file;
                    bundle.mFiles[Path.GetRelativePath(path, file).Replace('\\', '/')] = () => File.ReadAllBytes(f);
                }
                return bundle;
            }
            if (!File.Exists(path))
            {
                return null;
            }
            return CreateFromBytes(File.ReadAllBytes(path), path);
        }

        internal static AssetBundle CreateFromBytes(byte[] data, string source)
        {
            AssetBundle bundle = new AssetBundle();
            bundle.name = Path.GetFileNameWithoutExtension(source);
            try
            {
                using (ZipArchive zip = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read))
                {
                    foreach (ZipArchiveEntry entry in zip.Entries)
                    {
                        if (entry.FullName.EndsWith("/", StringComparison.Ordinal))
                        {
                            continue;
                        }
                        MemoryStream ms = new MemoryStream();
                        using (Stream s = entry.Open())
                        {
                            s.CopyTo(ms);
                        }
                        byte[] bytes = ms.ToArray();
                        bundle.mFiles[entry.FullName] = () => bytes;
                    }
                }
            }
            catch (InvalidDataException)
            {
                Debug.LogError("The asset bundle '" + source + "' can't be loaded: not a bundle archive");
                return null;
            }
            return bundle;
        }

        private IEnumerable<string> Match(string name)
        {
            string wanted = name.Replace('\\', '/');
            foreach (string key in mFiles.Keys)
            {
                string noExt = key.Substring(0, key.Length - Path.GetExtension(key).Length);
                if (string.Equals(key, wanted, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(noExt, wanted, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(Path.GetFileNameWithoutExtension(key), wanted, StringComparison.OrdinalIgnoreCase)
                    || noExt.EndsWith("/" + wanted, StringComparison.OrdinalIgnoreCase))
                {
                    yield return key;
                }
            }
        }

        private Object LoadKey(string key, Type type)
        {
            if (!AssetFiles.CanServe(key, type))
            {
                return null;
            }
            Object asset;
            if (!mLoaded.TryGetValue(key, out asset))
            {
                asset = AssetFiles.CreateAsset(key, mFiles[key]());
                mLoaded[key] = asset;
            }
            return asset == null ? null : AssetFiles.AsType(asset, type);
        }

        public Object Load(string name, Type type)
        {
            foreach (string key in new List<string>(Match(name)))
            {
                Object asset = LoadKey(key, type ?? typeof(Object));
                if (asset != null)
                {
                    return asset;
                }
            }
            return null;
        }

        public AssetBundleRequest LoadAsync(string name, Type type)
        {
            AssetBundleRequest request = new AssetBundleRequest();
            request.mAsset = Load(name, type);
            // The request is already complete when returned, whereas Unity loads the asset in the
            // background and completes the request on a later frame.
            request.Complete();
            return request;
        }

        public Object[] LoadAll()
        {
            return LoadAll(typeof(Object));
        }

        public Object[] LoadAll(Type type)
        {
            List<Object> list = new List<Object>();
            foreach (string key in new List<string>(mFiles.Keys))
            {
                Object asset = LoadKey(key, type);
                if (asset != null)
                {
                    list.Add(asset);
                }
            }
            return list.ToArray();
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (Object asset in mLoaded.Values)
                {
                    DestroyImmediate(asset);
                }
            }
            mLoaded.Clear();
            mFiles.Clear();
        }
    }
}
