/*
 * Holds a 32-bit texture as byte arrays keyed by mip level. Level 0 is the full image and is
 * exposed through Data, with each pixel stored as four bytes in B, G, R, A order. Pixel, channel
 * and alpha queries read or write level 0 in place. Flips and rotations copy each stored mip level
 * into a new instance built by the private copy constructors. Resize, Repeat, AddBorder, Blend and
 * MultiplyColor build new textures from level 0 alone, and GetMipData resamples level 0 when a
 * level was never stored. FromBitmap flips rows on the way in and Image flips them back on the way
 * out, so stored rows run in the reverse order of the bitmap's.
 */
using EvviRex.Interfaces.Interfaces;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace EvviRex.Texture.Object;

public class TextureImage : ITextureImage
{
    /// <summary>
    /// Pixel buffers per mip level. Key 0 exists from construction on and backs Data. Other keys
    /// exist only after SetMipData stores them, so readers check ContainsKey or go through
    /// GetMipData.
    /// </summary>
    private readonly Dictionary<int, byte[]> _mipData;

    /// <summary>
    /// Allocates a zeroed level-0 buffer of width*height*4 bytes, so a 4x2 texture gets 32 bytes
    /// and starts as transparent black. No other levels are stored, and NumberOfMips is 1.
    /// </summary>
    public TextureImage(int width, int height)
    {
        Width = width;
        Height = height;
        _mipData = new()
        {
            { 0, new byte[width * height * 4] }
        };
        TextureCompression = TextureCompressionType.None;
        NumberOfMips = 1;
    }

    /// <summary>
    /// Fills level 0 with one colour, writing the components in B, G, R, A order to match how every
    /// other method reads them.
    /// </summary>
    public TextureImage(int width, int height, Color color) : this(width, height)
    {
        byte r = color.R,
            g = color.G,
            b = color.B,
            a = color.A;
        for (var i = 0; i < Data.Length; i += 4)
        {
            Data[i] = b;
            Data[i + 1] = g;
            Data[i + 2] = r;
            Data[i + 3] = a;
        }
    }

    /// <summary>
    /// Used by GetMipImage to wrap an existing buffer: the given array replaces the zeroed level 0
    /// that the chained constructor allocated, without being copied.
    /// </summary>
    private TextureImage(TextureSize size, byte[] data) : this(size.Width, size.Height)
    {
        SetMipData(0, data);
    }

    /// <summary>
    /// Copies metadata from another texture but not its pixels. Level 0 starts zeroed, and callers
    /// replace it through Data or SetMipData.
    /// </summary>
    private TextureImage(TextureImage image)
    {
        Width = image.Width;
        Height = image.Height;
        _mipData = new()
        {
            { 0, new byte[image.Height * image.Height * 4] }
        };
        TextureCompression = image.TextureCompression;
        ColorDepthBit = image.ColorDepthBit;
        NumberOfMips = image.NumberOfMips;
        SourceFormat = image.SourceFormat;
        Path = image.Path;
    }

    /// <summary>
    /// Used by the rotations: metadata is copied first, then the passed dimensions, already swapped
    /// by the caller, overwrite Width and Height.
    /// </summary>
    private TextureImage(int width, int height, TextureImage image)
      : this(image)
    {
        Width = width;
        Height = height;
    }

    /// <summary>
    /// Copies a width x height rectangle starting at (offsetX, offsetY) one row at a time, each row
    /// being 4*width contiguous bytes. For a 10-wide source and offset (2,3), row 0 starts at
    /// (3*10*4)+(2*4)=128. The rectangle must lie inside this texture, or Buffer.BlockCopy throws.
    /// </summary>
    public ITextureImage GetSegment(int offsetX, int offsetY, int width, int height)
    {
        var sourceTextureWidth = Width;
        var segment = new TextureImage(width, height);
        for (var i = 0; i < height; i++)
        {
            var sourceIndex = ((i + offsetY) * sourceTextureWidth * 4) + (offsetX * 4);
            var destIndex = i * width * 4;
            Buffer.BlockCopy(Data, sourceIndex, segment.Data, destIndex, 4 * width);
        }

        return segment;
    }

