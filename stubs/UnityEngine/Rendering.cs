// Stand-in for Unity's rendering objects (cameras, renderers, materials, textures, sprites, text assets): they keep state only.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        private static readonly List<Camera> created = new List<Camera>();

        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public RenderTexture targetTexture;

        public Camera()
        {
            created.Add(this);
        }

        // The enabled cameras of active objects, in creation order.
        public static Camera[] allCameras
        {
            get
            {
                created.RemoveAll(c => c == null);
                return created.FindAll(c => c.enabled && c.gameObject.activeInHierarchy).ToArray();
            }
        }

        // The first enabled camera tagged "MainCamera".
        public static Camera main => Array.Find(allCameras, c => c.gameObject.tag == "MainCamera");

        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;

        // A ray from the camera through a pixel (origin bottom-left), along the camera's forward axis.
        public Ray ScreenPointToRay(Vector3 position)
        {
            float aspect = (float)pixelWidth / pixelHeight;
            float nx = 2f * position.x / pixelWidth - 1f;
            float ny = 2f * position.y / pixelHeight - 1f;
            Quaternion rotation = transform.rotation;
            if (orthographic)
            {
                Vector3 offset = new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, 0f);
                return new Ray(transform.position + rotation * offset, rotation * Vector3.forward);
            }
            float tan = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);
            return new Ray(transform.position, rotation * new Vector3(nx * tan * aspect, ny * tan, 1f));
        }
    }

    public class Renderer : Component
    {
        private Material[] shared = new Material[0];
        private Material[] instanced;

        public bool enabled = true;

        public Material[] sharedMaterials
        {
            get { return (Material[])shared.Clone(); }
            set
            {
                shared = value != null ? (Material[])value.Clone() : new Material[0];
                instanced = null;
            }
        }

        public Material sharedMaterial
        {
            get { return shared.Length > 0 ? shared[0] : null; }
            set { sharedMaterials = ReplaceFirst(shared, value); }
        }

        // The renderer's own copies of its shared materials, made on first use.
        public Material[] materials
        {
            get
            {
                if (instanced == null)
                {
                    instanced = Array.ConvertAll(shared, m => m != null ? new Material(m) { name = m.name + " (Instance)" } : null);
                    shared = (Material[])instanced.Clone();
                }
                return (Material[])instanced.Clone();
            }
            set
            {
                sharedMaterials = value;
                instanced = (Material[])shared.Clone();
            }
        }

        public Material material
        {
            get
            {
                Material[] all = materials;
                return all.Length > 0 ? all[0] : null;
            }
            set { materials = ReplaceFirst(shared, value); }
        }

        private static Material[] ReplaceFirst(Material[] array, Material first)
        {
            Material[] copy = array.Length > 0 ? (Material[])array.Clone() : new Material[1];
            copy[0] = first;
            return copy;
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class Material : Object
    {
        // Property tables are replaced on each change, never changed in place, so an instantiated copy keeps its own.
        private Dictionary<string, Color> colors = new Dictionary<string, Color>();
        private Dictionary<string, float> floats = new Dictionary<string, float>();
        private Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Material() { }

        public Material(Material source)
        {
            name = source.name;
            colors = source.colors;
            floats = source.floats;
            textures = source.textures;
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public bool HasProperty(string propertyName) => colors.ContainsKey(propertyName) || floats.ContainsKey(propertyName) || textures.ContainsKey(propertyName);

        public void SetColor(string propertyName, Color value) => colors = With(colors, propertyName, value);
        public Color GetColor(string propertyName) => colors.TryGetValue(propertyName, out Color c) ? c : new Color(0f, 0f, 0f, 0f);
        public void SetFloat(string propertyName, float value) => floats = With(floats, propertyName, value);
        public float GetFloat(string propertyName) => floats.TryGetValue(propertyName, out float f) ? f : 0f;
        public void SetTexture(string propertyName, Texture value) => textures = With(textures, propertyName, value);
        public Texture GetTexture(string propertyName) => textures.TryGetValue(propertyName, out Texture t) ? t : null;

        private static Dictionary<string, T> With<T>(Dictionary<string, T> table, string key, T value)
        {
            Dictionary<string, T> copy = new Dictionary<string, T>(table);
            copy[key] = value;
            return copy;
        }
    }

    public enum TextureFormat
    {
        Alpha8 = 1,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }

    public class Texture : Object
    {
        protected int pixelWidth;
        protected int pixelHeight;

        public int width => pixelWidth;
        public int height => pixelHeight;
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;

        // What a camera drew into it, row by row from the bottom; null while nothing has been drawn.
        public Color[] pixels;

        public RenderTexture(int width, int height, int depth)
        {
            pixelWidth = width;
            pixelHeight = height;
        }
    }

    public class Texture2D : Texture
    {
        private Color[] pixels;

        public TextureFormat format;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            pixelWidth = width;
            pixelHeight = height;
            format = textureFormat;
            pixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height)
            {
                pixels[y * width + x] = color;
            }
        }

        public Color GetPixel(int x, int y)
        {
            x = Mathf.Clamp(x, 0, width - 1);
            y = Mathf.Clamp(y, 0, height - 1);
            return pixels[y * width + x];
        }

        // Copies the rectangle of RenderTexture.active to (destX, destY); pixels stay as they are when it holds none.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture rt = RenderTexture.active;
            if (rt == null || rt.pixels == null)
            {
                return;
            }
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x;
                    int sy = (int)source.y + y;
                    if (sx >= 0 && sy >= 0 && sx < rt.width && sy < rt.height && sy * rt.width + sx < rt.pixels.Length)
                    {
                        SetPixel(destX + x, destY + y, rt.pixels[sy * rt.width + sx]);
                    }
                }
            }
        }

        public void Apply() { }

        // An 8-bit RGBA PNG of the pixels (top row first, as PNG stores them).
        public byte[] EncodeToPNG()
        {
            MemoryStream raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++)
                {
                    Color32 c = pixels[y * width + x];
                    raw.WriteByte(c.r);
                    raw.WriteByte(c.g);
                    raw.WriteByte(c.b);
                    raw.WriteByte(c.a);
                }
            }
            MemoryStream compressed = new MemoryStream();
            using (ZLibStream zlib = new ZLibStream(compressed, CompressionLevel.Optimal, true))
            {
                raw.Position = 0;
                raw.CopyTo(zlib);
            }

            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            byte[] header = new byte[13];
            WriteBigEndian(header, 0, (uint)width);
            WriteBigEndian(header, 4, (uint)height);
            header[8] = 8;
            header[9] = 6;
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", compressed.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void WriteChunk(Stream stream, string type, byte[] data)
        {
            byte[] length = new byte[4];
            WriteBigEndian(length, 0, (uint)data.Length);
            stream.Write(length);
            byte[] typeBytes = Encoding.ASCII.GetBytes(type);
            stream.Write(typeBytes);
            stream.Write(data);
            uint crc = Crc32(Crc32(0xFFFFFFFFu, typeBytes), data) ^ 0xFFFFFFFFu;
            byte[] crcBytes = new byte[4];
            WriteBigEndian(crcBytes, 0, crc);
            stream.Write(crcBytes);
        }

        private static void WriteBigEndian(byte[] buffer, int offset, uint value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        private static uint Crc32(uint crc, byte[] data)
        {
            foreach (byte b in data)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
                }
            }
            return crc;
        }
    }

    public class Sprite : Object { }

    public class TextAsset : Object
    {
        public string text { get; private set; }

        public TextAsset() : this("") { }

        public TextAsset(string text)
        {
            this.text = text;
        }
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1f;
    }
}
