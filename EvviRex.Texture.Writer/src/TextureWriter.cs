/*
 * Maps each writable texture format to a description and a file extension, held in three parallel
 * arrays that a subclass supplies; the lookups find the format's index and read the same index in
 * the other arrays.
 */
using EvviRex.Interfaces.Interfaces;

namespace EvviRex.Texture.Writer;

public abstract class TextureWriter : EvviRex.Interfaces.Interfaces.ITextureWriter
{
	public abstract void Write(ITextureImage texture, string filename,
	                           TextureFormatWrite format,
	                           TextureOrigin textureOrigin = TextureOrigin.Bottom);

	/// <summary>
	/// Each description and extension must share its format's index.
	/// </summary>
	protected TextureWriter(TextureFormatWrite[] formats, string[] descriptions,
	                        string[] extensions)
	{
		SupportedFormats = formats;
		Descriptions     = descriptions;
		Extensions       = extensions;
	}

	public TextureFormatWrite[] SupportedFormats { get; }

	public string[] Descriptions { get; }

	public string[] Extensions { get; }

	public string GetDescription(TextureFormatWrite format)
	{
		// The first match wins, so a duplicated format returns its earliest entry; an unknown
		// format gives an empty string.
		for (var k = 0; k < SupportedFormats.Length; k++)
		{
			if (SupportedFormats[k] == format)
			{
				return Descriptions[k];
			}
		}

		return string.Empty;
	}

	public string GetExtension(TextureFormatWrite format)
	{
		for (var k = 0; k < SupportedFormats.Length; k++)
		{
			if (SupportedFormats[k] == format)
			{
				return Extensions[k];
			}
		}

		return string.Empty;
	}
}
