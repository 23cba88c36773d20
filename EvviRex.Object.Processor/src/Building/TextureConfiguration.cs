/*
 * Holds building textures in named groups and reads and writes them as files in one of two formats
 * chosen by extension. Files ending in .btc go through DataContractSerializer, after Load has
 * rewritten some element names and removed two namespace declarations in the text. Any other
 * extension goes through TextureConfigurationXmlSerializer. GetTexture picks a texture by index or
 * at random, either across all groups or within one.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Xml.Serialization;

using EvviRex.Utils;

namespace EvviRex.Object.Processor.Building
{
	[DataContractAttribute(Name = "TextureConfiguration", Namespace = "")]
	public class TextureConfiguration
	{
		[DataMemberAttribute()]
		public Dictionary<string, List<BuildingTexture>> Textures { get; set; }

		public TextureConfiguration()
		{
			Textures = new Dictionary<string, List<BuildingTexture>>();
		}

		public void AddTexture(BuildingTexture buildingTexture, string category)
		{
			if (!Textures.ContainsKey(category))
			{
				Textures.Add(category, new List<BuildingTexture>());
			}

			Textures[category].Add(buildingTexture);
		}

		/// <summary>
		/// The texture is added to toGroup even when fromGroup lacks it. Removal matches by
		/// reference, since BuildingTexture keeps the default Equals. Moving within one group puts
		/// the texture last.
		/// </summary>
		public void MoveTexture(BuildingTexture buildingTexture, string fromGroup, string toGroup)
		{
			if (Textures.ContainsKey(fromGroup))
			{
				Textures[fromGroup].Remove(buildingTexture);
			}

			AddTexture(buildingTexture, toGroup);
		}

		/// <summary>
		/// Removes the two namespace declarations, which the empty contract Namespace would not
		/// match, and renames the listed element names to the ones this contract reads.
		/// </summary>
		private static void CheckBackwardsCompatibility(ref string content)
		{
			string oldNamespaceInclude = "xmlns=\"http://schemas.datacontract.org/2004/07/EvviRex.ObjectEditor.Building\"";
			content = content.Replace(oldNamespaceInclude, "");

			string newNamespaceInclude = "xmlns=\"http://schemas.datacontract.org/2004/07/EvviRex.Object.Processor.Building\"";
			content = content.Replace(newNamespaceInclude, "");

			content = content.Replace("KeyValueOfstringArrayOfTextureBGoPKXNe", "KeyValueOfstringArrayOfBuildingTextureLjh4bohd");
			content = content.Replace("KeyValueOfstringArrayOfBuildingTextureBGoPKXNe", "KeyValueOfstringArrayOfBuildingTextureLjh4bohd");

			content = content.Replace("<Texture>", "<BuildingTexture>");
			content = content.Replace("</Texture>", "</BuildingTexture>");
		}

		private static MemoryStream GetConfigStream(string filename)
		{
			StreamReader sr = new StreamReader(filename);
			string xml = sr.ReadToEnd();
			sr.Close();
			sr.Dispose();

			CheckBackwardsCompatibility(ref xml);

			MemoryStream ms = new MemoryStream();
			// The writer is not disposed, because that would also close ms, which Load still
			// reads.
			StreamWriter sw = new StreamWriter(ms);
			sw.Write(xml);
			sw.Flush();
			// Rewinds the stream so ReadObject starts at the beginning of the rewritten text.
			ms.Position = 0;

			return ms;
		}

		public static TextureConfiguration Load(string filename)
		{
			// The extension check ignores case, so ".BTC" also selects the data-contract format.
			if (Path.GetExtension(filename).ToLower() == ".btc")
			{
				MemoryStream ms = GetConfigStream(filename);
				DataContractSerializer serializer = new DataContractSerializer(typeof(TextureConfiguration));
				TextureConfiguration textureConfiguration = (TextureConfiguration)serializer.ReadObject(ms);
				ms.Close();
				return textureConfiguration;
			}
			else
			{
				TextureConfigurationXmlSerializer serializer = new TextureConfigurationXmlSerializer();
				return serializer.Load(filename);
			}
		}

		public void Save(string filename)
		{
			if (Path.GetExtension(filename).ToLower() == ".btc")
			{
				// FileMode.Create replaces any existing file.
				FileStream fs = new FileStream(filename, FileMode.Create);
				DataContractSerializer serializer = new DataContractSerializer(typeof(TextureConfiguration));
				serializer.WriteObject(fs, this);
				fs.Close();
			}
			else
			{
				TextureConfigurationXmlSerializer serializer = new TextureConfigurationXmlSerializer();
				serializer.Save(this, filename);
			}
		}

		/// <summary>
		/// Counts through the groups in dictionary order. Example: groups of 3 and 2 with index 4
		/// give the second group's item 1. An index past the total gives null.
		/// </summary>
		public BuildingTexture GetTexture(int requestedIndex = -1)
		{
			int index;

			if (requestedIndex != -1)
			{
				index = requestedIndex;
			}
			else
			{
				// -1 asks for a random index below the total count.
				index = RandomHelper.Instance.Next(0, TotalTextureCount());
			}

			int currentLength = 0;
			foreach (KeyValuePair<string, List<BuildingTexture>> kvp in Textures)
			{
				if (currentLength + kvp.Value.Count > index)
				{
					return kvp.Value[index - currentLength];
				}

				currentLength += kvp.Value.Count;
			}

			return null;
		}

		/// <summary>
		/// Returns null for an unknown group, and for a random pick from a group that exists but
		/// is empty; an index out of range throws.
		/// </summary>
		public BuildingTexture GetTexture(string group, int requestedIndex = -1)
		{
			if (!Textures.ContainsKey(group) || (requestedIndex == -1 && TextureCount(group) == 0))
			{
				return null;
			}

			int index;

			if (requestedIndex != -1)
			{
				index = requestedIndex;
			}
			else
			{
				index = RandomHelper.Instance.Next(0, TextureCount(group));
			}
			
			return Textures[group][index];
		}

		private int TextureCount(string group)
		{
			return Textures[group].Count;
		}

		private int TotalTextureCount()
		{
			int total = 0;

			foreach(KeyValuePair<string, List<BuildingTexture>> kvp in Textures)
			{
				total += kvp.Value.Count;
			}

			return total;
		}
	}
}
