/*
 * Turns a glTF texture index into an image file name for the object reader. It looks up the
 * texture, picks its image source, and handles images embedded in a buffer view, base64 PNG data
 * URIs and plain URIs. Embedded images are written out as files and their names are returned.
 * Missing textures or sources produce a warning and an empty string.
 */
using EvviRex.Interfaces.Events;
using EvviRex.Object.DataModel;
using EvviRex.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;

namespace EvviRex.Object.Reader
{
    public partial class GlTfReader : ObjectReader
    {
        private string GetTexture(int index)
        {
            int source;
            JArray textures = _glTf.textures;

            // Only a missing textures array or an index past the end is caught here.
            if (textures == null || index >= textures.Count)
            {
                RaiseLogEvent(string.Format($"No texture with index {index} defined"), EventLogLevel.Warning);
                return string.Empty;
            }

            dynamic texture = _glTf.textures[index];

            // When the DDS extension is present, its source is used instead of the texture's own
            // source.
            if (texture.extensions != null && texture.extensions.MSFT_texture_dds != null)
                source = GetTextureSource(texture.extensions.MSFT_texture_dds);
            else
            {
                source = GetTextureSource(texture);
            }

            // A result of -1 from GetTextureSource means there is no source, so the texture is
            // skipped.
            if (source == -1)
            {
                RaiseLogEvent($"Texture with index {index} does not have a source specified, skipping this texture.", EventLogLevel.Warning);
                return string.Empty;
            }

            dynamic image = _glTf.images[source];
            string filename;

            if (image.bufferView != null)
            {
                // The default name comes from the image index, so source 3 gives tmp3. A usable
                // image name replaces it.
                filename = $"tmp{source}";

                if (image.name != null)
                {
                    string name = Path.GetFileName((string)image.name);
                    // Names made only of dots, such as "..", are rejected because Trim('.') leaves
                    // them empty.
                    if (!string.IsNullOrEmpty(name) && name.Trim('.').Length > 0)
                        filename = name;
                }

                // An extension is added only if the name has none. Other mime types leave the name
                // without an extension.
                if (!Path.HasExtension(filename) && image.mimeType != null)
                {
                    if (image.mimeType == "image/jpeg")
                        filename += ".jpg";
                    else if (image.mimeType == "image/png")
                        filename += ".png";
                    else
                        RaiseLogEvent(string.Format("Unsupported mimeType for embedded textures {0}", image.mimeType), EventLogLevel.Warning);
                }

                filename = RemoveIllegalChars.FromString(filename, false);

                SaveBufferViewImage((int)image.bufferView, filename);
                return filename;
            }

            string uri = string.Empty;

            // The uri takes precedence over the name.
            if (image.uri != null)
                uri = image.uri;
            else if (image.name != null)
                uri = image.name;

            if (uri.StartsWith("data:image/png;base64,"))
            {
                byte[] rawImage = Convert.FromBase64String(uri.Substring("data:image/png;base64,".Length));
                MemoryStream ms = new();
                ms.Write(rawImage, 0, rawImage.Length);
                ms.Position = 0;

                string tmpFolder = TempFolder.TempFolderPath();
                TempFolder.EnsureExists("", false);
                // The count is padded to three digits, so 7 gives temp007.png. It is incremented
                // after saving, so each data-URI PNG gets a new name.
                string output = $"temp{_embeddedImageCount:000}.png";
                System.Drawing.Image.FromStream(ms).Save(Path.Combine(tmpFolder, output));
                _embeddedImageCount++;

                return output;
            }

            return uri;
        }
    }
}
