// Stands in for Unity's Resources and TextAsset: texts come from the Resources folder beside the program, art comes back as a blank placeholder, prefabs the project does not hold as null.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;
        internal TextAsset(byte[] data) { this.data = data; }
        public byte[] bytes { get { return data; } }
        public string text { get { return Encoding.UTF8.GetString(data); } }
        public override string ToString() { return text; }
    }

    public static class Resources
    {
        static readonly string[] Extensions = { "", ".txt", ".json", ".bytes", ".xml", ".csv" };
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = systemTypeInstance.FullName + ":" + path;
            Object asset;
            if (loaded.TryGetValue(key, out asset) && asset) return asset;
            if (systemTypeInstance == typeof(Object) || systemTypeInstance == typeof(TextAsset))
                asset = LoadText(path);
            else if (typeof(GameObject).IsAssignableFrom(systemTypeInstance) || typeof(Component).IsAssignableFrom(systemTypeInstance))
                asset = null;
            else
                asset = (Object)Activator.CreateInstance(systemTypeInstance, true);
            if (asset == null) return null;
            asset.name = Path.GetFileName(path);
            loaded[key] = asset;
            return asset;
        }

        static TextAsset LoadText(string path)
        {
            foreach (string ext in Extensions)
            {
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
                if (File.Exists(file)) return new TextAsset(File.ReadAllBytes(file));
            }
            return null;
        }

        /// <summary>
        /// This always returns an empty array. Unity returns every asset of type T found under the
        /// path.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object { return new T[0]; }

        /// <summary>
        /// This does nothing. Unity frees the asset's memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }

        public static void UnloadUnusedAssets() { }
    }
}
