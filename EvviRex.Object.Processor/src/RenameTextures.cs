/*
 * Renames every diffuse texture, letting TextureHelper fetch the image through the cache and swap
 * the old name for the new one. ModelNameIndex, the default, gives the model name plus a two-digit
 * index and the original extension: model "Shed", texture 3, "a.dds" becomes "Shed_03.dds". The
 * other mode lowercases the file name and extension, drops any directory, and replaces each
 * occurrence of FindText with ReplaceWithText, both lowercased, so matching ignores case. FindText
 * and ReplaceWithText must be set for that mode.
 */
using System.IO;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using System.ComponentModel;

namespace EvviRex.Object.Processor
{
	public class RenameTextures : BatchOperator
	{
		private readonly ITextureCache _textureCache;

		[Description("The rename mode to use. Rename does find and replace a part of the texture name. ModelNameIndex renames the texture to the model name with an index number.")]
		public RenameTextureMode RenameMode {get;set;}
		
		[Description("The text to find in the rename mode.")]
		public string FindText { get; set; }

		[Description("The text to replace with in the rename mode.")]
		public string ReplaceWithText { get; set; }

		public RenameTextures(ITextureCache textureCache)
			: base("Rename textures", false)
		{
			this._textureCache = textureCache;
			RenameMode = RenameTextureMode.ModelNameIndex;
		}

		public override void Perform(ObjectModel objectModel, Scenery scenery)
		{
			for (int t = 0; t < objectModel.DiffuseTextureList.Count; t++)
			{
				string textureName = objectModel.DiffuseTextureList[t];
				string newName;
				//replace texture name
				if (RenameMode == RenameTextureMode.ModelNameIndex)
					newName = $"{objectModel.Name}_{t:00}{Path.GetExtension(textureName)}";
				else
				{
					var nameOnly = Path.GetFileNameWithoutExtension(textureName).ToLower();
					var extension = Path.GetExtension(textureName).ToLower();
					newName = $"{nameOnly.Replace(FindText.ToLower(), ReplaceWithText.ToLower())}{extension}";
				}

				var textureImage = TextureHelper.GetTextureImage(textureName, objectModel, _textureCache);
				TextureHelper.ReplaceTexture(objectModel, textureName, newName, textureImage, _textureCache);

			}
		}
	}
}
