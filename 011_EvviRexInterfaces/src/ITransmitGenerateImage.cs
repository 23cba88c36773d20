using System.Drawing;

namespace EvviRex.Interfaces
{
    /// <summary>
    /// Passes a rendered image together with the target filename.
    /// </summary>
    public delegate void GenerateImage(string filename, Image image);

    public interface ITransmitGenerateImage
    {
        event GenerateImage GenerateImage;
    }
}
