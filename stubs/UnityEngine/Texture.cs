// Stand-in for the Unity engine's Texture, Texture2D and TextureFormat, written for this project's
// scripts; not the engine's code. A Texture2D holds real 8-bit RGBA pixels, row 0 at the bottom as in
// the engine; EncodeToPNG writes them through StbImageWriteSharp. Nothing is rendered, so the screen
// that ReadPixels copies from is Screen.width x Screen.height opaque black pixels.
using System;
using System.IO;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        ARGB4444 = 2,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        // Four bytes (r, g, b, a) per pixel, pixel (x, y) at (y * width + x) * 4.
        private byte[] data;

        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.format = format;
            Allocate(width, height);
        }

        private void Allocate(int w, int h)
        {
            if (w < 0 || h < 0)
                throw new ArgumentException("Texture size must not be negative");
            width = w;
            height = h;
            data = new byte[w * h * 4];
            // A format without alpha reads back opaque.
            if (format == TextureFormat.RGB24)
                for (int i = 3; i < data.Length; i += 4)
                    data[i] = 255;
        }

        private Color Read(int i)
        {
            return new Color32(data[i], data[i + 1], data[i + 2], data[i + 3]);
        }

        private void Write(int i, Color c)
        {
            Color32 bytes = c;
            data[i] = bytes.r;
            data[i + 1] = bytes.g;
            data[i + 2] = bytes.b;
            data[i + 3] = format == TextureFormat.RGB24 ? (byte)255 : bytes.a;
        }

        public Color GetPixel(int x, int y)
        {
            // Outside the texture the edge pixel is read (clamped), as for a clamped texture.
            if (width == 0 || height == 0) return new Color(0f, 0f, 0f, 0f);
            x = Math.Clamp(x, 0, width - 1);
            y = Math.Clamp(y, 0, height - 1);
            return Read((y * width + x) * 4);
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= width || y >= height) return;
            Write((y * width + x) * 4, color);
        }

        public Color[] GetPixels()
        {
            Color[] pixels = new Color[width * height];
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = Read(i * 4);
            return pixels;
        }

        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != width * height)
                throw new ArgumentException("SetPixels needs one colour for each pixel of the texture");
            for (int i = 0; i < colors.Length; i++)
                Write(i * 4, colors[i]);
        }

        /// <summary>New size; as in the engine, the old pixels are not kept.</summary>
        public bool Resize(int width, int height)
        {
            Allocate(width, height);
            return true;
        }

        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap)
        {
            this.format = format;
            Allocate(width, height);
            return true;
        }

        /// <summary>
        /// Copies the screen's pixels inside source (bottom-left origin) to this texture at
        /// (destX, destY). The screen is blank: opaque black.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            int x0 = Mathf.RoundToInt(source.x), y0 = Mathf.RoundToInt(source.y);
            int w = Mathf.RoundToInt(source.width), h = Mathf.RoundToInt(source.height);
            Color blank = new Color(0f, 0f, 0f, 1f);
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int sx = x0 + x, sy = y0 + y;
                    if (sx < 0 || sy < 0 || sx >= Screen.width || sy >= Screen.height) continue;
                    SetPixel(destX + x, destY + y, blank);
                }
        }

        /// <summary>Would upload the pixels to the graphics card; there is none, so nothing to do.</summary>
        public void Apply() { }

        public void Apply(bool updateMipmaps) { }

        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

        /// <summary>PNG file bytes: RGB for RGB24, else RGBA, 8 bits a channel, top row first.</summary>
        public byte[] EncodeToPNG()
        {
            bool rgb = format == TextureFormat.RGB24;
            int comps = rgb ? 3 : 4;
            byte[] rows = new byte[width * height * comps];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int src = (y * width + x) * 4;
                    int dst = ((height - 1 - y) * width + x) * comps;
                    for (int c = 0; c < comps; c++)
                        rows[dst + c] = data[src + c];
                }
            using (var stream = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WritePng(rows, width, height,
                    rgb ? StbImageWriteSharp.ColorComponents.RedGreenBlue : StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha,
                    stream);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// A new RGBA32 texture from PNG or JPEG bytes (used by WWW.texture), or null when the bytes
        /// are not an image.
        /// </summary>
        internal static Texture2D Decode(byte[] bytes)
        {
            StbImageSharp.ImageResult image;
            try
            {
                image = StbImageSharp.ImageResult.FromMemory(bytes, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return null;
            }
            if (image == null || image.Data == null) return null;
            var tex = new Texture2D(image.Width, image.Height, TextureFormat.RGBA32, false);
            int rowBytes = image.Width * 4;
            for (int y = 0; y < image.Height; y++)
                Array.Copy(image.Data, (image.Height - 1 - y) * rowBytes, tex.data, y * rowBytes, rowBytes);
            return tex;
        }
    }
}
