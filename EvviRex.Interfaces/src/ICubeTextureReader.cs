/*
 * Contract to check a file and read it as a cube texture, returned as a list of images.
 */
using System.Collections.Generic;

namespace EvviRex.Interfaces
{
    public interface ICubeTextureReader
    {
        List<ITextureImage> ReadCube(string filename);
        bool Validate(string filename);
    }

}
