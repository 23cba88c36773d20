/*
 * An immutable width and height pair with helpers for texture dimension rules: power-of-two and
 * multiple-of-four tests, rounding to a nearby valid size, and mip counts. The rounding methods
 * return new instances; GetPreferredPowerOfTwo may return this. Equality is by value through the
 * == operator, which both Equals overloads use.
 */
using System;
using System.Linq;
using EvviRex.Interfaces.Interfaces;

namespace EvviRex.Texture.Object
{
    /// <summary>
    /// Texture Size
    /// </summary>
    public sealed class TextureSize : IEquatable<TextureSize>
    {
        /// <summary>
        /// No range check; zero or negative values are stored as given.
        /// </summary>
        public TextureSize(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }

        public int Height { get; }

        public TextureSize(ITextureImage textureImage)
            : this(textureImage.Width, textureImage.Height)
        { }

        /// <summary>
        /// The enum's numeric value is used as an exponent for a square size: a value of 10 gives
        /// 1024 x 1024.
        /// </summary>
        public TextureSize(CommonTextureSize size)
            : this(
                Convert.ToInt32(Math.Pow(2, Convert.ToDouble(size)))
                , Convert.ToInt32(Math.Pow(2, Convert.ToDouble(size)))
            )
        { }

        /// <summary>
        /// Is size larger 8x8
        /// </summary>
        /// <returns></returns>
        public bool IsLarger8X8()
        {
            return Width >= 8 && Height >= 8;
        }

        /// <summary>
        /// Is texture size multiple of four
        /// </summary>
        /// <returns></returns>
        public bool IsMultipleOfFour()
        {
            return Width % 4 == 0 && Height % 4 == 0;
        }

        /// <summary>
        /// Is texture size a power of two
        /// </summary>
        /// <returns></returns>
        public bool IsPowerOfTwo()
        {
            // Clearing the lowest set bit leaves zero only for powers of two: 512 & 511 is 0,
            // while 600 & 599 is not. Zero also passes this test.
            return (((Width & (Width - 1)) == 0) && ((Height & (Height - 1)) == 0));
        }

        /// <summary>
        /// Gets the smaller power of two size.
        /// </summary>
        /// <returns>smaller sized</returns>
        public TextureSize GetSmallerPowerOfTwo()
        {
            // log2 is clamped to at least 2, then lowered by one when both sides are powers of
            // two. For 256x256: 8 becomes 7, giving 128x128. For 300x200: floor(8.23) and
            // floor(7.64) give 256x128. For 256x300, not both sides are powers, so the result is
            // 256x256.
            double texWidth = Math.Max(Math.Log(Width, 2.0), 2.0);
            double texHeight = Math.Max(Math.Log(Height, 2.0), 2.0);

            if (IsPowerOfTwo() && texWidth != 0 && texHeight != 0)
            {
                texWidth--;
                texHeight--;
            }

            int width = (int)Math.Pow(2, Math.Floor(texWidth));
            int height = (int)Math.Pow(2, Math.Floor(texHeight));

            return new TextureSize(width, height);
        }

        /// <summary>
        /// Gets the bigger power of two size.
        /// </summary>
        /// <returns>bigger sized</returns>
        public TextureSize GetBiggerPowerOfTwo()
        {
            // Raises log2 by one when both sides are powers of two, otherwise rounds it up. 256
            // gives 512, 300 gives 512, and 3 is clamped to 2, giving 4. For 1x1: 0 is clamped to
            // 2, then raised to 3, giving 8x8.
            double texWidth = Math.Max(Math.Log(Width, 2.0), 2.0);
            double texHeight = Math.Max(Math.Log(Height, 2.0), 2.0);

            if (IsPowerOfTwo())
            {
                texWidth++;
                texHeight++;
            }

            int width = (int)Math.Pow(2, Math.Ceiling(texWidth));
            int height = (int)Math.Pow(2, Math.Ceiling(texHeight));

            return new TextureSize(width, height);
        }

