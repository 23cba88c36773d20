/*
 * Loader contract: validate a file, read it into an image, clean up.
 */
using EvviRex.Interfaces.Interfaces;

namespace EvviRex.Texture.Reader;

internal interface ITextureFormatReader
{
    ITextureImage? Read(string filename);
    bool Validate(string filename);

    void CleanUp();
}
