// Stand-in for Unity's rendering types: Texture/Texture2D keep 8-bit pixels (ReadPixels reads a blank,
// opaque black screen; EncodeToPNG/LoadImage write and read real PNGs), Sprite, Material, Shader,
// Renderer, MeshRenderer, SpriteRenderer hold values only - nothing is drawn.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        int w, h;
        byte[] px; // RGBA, row 0 at the bottom as in Unity
        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        /// <summary>
        /// The mipChain argument is ignored and only the base level is stored, whereas Unity
        /// allocates a full mip chain for the texture when it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            format = textureFormat;
            Resize(width, height);
        }

        public override int width { get { return w; } set { throw new Exception("Texture2D.width can not be set"); } }
        public override int height { get { return h; } set { throw new Exception("Texture2D.height can not be set"); } }

        void Resize(int width, int height) { w = width; h = height; px = new byte[w * h * 4]; }

        // Out-of-range coordinates repeat (the default wrap mode).
        public Color GetPixel(int x, int y)
        {
            if (w == 0 || h == 0) return new Color(0, 0, 0, 0);
            int i = (((y % h + h) % h) * w + ((x % w + w) % w)) * 4;
            return new Color(px[i] / 255f, px[i + 1] / 255f, px[i + 2] / 255f, px[i + 3] / 255f);
        }

        public void SetPixel(int x, int y, Color c)
        {
            if (x < 0 || y < 0 || x >= w || y >= h) return;
            int i = (y * w + x) * 4;
            px[i] = B(c.r); px[i + 1] = B(c.g); px[i + 2] = B(c.b);
            px[i + 3] = format == TextureFormat.RGB24 ? (byte)255 : B(c.a);
        }

        static byte B(float v) { return (byte)Math.Round((v < 0 ? 0 : v > 1 ? 1 : v) * 255f); }

        /// <summary>
        /// Does nothing here, because GetPixel reads the same array that SetPixel writes; Unity
        /// uses Apply to upload the changed pixels to the GPU.
        /// </summary>
        public void Apply() { }

        // Copies from the screen, which here is blank: opaque black wherever the rect covers the screen.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            int sx = (int)source.x, sy = (int)source.y, sw = (int)source.width, sh = (int)source.height;
            for (int y = 0; y < sh; y++)
                for (int x = 0; x < sw; x++)
                    if (sx + x >= 0 && sy + y >= 0 && sx + x < Screen.width && sy + y < Screen.height)
                        SetPixel(destX + x, destY + y, new Color(0, 0, 0, 1));
        }

        public byte[] EncodeToPNG()
        {
            bool alpha = format != TextureFormat.RGB24;
            int bpp = alpha ? 4 : 3;
            MemoryStream raw = new MemoryStream();
            using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Optimal, true))
                for (int y = h - 1; y >= 0; y--)
                {
                    z.WriteByte(0);
                    for (int x = 0; x < w; x++) z.Write(px, (y * w + x) * 4, bpp);
                }
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            byte[] ihdr = new byte[13];
            BE(ihdr, 0, w); BE(ihdr, 4, h);
            ihdr[8] = 8; ihdr[9] = (byte)(alpha ? 6 : 2);
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        // Reads 8-bit, non-interlaced PNGs (grey, grey+alpha, RGB, RGBA); the texture takes the image's size.
        public bool LoadImage(byte[] data)
        {
            // Only PNG data is accepted, whereas Unity's LoadImage also decodes JPG data.
            if (data == null || data.Length < 8 || data[0] != 137 || data[1] != 80) return false;
            int iw = 0, ih = 0, type = -1;
            MemoryStream idat = new MemoryStream();
            for (int p = 8; p + 8 <= data.Length;)
            {
                int len = RBE(data, p);
                string kind = System.Text.Encoding.ASCII.GetString(data, p + 4, 4);
                if (kind == "IHDR")
                {
                    iw = RBE(data, p + 8); ih = RBE(data, p + 12); type = data[p + 17];
                    if (data[p + 16] != 8 || data[p + 20] != 0 || !(type == 0 || type == 2 || type == 4 || type == 6)) return false;
                }
                else if (kind == "IDAT") idat.Write(data, p + 8, len);
                else if (kind == "IEND") break;
                p += len + 12;
            }
            if (type < 0) return false;
            int ch = type == 0 ? 1 : type == 2 ? 3 : type == 4 ? 2 : 4, stride = iw * ch;
            byte[] rows = new byte[ih * (stride + 1)];
            try
            {
                idat.Position = 0;
                using (ZLibStream z = new ZLibStream(idat, CompressionMode.Decompress)) z.ReadExactly(rows, 0, rows.Length);
            }
            catch (Exception) { return false; }
            byte[] prev = new byte[stride], cur = new byte[stride];
            format = type == 2 || type == 0 ? TextureFormat.RGB24 : TextureFormat.RGBA32;
            Resize(iw, ih);
            for (int r = 0; r < ih; r++)
            {
                int f = rows[r * (stride + 1)];
                for (int i = 0; i < stride; i++)
                {
                    int a = i >= ch ? cur[i - ch] : 0, b = prev[i], c = i >= ch ? prev[i - ch] : 0, x = rows[r * (stride + 1) + 1 + i];
                    int pr = f == 1 ? a : f == 2 ? b : f == 3 ? (a + b) / 2 : f == 4 ? Paeth(a, b, c) : 0;
                    cur[i] = (byte)(x + pr);
                }
                int o = (ih - 1 - r) * iw * 4;
                for (int x = 0; x < iw; x++, o += 4)
                {
                    int s = x * ch;
                    bool grey = ch < 3;
                    px[o] = cur[s]; px[o + 1] = grey ? cur[s] : cur[s + 1]; px[o + 2] = grey ? cur[s] : cur[s + 2];
                    px[o + 3] = ch == 2 ? cur[s + 1] : ch == 4 ? cur[s + 3] : (byte)255;
                }
                byte[] t = prev; prev = cur; cur = t;
            }
            return true;
        }

        static int Paeth(int a, int b, int c)
        {
            int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
            return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
        }

        static void BE(byte[] b, int o, int v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }
        static int RBE(byte[] b, int o) { return b[o] << 24 | b[o + 1] << 16 | b[o + 2] << 8 | b[o + 3]; }

        static uint[] crcTable;
        static void Chunk(Stream s, string kind, byte[] body)
        {
            byte[] head = new byte[8];
            BE(head, 0, body.Length);
            System.Text.Encoding.ASCII.GetBytes(kind, 0, 4, head, 4);
            s.Write(head, 0, 8); s.Write(body, 0, body.Length);
            if (crcTable == null)
            {
                uint[] t = new uint[256];
                for (uint n = 0; n < 256; n++) { uint c = n; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1; t[n] = c; }
                crcTable = t;
            }
            uint crc = 0xFFFFFFFFu;
            for (int i = 4; i < 8; i++) crc = crcTable[(crc ^ head[i]) & 0xFF] ^ (crc >> 8);
            foreach (byte b in body) crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            byte[] tail = new byte[4];
            BE(tail, 0, (int)(crc ^ 0xFFFFFFFFu));
            s.Write(tail, 0, 4);
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; } // in pixels, as Unity reports it
        public float pixelsPerUnit { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            if (texture == null) throw new ArgumentNullException("texture");
            return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Always returns a new shader with the given name, whereas Unity's Shader.Find returns
        /// null when no shader has that name.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        public Shader shader;
        public Color color = new Color(1, 1, 1, 1);
        public Texture mainTexture;

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; color = source.color; mainTexture = source.mainTexture; name = source.name; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;

        // Reading material gives this renderer its own copy of the shared one, as Unity does.
        public Material material
        {
            get
            {
                if (sharedMaterial == null) sharedMaterial = new Material(Shader.Find("Standard")) { name = "Default-Material" };
                if (!ownMaterial) { sharedMaterial = new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" }; ownMaterial = true; }
                return sharedMaterial;
            }
            set { sharedMaterial = value; ownMaterial = true; }
        }
        [NonSerialized] bool ownMaterial;
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }
}
