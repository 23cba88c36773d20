using System.Windows.Forms;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;

namespace EvviRex.Object.Processor;

/// <summary>
/// An instance of one conversion profile.
/// </summary>
public class MaterialConverterProfile
{
    /// <summary>
    /// The name of the conversion profile.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// The layout style that is used for the texture (white material or texture channels).
    /// </summary>
    public TextureLayoutStyle TextureLayoutStyle { get; set; }

    /// <summary>
    /// Flag that sets the current profile to be a PBR one.
    /// </summary>
    public bool IsPbrMaterial { get; set; }

    /// <summary>
    /// Flag to force DrawCall to use white material for textured mesh.
    /// </summary>
    public bool TexturedMaterialWhiteColor { get; set; }

    /// <summary>
    /// The number of textures of the conversion profile.
    /// </summary>
    public int NumberOfTextures => _textures.Count;

    /// <inheritdoc />
    public override string ToString()
    {
        return Name;
    }

    /// <summary>
    /// Add a new texture to the conversion profile.
    /// </summary>
    /// <param name="texture">The new texture.</param>
    public void AddTexture(MaterialConverterTexture texture)
    {
        _textures.Add(texture);
    }

    /// <summary>
    /// Gets the texture at the specific index in the list of conversion profile textures.
    /// </summary>
    /// <param name="index">The index of the texture to import.</param>
    /// <returns>The texture at the specific position.</returns>
    public MaterialConverterTexture GetTexture(int index)
    {
        // Wraps the index into range, so an index past the end selects a texture from the start
        // again (with three textures, index 4 gives texture 1). With no textures the modulo
        // divides by zero and throws.
        index %= NumberOfTextures;
        return _textures[index];
    }

    /// <summary>
    /// Gets the texture of the conversion profile depending on the texture type.
    /// </summary>
    /// <param name="textureType">The specific texture type.</param>
    /// <returns>The texture of the conversion profile.</returns>
    public MaterialConverterTexture GetTexture(TextureType textureType)
    {
        // Returns the first texture of that type, or null when none matches; later textures with
        // the same type are never returned here.
        return _textures.FirstOrDefault(t => t.Type == textureType);
    }

    /// <summary>
    /// Gets the texture types of all textures within the conversion profile.
    /// </summary>
    /// <returns>The texture types.</returns>
    public List<TextureType> GetTextureTypes()
    {
        var list = new List<TextureType>();
        foreach (var texture in _textures)
        {
            list.Add(texture.Type);
        }

        return list;
    }

    /// <summary>
    /// Checks if the texture types is part of the conversion profile.
    /// </summary>
    /// <param name="textureType">The texture type to check.</param>
    /// <returns>True if the texture exists, false otherwise.</returns>
    public bool ContainsTextureType(TextureType textureType)
    {
        return _textures.Any(texture => texture.Type == textureType);
    }

    /// <summary>
    /// Check if the texture content is part of any of the conversion profile textures.
    /// </summary>
    /// <param name="content">The texture content to check.</param>
    /// <param name="material">The material corresponding to this conversion profile.</param>
    /// <returns>True if the content is part of a texture. False otherwise.</returns>
    public bool ContainsChannelContent(TextureChannelContent content, Material material)
    {
        // True as soon as any texture maps the content, where each texture picks the normal or
        // alternative content of a channel based on the material.
        return _textures.Any(texture => texture.ContainsChannelContent(content, material));
    }

    /// <summary>
    /// The list of conversion profiles textures.
    /// </summary>
    private readonly List<MaterialConverterTexture> _textures = [];

    /// <summary>
    /// Gets the information of the channel content for a specific texture type.
    /// </summary>
    /// <param name="textureType">The texture type for which to get the content information.</param>
    /// <param name="material">The material that corresponds to the profile.</param>
    /// <returns>A dictionary of all texture channels with the corresponding material converter content info.</returns>
    private Dictionary<TextureChannel, MaterialConverterContentInfo> GetContentInformation(
        TextureType textureType, Material material)
    {
        // A missing texture type gives a null texture, which the overload below turns into
        // NotPresent for every channel.
        return GetContentInformation(GetTexture(textureType), material);
    }

