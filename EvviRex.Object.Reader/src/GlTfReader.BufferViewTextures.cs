/*
 * Builds a file name for a glTF image held in a buffer view, adds an extension from its MIME type
 * when the name has none, saves the buffer view's bytes under that name and returns it.
 */
namespace EvviRex.Object.Reader;

using EvviRex.Coordinates;
using EvviRex.Geometry;
using EvviRex.Interfaces.Events;
using EvviRex.Texture.Object;
using EvviRex.Utils;
using EvviRex.Utils.FS;
using EvviRex.Utils.glTf;
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Numerics;
using Assimp;

public partial class GlTfReader : ObjectReader
{
    private string GetTextureBufferView(int imageIndex, dynamic image)
    {
        // Fallback when the image has no name, e.g. index 3 gives "tmp3".
        string name = $"tmp{imageIndex}";
        if (image.name != null)
        {
            name = image.name;
        }

        if (!Path.HasExtension(name) && image.mimeType != null)
        {
            if (image.mimeType == "image/jpeg")
            {
                name += ".jpg";
            }
            else if (image.mimeType == "image/png")
            {
                name += ".png";
            }
            else
            {
                // The name keeps no extension but is still cleaned and saved.
                RaiseLogEvent(string.Format("Unsupported mimeType for embedded textures {0}", image.mimeType), EventLogLevel.Error);
            }

            // Only names that lacked an extension and had a mimeType get their characters cleaned.
            name = RemoveIllegalChars.FromString(name, false);
        }

        dynamic bufferViewIndex = image.bufferView;
        SaveBufferViewImage((int)bufferViewIndex, name);
        return name;
    }
}