    /// <summary>
    /// Converts a bitmap of any pixel format into the B, G, R, A layout. The Data initializer
    /// replaces the zeroed buffer, and VerticalFlip then returns a new, flipped instance that is
    /// the result.
    /// </summary>
    public static ITextureImage FromBitmap(Bitmap img)
    {
        var graphicsUnit = GraphicsUnit.Pixel;
        // Locking as 32bpp ARGB gives B, G, R, A bytes, 4 per pixel, whatever the input format (Mono's
        // Clone keeps the source format), so the stride equals Width * 4 and the buffer matches the layout.
        var bitmap = img.Clone(img.GetBounds(ref graphicsUnit), PixelFormat.Format32bppArgb);
        var data = bitmap.LockBits(new(0, 0, bitmap.Width, bitmap.Height),
            ImageLockMode.ReadOnly,
            PixelFormat.Format32bppArgb);
        var len = data.Stride * data.Height;
        var bytes = new byte[len];
        Marshal.Copy(data.Scan0, bytes, 0, len);
        // The bytes are already copied into a managed array, so the bitmap's locked memory can be
        // released before the texture is built.
        bitmap.UnlockBits(data);
        return new TextureImage(img.Width, img.Height) { Data = bytes }.VerticalFlip();
    }

    public void SetPixel(int row, int col, byte red, byte green, byte blue, byte alpha)
    {
        // Out-of-range coordinates are ignored without an exception. Row is checked against Height
        // and col against Width.
        if (row < 0 || row >= Height)
        {
            return;
        }

        if (col < 0 || col >= Width)
        {
            return;
        }

        var pos = (((row * Width) + col) * 4);
        Data[pos] = blue;
        Data[pos + 1] = green;
        Data[pos + 2] = red;
        Data[pos + 3] = alpha;
    }

    /// <summary>
    /// Makes no range check. A col equal to Width reads the first pixel of the next row, and
    /// positions past the buffer throw IndexOutOfRangeException.
    /// </summary>
    public void GetPixel(int row, int col, out byte red, out byte green, out byte blue, out byte alpha)
    {
        var pos = (((row * Width) + col) * 4);
        red = Data[pos + 2];
        green = Data[pos + 1];
        blue = Data[pos];
        alpha = Data[pos + 3];
    }

    /// <summary>
    /// Classifies alpha bytes, or only those of pixels whose mask red byte is non-zero. Any value
    /// other than 0 or 255 returns Gradient at once. Otherwise, seeing both 0 and 255 gives
    /// BlackWhite, seeing only 0 gives Black, and seeing only 255 or no pixels at all, as with an
    /// all-zero mask, gives White.
    /// </summary>
    public AlphaType GetAlphaChannelType(ITextureImage? mask = null)
    {
        var includesLowAlpha = false;
        var includesHighAlpha = false;

        foreach (var alpha in mask == null ? GetChannelBytes(TextureChannel.A) : GetChannelBytes(TextureChannel.A, mask))
        {
            switch (alpha)
            {
                case 0:
                    includesLowAlpha = true;
                    break;
                case byte.MaxValue:
                    includesHighAlpha = true;
                    break;
                default:
                    return AlphaType.Gradient;
            }
        }

        if (includesHighAlpha && includesLowAlpha)
        {
            return AlphaType.BlackWhite;
        }

        if (includesLowAlpha)
        {
            return AlphaType.Black;
        }

        return AlphaType.White;
    }

    public bool HasAlphaChannel()
    {
        // True as soon as any alpha byte is below 255, since only all-opaque or empty alpha yields
        // White.
        return GetAlphaChannelType() != AlphaType.White;
    }

    public int GetMinimumAlphaValue()
    {
        // Returns the smallest alpha below 255 minus the threshold, or 0 when none is, because
        // DefaultIfEmpty supplies default(byte). With a threshold of 10, the cut-off is 245: 250
        // and 255 are skipped, and 200 would be returned.
        var threshold = TextureSettings.Default.AlphaDetectionThreshold;
        return GetChannelBytes(TextureChannel.A).Where(n => n < byte.MaxValue - threshold).DefaultIfEmpty().Min();
    }

