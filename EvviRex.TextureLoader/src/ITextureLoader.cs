/*
 * Declares the loader contract: validate a file, read it into an image, and release resources.
 */
using EvviRex.Texture.Object;

namespace EvviRex.TextureLoader
{
	public enum EValidTexture
	{
		No,
		Maybe,
		Yes
	}

	interface ITextureLoader
	{
		TextureImage Read (string filename);
		EValidTexture Validate (string filename);
		void CleanUp ();
	}
}
