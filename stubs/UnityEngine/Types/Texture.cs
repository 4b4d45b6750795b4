// Stand-in for UnityEngine: Texture, Texture2D, RenderTexture and Cubemap. Nothing is drawn; a
// Texture2D keeps real pixels (SetPixels/GetPixels/Resize, PNG in and out), render textures keep
// their size and format.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
        Trilinear = 2
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1
    }

    public enum TextureFormat
    {
        Alpha8 = 1,
        ARGB4444 = 2,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
        RGB565 = 7,
        DXT1 = 10,
        DXT5 = 12,
        RGBA4444 = 13,
        BGRA32 = 14,
        PVRTC_RGB2 = 30,
        PVRTC_RGBA2 = 31,
        PVRTC_RGB4 = 32,
        PVRTC_RGBA4 = 33,
        ETC_RGB4 = 34,
        ATC_RGB4 = 35,
        ATC_RGBA8 = 36
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Depth = 1,
        ARGBHalf = 2,
        RGB565 = 4,
        ARGB4444 = 5,
        ARGB1555 = 6,
        Default = 7,
        DefaultHDR = 9,
        RFloat = 14,
        RGFloat = 12,
        RHalf = 15
    }

    public class Texture : Object
    {
        protected int mWidth;
        protected int mHeight;

        public Texture()
        {
            filterMode = FilterMode.Bilinear;
        }

        public virtual int width { get { return mWidth; } set { mWidth = value; } }
        public virtual int height { get { return mHeight; } set { mHeight = value; } }
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        private Color[] mPixels;

        // A blank placeholder texture (the loader fills it from its file with LoadImage).
        public Texture2D() : this(1, 1)
        {
        }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        /// <summary>
        /// The mipmap argument is ignored here, whereas Unity builds a mip chain for the texture
        /// when it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            mWidth = Math.Max(0, width);
            mHeight = Math.Max(0, height);
            this.format = format;
        }

        internal override Object CloneAsset()
        {
            Texture2D copy = (Texture2D)base.CloneAsset();
            copy.mPixels = mPixels != null ? (Color[])mPixels.Clone() : null;
            return copy;
        }

        public override int width { get { return mWidth; } set { } }
        public override int height { get { return mHeight; } set { } }
        public TextureFormat format { get; private set; }

        private Color[] Pixels
        {
            get
            {
                if (mPixels == null || mPixels.Length != mWidth * mHeight)
                {
                    mPixels = new Color[mWidth * mHeight];
                }
                return mPixels;
            }
        }

        public Color GetPixel(int x, int y)
        {
            if (mWidth == 0 || mHeight == 0)
            {
                return Color.clear;
            }
            if (wrapMode == TextureWrapMode.Repeat)
            {
                x = ((x % mWidth) + mWidth) % mWidth;
                y = ((y % mHeight) + mHeight) % mHeight;
            }
            else
            {
                x = Mathf.Clamp(x, 0, mWidth - 1);
                y = Mathf.Clamp(y, 0, mHeight - 1);
            }
            return Pixels[y * mWidth + x];
        }

        // u, v in 0..1 over the whole texture, sampled between the four nearest texel centres.
        public Color GetPixelBilinear(float u, float v)
        {
            float fx = u * mWidth - 0.5f;
            float fy = v * mHeight - 0.5f;
            int x0 = Mathf.FloorToInt(fx);
            int y0 = Mathf.FloorToInt(fy);
            float tx = fx - x0;
            float ty = fy - y0;
            Color bottom = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), tx);
            Color top = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), tx);
            return Color.Lerp(bottom, top, ty);
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= mWidth || y >= mHeight)
            {
                return;
            }
            Pixels[y * mWidth + x] = color;
        }

        public Color[] GetPixels()
        {
            return (Color[])Pixels.Clone();
        }

        public void SetPixels(Color[] colors)
        {
            SetPixels(0, 0, mWidth, mHeight, colors);
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            if (colors == null || colors.Length < blockWidth * blockHeight)
            {
                throw new ArgumentException("Array size must be at least width*height");
            }
            for (int row = 0; row < blockHeight; row++)
            {
                for (int col = 0; col < blockWidth; col++)
                {
                    SetPixel(x + col, y + row, colors[row * blockWidth + col]);
                }
            }
        }

        /// <summary>
        /// Empty here because SetPixel and SetPixels already change the pixels that GetPixels and
        /// EncodeToPNG read, whereas in Unity the changes reach the GPU only when Apply is called.
        /// </summary>
        public void Apply()
        {
        }

        // Compression keeps the pixels here; only the format changes.
        public void Compress(bool highQuality)
        {
            format = format == TextureFormat.RGB24 ? TextureFormat.DXT1 : TextureFormat.DXT5;
        }

        public byte[] EncodeToPNG()
        {
            return PngCodec.Encode(mWidth, mHeight, Pixels);
        }

        // Replaces size and pixels with those of the PNG; false (and unchanged) when the data is not one.
        public bool LoadImage(byte[] data)
        {
            int w;
            int h;
            Color[] pixels;
            if (!PngCodec.Decode(data, out w, out h, out pixels))
            {
                return false;
            }
            mWidth = w;
            mHeight = h;
            mPixels = pixels;
            format = TextureFormat.ARGB32;
            return true;
        }
    }

    public class RenderTexture : Texture
    {
        private static readonly List<RenderTexture> msFreeTemporaries = new List<RenderTexture>();
        private static RenderTexture msActive;

        public RenderTexture()
        {
            format = RenderTextureFormat.ARGB32;
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            mWidth = width;
            mHeight = height;
            this.depth = depth;
            this.format = format;
        }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }

        public static RenderTexture active
        {
            get { return msActive; }
            set { msActive = value; }
        }

        /// <summary>
        /// Nothing is allocated here, so this always reports success, whereas Unity creates the
        /// hardware texture and can fail.
        /// </summary>
        public bool Create()
        {
            return true;
        }

        public static RenderTexture GetTemporary(int width, int height)
        {
            return GetTemporary(width, height, 0, RenderTextureFormat.Default);
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
        {
            for (int i = 0; i < msFreeTemporaries.Count; i++)
            {
                RenderTexture free = msFreeTemporaries[i];
                if (free != null && free.width == width && free.height == height && free.depth == depthBuffer && free.format == format)
                {
                    msFreeTemporaries.RemoveAt(i);
                    return free;
                }
            }
            RenderTexture texture = new RenderTexture(width, height, depthBuffer, format);
            texture.name = "TempBuffer";
            texture.Create();
            return texture;
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp != null && !msFreeTemporaries.Contains(temp))
            {
                msFreeTemporaries.Add(temp);
            }
        }
    }

    public class Cubemap : Texture
    {
        public Cubemap() : this(1, TextureFormat.RGBA32, false)
        {
        }

        public Cubemap(int size, TextureFormat format, bool mipmap)
        {
            mWidth = size;
            mHeight = size;
            this.format = format;
        }

        public TextureFormat format { get; private set; }
    }
}
