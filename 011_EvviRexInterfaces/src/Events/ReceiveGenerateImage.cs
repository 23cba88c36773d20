using EvviRex.Interfaces.Interfaces;

namespace EvviRex.Interfaces.Events
{
    /// <summary>
    /// Requests rendering of an object to an image file of the given size and texture format,
    /// stepped by rotateStep.
    /// </summary>
    public delegate void GenerateImage(object obj, int width, int height, string filepath, TextureFormatWrite format, double rotateStep);

    public interface IReceiveGenerateImage
    {
        public void OnGenerateImage(object obj, int width, int height, string filepath, TextureFormatWrite format,
            double rotateStep);
    }

    public interface ITransmitGenerateImage
    {
        public event GenerateImage GenerateImage;
    }
}
