// Stand-in for Unity's Material, Shader, Texture and Texture2D: named property values kept per material, nothing drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        // Lists (not dictionaries) so that a copy made by Instantiate gets lists of its own.
        private List<KeyValuePair<string, Texture>> _textures = new List<KeyValuePair<string, Texture>>();
        private List<KeyValuePair<string, Color>> _colors = new List<KeyValuePair<string, Color>>();
        private List<KeyValuePair<string, float>> _floats = new List<KeyValuePair<string, float>>();
        private List<KeyValuePair<string, Vector2>> _offsets = new List<KeyValuePair<string, Vector2>>();

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            _textures = new List<KeyValuePair<string, Texture>>(source._textures);
            _colors = new List<KeyValuePair<string, Color>>(source._colors);
            _floats = new List<KeyValuePair<string, float>>(source._floats);
            _offsets = new List<KeyValuePair<string, Vector2>>(source._offsets);
        }

        public Shader shader { get; set; }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public void SetTexture(string propertyName, Texture texture) { Set(_textures, propertyName, texture); }
        public Texture GetTexture(string propertyName) { return Get(_textures, propertyName, null); }

        public void SetColor(string propertyName, Color color) { Set(_colors, propertyName, color); }
        public Color GetColor(string propertyName) { return Get(_colors, propertyName, new Color(0f, 0f, 0f, 0f)); }

        public void SetFloat(string propertyName, float value) { Set(_floats, propertyName, value); }
        public float GetFloat(string propertyName) { return Get(_floats, propertyName, 0f); }

        public void SetTextureOffset(string propertyName, Vector2 offset) { Set(_offsets, propertyName, offset); }
        public Vector2 GetTextureOffset(string propertyName) { return Get(_offsets, propertyName, Vector2.zero); }

        private static void Set<T>(List<KeyValuePair<string, T>> values, string key, T value)
        {
            values.RemoveAll(p => p.Key == key);
            values.Add(new KeyValuePair<string, T>(key, value));
        }

        private static T Get<T>(List<KeyValuePair<string, T>> values, string key, T missing)
        {
            foreach (KeyValuePair<string, T> p in values)
                if (p.Key == key) return p.Value;
            return missing;
        }
    }

    public class Shader : Object
    {
        private static Dictionary<string, Shader> _found = new Dictionary<string, Shader>();

        private Shader(string shaderName)
        {
            name = shaderName;
        }

        // Every name is known here; the same name gives the same Shader.
        public static Shader Find(string name)
        {
            if (name == null) return null;
            Shader shader;
            if (!_found.TryGetValue(name, out shader) || shader == null)
            {
                shader = new Shader(name);
                _found[name] = shader;
            }
            return shader;
        }

        internal static void ResetFound()
        {
            _found.Clear();
        }
    }

    public class Texture : Object
    {
        protected Texture()
        {
        }

        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }
}
