// Part of the server stand-in for the app's backend: a small PNG writer and the captcha drawing.
using System.IO.Compression;

internal static class Png
{
    /// <summary>Encodes an RGB image (3 bytes a pixel, rows top to bottom) as PNG.</summary>
    public static byte[] Encode(int w, int h, byte[] rgb)
    {
        var raw = new MemoryStream();
        for (int y = 0; y < h; y++)
        {
            raw.WriteByte(0);
            raw.Write(rgb, y * w * 3, w * 3);
        }
        var z = new MemoryStream();
        using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
        var png = new MemoryStream();
        png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
        var ihdr = new byte[13];
        BE(ihdr, 0, (uint)w); BE(ihdr, 4, (uint)h);
        ihdr[8] = 8; ihdr[9] = 2;
        Chunk(png, "IHDR", ihdr);
        Chunk(png, "IDAT", z.ToArray());
        Chunk(png, "IEND", Array.Empty<byte>());
        return png.ToArray();
    }

    /// <summary>A w x h image in one colour and its darker shade, striped in a way that follows from the name (so pictures differ; NAME_min looks like NAME).</summary>
    public static byte[] Stripes(string name, int w, int h, byte r, byte g, byte b)
    {
        int seed = 0;
        foreach (char c in Path.GetFileNameWithoutExtension(name).Replace("_min", "")) seed = seed * 31 + c;
        int n = 2 + (seed & 0x7fffffff) % 5, dir = (seed >> 4) & 3;
        var px = new byte[w * h * 3];
        for (int y = 0; y < h; y++)
            for (int x = 0; x < w; x++)
            {
                int t = dir == 0 ? x * n / w : dir == 1 ? y * n / h : dir == 2 ? (x + y) * n / (w + h) : (x * y) * n / (w * h);
                int i = (y * w + x) * 3, k = t % 2 == 0 ? 1 : 2;
                px[i] = (byte)(r / k); px[i + 1] = (byte)(g / k); px[i + 2] = (byte)(b / k);
            }
        return Encode(w, h, px);
    }

    // 3x5 digit glyphs, one row of 3 bits a digit per line
    static readonly string[] Digits = { "111101101101111", "010110010010111", "111001111100111", "111001111001111", "101101111001001",
                                        "111100111001111", "111100111101111", "111001001001001", "111101111101111", "111101111001111" };

    /// <summary>Draws the digits of code in dark grey on a light background, each pixel of a glyph a 4x4 block, with some noise dots.</summary>
    public static byte[] Captcha(string code)
    {
        int s = 4, w = code.Length * 4 * s + s * 2, h = 5 * s + s * 4;
        var px = new byte[w * h * 3];
        var rnd = new Random();
        for (int i = 0; i < px.Length; i++) px[i] = 235;
        for (int n = 0; n < code.Length; n++)
        {
            string g = Digits[code[n] - '0'];
            int ox = s + n * 4 * s, oy = 2 * s + rnd.Next(-s, s);
            for (int gy = 0; gy < 5; gy++)
                for (int gx = 0; gx < 3; gx++)
                    if (g[gy * 3 + gx] == '1')
                        for (int dy = 0; dy < s; dy++)
                            for (int dx = 0; dx < s; dx++)
                            {
                                int i = ((oy + gy * s + dy) * w + ox + gx * s + dx) * 3;
                                px[i] = 40; px[i + 1] = 40; px[i + 2] = 90;
                            }
        }
        for (int k = 0; k < w * h / 20; k++)
        {
            int i = rnd.Next(w * h) * 3;
            px[i] = (byte)rnd.Next(256); px[i + 1] = (byte)rnd.Next(256); px[i + 2] = (byte)rnd.Next(256);
        }
        return Encode(w, h, px);
    }

    static void BE(byte[] b, int o, uint v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }

    static void Chunk(Stream s, string type, byte[] data)
    {
        var len = new byte[4]; BE(len, 0, (uint)data.Length);
        s.Write(len);
        var td = new byte[4 + data.Length];
        System.Text.Encoding.ASCII.GetBytes(type).CopyTo(td, 0);
        data.CopyTo(td, 4);
        s.Write(td);
        var crc = new byte[4]; BE(crc, 0, Crc(td));
        s.Write(crc);
    }

    static uint Crc(byte[] d)
    {
        uint c = 0xFFFFFFFF;
        foreach (byte x in d)
        {
            c ^= x;
            for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
        }
        return c ^ 0xFFFFFFFF;
    }
}
