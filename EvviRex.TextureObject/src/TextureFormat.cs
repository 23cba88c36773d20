namespace EvviRex.TextureObject
{
  #region Enumerations
  /// <summary>
  /// Readable texture formats.
  /// </summary>
  public enum TextureFormatRead
  {
    /// <summary>
    /// Bitmap texture format.
    /// </summary>
    BMP = 0,
    /// <summary>
    /// Jpeg texture format.
    /// </summary>
    JPG = 1,
    /// <summary>
    /// PNG texture format.
    /// </summary> 
    PNG = 2,
    /// <summary>
    /// DDS texture format.
    /// </summary>
    DDS = 3,
    /// <summary>
    /// DXTBMP texture format.
    /// </summary>
    DXTBMP = 4,
    /// <summary>
    /// RGB texture format.
    /// </summary>
    RGB = 5,
    /// <summary>
    /// TGA texture format
    /// </summary>
    TGA = 6,
    /// <summary>
    /// Raw 8 bit single channel.
    /// </summary>
    R8 = 7,
    /// <summary>
    /// TIF texture format
    /// </summary>
    TIF = 8,
    /// <summary>
    /// PSD texture format
    /// </summary>
    PSD = 9
  }

  /// <summary>
  /// Texture formats with ways of writing them.
  /// </summary>
  public enum TextureFormatWrite
  {
    /// <summary>
    /// Bitmap texture format.
    /// </summary>
    BMP = 0,
    /// <summary>
    /// Jpeg texture format.
    /// </summary>
    JPG = 1,
    /// <summary>
    /// PNG texture format.
    /// </summary>
    PNG = 2,
    /// <summary>
    /// DDS texture format.
    /// </summary>
    DDS = 3,
    /// <summary>
    /// DXTBMP texture format.
    /// </summary>
    DXTBMP = 4,
    /// <summary>
    /// RGB texture format.
    /// </summary>
    RGB = 5,
    /// <summary>
    /// TIF texture format
    /// </summary>
    TIF = 6
  }

  /// <summary>
  /// The DXT compression methods available
  /// </summary>
  public enum DXTCompression
  {
    /// <summary>
    /// No compression
    /// </summary>
    None = 0,
    /// <summary>
    /// DXT1 compression.
    /// </summary>
    DXT1 = 1,
    /// <summary>
    /// DXT3 Compression.
    /// </summary>
    DXT3 = 2,
    /// <summary>
    /// DXT5 Compression.
    /// </summary>
    DXT5 = 3
  }

  /// <summary>
  /// The channels available in an image.
  /// </summary>
  public enum TextureChannel
  {
    /// <summary>
    /// Blue channel.
    /// </summary>
    B = 0,
    /// <summary>
    /// Green channel.
    /// </summary>
    G = 1,
    /// <summary>
    /// Red channel.
    /// </summary>
    R = 2,
    /// <summary>
    /// Alpha channel.
    /// </summary>
    A = 3
  }
  #endregion
}
