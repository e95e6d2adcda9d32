// Stand-in for Unity's Resources and TextAsset: assets that the host registers by path, and text files shipped under Resources/.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly string[] TextExtensions = { ".txt", ".json", ".csv", ".bytes" };

        // The registered asset, else a text file beside the assemblies in Resources/, else null.
        public static Object Load(string path)
        {
            Object asset;
            if (EngineHost.resources.TryGetValue(path, out asset)) return asset;
            foreach (string extension in TextExtensions)
            {
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + extension);
                if (!File.Exists(file)) continue;
                asset = new TextAsset(Path.GetFileName(path), File.ReadAllBytes(file));
                EngineHost.resources[path] = asset;
                return asset;
            }
            return null;
        }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        // A component type finds that component on a registered prefab.
        public static Object Load(string path, Type systemTypeInstance)
        {
            Object asset = Load(path);
            if (systemTypeInstance.IsInstanceOfType(asset)) return asset;
            GameObject go = asset as GameObject;
            if (go != null && typeof(Component).IsAssignableFrom(systemTypeInstance)) return go.GetComponent(systemTypeInstance);
            return null;
        }

        // Done on the next frame.
        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation { doneFrame = Time.frameCount + 1 };
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] _bytes;
        readonly string _text;

        internal TextAsset(string name, byte[] bytes)
        {
            this.name = name;
            _bytes = bytes;
            using (var reader = new StreamReader(new MemoryStream(bytes), Encoding.UTF8, true))
                _text = reader.ReadToEnd();
        }

        public string text { get { return _text; } }

        public byte[] bytes { get { return _bytes; } }
    }
}