    public int GetMinimumAlphaValue(ITextureImage maskImage)
    {
        // The mask variant looks only at pixels under a non-zero mask red byte and keeps values
        // above the threshold, so it drops near-transparent values instead of near-opaque ones. It
        // also returns 0 when nothing qualifies.
        var threshold = TextureSettings.Default.AlphaDetectionThreshold;
        return GetChannelBytes(TextureChannel.A, maskImage).Where(n => n > threshold).DefaultIfEmpty().Min();
    }

    /// <summary>
    /// The setter replaces the level-0 array without checking its length against Width and Height.
    /// </summary>
    public byte[] Data
    {
        get
        {
            return _mipData[0];
        }

        set
        {
            _mipData[0] = value;
        }
    }

    public string Path { get; set; }

    public TextureFormatRead SourceFormat { get; set; }

    /// <summary>
    /// Based only on the NumberOfMips count, not on how many levels the dictionary actually holds.
    /// </summary>
    public bool HasMipMaps
    {
        get
        {
            return NumberOfMips > 1;
        }
    }

    public int NumberOfMips { get; set; }

    public TextureCompressionType TextureCompression { get; set; }

    public int ColorDepthBit { get; set; }

    /// <summary>
    /// Builds a new 32bpp ARGB bitmap on each read, and the caller owns it. Level 0 is copied
    /// straight into the locked buffer, which relies on its stride being Width*4. The vertical flip
    /// then undoes the one FromBitmap applies.
    /// </summary>
    public Image Image
    {
        get
        {
            var bmp = new Bitmap(Width, Height, PixelFormat.Format32bppArgb);
            Rectangle rect = new(0, 0, bmp.Width, bmp.Height);
            var bmpData = bmp.LockBits(rect, ImageLockMode.ReadWrite, bmp.PixelFormat);
            var ptr = bmpData.Scan0;
            Marshal.Copy(Data, 0, ptr, Data.Length);
            bmp.UnlockBits(bmpData);
            bmp.RotateFlip(RotateFlipType.RotateNoneFlipY);

            return bmp;
        }
    }

    /// <summary>
    /// The channel's numeric value is used as the byte offset inside each 4-byte pixel, so it has
    /// to be 0 to 3. Each byte becomes 255 minus itself, so 30 becomes 225.
    /// </summary>
    public void InvertChannel(TextureChannel channel)
    {
        for (var i = 0; i < Data.Length; i += 4)
        {
            Data[i + (int)channel] = (byte)(byte.MaxValue - Data[i + (int)channel]);
        }
    }

    /// <summary>
    /// Copies the first byte of each source pixel, its blue byte, into the chosen channel. This
    /// suits the greyscale images GetChannel returns, where B, G and R are equal. The source buffer
    /// must be at least as long as this one.
    /// </summary>
    private void SetChannel(ITextureImage tex, TextureChannel channel)
    {
        for (var i = 0; i < Data.Length; i += 4)
        {
            Data[i + (int)channel] = tex.Data[i];
        }
    }

    /// <summary>
    /// Returns a new opaque greyscale image of one channel: the value goes into B, G and R, and
    /// alpha is forced to 255, so the channel setters can read it back from the first byte.
    /// </summary>
    private TextureImage GetChannel(TextureChannel channel)
    {
        var texImage = new TextureImage(Width, Height);
        var textureData = new byte[4 * Width * Height];
        for (var i = 0; i < Data.Length; i += 4)
        {
            var singleLayerData = Data[i + (int)channel];
            textureData[i] = singleLayerData;
            textureData[i + 1] = singleLayerData;
            textureData[i + 2] = singleLayerData;
            textureData[i + 3] = byte.MaxValue;
        }

        texImage.Data = textureData;

        return texImage;
    }

    /// <summary>
    /// Reading returns a fresh greyscale copy. Writing overwrites this texture's alpha bytes in
    /// place.
    /// </summary>
    public ITextureImage AlphaChannel
    {
        get
        {
            return GetChannel(TextureChannel.A);
        }

        set
        {
            SetChannel(value, TextureChannel.A);
        }
    }

    public ITextureImage RedChannel
    {
        get
        {
            return GetChannel(TextureChannel.R);
        }

        set
        {
            SetChannel(value, TextureChannel.R);
        }
    }

