/*
 * Stores wall textures and roof textures grouped by category, saves and loads them as XML through
 * DataContractSerializer, and hands out a texture by index or at random.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using EvviRex.Utils;

namespace EvviRex.ObjectEditor.Building
{
	[DataContract]
	public class TextureConfiguration
	{
		[DataMember]
		public List<Texture> WallTextures { get; set; }
		[DataMember]
		public Dictionary<string, List<Texture>> RoofTextures { get; set; }

		public TextureConfiguration()
		{
			WallTextures = new List<Texture>();
			RoofTextures = new Dictionary<string, List<Texture>>();
		}

		public void AddWallTexture(Texture texture)
		{
			WallTextures.Add(texture);
		}

		/// <summary>
		/// Creates a category's list on first use, so textures added under the same category string
		/// share one list.
		/// </summary>
		public void AddRoofTexture(Texture texture, string category)
		{
			if(!RoofTextures.ContainsKey(category))
			{
				RoofTextures.Add(category, new List<Texture>());
			}

			RoofTextures[category].Add(texture);
		}

		public static TextureConfiguration Read(string filename)
		{
			FileStream stream = File.OpenRead(filename);

			DataContractSerializer serializer = new DataContractSerializer(typeof(TextureConfiguration));
			object result = serializer.ReadObject(stream);

			stream.Close();

			return(TextureConfiguration)result;
		}

		public void Save(string filename)
		{
			// FileMode.Create replaces any existing file.
			FileStream stream = new FileStream(filename, FileMode.Create);

			DataContractSerializer serializer = new DataContractSerializer(typeof(TextureConfiguration));
			serializer.WriteObject(stream, this);

			stream.Close();
		}

		/// <summary>
		/// -1 draws an index through RandomHelper over the list's count. Any other value is used as
		/// given and must lie within WallTextures.
		/// </summary>
		public Texture GetWallTexture(int requestedIndex = -1)
		{
			int index;

			if(requestedIndex != -1)
			{
				index = requestedIndex;
			}
			else
			{
				index = RandomHelper.Instance.Next(0, WallTextures.Count);
			}

			return WallTextures[index];
		}

		/// <summary>
		/// An unknown group makes the Dictionary indexer throw KeyNotFoundException. -1 draws an
		/// index within that group.
		/// </summary>
		public Texture GetRoofTexture(string group, int requestedIndex = -1)
		{
			int index;

			if(requestedIndex != -1)
			{
				index = requestedIndex;
			}
			else
			{
				index = RandomHelper.Instance.Next(0, RoofTextures[group].Count);
			}

			return RoofTextures[group][index];
		}
	}
}
