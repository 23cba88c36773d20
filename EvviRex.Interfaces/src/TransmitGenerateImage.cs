/*
 * Requires implementers to expose a GenerateImage event, of delegate type GenerateImage, for
 * subscribers.
 */
namespace EvviRex.Interfaces
{
    public interface TransmitGenerateImage
    {
        event GenerateImage GenerateImage;
    }
}
