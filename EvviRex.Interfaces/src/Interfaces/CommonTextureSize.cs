/*
 * Each value is the power of two giving the square edge, for example 2^10 = 1024.
 */
namespace EvviRex.Interfaces.Interfaces
{
    public enum CommonTextureSize
    {
        size_128x128 = 7,
        size_256x256 = 8,
        size_512x512 = 9,
        size_1024x1024 = 10,
        size_2048x2048 = 11,
        size_4096x4096 = 12,
    }
}
