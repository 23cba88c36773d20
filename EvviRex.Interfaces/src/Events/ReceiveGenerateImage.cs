namespace EvviRex.Interfaces.Events
{
    // inside the namespace, so these names bind here before the older EvviRex.Interfaces copies
    using EvviRex.Interfaces.Interfaces;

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
