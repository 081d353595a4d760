// Stand-in for the Unity engine: the asset types (textures, sprites, materials, fonts, meshes, clips, text assets).
// They keep what the code sets and draw or play nothing; textures keep pixels and encode real PNG files.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public partial class Texture : Object
    {
        internal int m_Width, m_Height;
        public int width { get { return m_Width; } }
        public int height { get { return m_Height; } }
    }

    public partial class Texture2D : Texture
    {
        Color32[] m_Pixels;
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        /// <summary>
        /// The texture format and mip chain are ignored, so pixels are always kept as Color32;
        /// Unity stores them in the format asked for.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { Resize(width, height); }
        void Resize(int w, int h) { m_Width = w; m_Height = h; m_Pixels = new Color32[Math.Max(0, w * h)]; }
        public Color GetPixel(int x, int y) { return m_Pixels[Mathf.Clamp(y, 0, m_Height - 1) * m_Width + Mathf.Clamp(x, 0, m_Width - 1)]; }
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < m_Width && y < m_Height) m_Pixels[y * m_Width + x] = c; }
        public Color[] GetPixels() { return Array.ConvertAll(m_Pixels, p => (Color)p); }
        /// <summary>
        /// The array replaces the pixels without a length check, so width and height stay as they
        /// were; Unity rejects an array whose size is not width times height.
        /// </summary>
        public void SetPixels(Color[] colors) { m_Pixels = Array.ConvertAll(colors, c => (Color32)c); }
        /// <summary>
        /// Apply does nothing here, while Unity uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { }
        // Nothing is drawn, so a read from the screen gives blank (transparent) pixels.
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++) SetPixel(destX + x, destY + y, new Color(0, 0, 0, 0));
        }

        // Reads the size from a PNG or JPEG header; the image itself is not decoded (nothing is drawn).
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24) return false;
            if (data[0] == 0x89 && data[1] == (byte)'P')
            {
                Resize(BigEndian(data, 16), BigEndian(data, 20));
                return true;
            }
            for (int i = 2; data[0] == 0xFF && data[1] == 0xD8 && i + 9 < data.Length;)
            {
                if (data[i] != 0xFF) return false;
                int marker = data[i + 1], len = (data[i + 2] << 8) | data[i + 3];
                if (marker >= 0xC0 && marker <= 0xC3)
                {
                    Resize((data[i + 7] << 8) | data[i + 8], (data[i + 5] << 8) | data[i + 6]);
                    return true;
                }
                i += 2 + len;
            }
            return false;
        }
        static int BigEndian(byte[] b, int i) { return (b[i] << 24) | (b[i + 1] << 16) | (b[i + 2] << 8) | b[i + 3]; }

        // A real PNG (RGBA, 8 bits), rows top first as Unity writes them.
        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int y = m_Height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < m_Width; x++) { var p = m_Pixels[y * m_Width + x]; raw.Write(new[] { p.r, p.g, p.b, p.a }, 0, 4); }
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            var ihdr = new byte[13];
            PutBigEndian(ihdr, 0, (uint)m_Width); PutBigEndian(ihdr, 4, (uint)m_Height);
            ihdr[8] = 8; ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr);
            var z = new MemoryStream();
            z.WriteByte(0x78); z.WriteByte(0x01);
            using (var d = new DeflateStream(z, CompressionMode.Compress, true)) raw.WriteTo(d);
            uint a = 1, b = 0;
            foreach (var x in raw.ToArray()) { a = (a + x) % 65521; b = (b + a) % 65521; }
            var adler = new byte[4]; PutBigEndian(adler, 0, (b << 16) | a); z.Write(adler, 0, 4);
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }
        static void PutBigEndian(byte[] b, int i, uint v) { b[i] = (byte)(v >> 24); b[i + 1] = (byte)(v >> 16); b[i + 2] = (byte)(v >> 8); b[i + 3] = (byte)v; }
        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8]; PutBigEndian(head, 0, (uint)data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
            s.Write(head, 0, 8); s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= i < 8 ? head[i] : data[i - 8];
                for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
            }
            var c = new byte[4]; PutBigEndian(c, 0, ~crc); s.Write(c, 0, 4);
        }
    }

    public sealed partial class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        /// <summary>
        /// This is always empty, whereas Unity returns the sprite's generated mesh data.
        /// </summary>
        public Vector2[] vertices { get { return new Vector2[0]; } }
        public Vector2[] uv { get { return new Vector2[0]; } }
        public ushort[] triangles { get { return new ushort[0]; } }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            // The pivot and pixels per unit are ignored.
            return new Sprite { texture = texture, rect = rect, name = texture != null ? texture.name : "" };
        }
    }

    public partial class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        public static Shader Find(string name)
        {
            Shader s;
            // Any name gives a shader, made and cached on first request, whereas Unity returns
            // null for a shader it cannot find.
            if (!s_Shaders.TryGetValue(name, out s)) s_Shaders[name] = s = new Shader { name = name };
            return s;
        }
    }

    public partial class Material : Object
    {
        readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();
        readonly HashSet<string> m_Keywords = new HashSet<string>();
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name; renderQueue = source.renderQueue;
            foreach (var p in source.m_Props) m_Props[p.Key] = p.Value;
            m_Keywords.UnionWith(source.m_Keywords);
        }
        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;
        T Get<T>(string n) { object v; return m_Props.TryGetValue(n, out v) && v is T ? (T)v : default(T); }
        public Color color { get { return HasProperty("_Color") ? GetColor("_Color") : Color.white; } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return m_Props.ContainsKey("_MainTex_ST.scale") ? Get<Vector2>("_MainTex_ST.scale") : Vector2.one; } set { m_Props["_MainTex_ST.scale"] = value; } }
        public bool HasProperty(string n) { return m_Props.ContainsKey(n); }
        public void SetColor(string n, Color v) { m_Props[n] = v; }
        public Color GetColor(string n) { return Get<Color>(n); }
        public void SetFloat(string n, float v) { m_Props[n] = v; }
        public float GetFloat(string n) { object v; return m_Props.TryGetValue(n, out v) ? Convert.ToSingle(v) : 0f; }
        public void SetInt(string n, int v) { m_Props[n] = (float)v; }
        public void SetTexture(string n, Texture v) { m_Props[n] = v; }
        public Texture GetTexture(string n) { return Get<Texture>(n); }
        public void SetTextureOffset(string n, Vector2 v) { m_Props[n + "_ST.offset"] = v; }
        public Vector2 GetTextureOffset(string n) { return Get<Vector2>(n + "_ST.offset"); }
        public void EnableKeyword(string k) { m_Keywords.Add(k); }
        public void DisableKeyword(string k) { m_Keywords.Remove(k); }
        /// <summary>
        /// It renders nothing and always reports success.
        /// </summary>
        public bool SetPass(int pass) { return true; }
    }

    public sealed partial class Font : Object
    {
        // A font asset's family name is its file's name.
        public string[] fontNames { get { return new[] { name }; } }
        /// <summary>
        /// This is empty, so no glyphs are rendered, unlike Unity, which adds them to the font
        /// texture.
        /// </summary>
        public void RequestCharactersInTexture(string characters, int size, FontStyle style) { }
    }

    public sealed partial class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public Bounds bounds { get; set; }
        public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; uv = new Vector2[0]; colors = new Color[0]; }
        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = new Bounds(); return; }
            var b = new Bounds(vertices[0], Vector3.zero);
            foreach (var v in vertices) b.Encapsulate(v);
            bounds = b;
        }
        /// <summary>
        /// Normals are not computed here, unlike Unity.
        /// </summary>
        public void RecalculateNormals() { }
        public void Optimize() { }
    }

    // A blank clip lasts one second on the stand-in's clock.
    public sealed partial class AudioClip : Object
    {
        public float length { get; internal set; } = 1f;
    }

    public partial class TextAsset : Object
    {
        internal byte[] m_Bytes = new byte[0];
        public TextAsset() { }
        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        public byte[] bytes { get { return m_Bytes; } }
        public string text
        {
            get
            {
                int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
            }
        }
        public override string ToString() { return text; }
    }
}