        /// <summary>
        /// Gets the preferred power of two.
        /// </summary>
        /// <returns>The preferred size or this.</returns>
        public TextureSize GetPreferredPowerOfTwo()
        {
            if (IsPowerOfTwo())
            {
                return this;
            }

            double width = Math.Log(Width, 2.0);
            double height = Math.Log(Height, 2.0);
            double widthFloor = Math.Floor(width);
            double heightFloor = Math.Floor(height);
            // Rounds up only when both sides have a log2 fraction above 0.6 (or none): 900x900
            // (9.81) gives 1024x1024, while 600x600 (9.23) gives 512x512. For 512x600 the height
            // fails the test, so the result is 512x512.
            if (width == widthFloor || width - widthFloor > 0.6)
            {
                if (height == heightFloor || height - heightFloor > 0.6)
                {
                    return GetBiggerPowerOfTwo();
                }
            }
            return GetSmallerPowerOfTwo();
        }

        /// <summary>
        /// Gets the preferred multiple of four.
        /// </summary>
        /// <returns>preferred sizes</returns>
        public TextureSize GetPreferredMultipleOfFour()
        {
            int width = MakeMultipleOfFour(Width);
            int height = MakeMultipleOfFour(Height);

            return new TextureSize(width, height);
        }

        /// <summary>
        /// Remainders 1 and 2 round down and 3 rounds up, with a floor of 8: 13 and 14 give 12, 15
        /// gives 16, and 5 gives 4, raised to 8.
        /// </summary>
        private static int MakeMultipleOfFour(int value)
        {
            int modResult = value % 4;
            int returnResult = value;

            if (modResult == 1 || modResult == 2)
            {
                returnResult = returnResult - modResult;
            }
            else if (modResult == 3)
            {
                returnResult = returnResult + (4 - modResult);
            }

            return Math.Max(8, returnResult);
        }

        public TextureSize GetMipSize(int level)
        {
            // Integer division truncates: 300x200 at level 2 gives 75x50, and high enough levels
            // reach 0.
            return new TextureSize(Width / Convert.ToInt32(Math.Pow(2, level))
                , Height / Convert.ToInt32(Math.Pow(2, level)));
        }

        /// <summary>
        /// Counts levels until either side reaches 1, plus the base level: 256x64 stops at level 6
        /// (4x1), returning 7.
        /// </summary>
        public int MaximumNumberOfMips
        {
            get
            {
                int mipLevel = 0;
                TextureSize mipSize = GetMipSize(mipLevel);

                while (mipSize.Width > 1 && mipSize.Height > 1)
                {
                    mipLevel++;
                    mipSize = GetMipSize(mipLevel);
                }

                return mipLevel + 1; // always at least the original size
            }
        }

        /// <summary>
        /// Counts halvings while both sides stay divisible by 4: 256x256 halves 7 times down to 2x2
        /// and returns 7. A size that isn't a multiple of four returns 1.
        /// </summary>
        public int GetNumberOfMipMaps()
        {
            if (!IsMultipleOfFour())
            {
                return 1;
            }

            int wdith = Width;
            int height = Height;

            int numMipMap = 0;

            while (wdith % 4 == 0 && height % 4 == 0)
            {
                wdith /= 2;
                height /= 2;
                numMipMap++;
            }

            return numMipMap;
        }

        #region equality

        public override string ToString()
        {
            return Width + " x " + Height;
        }

        public static bool operator ==(TextureSize lhs, TextureSize rhs)
        {
            // A null on either side is equal only to another null.
            if (rhs is null)
            {
                return lhs is null;
            }

            return lhs is not null && lhs.Width == rhs.Width && lhs.Height == rhs.Height;
        }

        public static bool operator !=(TextureSize lhs, TextureSize rhs)
        {
            return !(lhs == rhs);
        }

        public bool Equals(TextureSize other)
        {
            return this == other;
        }

        public override bool Equals(object obj)
        {
            if (obj is not TextureSize other)
            {
                return false;
            }

            return this == other;
        }

        /// <summary>
        /// Equal sizes get equal hashes; swapped sizes such as 4x8 and 8x4 share a hash but are not
        /// equal.
        /// </summary>
        public override int GetHashCode()
        {
            return Width.GetHashCode() + Height.GetHashCode();
        }

        #endregion
    }
}
