/*
 * Turns a glTF texture index into an image file name. The image comes from the MSFT_texture_dds
 * extension's source when that extension is present, and otherwise from the texture's own source.
 * A buffer-view image is saved under a derived name, a base64 PNG data URI is decoded into the
 * temp folder, and any other URI is returned as is. Unresolvable textures log a warning and return
 * an empty string.
 */
using System;
using System.Drawing;
using System.IO;
using EvviRex.Geometry;
using EvviRex.Interfaces;
using EvviRex.ObjectModel3D;
using EvviRex.Utils;
using Assimp;
using Newtonsoft.Json.Linq;

namespace EvviRex.ObjectReader
{
	public partial class glTFReader : ISceneryReader, TransmitEventLogMessage, TransmitProgressMessage
	{
		private string GetTexture(int index)
		{
			JArray textures = glTF.textures;
			string result;
			// A missing textures array or an index past its end returns an empty name rather than
			// throwing.
			if (textures == null || index >= textures.Count)
			{
				this.RaiseLogEvent(string.Format(string.Format("No texture with index {0} defined", index), new object[0]), EventLogLevel.Warning);
				result = string.Empty;
			}
			else
			{
				int imageIndex;
				if (glTF.textures[index].extensions != null && glTF.textures[index].extensions.MSFT_texture_dds != null)
				{
					if (glTF.textures[index].extensions.MSFT_texture_dds.source == null)
					{
						this.RaiseLogEvent(string.Format("Texture with index {0} does not have a source specified, skipping this texture.", index), EventLogLevel.Warning);
						return string.Empty;
					}
					imageIndex = glTF.textures[index].extensions.MSFT_texture_dds.source;
				}
				else
				{
					if (glTF.textures[index].source == null)
					{
						this.RaiseLogEvent(string.Format("Texture with index {0} does not have a source specified, skipping this texture.", index), EventLogLevel.Warning);
						return string.Empty;
					}
					imageIndex = glTF.textures[index].source;
				}
				dynamic image = glTF.images[imageIndex];
				string fileName;
				if (image.bufferView != null)
				{
					// The default name is tmp plus the image index, e.g. tmp3. The image's own
					// name replaces it only if it passes IsPlainFileName.
					fileName = string.Format("tmp{0}", imageIndex);
					if (image.name != null)
					{
						string imageName = (string)image.name;
						if (IsPlainFileName(imageName))
						{
							fileName = imageName;
						}
					}
					this.SaveBufferViewImage((int)image.bufferView, fileName);
				}
				else
				{
					string uri = (string)image.uri;
					if (uri.StartsWith("data:image/png;base64,"))
					{
						// 22 is the length of the prefix data:image/png;base64, so only the
						// payload is decoded.
						byte[] imageBytes = Convert.FromBase64String(uri.Substring(22));
						MemoryStream memoryStream = new MemoryStream();
						memoryStream.Write(imageBytes, 0, imageBytes.Length);
						memoryStream.Position = 0L;
						string tempFolderPath = TempFolder.TempFolderPath("");
						TempFolder.EnsureExists("", false);
						// The shared counter keeps names distinct across calls, e.g. 7 gives
						// temp007.png. Only this bare name is returned, not the full temp path.
						string tempFileName = string.Format("temp{0}.png", embeddedImageCount.ToString("000"));
						string path = Path.Combine(tempFolderPath, tempFileName);
						Image.FromStream(memoryStream).Save(path);
						embeddedImageCount++;
						return tempFileName;
					}
					fileName = uri;
				}
				result = fileName;
			}
			return result;
		}

		private static bool IsPlainFileName(string name)
		{
			// Rejects empty names, the . and .. entries, and any name containing a character that
			// is invalid in file names.
			return !string.IsNullOrEmpty(name)
				&& name != "."
				&& name != ".."
				&& name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
		}
	}
}
