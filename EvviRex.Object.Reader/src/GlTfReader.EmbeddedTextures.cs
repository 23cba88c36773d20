using System.Numerics;
using EvviRex.Geometry;
using EvviRex.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Utils;
using EvviRex.Utils.glTf;

namespace EvviRex.Object.Reader;

/// <summary>
/// GlTF 2.0 object reader.
/// </summary>
public partial class GlTfReader : ObjectReader
{
    /// <summary>
    /// Returns the image's uri when set, otherwise its name, and an empty string when neither is
    /// present; callers can test for empty rather than null.
    /// </summary>
    private static string GetImageUri(dynamic image)
    {
        string result = string.Empty;
        if (image.uri != null)
        {
            result = image.uri;
        }
        else if (image.name != null) // GLB embedded images have no uri; they have a name but not a uri
        {
            result = image.name;
        }
        return result;
    }

    /// <summary>
    /// Saves a base64-embedded image to a temp PNG and returns the relative file name.
    /// </summary>
    private string GetTextureEmbedded(string uri)
    {
        //Get base64 image data
        string base64Image = uri.Substring(uri.IndexOf(',') + 1); // Remove "data:image/xxxx;base64,"

        //Convert base64 to memory stream and save image
        byte[] imageBytes = Convert.FromBase64String(base64Image);
        var ms = new MemoryStream();
        ms.Write(imageBytes, 0, imageBytes.Length);
        // Rewind so Image.FromStream reads from the first byte written.
        ms.Position = 0;

        string tempFolder = TempFolder.TempFolderPath(folder: "");
        TempFolder.EnsureExists("", false);
        // The counter gives each embedded image its own name, e.g. temp000.png then temp001.png;
        // it advances only after a successful save.
        string relativeFileName = $"temp{_embeddedImageCount:000}.png";
        string fileName = Path.Combine(tempFolder, relativeFileName);
        // The file is written as PNG whatever the source format was.
        System.Drawing.Image.FromStream(ms).Save(fileName);
        _embeddedImageCount++;

        return relativeFileName;
    }
}
