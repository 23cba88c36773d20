// Stand-in for the simulator SDK tool ImageTool.exe (bitmap -> DDS or FS DXT BMP), with the arguments the texture
// writer passes: -dds or -bmp, -dxt1/-dxt3/-dxt5, -nomip, -batch -nogui, -o <output> <input bitmap>. It checks the
// input and converts it for real: BCnEncoder.Net block-compresses it (DXT1, DXT3, DXT5; 32 bit BGRA without a -dxt
// flag), with mip maps down to 1x1 unless -nomip. -dds writes <output> (top row first); -bmp writes the DXT BMP
// (bitmap header with the FourCC as compression, bottom row first) beside it as <output name>.mip. Exit code 0 on
// success, 1 with an "error:" line on bad input.
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Text;
using BcEncoder = BCnEncoder.Encoder.BcEncoder;
using CompressionQuality = BCnEncoder.Encoder.CompressionQuality;
using BCnEncoder.Shared;

internal static class Program
{
    private static int Main(string[] args)
    {
        bool dds = Array.IndexOf(args, "-dds") >= 0;
        int o = Array.IndexOf(args, "-o");
        string dxt = args.FirstOrDefault(a => a == "-dxt1" || a == "-dxt3" || a == "-dxt5");
        try
        {
            if (!dds && Array.IndexOf(args, "-bmp") < 0)
                throw new InvalidDataException("neither -dds nor -bmp given");
            if (o < 0 || o + 2 >= args.Length)
                throw new InvalidDataException("usage: -dds|-bmp [-dxt1|-dxt3|-dxt5] [-nomip] -o <output> <input>");
            string input = args[o + 2];
            if (!File.Exists(input))
                throw new FileNotFoundException("input file not found: " + input);
            string output = dds ? args[o + 1] : Path.ChangeExtension(args[o + 1], ".mip");

            int width, height;
            byte[] pixels;
            byte[] file = File.ReadAllBytes(input);
            if (file.Length > 54 && file[0] == 'B' && file[1] == 'M' && BitConverter.ToInt16(file, 28) == 32 && BitConverter.ToInt32(file, 30) is 0 or 3)
            {
                // a 32 bit bitmap keeps its alpha bytes (GDI+ reads them as opaque): B, G, R, A rows, from the
                // bottom unless the height is negative
                width = BitConverter.ToInt32(file, 18);
                height = Math.Abs(BitConverter.ToInt32(file, 22));
                pixels = new byte[width * height * 4];
                bool bottomUp = BitConverter.ToInt32(file, 22) > 0;
                for (int y = 0; y < height; y++)
                    Buffer.BlockCopy(file, BitConverter.ToInt32(file, 10) + (bottomUp == dds ? height - 1 - y : y) * width * 4,
                        pixels, y * width * 4, width * 4);
            }
            else
            {
                using var bitmap = new Bitmap(new MemoryStream(file));
                using var argb = bitmap.Clone(new Rectangle(0, 0, bitmap.Width, bitmap.Height), PixelFormat.Format32bppArgb);
                width = argb.Width;
                height = argb.Height;
                pixels = new byte[width * height * 4];
                BitmapData data = argb.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                // B, G, R, A rows from the top; a DXT BMP, like any bitmap, starts with the bottom row
                for (int y = 0; y < height; y++)
                    Marshal.Copy(data.Scan0 + data.Stride * y, pixels, (dds ? y : height - 1 - y) * width * 4, width * 4);
                argb.UnlockBits(data);
            }

            var encoder = new BcEncoder(dxt == "-dxt1" ? CompressionFormat.Bc1 : dxt == "-dxt3" ? CompressionFormat.Bc2 :
                dxt == "-dxt5" ? CompressionFormat.Bc3 : CompressionFormat.Bgra);
            encoder.OutputOptions.GenerateMipMaps = Array.IndexOf(args, "-nomip") < 0;
            encoder.OutputOptions.Quality = CompressionQuality.Balanced;
            byte[][] mips = encoder.EncodeToRawBytes(pixels, width, height, BCnEncoder.Encoder.PixelFormat.Bgra32);
            int fourCc = dxt == null ? 0 : BitConverter.ToInt32(Encoding.ASCII.GetBytes(dxt.Substring(1).ToUpper()), 0);

            using (var writer = new BinaryWriter(File.Create(output)))
            {
                if (dds)
                    WriteDdsHeader(writer, width, height, mips, fourCc);
                else
                    WriteBmpHeader(writer, width, height, mips, fourCc);
                foreach (byte[] mip in mips)
                    writer.Write(mip);
            }

            Console.WriteLine("stand-in ImageTool wrote " + output);
            return 0;
        }
        catch (Exception e) when (e is IOException or InvalidDataException or ArgumentException)
        {
            Console.WriteLine("error: " + e.Message);
            return 1;
        }
    }

    /// <summary>
    /// The 128 byte DDS header: compressed data names its FourCC, uncompressed data is 32 bit A8R8G8B8.
    /// </summary>
    private static void WriteDdsHeader(BinaryWriter writer, int width, int height, byte[][] mips, int fourCc)
    {
        bool compressed = fourCc != 0;
        writer.Write(0x20534444);
        writer.Write(124);
        writer.Write(0x1007 | (mips.Length > 1 ? 0x20000 : 0) | (compressed ? 0x80000 : 0x8));
        writer.Write(height);
        writer.Write(width);
        writer.Write(compressed ? mips[0].Length : width * 4);
        writer.Write(0);
        writer.Write(mips.Length);
        writer.Write(new byte[44]);
        writer.Write(32);
        writer.Write(compressed ? 0x4 : 0x41);
        writer.Write(fourCc);
        writer.Write(compressed ? 0 : 32);
        writer.Write(compressed ? 0 : 0x00FF0000);
        writer.Write(compressed ? 0 : 0x0000FF00);
        writer.Write(compressed ? 0 : 0x000000FF);
        writer.Write(compressed ? 0 : unchecked((int)0xFF000000));
        writer.Write(0x1000 | (mips.Length > 1 ? 0x400008 : 0));
        writer.Write(new byte[16]);
    }

    /// <summary>
    /// The 54 byte bitmap header of an FS DXT-BMP: the FourCC stands as the compression, the size of all mips
    /// as the image size.
    /// </summary>
    private static void WriteBmpHeader(BinaryWriter writer, int width, int height, byte[][] mips, int fourCc)
    {
        int size = mips.Sum(m => m.Length);
        writer.Write((ushort)19778);
        writer.Write(54 + size);
        writer.Write(0);
        writer.Write(54);
        writer.Write(40);
        writer.Write(width);
        writer.Write(height);
        writer.Write((ushort)1);
        writer.Write((ushort)32);
        writer.Write(fourCc);
        writer.Write(size);
        writer.Write(new byte[16]);
    }
}
