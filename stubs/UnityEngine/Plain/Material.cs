// Stands in for Unity's Shader, Material and MaterialPropertyBlock: they keep the values set per property name and give them back; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        internal Shader() { }
    }

    public class Material : Object
    {
        // Replaced on each change, never changed in place, so a copy made by Instantiate stays apart.
        Dictionary<string, object> values = new Dictionary<string, object>();

        internal Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            values = source.values;
        }

        public Shader shader { get; set; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public void SetFloat(string name, float value) { Set(name, value); }
        public float GetFloat(string name) { return Get(name, 0f); }
        public void SetColor(string name, Color value) { Set(name, value); }
        /// <summary>
        /// A property the shader declares has the shader's default in Unity until it is set. Here,
        /// any name not yet set gives transparent black, and GetFloat gives 0.
        /// </summary>
        public Color GetColor(string name) { return Get(name, new Color(0f, 0f, 0f, 0f)); }
        public void SetVector(string name, Vector4 value) { Set(name, value); }
        public void SetTexture(string name, Texture value) { Set(name, value); }

        void Set(string name, object value)
        {
            values = new Dictionary<string, object>(values);
            values[name] = value;
        }

        T Get<T>(string name, T fallback)
        {
            object value;
            return values.TryGetValue(name, out value) && value is T ? (T)value : fallback;
        }
    }

    public sealed class MaterialPropertyBlock
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void SetFloat(string name, float value) { values[name] = value; }
        public float GetFloat(string name) { return Get(name, 0f); }
        public void SetColor(string name, Color value) { values[name] = value; }
        public Color GetColor(string name) { return Get(name, new Color(0f, 0f, 0f, 0f)); }
        public void SetVector(string name, Vector4 value) { values[name] = value; }
        public void SetTexture(string name, Texture value) { values[name] = value; }

        internal void CopyTo(MaterialPropertyBlock other)
        {
            other.values.Clear();
            foreach (var pair in values) other.values[pair.Key] = pair.Value;
        }

        T Get<T>(string name, T fallback)
        {
            object value;
            return values.TryGetValue(name, out value) && value is T ? (T)value : fallback;
        }
    }
}
