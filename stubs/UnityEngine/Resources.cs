// Stand-in for the Unity engine (UnityEngine): Resources, AssetBundle, TextAsset.
// Assets are files under <Resources.root>/Resources/, found by path without extension; the extension
// tells the kind (a PNG or JPEG is a Texture2D sized from its header, .ttf/.otf a Font, text and binary
// files a TextAsset, model files and .prefab a GameObject, .controller a RuntimeAnimatorController,
// .mat a Material). A requested type of GameObject, RuntimeAnimatorController or Material also takes a
// file of unknown extension as a plain empty instance.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        byte[] data = new byte[0];
        public TextAsset() { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public byte[] bytes { get { return data; } }
        public string text { get { return Encoding.UTF8.GetString(data); } }
        public override string ToString() { return text; }
    }

    public static class Resources
    {
        // Folder holding Resources/; null or "" means the current directory.
        public static string root { get; set; }
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        static readonly string[] textureExt = { ".png", ".jpg", ".jpeg", ".tga", ".psd", ".bmp", ".gif" };
        static readonly string[] fontExt = { ".ttf", ".otf", ".fontsettings" };
        static readonly string[] textExt = { ".txt", ".bytes", ".json", ".xml", ".csv", ".html", ".htm", ".yaml", ".fnt" };
        static readonly string[] modelExt = { ".prefab", ".fbx", ".obj", ".dae", ".blend", ".3ds", ".max", ".ma", ".mb" };

        // The asset type a file extension gives, or null when the extension is not known.
        internal static Type KindOf(string ext)
        {
            ext = ext.ToLowerInvariant();
            if (Array.IndexOf(textureExt, ext) >= 0) return typeof(Texture2D);
            if (Array.IndexOf(fontExt, ext) >= 0) return typeof(Font);
            if (Array.IndexOf(textExt, ext) >= 0) return typeof(TextAsset);
            if (Array.IndexOf(modelExt, ext) >= 0) return typeof(GameObject);
            if (ext == ".controller" || ext == ".overridecontroller") return typeof(RuntimeAnimatorController);
            if (ext == ".mat") return typeof(Material);
            return null;
        }

        static readonly Type[] plainKinds = { typeof(GameObject), typeof(RuntimeAnimatorController), typeof(Material) };

        // Builds the asset for one file, or null when the file does not give the wanted type.
        internal static Object Make(string assetName, string ext, Func<byte[]> read, Type wanted)
        {
            Type kind = KindOf(ext);
            if (kind == null)
            {
                if (Array.IndexOf(plainKinds, wanted) < 0) return null;
                kind = wanted;
            }
            else if (!wanted.IsAssignableFrom(kind)) return null;

            Object o;
            if (kind == typeof(Texture2D))
            {
                Texture2D t = new Texture2D(4, 4, TextureFormat.ARGB32, false);
                if (!t.LoadImage(read())) Debug.LogWarning("Resources: '" + assetName + ext + "' is not a PNG or JPEG image.");
                o = t;
            }
            else if (kind == typeof(Font)) o = new Font();
            else if (kind == typeof(TextAsset)) o = new TextAsset(read());
            else if (kind == typeof(GameObject))
            {
                GameObject g = new GameObject(assetName);
                // An imported model comes with an Animator; a prefab is an empty object.
                if (ext.ToLowerInvariant() != ".prefab") g.AddComponent<Animator>();
                g.MakeAsset();
                o = g;
            }
            else if (kind == typeof(Material)) o = new Material(Shader.Find("Standard"));
            else o = new RuntimeAnimatorController();
            o.name = assetName;
            return o;
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = systemTypeInstance.FullName + "|" + path;
            Object cached;
            if (loaded.TryGetValue(key, out cached) && cached != null) return cached;

            string full = Path.Combine(string.IsNullOrEmpty(root) ? Environment.CurrentDirectory : root, "Resources", path);
            string dir = Path.GetDirectoryName(full), baseName = Path.GetFileName(full);
            if (!Directory.Exists(dir)) return null;
            string[] files = Directory.GetFiles(dir, baseName + ".*");
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string f in files)
            {
                if (Path.GetFileNameWithoutExtension(f) != baseName) continue;
                Object o = Make(baseName, Path.GetExtension(f), () => File.ReadAllBytes(f), systemTypeInstance);
                if (o != null) { loaded[key] = o; return o; }
            }
            return null;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (KeyValuePair<string, Object> kv in new List<KeyValuePair<string, Object>>(loaded))
                if (ReferenceEquals(kv.Value, assetToUnload)) loaded.Remove(kv.Key);
        }
        public static AsyncOperation UnloadUnusedAssets()
        {
            loaded.Clear();
            return new AsyncOperation();
        }
    }

    // A bundle here is a folder or a zip archive whose files are the assets, named as Resources names them.
    public class AssetBundle : Object
    {
        string folder;
        ZipArchive zip;

        public static AssetBundle LoadFromFile(string path)
        {
            if (Directory.Exists(path)) return new AssetBundle { folder = path, name = Path.GetFileName(path) };
            if (!File.Exists(path)) return null;
            try { return new AssetBundle { zip = ZipFile.OpenRead(path), name = Path.GetFileName(path) }; }
            catch (InvalidDataException) { Debug.LogError("Failed to read data for the AssetBundle '" + path + "'."); return null; }
        }

        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
        public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }
        public Object LoadAsset(string name, Type type)
        {
            string want = name.Replace('\\', '/');
            if (folder != null)
            {
                foreach (string f in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
                {
                    if (!Matches(Path.GetRelativePath(folder, f).Replace('\\', '/'), want)) continue;
                    Object o = Resources.Make(Path.GetFileNameWithoutExtension(f), Path.GetExtension(f), () => File.ReadAllBytes(f), type);
                    if (o != null) return o;
                }
            }
            else if (zip != null)
            {
                foreach (ZipArchiveEntry e in zip.Entries)
                {
                    if (!Matches(e.FullName, want)) continue;
                    ZipArchiveEntry entry = e;
                    Object o = Resources.Make(Path.GetFileNameWithoutExtension(e.Name), Path.GetExtension(e.Name), () => ReadEntry(entry), type);
                    if (o != null) return o;
                }
            }
            return null;
        }

        // An asset matches by its path or file name, with or without extension.
        static bool Matches(string rel, string want)
        {
            string noExt = Path.ChangeExtension(rel, null);
            return rel == want || noExt == want || Path.GetFileName(rel) == want || Path.GetFileName(noExt) == want;
        }

        static byte[] ReadEntry(ZipArchiveEntry e)
        {
            using (Stream s = e.Open())
            using (MemoryStream m = new MemoryStream())
            {
                s.CopyTo(m);
                return m.ToArray();
            }
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            zip?.Dispose();
            zip = null;
            folder = null;
        }
    }
}