    public ITextureImage GreenChannel
    {
        get
        {
            return GetChannel(TextureChannel.G);
        }

        set
        {
            SetChannel(value, TextureChannel.G);
        }
    }

    public ITextureImage BlueChannel
    {
        get
        {
            return GetChannel(TextureChannel.B);
        }

        set
        {
            SetChannel(value, TextureChannel.B);
        }
    }

    public int Width { get; }

    public int Height { get; }

    /// <summary>
    /// Only used to look up mip-level dimensions through GetMipSize.
    /// </summary>
    private TextureSize Size
    {
        get
        {
            return new TextureSize(Width, Height);
        }
    }

    /// <summary>
    /// Sets alpha to 0 on every pixel whose R (offset 2), G (offset 1) and B (offset 0) exactly
    /// match. Alpha on every other pixel is left unchanged.
    /// </summary>
    public void SetTransparent(byte r, byte g, byte b)
    {
        for (var i = 0; i < Data.Length; i += 4)
        {
            if (Data[i + 2] == r && Data[i + 1] == g && Data[i] == b)
            {
                Data[i + 3] = 0;
            }
        }
    }

    public void SetChannel(TextureChannel channel, byte value)
    {
        for (var i = 0; i < Data.Length; i += 4)
        {
            Data[i + (int)channel] = value;
        }
    }

    public void SetChannel(TextureChannel channel, byte[] buf, bool onlyNonZero = false)
    {
        // buf holds one byte per pixel, so entry i lands at Data[4*i+channel]. A buf longer than
        // Width*Height throws.
        for (var i = 0; i < buf.Length; i++)
        {
            // For a byte, this test is true only for 0, so with onlyNonZero set, zero entries
            // leave the existing value in place.
            if (onlyNonZero && buf[i] <= 0)
            {
                continue;
            }

            Data[(4 * i) + (int)channel] = buf[i];
        }
    }

    /// <summary>
    /// Helper for GetMipData, which passes the mip level's size.
    /// </summary>
    private ITextureImage Resize(TextureSize newSize)
    {
        return Resize(newSize.Width, newSize.Height);
    }

    /// <summary>
    /// Bilinearly resamples level 0 into a new texture, with one parallel task per destination
    /// column. Each task writes only its own column, so no locking is needed. When onlyOuter is
    /// non-zero, pixels at least onlyOuter away from every edge are skipped and stay transparent
    /// black; AddBorder fills that centre afterwards.
    /// </summary>
    public ITextureImage Resize(int width, int height, int onlyOuter = 0)
    {
        var newTex = new TextureImage(width, height);
        Parallel.For(0, width, col =>
        {
            // The spans are created inside the lambda because a ref struct such as Span cannot be
            // captured by it.
            var data = this.Data.AsSpan();
            var newData = newTex.Data.AsSpan();

            for (var row = 0; row < height; row++)
            {
                if (onlyOuter != 0 && col >= onlyOuter && col < width - onlyOuter
                    && row >= onlyOuter && row < height - onlyOuter)
                {
                    continue;
                }

                // Calculate the pixel position in the original texture
                var origX = ((float)col / width) * (Width - 1);
                // Coordinates scale by (size-1)/newSize, so the last destination column lands
                // short of the last source column. Resizing from Width 8 to width 4, col 3 maps to
                // 3/4*7=5.25.
                var origY = ((float)row / height) * (Height - 1);

                // Get the four surrounding pixels
                var x1 = (int)origX;
                var y1 = (int)origY;
                // Clamping keeps the right and lower neighbours inside the source, so at the last
                // column or row both samples are the same pixel.
                var x2 = Math.Min(x1 + 1, Width - 1);
                var y2 = Math.Min(y1 + 1, Height - 1);

                // Get the colors of the four surrounding pixels (BGRA byte order)
                var indexA = (y1 * Width * 4) + (x1 * 4);
                var r1 = data[indexA + 2];
                var g1 = data[indexA + 1];
                var b1 = data[indexA];
                var a1 = data[indexA + 3];

                var indexB = (y1 * Width * 4) + (x2 * 4);
                var r2 = data[indexB + 2];
                var g2 = data[indexB + 1];
                var b2 = data[indexB];
                var a2 = data[indexB + 3];

                var indexC = (y2 * Width * 4) + (x1 * 4);
                var r3 = data[indexC + 2];
                var g3 = data[indexC + 1];
                var b3 = data[indexC];
                var a3 = data[indexC + 3];

                var indexD = (y2 * Width * 4) + (x2 * 4);
                var r4 = data[indexD + 2];
                var g4 = data[indexD + 1];
                var b4 = data[indexD];
                var a4 = data[indexD + 3];

                // Perform bilinear interpolation
                var dx = origX - x1;
                // dx and dy are the fractional parts, from 0 up to less than 1, and they weight
                // the right and lower neighbours.
                var dy = origY - y1;

                // The byte cast truncates: blending 10 and 21 at dx 0.5 and dy 0 gives 15.5, which
                // becomes 15.
                var newR = (byte)Blerp(r1, r2, r3, r4, dx, dy);
                var newG = (byte)Blerp(g1, g2, g3, g4, dx, dy);
                var newB = (byte)Blerp(b1, b2, b3, b4, dx, dy);
                var newA = (byte)Blerp(a1, a2, a3, a4, dx, dy);

                // Set the new pixel in the resized texture
                var newIndex = (row * width * 4) + (col * 4);
                newData[newIndex + 2] = newR;
                newData[newIndex + 1] = newG;
                newData[newIndex] = newB;
                newData[newIndex + 3] = newA;
            }
        });
        return newTex;
    }

