namespace EvviRex.Interfaces
{
    using System.Drawing;

    /// <summary>
    /// Contract for an in-memory texture that readers produce and writers consume; transform
    /// methods return a new image, while Insert, SetChannel and SetTransparent return nothing.
    /// </summary>
    public interface ITextureImage
    {
        int Width { get; }
        int Height { get; }
        byte[] Data { get; set; }
        string Path { get; set; }

        int ColorDepthBit { get; set; }
        bool HasMipMaps { get; }

        int NumberOfMips { get; set; }
        DxtCompression DxtCompression { get; set; }
        TextureFormatRead SourceFormat { get; set; }

        void Insert(ITextureImage tex, Point offset);
        ITextureImage Rotate();
        ITextureImage VerticalFlip();
        /// <summary>
        /// Addressed by row then column, the reverse of the x, y order used by Point offsets and
        /// GetSegment.
        /// </summary>
        void GetPixel(int row, int col, out byte red, out byte green, out byte blue, out byte alpha);

        /// <summary>
        /// Compares two textures with the given ITextureImage object. Returns the percentage of pixels in this texture which are the same as in the given texture object (between 0.0 and 100.0). 
        /// </summary>
        /// <param name="tolerance">Allowed deviation per color channel</param>
        /// <param name="ignoreFullyTransparent">Ignore pixels which are fully transparent (ie. in both textures the alpha value is 0)</param>
        double Compare(ITextureImage tex, int tolerance, bool ignoreFullyTransparent=false);
        /// <summary>
        /// The u and v bounds are fractions of the image, 0.0 to 1.0, so the defaults cover the
        /// whole texture.
        /// </summary>
        bool HasAlphaChannel(double uMin=0.0, double uMax=1.0, double vMin=0.0, double vMax=1.0);
        AlphaType GetAlphaChannelType(double uMin=0.0, double uMax=1.0, double vMin=0.0, double vMax=1.0);
        int GetMinimumAlphaValue();

        /// <summary>
        /// Resize the image and stretch it.
        /// </summary>
        /// <param name="width">new width</param>
        /// <param name="height">new height</param>
        /// <param name="onlyOuter">If onlyOuter &gt; 0 it only creates a new outer ring of size onlyOuter</param>
        ITextureImage Resize(int width, int height, int onlyOuter = 0);
        /// <summary>
        /// Repeats the image multiple times in new texture
        /// </summary>
        /// <param name="repeatX">Number of wide times to repeat the image</param>
        /// <param name="repeatY">Number of high times to repeat the image</param>
        ITextureImage Repeat (int repeatX, int repeatY);
        /// <summary>
        /// Returns a new image instead of changing this one, like Resize and Repeat.
        /// </summary>
        ITextureImage AddBorder(int borderSize);
        ITextureImage MultiplyColor(double r, double g, double b, double a);
        /// <summary>
        /// Writes one value into the whole channel; the overload below takes a buffer of per-pixel
        /// values.
        /// </summary>
        void SetChannel(TextureChannel channel, byte value);
        void SetChannel(TextureChannel channel, byte[] buf);
        ITextureImage RedChannel { get; set; }
        ITextureImage GreenChannel { get; set; }
        ITextureImage BlueChannel { get; set; }
        ITextureImage AlphaChannel { get; set; }
        byte[] GetChannelBytes(TextureChannel channel);

        Image Image { get; }
        ITextureImage GetSegment(int offsetX, int offsetY, int width, int height);

        void SetTransparent(byte r, byte g, byte b);

        /// <summary>
        /// Level indexes the mip chain; NumberOfMips gives how many levels are stored.
        /// </summary>
        void SetMipData(int level, byte [] data);
        byte [] GetMipData(int level);
        ITextureImage GetMipImage(int level);
    }
}
