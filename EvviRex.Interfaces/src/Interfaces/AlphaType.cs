/*
 * Result type of ITextureImage.GetAlphaChannelType, classifying a texture's alpha channel.
 */
namespace EvviRex.Interfaces.Interfaces
{
    public enum AlphaType
    {
        White,
        Black,
        BlackWhite,
        Gradient,
    }
}