    /// <summary>
    /// Bilinear interpolation function
    /// </summary>
    private static float Blerp(float c00, float c10, float c01, float c11, float tx, float ty)
    {
        // Interpolates along x on the upper row (f1) and the lower row (f2), then between the two
        // along y. With c00=0, c10=100, c01=0, c11=100 and tx=0.25, the result is 25 for any ty.
        var f1 = c00 + ((c10 - c00) * tx);
        var f2 = c01 + ((c11 - c01) * tx);
        return f1 + ((f2 - f1) * ty);
    }

    /// <summary>
    /// Scores similarity as the fraction of pixels whose four channel differences are all at most
    /// toleranceInner. A single pixel with any difference above toleranceOuter makes the score 0,
    /// as does a null or differently sized texture. Differences between the two tolerances only
    /// fail that pixel. With 100 pixels, 90 close and 10 off by 50, the defaults give 0.9.
    /// </summary>
    public double Compare(ITextureImage tex, int toleranceInner = 20, int toleranceOuter = 80, bool ignoreFullyTransparent = false)
    {
        if (tex is null || tex.Width != Width || tex.Height != Height)
        {
            return 0;
        }

        var goodPixels = 0;
        var numberOfPixels = Width * Height;

        for (var i = 0; i < numberOfPixels; i++)
        {
            var r1 = Data[4 * i + 2];
            var g1 = Data[4 * i + 1];
            var b1 = Data[4 * i];
            var a1 = Data[4 * i + 3];

            var r2 = tex.Data[4 * i + 2];
            var g2 = tex.Data[4 * i + 1];
            var b2 = tex.Data[4 * i];
            var a2 = tex.Data[4 * i + 3];

            var diffR = Math.Abs(r1 - r2);
            var diffG = Math.Abs(g1 - g2);
            var diffB = Math.Abs(b1 - b2);
            var diffA = Math.Abs(a1 - a2);

            if (ignoreFullyTransparent)
            {
                // A pixel that is fully transparent in either texture counts as good before any
                // tolerance check, so its colour is never compared.
                var isTransparent = a1 == 0 || a2 == 0;
                if (isTransparent)
                {
                    goodPixels++;
                    continue;
                }
            }

            if (diffR > toleranceOuter || diffG > toleranceOuter || diffB > toleranceOuter || diffA > toleranceOuter)
            {
                return 0;
            }

            if (diffR <= toleranceInner && diffG <= toleranceInner && diffB <= toleranceInner && diffA <= toleranceInner)
            {
                goodPixels++;
            }
        }

        return goodPixels / (double)numberOfPixels;
    }

    public void Insert(ITextureImage tex, Point offset)
    {
        // Copies tex row by row, and each destination row starts at
        // 4*((i+offset.Y)*Width+offset.X). The inserted texture has to fit: too wide and
        // Array.Copy runs on into the next row; too tall and it throws.
        for (var i = 0; i < tex.Height; i++)
        {
            Array.Copy(tex.Data, 4 * i * tex.Width, Data, 4 * (((i + offset.Y) * Width) + offset.X), 4 * tex.Width);
        }
    }

