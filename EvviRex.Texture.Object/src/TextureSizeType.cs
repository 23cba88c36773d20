namespace EvviRex.Texture.Object
{
    /// <summary>
    /// enumerator for the common texture size types
    /// </summary>
    public enum CommonTextureSize
    {
        /// <summary>
        /// Starting at 7 makes each value equal to log2 of its side length, e.g. 7 gives 128 and 12
        /// gives 4096.
        /// </summary>
        size_128x128 = 7,
        size_256x256,
        size_512x512,
        size_1024x1024,
        size_2048x2048,
        size_4096x4096
    }

    /// <summary>
    ///     enumerator for the texture size types
    /// </summary>
    public enum TextureSizeType
    {
        None,
        PowerOfTwo,
        MultipleOfFour
    }
}
