/*
 * Declares a callback taking an ObjectModel, integer width and height, a file path and a double
 * rotateStep.
 */
using EvviRex.ObjectModel3D;
namespace EvviRex.Interfaces
{
    public interface ReceiveGenerateImage
    {
        void OnGenerateImage(ObjectModel obj, int width, int height, string filepath, double rotateStep);
    }
}
