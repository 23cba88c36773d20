namespace EvviRex.Interfaces.Interfaces
{
    public enum TextureCompressionType
    {
        None = 0,
        /// <summary>
        /// The four characters are packed little-endian into one int, matching a DDS FourCC code.
        /// </summary>
        DXT1 = ((byte)'D' << 0) | ((byte)'X' << 8) | ((byte)'T' << 16) | ((byte)'1' << 24),
        DXT3 = ((byte)'D' << 0) | ((byte)'X' << 8) | ((byte)'T' << 16) | ((byte)'3' << 24),
        DXT5_COLOR = ((byte)'D' << 0) | ((byte)'X' << 8) | ((byte)'T' << 16) | ((byte)'5' << 24),
        /// <summary>
        /// Negative values avoid collisions with packed FourCC codes for formats that have no
        /// FourCC value here.
        /// </summary>
        DXT5_SNORM = -1, // No reference in dds.hpp file
        BC7 = -2,   // No reference in dds.hpp file
    }
}
