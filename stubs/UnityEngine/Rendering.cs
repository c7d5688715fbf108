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

        // Every camera here is a perspective one with Unity's default field of view.
        private const float FieldOfView = 60f;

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

        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;

        // A ray from the camera through a pixel (origin bottom-left), along the camera's forward axis.
        public Ray ScreenPointToRay(Vector3 position)
        {
            float aspect = (float)pixelWidth / pixelHeight;
            float nx = 2f * position.x / pixelWidth - 1f;
            float ny = 2f * position.y / pixelHeight - 1f;
            float tan = (float)Math.Tan(FieldOfView * Mathf.Deg2Rad * 0.5f);
            return new Ray(transform.position, transform.rotation * new Vector3(nx * tan * aspect, ny * tan, 1f));
        }
    }

    public class Renderer : Component
    {
        private Material[] shared = new Material[0];
        private Material[] instanced;

        public Material[] sharedMaterials
        {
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
        // The colour table is replaced on each change, never changed in place, so an instantiated copy keeps its own.
        private Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Material() { }

        public Material(Material source)
        {
            name = source.name;
            colors = source.colors;
        }

        public Color color
        {
            set { SetColor("_Color", value); }
        }

        public void SetColor(string propertyName, Color value) => colors = new Dictionary<string, Color>(colors) { [propertyName] = value };
        public Color GetColor(string propertyName) => colors.TryGetValue(propertyName, out Color c) ? c : new Color(0f, 0f, 0f, 0f);

        // Textures and float properties only change how it is drawn, and nothing is drawn here.
        public Texture mainTexture
        {
            set { }
        }

        public void SetFloat(string propertyName, float value) { }
        public void SetTexture(string propertyName, Texture value) { }
    }

    public enum TextureFormat
    {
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

        public RenderTexture(int width, int height, int depth)
        {
            pixelWidth = width;
            pixelHeight = height;
        }
    }

    // No camera draws here, so every pixel stays transparent black.
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            pixelWidth = width;
            pixelHeight = height;
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }

        public void ReadPixels(Rect source, int destX, int destY) { }

        // An 8-bit RGBA PNG of the pixels.
        public byte[] EncodeToPNG()
        {
            MemoryStream raw = new MemoryStream();
            for (int y = 0; y < height; y++)
            {
                raw.WriteByte(0);
                raw.Write(new byte[width * 4]);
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

    public class TextAsset : Object { }

    public class Light : Behaviour { }
}
