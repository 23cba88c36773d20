/*
 * Reads a cube texture as a list of images, and checks files with Validate.
 */
using System.Collections.Generic;

namespace EvviRex.Interfaces.Interfaces
{
    public interface ICubeTextureReader
    {
        List<ITextureImage> ReadCube(string filename);

        bool Validate(string filename);
    }
}
