// Stand-in for the Unity engine's textures, ScreenCapture and Sprite: Texture2D holds real pixels
// (PNG read with StbImageSharp, written with StbImageWriteSharp); the screen is a blank buffer,
// since nothing is drawn.
using System;
using System.IO;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class RenderTexture : Texture
    {
        public int depth;
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
    }

    // Pixels are stored bottom row first, as in Unity.
    public class Texture2D : Texture
    {
        Color32[] pixels;
        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        /// <summary>
        /// The mipChain argument is ignored and every format is stored as Color32 pixels, so no mip
        /// levels are ever built; Unity allocates a mip chain when it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.format = format;
            Resize(width, height);
        }

        public override int width { get => base.width; set => throw new NotSupportedException("Texture2D width is read-only"); }
        public override int height { get => base.height; set => throw new NotSupportedException("Texture2D height is read-only"); }

        void Resize(int w, int h)
        {
            base.width = w;
            base.height = h;
            pixels = new Color32[w * h];
        }

        public Color[] GetPixels() => Array.ConvertAll(pixels, c => (Color)c);
        public void SetPixels(Color[] colors) { for (int i = 0; i < pixels.Length; i++) pixels[i] = colors[i]; }
        public Color GetPixel(int x, int y) => pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = c; }
        /// <summary>
        /// Empty here, because the pixels live only in the managed array and SetPixel or GetPixel
        /// see changes at once; Unity's Apply uploads the pixels to the GPU.
        /// </summary>
        public void Apply() { }

        // Copies a region of the (blank) screen into this texture at (destX, destY).
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            // recalculateMipMaps is ignored, and the source is the all-black ScreenPixel rather
            // than Unity's active render target or screen.
            for (int sy = (int)source.y, dy = destY; sy < (int)source.yMax; sy++, dy++)
                for (int sx = (int)source.x, dx = destX; sx < (int)source.xMax; sx++, dx++)
                {
                    if (dx < 0 || dy < 0 || dx >= width || dy >= height) continue;
                    if (sx >= 0 && sy >= 0 && sx < Screen.width && sy < Screen.height) pixels[dy * width + dx] = ScreenCapture.ScreenPixel;
                }
        }

        public bool LoadImage(byte[] data)
        {
            StbImageSharp.ImageResult img;
            try { img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            if (img == null) return false;
            Resize(img.Width, img.Height);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int s = ((height - 1 - y) * width + x) * 4;
                    pixels[y * width + x] = new Color32(img.Data[s], img.Data[s + 1], img.Data[s + 2], img.Data[s + 3]);
                }
            return true;
        }

        public byte[] EncodeToPNG()
        {
            bool alpha = format != TextureFormat.RGB24;
            int n = alpha ? 4 : 3;
            var data = new byte[width * height * n];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    Color32 c = pixels[(height - 1 - y) * width + x];
                    int d = (y * width + x) * n;
                    data[d] = c.r; data[d + 1] = c.g; data[d + 2] = c.b;
                    if (alpha) data[d + 3] = c.a;
                }
            using (var ms = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WritePng(data, width, height,
                    alpha ? StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha : StbImageWriteSharp.ColorComponents.RedGreenBlue, ms);
                return ms.ToArray();
            }
        }
    }

    public static class ScreenCapture
    {
        // Nothing is rendered, so every screen pixel is opaque black.
        internal static readonly Color32 ScreenPixel = new Color32(0, 0, 0, 255);

        static Texture2D Grab(int superSize)
        {
            int s = Math.Max(1, superSize);
            var tex = new Texture2D(Screen.width * s, Screen.height * s, TextureFormat.RGB24, false);
            tex.ReadPixels(new Rect(0, 0, tex.width, tex.height), 0, 0);
            return tex;
        }

        // Written at the end of the frame; a relative name goes under persistentDataPath.
        public static void CaptureScreenshot(string filename, int superSize = 1)
        {
            string path = Path.IsPathRooted(filename) ? filename : Path.Combine(Application.persistentDataPath, filename);
            Engine.OnEndOfFrame(() => File.WriteAllBytes(path, Grab(superSize).EncodeToPNG()));
        }

        public static Texture2D CaptureScreenshotAsTexture(int superSize = 1) => Grab(superSize);
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        // Local bounds in world units around the pivot.
        public Bounds bounds
        {
            get
            {
                var size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0);
                var center = new Vector3((rect.width / 2 - pivot.x) / pixelsPerUnit, (rect.height / 2 - pivot.y) / pixelsPerUnit, 0);
                return new Bounds(center, size);
            }
        }

        // pivot is given normalized (0..1) as in Unity; stored in pixels.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite
            {
                texture = texture, rect = rect, pixelsPerUnit = pixelsPerUnit,
                pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height)
            };
    }
}
