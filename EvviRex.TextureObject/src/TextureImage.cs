/*
 * Holds a 32-bit image as a flat byte array in B, G, R, A order, four bytes per pixel and width*4
 * bytes per row, with pixel, channel and whole-image operations on it. Channel getters return a
 * grayscale copy of one channel, and channel setters read the first byte of each pixel of such a
 * copy, so channels can be moved between images. Bitmaps enter through FromBitmap and leave
 * through Image, and both flip the rows, so the stored row order is the reverse of the bitmap's.
 * Resize, Rotate, VerticalFlip and MultiplyColor return new images, while pixel and channel edits
 * change this image in place.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Imaging;
using System.Drawing;
using System.Runtime.InteropServices;
using System.IO;

namespace EvviRex.TextureObject
{
    public class TextureImage
    {
        /// <summary>
        /// Dimensions never change; operations that change the size build a new TextureImage
        /// instead.
        /// </summary>
        private readonly int mWidth;
        private readonly int mHeight;
        /// <summary>
        /// Pixel (row, col) starts at byte (row*width + col)*4, in B, G, R, A order, which is the
        /// memory layout of Format32bppArgb. The Data setter and FromBitmap replace this array
        /// without checking its length.
        /// </summary>
        private byte[] mData;

        /// <summary>
        /// Path and SourceFormat are copied into the results of Resize, Rotate, MultiplyColor,
        /// Repeat and AddBorder; the other metadata properties are not.
        /// </summary>
        public string Path { get; set; }
        public TextureFormatRead SourceFormat { get; set; }

        public bool HasMipMaps { get; set; }
        public DXTCompression DXTCompression { get; set; }
        public int ColorDepthBit { get; set; }

        /// <summary>
        /// The buffer starts all zero, so every pixel is black with alpha 0 until it is written.
        /// </summary>
        public TextureImage(int width, int height)
        {
            mWidth = width;
            mHeight = height;
            mData = new byte[width * height * 4];
            DXTCompression = DXTCompression.None;
            HasMipMaps = false;
        }

        /// <summary>
        /// Fills every pixel with the colour, written in the stored B, G, R, A byte order.
        /// </summary>
        public TextureImage(int width, int height, Color color) : this(width, height)
        {
            byte r = color.R;
            byte g = color.G;
            byte b = color.B;
            byte a = color.A;
            for (int i = 0; i < mData.Length; i += 4)
            {
                mData[i] = b;
                mData[i + 1] = g;
                mData[i + 2] = r;
                mData[i + 3] = a;
            }
        }

        /// <summary>
        /// Copies a width by height rectangle with its top-left at (offsetX, offsetY), one row at a
        /// time. Nothing checks bounds, so a rectangle past the end of the source makes
        /// Buffer.BlockCopy throw.
        /// </summary>
        public TextureImage GetTextureSegment(int offsetX, int offsetY, int width, int height)
        {
            TextureImage segment = new TextureImage(width, height);
            for (int i = 0; i < height; i++)
            {
                // Example: with mWidth 8, offsetX 2 and offsetY 1, the first copied row starts at
                // 1*8*4 + 2*4 = 40.
                int sourceOffset = ((i + offsetY) * mWidth * 4) + (offsetX * 4);
                int destinationOffset = i * width * 4;
                Buffer.BlockCopy(mData, sourceOffset, segment.Data, destinationOffset, 4 * width);
            }
            return segment;
        }

        public static TextureImage FromBitmap(Bitmap img)
        {
            GraphicsUnit pixel = GraphicsUnit.Pixel;
            // Cloning to Format32bppArgb makes the locked bytes use the B, G, R, A layout,
            // whatever the input pixel format.
            Bitmap bitmap = (Bitmap)img.Clone(img.GetBounds(ref pixel), PixelFormat.Format32bppArgb);
            BitmapData bitmapData = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, bitmap.PixelFormat);
            // At 32 bits per pixel every row is already a multiple of 4 bytes, so Stride*Height
            // equals width*height*4.
            int length = bitmapData.Stride * bitmapData.Height;
            byte[] buffer = new byte[length];
            Marshal.Copy(bitmapData.Scan0, buffer, 0, length);
            bitmap.UnlockBits(bitmapData);
            TextureImage image = new TextureImage(img.Width, img.Height)
            {
                mData = buffer
            };
            // Rows are flipped on the way in and Image flips them back, so a round trip keeps the
            // orientation.
            return image.VerticalFlip();
        }
 
        /// <summary>
        /// Writes one pixel; coordinates outside the image are ignored silently rather than
        /// throwing.
        /// </summary>
        public void SetPixel(int row, int col, byte red, byte green, byte blue, byte alpha)
        {
            if ((row < 0) || (row >= mHeight))
            {
                return;
            }
            if ((col < 0) || (col >= mWidth))
            {
                return;
            }
            int offset = (row * mWidth * 4) + (col * 4);
            mData[offset] = blue;
            mData[offset + 1] = green;
            mData[offset + 2] = red;
            mData[offset + 3] = alpha;
        }

        /// <summary>
        /// Writes one byte of one pixel, using the channel's enum value as the byte offset within
        /// the pixel. Out-of-range coordinates are ignored.
        /// </summary>
        public void SetPixelComponent(int row, int col, byte value, TextureChannel channel)
        {
            if ((row < 0) || (row >= mHeight))
            {
                return;
            }
            if ((col < 0) || (col >= mWidth))
            {
                return;
            }
            int offset = (row * mWidth * 4) + (col * 4);
            mData[offset + (int)channel] = value;
        }

        /// <summary>
        /// Nothing checks bounds here; every caller in this class passes coordinates that are
        /// already inside the image.
        /// </summary>
        private void GetPixel(int row, int col, out byte red, out byte green, out byte blue, out byte alpha)
        {
            int offset = (row * mWidth * 4) + (col * 4);
            red = mData[offset + 2];
            green = mData[offset + 1];
            blue = mData[offset];
            alpha = mData[offset + 3];
        }

        /// <summary>
        /// Uses alpha only and returns true at the first alpha strictly between 0 and 255.
        /// Otherwise it is true only if both 0 and 255 occur, so an all-0 or all-255 image gives
        /// false. An image with no pixels leaves min 256 and max -1 and gives true.
        /// </summary>
        public bool HasAlphaChannel()
        {
            int minAlpha = 256;
            int maxAlpha = -1;
            for (int i = 0; i < mData.Length; i += 4)
            {
                byte alpha = mData[i + 3];
                if (alpha > 0 && alpha < 255)
                {
                    return true;
                }
                minAlpha = Math.Min(alpha, minAlpha);
                maxAlpha = Math.Max(alpha, maxAlpha);
            }
            if (minAlpha == maxAlpha)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the smallest alpha above the AlphaDetectionThreshold setting, or 255 if no alpha
        /// exceeds it. Example with threshold 5: alphas 0, 3, 128, 255 give 128, since 0 and 3 are
        /// skipped.
        /// </summary>
        public int GetMinimumAlphaValue()
        {
            int alphaDetectionThreshold = TextureSettings.Default.AlphaDetectionThreshold;
            int minAlpha = 255;
            for (int i = 0; i < mData.Length; i += 4)
            {
                byte alpha = mData[i + 3];
                if (alpha > alphaDetectionThreshold)
                {
                    minAlpha = Math.Min(minAlpha, alpha);
                }
            }
            return minAlpha;
        }

        /// <summary>
        /// Exposes the live array, not a copy. A replacement must hold width*height*4 bytes in the
        /// same layout, since nothing checks it.
        /// </summary>
        public byte[] Data
        {
            get
            {
                return mData;
            }
            set
            {
                mData = value;
            }
        }

        /// <summary>
        /// Builds a new Format32bppArgb bitmap on every read and copies the bytes straight in,
        /// which relies on mData matching the bitmap's buffer size.
        /// </summary>
        public System.Drawing.Image Image
        {
            get
            {
                Bitmap bmp = new Bitmap(mWidth, mHeight, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                Rectangle rect = new Rectangle(0, 0, bmp.Width, bmp.Height);
                System.Drawing.Imaging.BitmapData data = bmp.LockBits(rect, ImageLockMode.ReadWrite, bmp.PixelFormat);

                IntPtr ptr = data.Scan0;
                Marshal.Copy(mData, 0, ptr, mData.Length);
                bmp.UnlockBits(data);
                // A 180-degree turn followed by a horizontal mirror is a vertical flip, which
                // undoes the flip done in FromBitmap.
                bmp.RotateFlip(RotateFlipType.Rotate180FlipX);
                return bmp;
            }
        }

        /// <summary>
        /// Replaces each value v of the channel with 255 - v, e.g. 200 becomes 55; applying it
        /// twice restores the original.
        /// </summary>
        public void InvertChannel(TextureChannel channel)
        {
            for (int i = 0; i < mData.Length; i += 4)
            {
                mData[i + ((int)channel)] = (byte)(255 - mData[i + ((int)channel)]);
            }
        }

        /// <summary>
        /// Copies the first byte (the blue slot) of each source pixel, which in a grayscale image
        /// from GetChannel holds the channel value. The source must be at least as large as this
        /// image.
        /// </summary>
        private void SetChannel(TextureImage tex, TextureChannel channel)
        {
            for (int i = 0; i < mData.Length; i += 4)
            {
                mData[i + (int)channel] = tex.mData[i];
            }
        }

        /// <summary>
        /// Returns a grayscale copy with the channel's value in blue, green and red and alpha 255,
        /// the form SetChannel expects.
        /// </summary>
        private TextureImage GetChannel(TextureChannel channel)
        {
            TextureImage texChannel = new TextureImage(mWidth, mHeight);
            byte[] data = new byte[4 * mWidth * mHeight];
            for (int i = 0; i < mData.Length; i += 4)
            {
                byte value = mData[i + ((int)channel)];
                data[i] = (value);
                data[i + 1] = (value);
                data[i + 2] = (value);
                data[i + 3] = (255);
            }
            texChannel.Data = data;
            return texChannel;
        }

        /// <summary>
        /// Each channel property returns a new grayscale image on get and overwrites one channel of
        /// this image in place on set.
        /// </summary>
        public TextureImage AlphaChannel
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

        public TextureImage RedChannel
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

        public TextureImage GreenChannel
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

        public TextureImage BlueChannel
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

        /// <summary>
        /// Built fresh on every read from the fixed dimensions.
        /// </summary>
        public TextureSize Size
        {
            get
            {
                return new TextureSize(mWidth, mHeight);
            }
        }

        /// <summary>
        /// Sets alpha to 0 where red, green and blue all match exactly; every other pixel keeps its
        /// alpha.
        /// </summary>
        public void SetTransparant(byte r,byte g, byte b)
        {
            for (int i = 0; i < mData.Length; i += 4)
            {
                if (mData[i + 2]!= r || mData[i + 1]!= g || mData[i + 0]!= b)
                {
                    continue;
                }
                mData[i + 3] = 0;
            }
        }

        /// <summary>
        /// Fills the channel with 255, not 0.
        /// </summary>
        public void ClearChannel(TextureChannel channel)
        {
            for (int i = 0; i < mData.Length; i += 4)
            {
                mData[i + (int)channel] = (255);
            }
        }

        public void SetChannel(TextureChannel channel, byte value)
        {
            for (int i = 0; i < mData.Length; i += 4)
            {
                mData[i + (int)channel] = value;
            }
        }

        /// <summary>
        /// buf holds one byte per pixel in pixel order, and its length sets how many pixels are
        /// written. A shorter buffer leaves the remaining pixels unchanged.
        /// </summary>
        public void SetChannel(TextureChannel channel, byte[] buf)
        {
            for (int i = 0; i < buf.Length; i++)
            {
                mData[(4 * i) + (int)channel] = buf[i];
            }
        }

        public TextureImage Resize(TextureSize newSize)
        {
            return Resize(newSize.Width, newSize.Height);
        }

        /// <summary>
        /// Resamples bilinearly. When onlyOuter is above 0, only pixels within onlyOuter of an edge
        /// are computed and the inside stays zero, which AddBorder then covers with the original.
        /// </summary>
        public TextureImage Resize(int width, int height, int onlyOuter = 0)
        {
            TextureImage newImage = new TextureImage(width, height)
            {
                SourceFormat = SourceFormat,
                Path = Path
            };
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    if (onlyOuter == 0 || i < onlyOuter || i >= width - onlyOuter || j < onlyOuter ||
                        j >= height - onlyOuter)
                    {
                        // Maps destination column i to source position i/width*(mWidth-1).
                        // Example: resizing width 4 to 8, i = 3 gives 1.125, which blends column 1
                        // at 87.5% with column 2 at 12.5%.
                        float x = i / (float)width * (mWidth - 1);
                        float y = j / (float)height * (mHeight - 1);
                        int xPixel = (int)x;
                        int yPixel = (int)y;
                        // Clamping the next row and column at the last index keeps all four
                        // samples inside the source.
                        int xPlusOnePixel = Math.Min(xPixel + 1, mWidth - 1);
                        int yPlusOnePixel = Math.Min(yPixel + 1, mHeight - 1);

                        GetPixel(yPixel, xPixel, out byte r00, out byte g00, out byte b00, out byte a00);
                        GetPixel(yPixel, xPlusOnePixel, out byte r10, out byte g10, out byte b10, out byte a10);
                        GetPixel(yPlusOnePixel, xPixel, out byte r01, out byte g01, out byte b01, out byte a01);
                        GetPixel(yPlusOnePixel, xPlusOnePixel, out byte r11, out byte g11, out byte b11, out byte a11);

                        float xFract = x - xPixel;
                        float yFract = y - yPixel;

                        // Blerp mixes four bytes with weights that sum to 1, so the result stays
                        // in 0..255; the cast drops the fraction.
                        byte r = (byte)Blerp(r00, r10, r01, r11, xFract, yFract);
                        byte g = (byte)Blerp(g00, g10, g01, g11, xFract, yFract);
                        byte b = (byte)Blerp(b00, b10, b01, b11, xFract, yFract);
                        byte a = (byte)Blerp(a00, a10, a01, a11, xFract, yFract);

                        newImage.SetPixel(j, i, r, g, b, a);
                    }
                }
            }
            return newImage;
        }

        /// <summary>
        /// Interpolates along x on the upper and lower rows, then between those two results along
        /// y.
        /// </summary>
        private static float Blerp(float c00, float c10, float c01, float c11, float tx, float ty)
        {
            float a = c00 + ((c10 - c00) * tx);
            float b = c01 + ((c11 - c01) * tx);
            return a + ((b - a) * ty);
        }

        /// <summary>
        /// Returns the fraction, 0 to 1, of pixels whose four channels all differ by at most
        /// tolerance, e.g. 3 of 4 pixels within tolerance gives 0.75. A null image or one of a
        /// different size gives 0.
        /// </summary>
        public double Compare(TextureImage tex, int tolerance)
        {
            if(tex == null)
            {
                return 0;
            }

            if (tex.Size.Width != mWidth || tex.Size.Height != mHeight)
            {
                return 0;
            }
            int count = 0;
            for (int i = 0; i < mHeight; i++)
            {
                for (int j = 0; j < mWidth; j++)
                {
                    GetPixel(i, j, out byte r1, out byte g1, out byte b1, out byte a1);
                    tex.GetPixel(i, j, out byte r2, out byte g2, out byte b2, out byte a2);

                    int rdiff = Math.Abs(r1 - r2);
                    int gdiff = Math.Abs(g1 - g2);
                    int bdiff = Math.Abs(b1 - b2);
                    int adiff = Math.Abs(a1 - a2);
                    if (rdiff <= tolerance && gdiff <= tolerance && bdiff <= tolerance && adiff <= tolerance)
                    {
                        count++;
                    }
                }
            }
            int pixels = mWidth * mHeight;
            // With zero pixels this is 0.0 / 0, which gives NaN.
            return (double)count / pixels;
        }		

        /// <summary>
        /// Sorts larger textures first and ignores orientation: longer side descending, then
        /// shorter side descending. So 8x4 and 4x8 compare equal, and 16x8 sorts before 8x8.
        /// </summary>
        public static readonly Comparison<TextureImage> SizeComparison = delegate (TextureImage t1, TextureImage t2)
        {
            int t1longlenth = Math.Max(t1.Size.Width, t1.Size.Height);
            int t1shortlenth = Math.Min(t1.Size.Width, t1.Size.Height);
            int t2longlenth = Math.Max(t2.Size.Width, t2.Size.Height);
            int t2shortlenth = Math.Min(t2.Size.Width, t2.Size.Height);
            if (t1shortlenth == t2shortlenth && t1longlenth == t2longlenth)
            {
                return 0;
            }
            if (t1longlenth > t2longlenth || (t1longlenth == t2longlenth && t1shortlenth > t2shortlenth))
            {
                return -1;
            }
            return 1;
        };

        /// <summary>
        /// Copies tex row by row into this image with its top-left at offset. Nothing clips, so tex
        /// must fit inside this image from offset.
        /// </summary>
        public void Insert(TextureImage tex, Point offset)
        {
            for (int i = 0; i < tex.Size.Height; i++)
            {
                Array.Copy(tex.Data, 4 * (i * tex.Size.Width),
                    mData, 4 * ((offset.Y + i)* mWidth + offset.X), 4 * tex.Size.Width);
            }
        }

        /// <summary>
        /// Returns a new image with width and height swapped; source pixel (row, col) goes to
        /// (mWidth - col - 1, row). Example: in a 4-wide, 2-high image, (1, 0) lands at (3, 1).
        /// </summary>
        public TextureImage Rotate()
        {
            TextureImage rotatedImg = new TextureImage(mHeight, mWidth)
            {
                SourceFormat = SourceFormat,
                Path = Path
            };
            for (int row = 0; row < mHeight; row++)
            {
                for (int col = 0; col < mWidth; col++)
                {
                    GetPixel(row, col, out byte r, out byte g, out byte b, out byte a);
                    rotatedImg.SetPixel(mWidth - col - 1, row, r, g, b, a);
                }
            }
            return rotatedImg;
        }

        /// <summary>
        /// Row i moves to row mHeight - 1 - i in a new image; Path and SourceFormat are not carried
        /// over.
        /// </summary>
        public TextureImage VerticalFlip()
        {
            TextureImage rotatedImg = new TextureImage(mWidth, mHeight);
            byte[] data = new byte[4 * mWidth * mHeight];
            for (int i = 0; i < mHeight; i++)
            {
                for (int j = 0; j < 4 * mWidth; j++)
                {
                    data[mWidth * (mHeight - i - 1) * 4 + j] = mData[mWidth * i * 4 + j];
                }
            }
            rotatedImg.Data = data;
            return rotatedImg;
        }

        /// <summary>
        /// Scales each channel by its factor, clamps at 255 and drops fractions. Example: red 200
        /// with r = 1.5 gives 255, and red 100 gives 150.
        /// </summary>
        public TextureImage MultiplyColor(double r, double g, double b, double a)
        {
            TextureImage texImg = new TextureImage(mWidth, mHeight)
            {
                SourceFormat = SourceFormat,
                Path = Path
            };
            byte[] data = new byte[4 * mWidth * mHeight];
            for (int i = 0; i < mData.Length; i += 4)
            {
                data[i] = (byte)Math.Min(255.0, mData[i] * b);
                data[i + 1] = (byte)Math.Min(255.0, mData[i + 1] * g);
                data[i + 2] = (byte)Math.Min(255.0, mData[i + 2] * r);
                data[i + 3] = (byte)Math.Min(255.0, mData[i + 3] * a);
            }
            texImg.Data = data;
            return texImg;
        }

        /// <summary>
        /// Paints square cells of side mWidth / numCells on both axes; the cell at (0, 0) is black
        /// and cells alternate by the parity of their column and row indices. numCells of 0, or
        /// above mWidth, makes a divisor 0 and the division throws.
        /// </summary>
        public void CreateCheckerBoard(int numCells)
        {
            int cellSize = mWidth / numCells;
            for (int i = 0; i < mWidth; i++)
            {
                for (int j = 0; j < mHeight; j++)
                {
                    int row = (i / cellSize) % 2;
                    int col = (j / cellSize) % 2;
                    if (row == col)
                    {
                        SetPixel(j, i, 0, 0, 0, 255);
                    }
                    else
                    {
                        SetPixel(j, i, 255, 255, 255, 255);
                    }
                }
            }
        }

        /// <summary>
        /// Tiles the image repeatX by repeatY times, e.g. a 4x4 image repeated 2 by 3 gives 8x12.
        /// For 1 by 1 it returns this same instance, so later edits to the result change the
        /// original.
        /// </summary>
        public TextureImage Repeat(int repeatX, int repeatY)
        {
            if (repeatX == 1 && repeatY == 1)
            {
                return this;
            }
            TextureImage resizedImg = new TextureImage(mWidth * repeatX, mHeight * repeatY);

            resizedImg.SourceFormat = SourceFormat;
            resizedImg.Path = Path;
            for (int x = 0; x < repeatX; x++)
            {
                for (int y = 0; y < repeatY; y++)
                {
                    Point offset = new Point(x * mWidth, y * mHeight);                    
                    resizedImg.Insert(this, offset);
                }
            }
            return resizedImg;
        }

        /// <summary>
        /// Grows the image by borderSize on every side. Resize fills only the outer ring, sampling
        /// the whole image stretched to the new size, and Insert then puts the original back in the
        /// middle. A borderSize of 0 or below returns this instance.
        /// </summary>
        public TextureImage AddBorder(int borderSize)
        {
            if (borderSize > 0)
            {
                TextureImage resized = this.Resize(mWidth + (2 * borderSize), mHeight + (2 * borderSize), borderSize);
                resized.Insert(this, new Point(borderSize, borderSize));
                resized.SourceFormat = SourceFormat;
                resized.Path = Path;
                return resized;
            }
            return this;
        }

        /// <summary>
        /// Extracts one byte per pixel in pixel order; SetChannel(channel, byte[]) is the inverse.
        /// </summary>
        public byte[] GetChannelBytes(TextureChannel channel)
        {
            byte[] ch = new byte[mWidth * mHeight];
            for (int i = 0; i < ch.Length; i++)
            {
                ch[i] = mData[(4 * i) + (int)channel];
            }
            return ch;
        }
    }
}