    /// <summary>
    /// Returns a new texture in which each stored mip level has its rows reversed. Level n is taken
    /// as Width/2^n by Height/2^n, so a 256x128 texture is 64x32 at level 2.
    /// </summary>
    public ITextureImage VerticalFlip()
    {
        TextureImage flipped = new(this);
        for (var mipLevel = 0; mipLevel < NumberOfMips; mipLevel++)
        {
            if (!_mipData.ContainsKey(mipLevel))
            {
                continue;
            }

            var width = Width / Convert.ToInt32(Math.Pow(2, mipLevel));
            var height = Height / Convert.ToInt32(Math.Pow(2, mipLevel));
            var flippedData = new byte[4 * width * height];
            for (var y = 0; y < height; y++)
            {
                // Source row y goes to row height-y-1.
                Array.Copy(_mipData[mipLevel], y * width * 4, flippedData, (height - y - 1) * width * 4, width * 4);
            }

            flipped.SetMipData(mipLevel, flippedData);
        }

        return flipped;
    }

    /// <summary>
    /// Like VerticalFlip, but it reverses pixel order within each row of each stored level.
    /// </summary>
    public ITextureImage HorizontalFlip()
    {
        TextureImage flipped = new(this);
        for (var mipLevel = 0; mipLevel < NumberOfMips; mipLevel++)
        {
            if (!_mipData.ContainsKey(mipLevel))
            {
                continue;
            }

            var width = Width / Convert.ToInt32(Math.Pow(2, mipLevel));
            var height = Height / Convert.ToInt32(Math.Pow(2, mipLevel));
            var flippedData = new byte[4 * width * height];
            for (var y = 0; y < height; y++)
            {
                for (var x = 0; x < width; x++)
                {
                    var index = (y * width * 4) + (x * 4);
                    var flippedIndex = (y * width * 4) + ((width - x - 1) * 4);
                    // Moves each 4-byte pixel from column x to column width-x-1 of the same row.
                    Array.Copy(_mipData[mipLevel], index, flippedData, flippedIndex, 4);
                }
            }

            flipped.SetMipData(mipLevel, flippedData);
        }

        return flipped;
    }

    /// <summary>
    /// The result is constructed with Width and Height swapped, and each stored level is remapped
    /// using its own halved dimensions.
    /// </summary>
    public ITextureImage RotateClockwise()
    {
        TextureImage rotated = new(Height, Width, this);
        for (var mipLevel = 0; mipLevel < NumberOfMips; mipLevel++)
        {
            if (!_mipData.ContainsKey(mipLevel))
            {
                continue;
            }

            var width = Width / Convert.ToInt32(Math.Pow(2, mipLevel));
            var height = Height / Convert.ToInt32(Math.Pow(2, mipLevel));
            var newWidth = height;
            var newHeight = width;
            var rotatedData = new byte[4 * width * height];
            for (var row = 0; row < height; row++)
            {
                for (var col = 0; col < width; col++)
                {
                    // Get the pixel value from the source data
                    var sourceIndex = ((row * width) + col) * 4;

                    // Calculate the rotated position for the destination array
                    var newRow = row;
                    var newCol = newHeight - col - 1;

                    // Source (row, col) lands at row width-col-1 and column row of the result,
                    // whose rows are the source height long. In a level 3 wide and 2 high, source
                    // (0,0) goes to byte index ((2*2)+0)*4=16.
                    var destIndex = ((newCol * newWidth) + newRow) * 4;

                    // Copy the RGBA values from the source to the rotated data
                    Array.Copy(_mipData[mipLevel], sourceIndex, rotatedData, destIndex, 4);
                }
            }

            rotated.SetMipData(mipLevel, rotatedData);
        }

        return rotated;
    }

