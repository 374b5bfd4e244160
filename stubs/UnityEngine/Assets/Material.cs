// Part of the plain stand-in of the Unity engine: a material is a bag of shader properties (nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        internal static readonly Dictionary<string, float> globalFloats = new Dictionary<string, float>();

        public static void SetGlobalFloat(string propertyName, float value) { globalFloats[propertyName] = value; }
    }

    public class Material : Object
    {
        Dictionary<string, float> floats = new Dictionary<string, float>();
        Dictionary<string, Color> colors = new Dictionary<string, Color>();
        Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();

        internal Material() { }
        /// <summary>
        /// A new material here starts with no properties, so reads give 0, clear black or null
        /// until set; Unity fills them from the shader's defaults instead.
        /// </summary>
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { EngineHost.CopyInto(source, this); }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { return floats.TryGetValue(name, out float v) ? v : 0f; }
        public void SetColor(string name, Color color) { colors[name] = color; }
        public Color GetColor(string name) { return colors.TryGetValue(name, out Color c) ? c : new Color(0, 0, 0, 0); }
        public void SetTexture(string name, Texture texture) { textures[name] = texture; }
        public Texture GetTexture(string name) { return textures.TryGetValue(name, out Texture t) ? t : null; }
        public void SetTextureOffset(string name, Vector2 offset) { offsets[name] = offset; }
        public Vector2 GetTextureOffset(string name) { return offsets.TryGetValue(name, out Vector2 v) ? v : Vector2.zero; }
        public void SetTextureScale(string name, Vector2 scale) { scales[name] = scale; }
    }

    public class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void SetFloat(string name, float value) { values[name] = value; }
        public float GetFloat(string name) { return values.TryGetValue(name, out object v) && v is float f ? f : 0f; }
        public void SetColor(string name, Color value) { values[name] = value; }
        public void SetTexture(string name, Texture value) { values[name] = value; }
    }
}
