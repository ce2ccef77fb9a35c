// Stand-in for the Unity engine's textures (not Unity itself): real pixels on the CPU, in Unity's order (row 0 at
// the bottom). PNG decoding and encoding are handed on to StbImageSharp and StbImageWriteSharp.
using System;
using System.IO;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4
    }

    public abstract class Texture : Object
    {
        public abstract int width { get; }
        public abstract int height { get; }
    }

    public sealed class Texture2D : Texture
    {
        private readonly TextureFormat format;
        private int w;
        private int h;
        private Color32[] pixels;

        /// <summary>
        /// mipChain is ignored: there is a single level of pixels, while Unity builds a mip chain
        /// when it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            format = textureFormat;
            w = width;
            h = height;
            pixels = new Color32[width * height];
        }

        public override int width { get { return w; } }
        public override int height { get { return h; } }

        public void SetPixel(int x, int y, Color color)
        {
            pixels[y * w + x] = color;
        }

        public Color GetPixelBilinear(float u, float v)
        {
            float x = u * w - 0.5f, y = v * h - 0.5f;
            int x0 = Mathf.FloorToInt(x), y0 = Mathf.FloorToInt(y);
            float fx = x - x0, fy = y - y0;
            Color bottom = Mix(Pixel(x0, y0), Pixel(x0 + 1, y0), fx);
            Color top = Mix(Pixel(x0, y0 + 1), Pixel(x0 + 1, y0 + 1), fx);
            return Mix(bottom, top, fy);
        }

        private Color Pixel(int x, int y)
        {
            // Samples past the edge always clamp to the nearest border pixel, while Unity follows
            // the texture's wrapMode, which repeats by default.
            return pixels[Mathf.Clamp(y, 0, h - 1) * w + Mathf.Clamp(x, 0, w - 1)];
        }

        private static Color Mix(Color a, Color b, float t)
        {
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        public Color32[] GetPixels32()
        {
            return (Color32[])pixels.Clone();
        }

        // Bytes in the texture's own format, row 0 first.
        public void LoadRawTextureData(byte[] data)
        {
            int size = format == TextureFormat.RGBA32 ? 4 : 3;
            if (data.Length < w * h * size) throw new ArgumentException("LoadRawTextureData: not enough data provided (will result in overread).");
            for (int i = 0; i < pixels.Length; i++)
            {
                int at = i * size;
                pixels[i] = new Color32(data[at], data[at + 1], data[at + 2], size == 4 ? data[at + 3] : (byte)255);
            }
        }

        // Sends the pixels to the graphics card: there is none here.
        public void Apply()
        {
        }

        // The screen is not rendered here, so a capture leaves the texture's pixels blank.
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
        }

        public byte[] EncodeToPNG()
        {
            byte[] data = new byte[w * h * 4];
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    Color32 c = pixels[(h - 1 - y) * w + x];
                    int at = (y * w + x) * 4;
                    data[at] = c.r;
                    data[at + 1] = c.g;
                    data[at + 2] = c.b;
                    data[at + 3] = c.a;
                }
            }
            var stream = new MemoryStream();
            new StbImageWriteSharp.ImageWriter().WritePng(data, w, h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
            return stream.ToArray();
        }

        // Takes the image's size; false when the data is no image.
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length == 0) return false;
            StbImageSharp.ImageResult image;
            try
            {
                image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            // The format given to the constructor is kept, so a later LoadRawTextureData still
            // reads that format's bytes per pixel, while Unity switches a texture that loads a PNG
            // to a 32-bit format.
            w = image.Width;
            h = image.Height;
            pixels = new Color32[w * h];
            for (int i = 0; i < pixels.Length; i++)
            {
                int x = i % w, y = i / w, at = ((h - 1 - y) * w + x) * 4;
                pixels[i] = new Color32(image.Data[at], image.Data[at + 1], image.Data[at + 2], image.Data[at + 3]);
            }
            return true;
        }
    }
}
