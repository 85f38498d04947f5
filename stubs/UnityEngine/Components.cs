// Stand-in for the Unity engine (not Unity itself): textures with real PNG bytes, sprites, sound,
// particles, canvas and 2D physics, with nothing drawn or heard.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public enum TextureFormat { RGB24, RGBA32 }
    public enum TextureWrapMode { Repeat, Clamp, Mirror }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        byte[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            // Format and mipChain are ignored here and pixels are always kept as RGBA bytes,
            // unlike Unity, which uses the format given.
            Resize(width, height);
        }

        void Resize(int w, int h) { width = w; height = h; pixels = new byte[w * h * 4]; }

        void SetPixel(int x, int y, Color c)
        {
            int i = (y * width + x) * 4;
            pixels[i] = (byte)(c.r * 255); pixels[i + 1] = (byte)(c.g * 255); pixels[i + 2] = (byte)(c.b * 255); pixels[i + 3] = (byte)(c.a * 255);
        }

        /// <summary>Copies the screen, which shows the camera's background where nothing drew.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            Color bg = Camera.main != null ? Camera.main.backgroundColor : Color.black;
            bg.a = 1;
            for (int y = destY; y < Math.Min(height, destY + (int)source.height); y++)
                for (int x = destX; x < Math.Min(width, destX + (int)source.width); x++) SetPixel(x, y, bg);
        }

        /// <summary>
        /// Empty here, because pixel writes already go into the array EncodeToPNG reads; in Unity
        /// it uploads the changes to the GPU.
        /// </summary>
        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                raw.Write(pixels, y * width * 4, width * 4);
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new MemoryStream();
            WriteInt(header, width); WriteInt(header, height);
            header.Write(new byte[] { 8, 6, 0, 0, 0 });
            Chunk(png, "IHDR", header.ToArray());
            var zipped = new MemoryStream();
            using (var z = new ZLibStream(zipped, CompressionLevel.Optimal, true)) z.Write(raw.ToArray());
            Chunk(png, "IDAT", zipped.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        /// <summary>Reads an 8-bit PNG (grey, grey-alpha, RGB or RGBA); false if it is not one.</summary>
        public bool LoadImage(byte[] data)
        {
            // Unlike Unity, which also reads JPG, only PNG is accepted here. A palette or 16-bit
            // PNG returns true with the texture resized but its pixels left zero.
            if (data == null || data.Length < 33 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            int pos = 8, w = 0, h = 0, depth = 0, colorType = 0;
            var idat = new MemoryStream();
            while (pos + 8 <= data.Length)
            {
                int len = ReadInt(data, pos);
                string type = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
                if (type == "IHDR") { w = ReadInt(data, pos + 8); h = ReadInt(data, pos + 12); depth = data[pos + 16]; colorType = data[pos + 17]; }
                if (type == "IDAT") idat.Write(data, pos + 8, len);
                pos += 12 + len;
            }
            if (w <= 0 || h <= 0) return false;
            Resize(w, h);
            int channels = colorType switch { 0 => 1, 2 => 3, 4 => 2, 6 => 4, _ => 0 };
            if (depth != 8 || channels == 0) return true;
            idat.Position = 0;
            var raw = new MemoryStream();
            using (var z = new ZLibStream(idat, CompressionMode.Decompress)) z.CopyTo(raw);
            byte[] d = raw.ToArray();
            int stride = w * channels;
            var prev = new byte[stride];
            for (int y = 0; y < h && (y + 1) * (stride + 1) <= d.Length; y++)
            {
                int filter = d[y * (stride + 1)];
                var line = new byte[stride];
                Array.Copy(d, y * (stride + 1) + 1, line, 0, stride);
                for (int i = 0; i < stride; i++)
                {
                    int a = i >= channels ? line[i - channels] : 0, b = prev[i], c = i >= channels ? prev[i - channels] : 0;
                    int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
                    int add = filter switch { 1 => a, 2 => b, 3 => (a + b) / 2, 4 => pa <= pb && pa <= pc ? a : pb <= pc ? b : c, _ => 0 };
                    line[i] = (byte)(line[i] + add);
                }
                for (int x = 0; x < w; x++)
                {
                    int o = ((h - 1 - y) * w + x) * 4, s = x * channels;
                    byte grey = line[s];
                    pixels[o] = grey; pixels[o + 1] = channels >= 3 ? line[s + 1] : grey; pixels[o + 2] = channels >= 3 ? line[s + 2] : grey;
                    pixels[o + 3] = channels == 4 ? line[s + 3] : channels == 2 ? line[s + 1] : (byte)255;
                }
                prev = line;
            }
            return true;
        }

        static int ReadInt(byte[] d, int p) { return d[p] << 24 | d[p + 1] << 16 | d[p + 2] << 8 | d[p + 3]; }

        static void WriteInt(Stream s, int v) { s.Write(new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }); }

        static void Chunk(Stream png, string type, byte[] body)
        {
            WriteInt(png, body.Length);
            byte[] typed = System.Text.Encoding.ASCII.GetBytes(type).Concat(body).ToArray();
            png.Write(typed);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in typed)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            WriteInt(png, (int)~crc);
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture?.name };
        }

        /// <summary>
        /// Centred on the origin whatever the pivot, where Unity's sprite bounds shift with it; a
        /// 200×100 rect at 100 pixels per unit gives a 2×1 box.
        /// </summary>
        public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0)); } }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;

        public Bounds bounds
        {
            get
            {
                // Rotation and the pivot are ignored: the box is centred on the transform's
                // position and scaled by lossyScale, where Unity bounds the rotated sprite.
                Vector3 size = sprite == null ? Vector3.zero : sprite.bounds.size, s = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(size.x * s.x, size.y * s.y, 0));
            }
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    /// <summary>Plays nothing aloud; it keeps time with its clip.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        bool playing;
        float startedAt;

        public bool isPlaying { get { return playing && clip != null && (loop || Time.time - startedAt < clip.length); } }
        public void Play() { playing = true; startedAt = Time.time; }
        public void Stop() { playing = false; }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public Camera worldCamera;
    }

    public class Rigidbody2D : Component
    {
        public bool isKinematic;
        public float gravityScale = 1;
        public Vector2 velocity;
    }

    public class Collider2D : Behaviour { }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public Vector2 offset;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public float distance;
    }

    public static class Physics2D
    {
        static readonly Vector2 gravity = new Vector2(0, -9.81f);

        internal static void Step(float dt)
        {
            // Only gravity moves bodies here, and colliders never stop them, unlike Unity's
            // physics.
            foreach (var body in Object.FindObjectsOfType<Rigidbody2D>())
            {
                if (body.isKinematic) continue;
                body.velocity = body.velocity + gravity * (body.gravityScale * dt);
                body.transform.position = body.transform.position + (Vector3)(body.velocity * dt);
            }
        }

        /// <summary>The collider holding the origin, else the nearest one along the ray.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            RaycastHit2D best = new RaycastHit2D { distance = float.MaxValue };
            var len = (float)Math.Sqrt(direction.x * direction.x + direction.y * direction.y);
            Vector2 dir = len == 0 ? Vector2.zero : direction * (1 / len);
            // Only enabled BoxCollider2D boxes are tested, unrotated, and the hit carries just the
            // collider and distance, where Unity tests every collider shape and fills in point and
            // normal too.
            foreach (var box in Object.FindObjectsOfType<BoxCollider2D>().Where(b => b.enabled))
            {
                Vector3 s = box.transform.lossyScale;
                Vector2 c = (Vector2)box.transform.position + new Vector2(box.offset.x * s.x, box.offset.y * s.y);
                float hx = Math.Abs(box.size.x * s.x) / 2, hy = Math.Abs(box.size.y * s.y) / 2;
                float t0 = 0, t1 = float.MaxValue;
                if (!Slab(origin.x, dir.x, c.x - hx, c.x + hx, ref t0, ref t1) || !Slab(origin.y, dir.y, c.y - hy, c.y + hy, ref t0, ref t1)) continue;
                if (t0 < best.distance) best = new RaycastHit2D { collider = box, distance = t0 };
            }
            return best.collider == null ? new RaycastHit2D() : best;
        }

        static bool Slab(float o, float d, float min, float max, ref float t0, ref float t1)
        {
            if (d == 0) return o >= min && o <= max;
            float a = (min - o) / d, b = (max - o) / d;
            t0 = Math.Max(t0, Math.Min(a, b));
            t1 = Math.Min(t1, Math.Max(a, b));
            return t0 <= t1;
        }
    }
}
