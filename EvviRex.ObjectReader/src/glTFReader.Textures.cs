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
		/// <summary>
		/// Resolves the image file name for a glTF texture index; returns an empty string, after
		/// logging a warning, when the index or its source is missing.
		/// </summary>
		private string GetTexture(int index)
		{
			JArray jarray = glTF.textures;
			// A negative index passes this check and fails on the lookup below.
			bool flag = jarray == null || index >= jarray.Count;
			string result;
			if (flag)
			{
				this.RaiseLogEvent(string.Format(string.Format("No texture with index {0} defined", index), new object[0]), EventLogLevel.Warning);
				result = string.Empty;
			}
			else
			{
				int num;
				// When the MSFT_texture_dds extension is present its source wins over the
				// texture's own source.
				bool flag2 = glTF.textures[index].extensions != null && glTF.textures[index].extensions.MSFT_texture_dds != null;
				if (flag2)
				{
					bool flag3 = glTF.textures[index].extensions.MSFT_texture_dds.source != null;
					if (!flag3)
					{
						this.RaiseLogEvent(string.Format("Texture with index {0} does not have a source specified, skipping this texture.", index), EventLogLevel.Warning);
						return string.Empty;
					}
					num = glTF.textures[index].extensions.MSFT_texture_dds.source;
				}
				else
				{
					bool flag4 = glTF.textures[index].source != null;
					if (!flag4)
					{
						this.RaiseLogEvent(string.Format("Texture with index {0} does not have a source specified, skipping this texture.", index), EventLogLevel.Warning);
						return string.Empty;
					}
					num = glTF.textures[index].source;
				}
				dynamic obj4 = glTF.images[num];
				bool flag5 = obj4.bufferView != null;
				string text;
				if (flag5)
				{
					// Binary-stored images default to "tmp" plus the image index, replaced by the
					// image name only when it can be used as a single file name.
					text = string.Format("tmp{0}", num);
					bool flag6 = obj4.name != null;
					if (flag6)
					{
						string imageName = (string)obj4.name;
						if (IsPlainFileName(imageName))
						{
							text = imageName;
						}
					}
					this.SaveBufferViewImage((int)obj4.bufferView, text);
				}
				else
				{
					string text2 = (string)obj4.uri;
					bool flag7 = text2.StartsWith("data:image/png;base64,");
					if (flag7)
					{
						// 22 is the length of the "data:image/png;base64," prefix.
						byte[] array = Convert.FromBase64String(text2.Substring(22));
						MemoryStream memoryStream = new MemoryStream();
						memoryStream.Write(array, 0, array.Length);
						memoryStream.Position = 0L;
						string tempFolderPath = TempFolder.TempFolderPath("");
						TempFolder.EnsureExists("", false);
						// The counter numbers files as temp000.png, temp001.png and so on; a name
						// is returned without its folder.
						string text3 = string.Format("temp{0}.png", embeddedImageCount.ToString("000"));
						string path = Path.Combine(tempFolderPath, text3);
						Image.FromStream(memoryStream).Save(path);
						embeddedImageCount++;
						return text3;
					}
					// Any other uri is returned unchanged as an external reference.
					text = text2;
				}
				result = text;
			}
			return result;
		}

		/// <summary>
		/// Rejects empty names, "." and "..", and names with characters invalid in a file name,
		/// such as path separators.
		/// </summary>
		private static bool IsPlainFileName(string name)
		{
			return !string.IsNullOrEmpty(name)
				&& name != "."
				&& name != ".."
				&& name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
		}
	}
}
