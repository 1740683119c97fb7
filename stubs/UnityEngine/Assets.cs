// Stands in for Unity's engine core: assets (Texture2D, Sprite, AudioClip, TextAsset, Font, Material); nothing is drawn or played.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    public sealed class Texture2D : Texture
    {
        Color[] pixels;
        byte[] data;

        Texture2D() : this(4, 4) { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        /// <summary>
        /// The format and mipChain arguments are ignored in this stub.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

        // Keeps the bytes; the size comes from a PNG or JPEG header (pixels are not decoded: they start blank).
        public bool LoadImage(byte[] bytes)
        {
            int w = 0, h = 0;
            if (bytes.Length > 24 && bytes[0] == 0x89 && bytes[1] == 'P' && bytes[2] == 'N' && bytes[3] == 'G')
            {
                w = Be(bytes, 16, 4); h = Be(bytes, 20, 4);
            }
            else if (bytes.Length > 4 && bytes[0] == 0xFF && bytes[1] == 0xD8)
            {
                for (int i = 2; i + 9 < bytes.Length && bytes[i] == 0xFF; i += 2 + Be(bytes, i + 2, 2))
                {
                    byte m = bytes[i + 1];
                    if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC) { h = Be(bytes, i + 5, 2); w = Be(bytes, i + 7, 2); break; }
                }
            }
            if (w <= 0 || h <= 0) return false;
            width = w; height = h; data = bytes; pixels = null;
            return true;
        }
        static int Be(byte[] b, int at, int n) { int v = 0; for (int i = 0; i < n; i++) v = (v << 8) | b[at + i]; return v; }

        /// <summary>
        /// Does nothing here, unlike Unity, which uploads the pixels to the GPU.
        /// </summary>
        public void Apply() { }
        /// <summary>
        /// Until SetPixel is called, this gives transparent black, even after LoadImage. Unity
        /// gives the decoded colour.
        /// </summary>
        public Color GetPixel(int x, int y) => pixels == null ? new Color(0, 0, 0, 0) : pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= width || y >= height) return;
            if (pixels == null) pixels = new Color[width * height];
            pixels[y * width + x] = color;
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        Sprite() { }

        /// <summary>
        /// The pivot and pixelsPerUnit arguments are ignored in this stub.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { texture = texture, rect = rect };
    }

    public sealed class AudioClip : Object
    {
        internal AudioClip() { }
        /// <summary>
        /// Always 0 here, unlike Unity, which gives the clip's duration in seconds.
        /// </summary>
        public float length => 0f;
    }

    public class TextAsset : Object
    {
        public TextAsset() : this("") { }
        public TextAsset(string text) { this.text = text; bytes = Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] bytes) { this.bytes = bytes; text = Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'); }
        public string text { get; }
        public byte[] bytes { get; }
        public override string ToString() => text;
    }

    public class Font : Object
    {
        public Font() { }
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        Material() { }
        public Material(string name) { this.name = name; }

        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0f;
        public void SetColor(string name, Color value) => colors[name] = value;
        public Color GetColor(string name) => colors.TryGetValue(name, out Color c) ? c : new Color(1, 1, 1, 1);
    }
}
