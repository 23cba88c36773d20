/*
 * Describes an in-memory texture: pixel bytes in Data, size, mipmaps, compression and source
 * format, plus operations on it. Flips, rotations, AddBorder, Resize, Repeat, MultiplyColor, Blend
 * and GetSegment return an ITextureImage, while Insert, SetChannel, InvertChannel, SetTransparent
 * and SetMipData return nothing and so act through the instance they are called on.
 */
using System.Drawing;

namespace EvviRex.Interfaces.Interfaces
{
    public interface ITextureImage
    {
        public int Width { get; }
        public int Height { get; }
        public byte[] Data { get; set; }

        public string Path { get; set; }

        public int ColorDepthBit { get; set; }

        public bool HasMipMaps { get; }

        public int NumberOfMips {
            get;
            set;
        }

        public TextureCompressionType TextureCompression { get; set; }

        public ITextureImage AddBorder(int borderSize);

        public void Insert(ITextureImage tex, Point offset);

        public ITextureImage VerticalFlip();
        public ITextureImage HorizontalFlip();
        public ITextureImage RotateClockwise();
        public ITextureImage RotateCounterClockwise();

        /// <summary>
        /// Takes row before col, and gives all four channel values back as out bytes rather than as
        /// one packed value.
        /// </summary>
        public void GetPixel(int row, int col, out byte red, out byte green, out byte blue, out byte alpha);

        // 0 values are equal, 100 is most different
        public double Compare(ITextureImage tex, int toleranceInner = 20, int toleranceOuter = 80, bool ignoreFullyTransparent = false);

        public bool HasAlphaChannel();
        public AlphaType GetAlphaChannelType(ITextureImage mask = null);
        public int GetMinimumAlphaValue();
        public int GetMinimumAlphaValue(ITextureImage mask);

        public ITextureImage Resize(int width, int height, int onlyOuter = 0);

        public ITextureImage Repeat(int repeatX, int repeatY);

        public ITextureImage MultiplyColor(double r, double g, double b, double a);

        public ITextureImage Blend(ITextureImage other);

        public TextureFormatRead SourceFormat {
            get;
            set;
        }

        public void SetChannel(TextureChannel channel, byte value);

        /// <summary>
        /// One overload sets the whole channel to a single byte, the other copies from a byte
        /// buffer, with onlyNonZero as an extra switch.
        /// </summary>
        public void SetChannel(TextureChannel channel, byte[] buf, bool onlyNonZero = false);

        /// <summary>
        /// Each channel is itself an ITextureImage that can be both read and set, so a channel can
        /// be taken out or replaced as a separate image.
        /// </summary>
        public ITextureImage RedChannel {
            get;
            set;
        }
        public ITextureImage GreenChannel {
            get;
            set;
        }
        public ITextureImage BlueChannel {
            get;
            set;
        }
        public ITextureImage AlphaChannel {
            get;
            set;
        }

        public byte[] GetChannelBytes(TextureChannel channel);

        public void InvertChannel(TextureChannel channel);

        /// <summary>
        /// Exposes the texture as a System.Drawing Image, with only a getter in this interface.
        /// </summary>
        public Image Image
        {
            get;
        }

        public ITextureImage GetSegment(int offsetX, int offsetY, int width, int height);

        public void SetTransparent(byte r, byte g, byte b);
        /// <summary>
        /// Mip data is addressed by level, as raw bytes or as an image through GetMipImage;
        /// NumberOfMips and HasMipMaps describe how many levels there are.
        /// </summary>
        public void SetMipData(int level, byte[] data);
        public byte[] GetMipData(int level);
        public ITextureImage GetMipImage(int level);
    }
}
