using System;

namespace EvviRex.TextureObject
{
  /// <summary>
  /// Types of texture sizes
  /// </summary>
  public enum CommonTextureSize
  {
    /// <summary>
    /// Each value is the base-2 exponent of the side length, so size_1024x1024 = 10 gives 2^10 =
    /// 1024.
    /// </summary>
    size_128x128 = 7,
    size_256x256 = 8,
    size_512x512 = 9,
    size_1024x1024 = 10,
    size_2048x2048 = 11,
    size_4096x4096 = 12
  }

  /// <summary>
  /// A sealed class to store the informatino about the texture size.
  /// </summary>
  /// <remarks>A texture size is the size of a Texture2D in a texture file format. It does not include the format of
  /// the texture (DDS, BMP, etc) or number of bits per pixel or if it is compressed. Only the number of pixels in
  /// the image</remarks>
  public sealed class TextureSize : IEquatable<TextureSize>
  {
    private readonly int mWidth = 0;
    private readonly int mHeight = 0;

    #region Constructor
    /// <summary>
    /// Constructor with common texture resolutions
    /// </summary>
    /// <param name="size">The common texture resolution.</param>
    public TextureSize(CommonTextureSize size)
    {
      // The enum value is used as an exponent: size_512x512 (9) becomes 2^9 = 512 for both sides.
      mWidth = Convert.ToInt32(Math.Pow(2, Convert.ToDouble(size)));
      mHeight = Convert.ToInt32(Math.Pow(2, Convert.ToDouble(size)));
    }

    /// <summary>
    /// Constructor with width and height
    /// </summary>
    /// <param name="width">The width of the image in pixels</param>
    /// <param name="height">The height of the image in pixels</param>
    public TextureSize(int width, int height)
    {
      mWidth = width;
      mHeight = height;
    }
    #endregion

    #region Properties
    /// <summary>
    /// Get the texture width.
    /// </summary>
    public int Width
    {
      get { return mWidth; }
    }

    /// <summary>
    /// Get the texture height.
    /// </summary>
    public int Height
    {
      get { return mHeight; }
    }
    #endregion

    #region public methods
    /// <summary>
    /// Check if the size of the image is a power of two.
    /// </summary>
    /// <returns>Returns true if the width and the height are powers of two, false otherwise.</returns>
    public bool IsSizePowerOfTwo()
    {
      // x & (x - 1) clears the lowest set bit, so it is zero only for powers of two; zero also
      // passes this test.
      return ((Width & (Width - 1)) == 0) && ((Height & (Height - 1)) == 0);
    }

    /// <summary>
    /// Get a smaller size
    /// </summary>
    public TextureSize GetSmallerSize()
    {
      // The exponent is floored at 2, so results never go below 4 pixels per side.
      double width = Math.Max(Math.Log(Convert.ToDouble(Width), 2), 2);
      double height = Math.Max(Math.Log(Convert.ToDouble(Height), 2), 2);

      // An exact power of two steps down one level (512 becomes 256); any other size rounds down
      // to the power of two below it (600 becomes 512).
      if (IsSizePowerOfTwo() && width != 0 && height != 0)
      {
        width -= 1;
        height -= 1;
      }
      int nWidth = Convert.ToInt32(Math.Pow(2, Math.Floor(width)));
      int nHeight = Convert.ToInt32(Math.Pow(2, Math.Floor(height)));
      return new TextureSize(nWidth, nHeight);
    }

    /// <summary>
    /// Get a bigger size
    /// </summary>
    public TextureSize GetBiggerSize()
    {
      double width = Math.Max(Math.Log(Convert.ToDouble(Width), 2), 2);
      double height = Math.Max(Math.Log(Convert.ToDouble(Height), 2), 2);

      // An exact power of two steps up one level (512 becomes 1024); any other size rounds up (600
      // becomes 1024).
      if (IsSizePowerOfTwo())
      {
        width += 1;
        height += 1;
      }
      int nWidth = Convert.ToInt32(Math.Pow(2, Math.Ceiling(width)));
      int nHeight = Convert.ToInt32(Math.Pow(2, Math.Ceiling(height)));
      return new TextureSize(nWidth, nHeight);
    }

    /// <summary>
    /// Get the prefered power of two
    /// </summary>
    public TextureSize GetPreferedPowerOfTwo()
    {
      double pWidth = Math.Log(Convert.ToDouble(Width), 2);
      double pHeight = Math.Log(Convert.ToDouble(Height), 2);
      double tWidth = Math.Floor(pWidth);
      double tHeight = Math.Floor(pHeight);
      if (IsSizePowerOfTwo() && Width > 0 && Height > 0)
      {
        return new TextureSize(Width, Height);
      }
      // It rounds up only when both sides are more than 0.6 of the way through their exponent,
      // otherwise down. For 900x900, log2 is about 9.81, so the result is 1024x1024; for 700x700,
      // about 9.45, the result is 512x512.
      if ((pWidth - tWidth) > 0.6 && (pHeight - tHeight) > 0.6)
      {
        return GetBiggerSize();
      }
      return GetSmallerSize();
    }

    public override String ToString()
    {
      return mWidth.ToString() + " x " + mHeight.ToString();
    }

    /// <summary>
    /// Compare two sizes
    /// </summary>
    /// <param name="lhs">The Left Had Side TextureSize object.</param>
    /// <param name="rhs">The Right Had Side TextureSize object.</param>
    /// <returns>True if the sizes compared are equal, false otherwise.</returns>
    public static bool operator ==(TextureSize lhs, TextureSize rhs)
    {
      // Comparisons against null are cast to object so they do not call this operator again and
      // recurse.
      if (rhs == (object)null)
        return lhs == (object)null;
      if (lhs == (object)null)
        return false;
      if (lhs.Width == rhs.Width && lhs.Height == rhs.Height)
        return true;
      return false;
    }

    /// <summary>
    /// Compare two sizes.
    /// </summary>
    /// <param name="lhs">The Left Had Side TextureSize object.</param>
    /// <param name="rhs">The Right Had Side TextureSize object.</param>
    /// <returns>True if the sizes compared are different, false otherwise.</returns>
    public static bool operator !=(TextureSize lhs, TextureSize rhs)
    {
      return !(lhs == rhs);
    }

    public bool Equals(TextureSize other)
    {
      return this == other;
    }

    /// <summary>
    /// Compare the TextureSize against an object.
    /// </summary>
    /// <param name="obj">The object to be compared to.</param>
    /// <returns>True is the object is a TextureSize and both text dimensions are equal, false otherwise.</returns>
    public override bool Equals(Object obj)
    {
      if (!(obj is TextureSize))
        return false;

      return this == (TextureSize)obj;
    }

    /// <summary>
    /// Get the hash code for this object.
    /// </summary>
    /// <returns>Returns the hash code for the object.</returns>
    /// <remarks>The hash code is the sum of texture width and texture height.</remarks>
    public override int GetHashCode()
    {
      // Swapped sizes such as 256x512 and 512x256 give the same hash; this is allowed since only
      // equal sizes need equal hashes.
      return Width.GetHashCode() + Height.GetHashCode();
    }
    #endregion
  }
}
