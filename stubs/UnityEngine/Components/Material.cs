// Stands in for the Unity engine's Material and Shader: named shader properties (colours, floats, texture
// offset) kept in a table; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private Shader() { }
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        // Copy-on-write: the table is never changed in place, so a shallow clone (Instantiate) or the copy
        // constructor may share it safely.
        private Dictionary<string, object> _properties = new Dictionary<string, object>();

        // The renderer that made this material as its own instance (Renderer.material); see Renderer.
        internal Renderer instanceOwner;

        public Shader shader { get; set; }

        public Material(Shader shader)
        {
            this.shader = shader;
            name = "";
            SetColor("_Color", Color.white);
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            _properties = source._properties;
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Vector2 mainTextureOffset { get => Get("_MainTex_Offset", Vector2.zero); set => Set("_MainTex_Offset", value); }

        public void SetFloat(string name, float value) => Set(name, value);
        public void SetColor(string name, Color value) => Set(name, value);
        public Color GetColor(string name) => Get(name, new Color(0f, 0f, 0f, 0f));

        private T Get<T>(string key, T fallback) => _properties.TryGetValue(key, out object v) && v is T t ? t : fallback;

        private void Set(string key, object value)
        {
            var copy = new Dictionary<string, object>(_properties);
            copy[key] = value;
            _properties = copy;
        }
    }
}