    public ITextureImage RotateCounterClockwise()
    {
        // Same structure as RotateClockwise, with the mapping mirrored.
        TextureImage rotated = new(Height, Width, this);
        for (var mipLevel = 0; mipLevel < NumberOfMips; mipLevel++)
        {
            if (!_mipData.ContainsKey(mipLevel))
            {
                continue;
            }

            var width = Width / Convert.ToInt32(Math.Pow(2, mipLevel));
            var height = Height / Convert.ToInt32(Math.Pow(2, mipLevel));
            var newWidth = height;
            var rotatedData = new byte[4 * width * height];
            for (var row = 0; row < height; row++)
            {
                for (var col = 0; col < width; col++)
                {
                    // Get the pixel value from the source data
                    var sourceIndex = ((row * width) + col) * 4;

                    // Calculate the rotated position for the destination array
                    var srcRow = height - row - 1;
                    var srcCol = col;

                    // Source (row, col) lands at row col and column height-row-1 of the result,
                    // whose rows are height pixels long.
                    var destIndex = ((srcCol * newWidth) + srcRow) * 4;

                    // Copy the RGBA values from the source to the rotated data
                    Array.Copy(_mipData[mipLevel], sourceIndex, rotatedData, destIndex, 4);
                }
            }

            rotated.SetMipData(mipLevel, rotatedData);
        }

        return rotated;
    }

    /// <summary>
    /// Scales each byte of level 0 by its channel's factor into a new texture, with the byte cast
    /// truncating, so 200 times 0.5 gives 100.
    /// </summary>
    public ITextureImage MultiplyColor(double r, double g, double b, double a)
    {
        TextureImage tex = new(this) { SourceFormat = SourceFormat, Path = Path };
        var newData = new byte[4 * Width * Height];
        for (var i = 0; i < Data.Length; i += 4)
        {
            newData[i] = (byte)(Data[i] * b);
            newData[i + 1] = (byte)(Data[i + 1] * g);
            newData[i + 2] = (byte)(Data[i + 2] * r);
            newData[i + 3] = (byte)(Data[i + 3] * a);
        }

        tex.Data = newData;
        return tex;
    }

    public ITextureImage Blend(ITextureImage other)
    {
        // Averages each byte of level 0 with the matching byte of other, truncating, so 101 and
        // 200 give 150. other's buffer must be at least as long as this one.
        TextureImage tex = new(this) { SourceFormat = SourceFormat, Path = Path };
        var newData = new byte[4 * Width * Height];
        for (var i = 0; i < Data.Length; i += 4)
        {
            newData[i] = (byte)(0.5 * (Data[i] + other.Data[i]));
            newData[i + 1] = (byte)(0.5 * (Data[i + 1] + other.Data[i + 1]));
            newData[i + 2] = (byte)(0.5 * (Data[i + 2] + other.Data[i + 2]));
            newData[i + 3] = (byte)(0.5 * (Data[i + 3] + other.Data[i + 3]));
        }

        tex.Data = newData;
        return tex;
    }

    /// <summary>
    /// Draws the text in red five times on a white 128x128 bitmap. It then replaces each pixel
    /// whose green byte is 255 with an 8x8 black-and-white checker, so only pixels with green below
    /// 255, such as the text, keep their colour. At row 8, col 0, the two parities are 1 and 0, so
    /// that pixel turns white.
    /// </summary>
    public static ITextureImage CreateCheckerBoard(string text)
    {
        var bmp = new Bitmap(128, 128);
        var graphics = Graphics.FromImage(bmp);
        Brush redBrush = new SolidBrush(Color.Red);
        graphics.Clear(Color.White);
        graphics.DrawString(text, new Font("Courier New", 10), redBrush, 5, 5);
        graphics.DrawString(text, new Font("Courier New", 10), redBrush, 5, 30);
        graphics.DrawString(text, new Font("Courier New", 10), redBrush, 5, 55);
        graphics.DrawString(text, new Font("Courier New", 10), redBrush, 5, 80);
        graphics.DrawString(text, new Font("Courier New", 10), redBrush, 5, 105);
        TextureImage tex = (TextureImage)FromBitmap(bmp);

        for (var row = 0; row < 128; row++)
        {
            for (var col = 0; col < 128; col++)
            {
                tex.GetPixel(col, row, out _, out var green, out _, out _);
                if (green == byte.MaxValue)
                {
                    var first = row / 8 % 2;
                    var second = col / 8 % 2;
                    if (first == second)
                    {
                        tex.SetPixel(col, row, 0, 0, 0, byte.MaxValue);
                    }
                    else
                    {
                        tex.SetPixel(col, row, byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue);
                    }
                }
            }
        }

        return tex;
    }