    /// <summary>
    /// Gets the content information of a texture.
    /// </summary>
    /// <param name="texture">The texture for which to get the content information.</param>
    /// <param name="material">The material that corresponds to the profile.</param>
    /// <returns>A dictionary of all texture channels with the corresponding material converter content info.</returns>
    public Dictionary<TextureChannel, MaterialConverterContentInfo> GetContentInformation(
        MaterialConverterTexture texture, Material material)
    {
        var dictionary = new Dictionary<TextureChannel, MaterialConverterContentInfo>();
        // Every TextureChannel value gets an entry, so callers can index the dictionary by any
        // channel without a key check.
        foreach (TextureChannel textureChannel in Enum.GetValues(typeof(TextureChannel)))
        {
            MaterialConverterContentInfo contentInfo;
            if (texture != null)
            {
                var channel = texture.GetChannel(textureChannel);
                // The channel's content is resolved across all textures of the profile, so the
                // result may name a different texture than the one passed in.
                contentInfo = GetContentInformation(channel.Content, channel.FallbackValue, material);
            }
            else
            {
                contentInfo = new MaterialConverterContentInfo { Content = TextureChannelContent.NotPresent };
            }

            dictionary[textureChannel] = contentInfo;
        }

        return dictionary;
    }

    /// <summary>
    /// Gets the information of a texture channel content.
    /// </summary>
    /// <param name="content">The content for which to get the information.</param>
    /// <param name="fallBackValue">The fallback value of the conent.</param>
    /// <param name="material">The material that corresponds to the profile.</param>
    /// <returns>The information of the texture channel content.</returns>
    public MaterialConverterContentInfo GetContentInformation(TextureChannelContent content, byte fallBackValue,
        Material material)
    {
        // Fixed content never searches the textures and always carries the supplied fallback
        // value.
        if (content == TextureChannelContent.Fixed)
        {
            return new MaterialConverterContentInfo
            {
                Content = TextureChannelContent.Fixed, Type = null, Channel = null, Invert = false,
                FixedValue = fallBackValue
            };
        }

        // Textures are searched in the order they were added; the first texture that maps the
        // content wins.
        foreach (var texture in _textures)
        {
            var textureContentChannelInfo = texture.GetContentChannel(content, material);
            if (textureContentChannelInfo.channel != null)
            {
                return new MaterialConverterContentInfo
                {
                    Content = content,
                    Type = texture.Type,
                    Channel = textureContentChannelInfo.channel,
                    Invert = textureContentChannelInfo.invert,
                    FixedValue = textureContentChannelInfo.fallback
                };
            }
        }

        // Content that no texture maps falls back to Fixed with the supplied value rather than
        // NotPresent.
        return new MaterialConverterContentInfo
        {
            Content = TextureChannelContent.Fixed, Type = null, Channel = null, Invert = false,
            FixedValue = fallBackValue
        };
    }

    /// <summary>
    /// Gets if the texture is the same between two profiles.
    /// </summary>
    /// <param name="otherProfile">The profile to compare to.</param>
    /// <param name="textureType">The texture type to compare new profile type.</param>
    /// <param name="material">The material that corresponds to the profile.</param>
    /// <returns>True if the texture content is the same, false otherwise.</returns>
    public bool TextureContentIsTheSame(
        MaterialConverterProfile otherProfile, TextureType textureType, Material material)
    {
        // Both profiles are resolved against the same material, so alternative channel choices
        // depend on that material alike for both sides.
        var thisDetail = this.GetContentInformation(textureType, material);
        var otherDetail = otherProfile.GetContentInformation(textureType, material);

        foreach (TextureChannel textureChannel in Enum.GetValues(typeof(TextureChannel)))
        {
            // Compares per-channel content info, so two profiles match even when their textures
            // are listed in a different order, as long as each channel resolves the same.
            if (!thisDetail[textureChannel].Equals(otherDetail[textureChannel]))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Gets the list of conversion profiles available.
    /// </summary>
    /// <param name="profileFolder">The path to the profile folder.</param>
    /// <returns>The list of conversion profiles.</returns>
    public static List<MaterialConverterProfile> GetProfiles(string profileFolder = "")
    {
        var profiles = new List<MaterialConverterProfile>();

        // An empty or null folder means the "material_profiles" folder beside the executable.
        if (string.IsNullOrEmpty(profileFolder))
        {
            var path = Application.ExecutablePath;
            var directory = Path.GetDirectoryName(path);
            profileFolder = Path.Combine(directory, "material_profiles");
        }

        // A missing folder yields an empty list rather than an error.
        if (!Directory.Exists(profileFolder))
        {
            return profiles;
        }

        var xmlSerializer = new MaterialConverterProfileXmlSerializer();
        var files = Directory.GetFiles(profileFolder, "*.mcxmpf");
        foreach (var file in files)
        {
            // A file that fails to parse throws here, since Load has no catch; the null check only
            // guards a null result.
            var profile = xmlSerializer.Load(file);
            if (profile != null)
            {
                profiles.Add(profile);
            }
        }

        return profiles;
    }
}
