// Stand-in for UnityEngine: helper of the stand-in (no Unity counterpart) that writes and reads PNG
// images for Texture2D.EncodeToPNG/LoadImage (8-bit grey, RGB, palette, grey+alpha and RGBA images,
// not interlaced), with the zlib streams of System.IO.Compression.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    internal static class PngCodec
    {
        private static readonly byte[] msSignature = { 137, 80, 78, 71, 13, 10, 26, 10 };
        private static uint[] msCrcTable;

        private static uint Crc(byte[] type, byte[] data)
        {
            if (msCrcTable == null)
            {
                uint[] table = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++)
                    {
                        c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    }
                    table[n] = c;
                }
                msCrcTable = table;
            }
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in type)
            {
                crc = msCrcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            }
            foreach (byte b in data)
            {
                crc = msCrcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            }
            return crc ^ 0xFFFFFFFFu;
        }

        private static void WriteUInt(Stream s, uint v)
        {
            s.WriteByte((byte)(v >> 24));
            s.WriteByte((byte)(v >> 16));
            s.WriteByte((byte)(v >> 8));
            s.WriteByte((byte)v);
        }

        private static void WriteChunk(Stream s, string type, byte[] data)
        {
            byte[] typeBytes = System.Text.Encoding.ASCII.GetBytes(type);
            WriteUInt(s, (uint)data.Length);
            s.Write(typeBytes, 0, 4);
            s.Write(data, 0, data.Length);
            WriteUInt(s, Crc(typeBytes, data));
        }

        private static byte ToByte(float f)
        {
            return (byte)Mathf.RoundToInt(Mathf.Clamp01(f) * 255f);
        }

        // Texture rows run bottom-up, PNG rows top-down.
        public static byte[] Encode(int width, int height, Color[] pixels)
        {
            MemoryStream raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++)
                {
                    Color c = pixels[y * width + x];
                    raw.WriteByte(ToByte(c.r));
                    raw.WriteByte(ToByte(c.g));
                    raw.WriteByte(ToByte(c.b));
                    raw.WriteByte(ToByte(c.a));
                }
            }
            MemoryStream packed = new MemoryStream();
            using (ZLibStream z = new ZLibStream(packed, CompressionLevel.Optimal, true))
            {
                raw.Position = 0;
                raw.CopyTo(z);
            }
            MemoryStream output = new MemoryStream();
            output.Write(msSignature, 0, msSignature.Length);
            MemoryStream header = new MemoryStream();
            WriteUInt(header, (uint)width);
            WriteUInt(header, (uint)height);
            header.WriteByte(8);
            header.WriteByte(6);
            header.WriteByte(0);
            header.WriteByte(0);
            header.WriteByte(0);
            WriteChunk(output, "IHDR", header.ToArray());
            WriteChunk(output, "IDAT", packed.ToArray());
            WriteChunk(output, "IEND", new byte[0]);
            return output.ToArray();
        }

        private static uint ReadUInt(byte[] d, int at)
        {
            return ((uint)d[at] << 24) | ((uint)d[at + 1] << 16) | ((uint)d[at + 2] << 8) | d[at + 3];
        }

        public static bool Decode(byte[] data, out int width, out int height, out Color[] pixels)
        {
            width = 0;
            height = 0;
            pixels = null;
            if (data == null || data.Length < 8)
            {
                return false;
            }
            for (int i = 0; i < 8; i++)
            {
                if (data[i] != msSignature[i])
                {
                    return false;
                }
            }
            int bitDepth = 0;
            int colorType = 0;
            int interlace = 0;
            byte[] palette = null;
            byte[] paletteAlpha = null;
            MemoryStream idat = new MemoryStream();
            int at = 8;
            while (at + 8 <= data.Length)
            {
                int length = (int)ReadUInt(data, at);
                string type = System.Text.Encoding.ASCII.GetString(data, at + 4, 4);
                int body = at + 8;
                if (length < 0 || body + length > data.Length)
                {
                    return false;
                }
                if (type == "IHDR")
                {
                    width = (int)ReadUInt(data, body);
                    height = (int)ReadUInt(data, body + 4);
                    bitDepth = data[body + 8];
                    colorType = data[body + 9];
                    interlace = data[body + 12];
                }
                else if (type == "PLTE")
                {
                    palette = new byte[length];
                    Array.Copy(data, body, palette, 0, length);
                }
                else if (type == "tRNS")
                {
                    paletteAlpha = new byte[length];
                    Array.Copy(data, body, paletteAlpha, 0, length);
                }
                else if (type == "IDAT")
                {
                    idat.Write(data, body, length);
                }
                else if (type == "IEND")
                {
                    break;
                }
                at = body + length + 4;
            }
            // Only 8-bit, non-interlaced PNG data is read here, whereas Unity's
            // Texture2D.LoadImage, which this serves, also reads JPG data.
            if (width <= 0 || height <= 0 || bitDepth != 8 || interlace != 0)
            {
                return false;
            }
            int channels;
            switch (colorType)
            {
                case 0: channels = 1; break;
                case 2: channels = 3; break;
                case 3: channels = 1; break;
                case 4: channels = 2; break;
                case 6: channels = 4; break;
                default: return false;
            }
            int stride = width * channels;
            byte[] raw = new byte[(stride + 1) * height];
            try
            {
                idat.Position = 0;
                using (ZLibStream z = new ZLibStream(idat, CompressionMode.Decompress))
                {
                    int read = 0;
                    while (read < raw.Length)
                    {
                        int n = z.Read(raw, read, raw.Length - read);
                        if (n <= 0)
                        {
                            return false;
                        }
                        read += n;
                    }
                }
            }
            catch (InvalidDataException)
            {
                return false;
            }
            byte[] prev = new byte[stride];
            byte[] line = new byte[stride];
            pixels = new Color[width * height];
            for (int row = 0; row < height; row++)
            {
                int start = row * (stride + 1);
                int filter = raw[start];
                for (int i = 0; i < stride; i++)
                {
                    int a = i >= channels ? line[i - channels] : 0;
                    int b = prev[i];
                    int c = i >= channels ? prev[i - channels] : 0;
                    int x = raw[start + 1 + i];
                    int predictor;
                    switch (filter)
                    {
                        case 1: predictor = a; break;
                        case 2: predictor = b; break;
                        case 3: predictor = (a + b) / 2; break;
                        case 4:
                            int p = a + b - c;
                            int pa = Math.Abs(p - a);
                            int pb = Math.Abs(p - b);
                            int pc = Math.Abs(p - c);
                            predictor = (pa <= pb && pa <= pc) ? a : (pb <= pc ? b : c);
                            break;
                        default: predictor = 0; break;
                    }
                    line[i] = (byte)(x + predictor);
                }
                int y = height - 1 - row;
                for (int col = 0; col < width; col++)
                {
                    int o = col * channels;
                    Color32 px;
                    switch (colorType)
                    {
                        case 0: px = new Color32(line[o], line[o], line[o], 255); break;
                        case 2: px = new Color32(line[o], line[o + 1], line[o + 2], 255); break;
                        case 3:
                            int index = line[o];
                            byte alpha = paletteAlpha != null && index < paletteAlpha.Length ? paletteAlpha[index] : (byte)255;
                            px = palette != null && index * 3 + 2 < palette.Length
                                ? new Color32(palette[index * 3], palette[index * 3 + 1], palette[index * 3 + 2], alpha)
                                : new Color32(0, 0, 0, alpha);
                            break;
                        case 4: px = new Color32(line[o], line[o], line[o], line[o + 1]); break;
                        default: px = new Color32(line[o], line[o + 1], line[o + 2], line[o + 3]); break;
                    }
                    pixels[y * width + col] = px;
                }
                byte[] swap = prev;
                prev = line;
                line = swap;
            }
            return true;
        }
    }
}
