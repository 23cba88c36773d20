/*
 * Contract exposing a GenerateImage event whose handlers follow the GenerateImage delegate.
 */
using System.Drawing;

namespace EvviRex.Interfaces
{
    public interface ITransmitGenerateImage
    {
        event GenerateImage GenerateImage;
    }
}
