// Stand-in for UnityEngine's materials and textures (engine module, see README): Shader, Material,
// Texture, Texture2D, TextureFormat, RenderTexture, Sprite, FilterMode, TextureWrapMode. Values
// are kept, nothing is drawn. Texture2D keeps its pixels and the image bytes it loaded (its size
// read from the PNG/JPEG header); EncodeToPNG gives those bytes back or encodes the pixels.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, ETC_RGB4 = 34, ETC2_RGBA8 = 47 }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
        public Shader() { }
        public Shader(string name) { this.name = name; }
        /// <summary>The one shader of that name (made on first request).</summary>
        public static Shader Find(string name)
        {
            // Unity returns null for a shader name it does not know. This stub makes and keeps a
            // shader for any name, so Find never gives null for a non-null name.
            if (!found.TryGetValue(name, out Shader s)) found[name] = s = new Shader(name);
            return s;
        }
    }

    public class Material : Object
    {
        // Each set replaces its table, so a copy made by Instantiate never shares changes with its original.
        static Dictionary<string, T> With<T>(Dictionary<string, T> d, string key, T value) => new Dictionary<string, T>(d) { [key] = value };
        Dictionary<string, Color> colors = new Dictionary<string, Color>();
        Dictionary<string, float> floats = new Dictionary<string, float>();
        Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>(), offsets = new Dictionary<string, Vector2>();

        public Material() { }
        /// <summary>Host: a blank material.</summary>
        public Material(string name) { this.name = name; }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            name = source.name; shader = source.shader;
            colors = source.colors; floats = source.floats; textures = source.textures; scales = source.scales; offsets = source.offsets;
        }

        public Shader shader { get; set; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureScale { get => GetTextureScale("_MainTex"); set => SetTextureScale("_MainTex", value); }
        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }

        /// <summary>Unset colours read white for the main colour (as the standard shaders start) and clear otherwise.</summary>
        public Color GetColor(string name) => colors.TryGetValue(name, out Color c) ? c : name == "_Color" ? Color.white : new Color(0, 0, 0, 0);
        public void SetColor(string name, Color value) => colors = With(colors, name, value);
        public float GetFloat(string name) => floats.TryGetValue(name, out float f) ? f : 0f;
        public void SetFloat(string name, float value) => floats = With(floats, name, value);
        public Texture GetTexture(string name) => textures.TryGetValue(name, out Texture t) ? t : null;
        public void SetTexture(string name, Texture value) => textures = With(textures, name, value);
        public Vector2 GetTextureScale(string name) => scales.TryGetValue(name, out Vector2 v) ? v : Vector2.one;
        public void SetTextureScale(string name, Vector2 value) => scales = With(scales, name, value);
        public Vector2 GetTextureOffset(string name) => offsets.TryGetValue(name, out Vector2 v) ? v : Vector2.zero;
        public void SetTextureOffset(string name, Vector2 value) => offsets = With(offsets, name, value);
        /// <summary>
        /// In Unity the answer comes from the material's shader. This stub answers true for _Color
        /// and _MainTex on every material, and otherwise only for colour, float or texture names
        /// that were set.
        /// </summary>
        public bool HasProperty(string name) => name == "_Color" || name == "_MainTex" || colors.ContainsKey(name) || floats.ContainsKey(name) || textures.ContainsKey(name);
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public class Texture2D : Texture
    {
        Color[] pixels;
        byte[] image;   // the encoded image last loaded, until pixels are written

        public Texture2D() : this(1, 1) { }
        /// <summary>Host: a blank texture with a name.</summary>
        public Texture2D(string name) : this(1, 1) { this.name = name; }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            base.width = width; base.height = height; format = textureFormat;
        }

        public TextureFormat format { get; private set; }

        Color[] Pixels => pixels ??= new Color[width * height];

        /// <summary>
        /// Out-of-range coordinates are always clamped here, ignoring wrapMode. Unity clamps or
        /// repeats them according to the texture's wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) => Pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) { Pixels[y * width + x] = color; image = null; } }
        /// <summary>
        /// Empty body: pixels are read straight from the array, and makeNoLongerReadable is
        /// ignored. GetPixel therefore keeps working after Apply with that flag set, unlike in
        /// Unity.
        /// </summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }
        /// <summary>The block-compressed format the engine picks: DXT5 with alpha, DXT1 without.</summary>
        public void Compress(bool highQuality)
        {
            bool alpha = format == TextureFormat.Alpha8 || format == TextureFormat.ARGB4444 || format == TextureFormat.RGBA32 || format == TextureFormat.ARGB32
                      || format == TextureFormat.RGBA4444 || format == TextureFormat.BGRA32 || format == TextureFormat.ETC2_RGBA8 || format == TextureFormat.DXT5;
            format = alpha ? TextureFormat.DXT5 : TextureFormat.DXT1;
        }
        public bool Resize(int width, int height) { base.width = width; base.height = height; pixels = null; image = null; return true; }

        /// <summary>Reads from the active RenderTexture: nothing is rendered, so the pixels read clear.</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                    SetPixel(destX + x, destY + y, new Color(0, 0, 0, 0));
        }

        /// <summary>Keeps the bytes; the size comes from the PNG or JPEG header. False for other data.</summary>
        public bool LoadImage(byte[] data, bool markNonReadable = false)
        {
            // The image is never decoded: after loading, GetPixel reads clear until pixels are
            // set, and the format stays as it was. Unity decodes the pixels and switches the
            // format to match the loaded image.
            if (!ImageSize(data, out int w, out int h)) return false;
            base.width = w; base.height = h; pixels = null;
            image = (byte[])data.Clone();
            return true;
        }

        public byte[] EncodeToPNG() => image != null && IsPng(image) ? (byte[])image.Clone() : Png.Encode(Pixels, width, height);
        /// <summary>
        /// quality is ignored. With no loaded JPEG bytes this returns PNG data, whereas Unity
        /// always encodes a JPEG.
        /// </summary>
        public byte[] EncodeToJPG(int quality = 75) => image != null && !IsPng(image) ? (byte[])image.Clone() : EncodeToPNG();

        static bool IsPng(byte[] d) => d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G';

        static bool ImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null) return false;
            if (IsPng(d))
            {
                w = d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19];
                h = d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23];
                return w > 0 && h > 0;
            }
            if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8) return false;
            int i = 2;
            while (i + 9 < d.Length)
            {
                if (d[i] != 0xFF) { i++; continue; }
                byte m = d[i + 1];
                int len = d[i + 2] << 8 | d[i + 3];
                if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                {
                    h = d[i + 5] << 8 | d[i + 6];
                    w = d[i + 7] << 8 | d[i + 8];
                    return w > 0 && h > 0;
                }
                i += 2 + len;
            }
            return false;
        }

        /// <summary>A plain RGBA8 PNG writer (rows bottom-up in the texture, top-down in the file).</summary>
        static class Png
        {
            static readonly uint[] crcTable = MakeTable();
            static uint[] MakeTable()
            {
                var t = new uint[256];
                for (uint n = 0; n < 256; n++) { uint c = n; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1; t[n] = c; }
                return t;
            }

            public static byte[] Encode(Color[] px, int w, int h)
            {
                var raw = new MemoryStream();
                for (int y = h - 1; y >= 0; y--)
                {
                    raw.WriteByte(0);
                    for (int x = 0; x < w; x++)
                    {
                        Color c = px[y * w + x];
                        raw.WriteByte(B(c.r)); raw.WriteByte(B(c.g)); raw.WriteByte(B(c.b)); raw.WriteByte(B(c.a));
                    }
                }
                var z = new MemoryStream();
                using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);

                var o = new MemoryStream();
                o.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 });
                var ihdr = new byte[13];
                BE(ihdr, 0, (uint)w); BE(ihdr, 4, (uint)h); ihdr[8] = 8; ihdr[9] = 6;
                Chunk(o, "IHDR", ihdr); Chunk(o, "IDAT", z.ToArray()); Chunk(o, "IEND", new byte[0]);
                return o.ToArray();
            }

            static byte B(float v) => (byte)Math.Round(Math.Clamp(v, 0f, 1f) * 255f);
            static void BE(byte[] b, int at, uint v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }

            static void Chunk(Stream o, string type, byte[] data)
            {
                var head = new byte[8];
                BE(head, 0, (uint)data.Length);
                for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
                o.Write(head);
                o.Write(data);
                uint c = 0xFFFFFFFFu;
                for (int i = 4; i < 8; i++) c = crcTable[(c ^ head[i]) & 0xFF] ^ (c >> 8);
                foreach (byte b in data) c = crcTable[(c ^ b) & 0xFF] ^ (c >> 8);
                var crc = new byte[4];
                BE(crc, 0, c ^ 0xFFFFFFFFu);
                o.Write(crc);
            }
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
        public int depth { get; set; }
        public bool Create() => true;
        public void Release() { }
    }

    public class Sprite : Object
    {
        public Sprite() { }
        /// <summary>Host: a blank sprite with a name.</summary>
        public Sprite(string name) { this.name = name; }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;

        /// <summary>pivot is relative (0..1) as in the engine; the sprite keeps it in pixels.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
            => new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
    }
}