    public ITextureImage Repeat(int repeatX, int repeatY)
    {
        // When both counts are 1, the same instance is returned rather than a copy, so later
        // in-place edits affect the caller's texture too.
        if (repeatX == 1 && repeatY == 1)
        {
            return this;
        }

        // Tiles by inserting this texture at every multiple of Width and Height.
        TextureImage tex = new(Width * repeatX, Height * repeatY) { SourceFormat = SourceFormat, Path = Path };
        for (var x = 0; x < repeatX; x++)
        {
            for (var y = 0; y < repeatY; y++)
            {
                Point offset = new(x * Width, y * Height);
                tex.Insert(this, offset);
            }
        }

        return tex;
    }

    /// <summary>
    /// Grows the texture by borderSize on each side. Resize with onlyOuter fills only the stretched
    /// border band, then the original is inserted unscaled at (borderSize, borderSize). A 64x64
    /// texture with a border of 4 becomes 72x72.
    /// </summary>
    public ITextureImage AddBorder(int borderSize)
    {
        if (borderSize <= 0)
        {
            return this;
        }

        var newTex = Resize(Width + (2 * borderSize), Height + (2 * borderSize), borderSize);
        newTex.Insert(this, new Point(borderSize, borderSize));
        newTex.SourceFormat = SourceFormat;
        newTex.Path = Path;

        return newTex;
    }

    /// <summary>
    /// Returns one byte per pixel for the given channel, in pixel order, so the result has
    /// Width*Height entries.
    /// </summary>
    public byte[] GetChannelBytes(TextureChannel channel)
    {
        var channelBytes = new byte[Width * Height];
        var data = Data.AsSpan();
        var i = (int)channel;
        for (var row = 0; row < channelBytes.Length; row++)
        {
            channelBytes[row] = data[(4 * row) + i];
        }

        return channelBytes;
    }

    private byte[] GetChannelBytes(TextureChannel channel, ITextureImage mask)
    {
        // The mask's red bytes select pixels. A first counting pass sizes the result exactly, and
        // a mask with more pixels than this texture throws when indexing data.
        var redMask = mask.GetChannelBytes(TextureChannel.R);
        var channelBytes = new byte[redMask.Count(m => m != 0)];
        var data = Data.AsSpan();
        var i = (int)channel;
        var index = 0;
        for (var row = 0; row < redMask.Length; row++)
        {
            if (redMask[row] != 0)
            {
                channelBytes[index] = data[(4 * row) + i];
                index++;
            }
        }

        return channelBytes;
    }

    public void SetMipData(int level, byte[] data)
    {
        // Adds or replaces a level without checking its size and without changing NumberOfMips.
        _mipData[level] = data;
    }

    public byte[] GetMipData(int level)
    {
        // A stored level is returned as it is. A missing level is made by resizing level 0 to that
        // level's size on every call, and the result is not cached.
        return !_mipData.TryGetValue(level, out var mip) ? Resize(Size.GetMipSize(level)).Data : mip;
    }

    public ITextureImage GetMipImage(int level)
    {
        // Returns a new texture whose level 0 is that mip level's data.
        return new TextureImage(Size.GetMipSize(level), GetMipData(level));
    }

    /// <summary>
    /// Orders textures by their larger side, largest first, with equal larger sides comparing as 0.
    /// A 512x64 texture sorts before a 256x256 one.
    /// </summary>
    public static readonly Comparison<ITextureImage> SizeComparison = (t1, t2) =>
    {
        var defaultSize1 = Math.Max(t1.Width, t1.Height);
        var size1 = Math.Max(t1.Width, t1.Height);
        var defaultSize2 = Math.Max(t2.Width, t2.Height);
        var size2 = Math.Max(t2.Width, t2.Height);

        if (size1 == size2 && defaultSize1 == defaultSize2)
        {
            return 0;
        }

        if (defaultSize1 > defaultSize2 || size1 > size2)
        {
            return -1;
        }

        return 1;
    };
}
