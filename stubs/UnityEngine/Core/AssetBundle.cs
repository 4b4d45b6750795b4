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

        public static AssetBundleCreateRequest CreateFromMemory(byte[] binary)
        {
            AssetBundleCreateRequest request = new AssetBundleCreateRequest();
            request.mAssetBundle = CreateFromBytes(binary, "memory");
            request.Complete();
            return request;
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

        public bool Contains(string name)
        {
            foreach (string key in Match(name))
            {
                return true;
            }
            return false;
        }

        public Object mainAsset
        {
            get
            {
                foreach (string key in mFiles.Keys)
                {
                    return LoadKey(key, typeof(Object));
                }
                return null;
            }
        }

        public Object Load(string name)
        {
            return Load(name, typeof(Object));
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

        public T Load<T>(string name) where T : Object
        {
            return Load(name, typeof(T)) as T;
        }

        public Object LoadAsset(string name, Type type)
        {
            return Load(name, type);
        }

        public AssetBundleRequest LoadAsync(string name, Type type)
        {
            AssetBundleRequest request = new AssetBundleRequest();
            request.mAsset = Load(name, type);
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

        public string[] GetAllAssetNames()
        {
            return new List<string>(mFiles.Keys).ToArray();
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

    public sealed class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundle mAssetBundle;

        public AssetBundle assetBundle
        {
            get { return mAssetBundle; }
        }
    }
}
