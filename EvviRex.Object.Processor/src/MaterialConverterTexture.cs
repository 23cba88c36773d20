using System.Reflection;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;

namespace EvviRex.Object.Processor;

/// <summary>
/// The texture of the material converter profile.
/// </summary>
public class MaterialConverterTexture : IEquatable<MaterialConverterTexture>
{
    /// <summary>
    /// The dictionary of channels of the texture.
    /// </summary>
    private readonly Dictionary<TextureChannel, MaterialConverterTextureChannel> _channels = [];

    /// <summary>
    /// The type of texture.
    /// </summary>
    public TextureType Type { get; init; }

    /// <summary>
    /// The red channel.
    /// </summary>
    public MaterialConverterTextureChannel RedChannel
    {
        // The getters throw when the channel was never set, so every texture needs all four
        // channels before it is read.
        set => _channels[TextureChannel.R] = value;
        get => _channels[TextureChannel.R];
    }

    /// <summary>
    /// The green channel.
    /// </summary>
    public MaterialConverterTextureChannel GreenChannel
    {
        set => _channels[TextureChannel.G] = value;
        get => _channels[TextureChannel.G];
    }

    /// <summary>
    /// The blue channel.
    /// </summary>
    public MaterialConverterTextureChannel BlueChannel
    {
        set => _channels[TextureChannel.B] = value;
        get => _channels[TextureChannel.B];
    }

    /// <summary>
    /// The alpha channel.
    /// </summary>
    public MaterialConverterTextureChannel AlphaChannel
    {
        set => _channels[TextureChannel.A] = value;
        get => _channels[TextureChannel.A];
    }

    /// <summary>
    /// Gets the channel with the corresponding texture channel type (red, green, blue, alpha).
    /// </summary>
    /// <param name="channel">The type of the channel (red, green, blue, alpha).</param>
    /// <returns>The texture channel of the specific channel type.</returns>
    public MaterialConverterTextureChannel GetChannel(TextureChannel channel)
    {
        return _channels[channel];
    }

    /// <summary>
    /// Sets the texture channel type.
    /// </summary>
    /// <param name="channel">The type of channel (red, green, blue, alpha).</param>
    /// <param name="value">The value of the material converter texture channel.</param>
    public void SetChannel(TextureChannel channel, MaterialConverterTextureChannel value)
    {
        _channels[channel] = value;
    }

    /// <summary>
    /// Check if the texture content is part of the texture.
    /// </summary>
    /// <param name="content">The texture content to check.</param>
    /// <param name="material">The material corresponding to this conversion profile.</param>
    /// <returns>True if the content is part of a texture. False otherwise.</returns>
    public bool ContainsChannelContent(TextureChannelContent content, Material material)
    {
        var channel = GetContentChannel(content, material);
        return channel.channel.HasValue;
    }

    /// <summary>
    /// Gets the content channel of the texture.
    /// </summary>
    /// <param name="content">The content to gets the channel for.</param>
    /// <param name="material">The material that is part of this conversion profile.</param>
    /// <returns>True if the channel has been found, false otherwise.</returns>
    public (TextureChannel? channel, bool invert, byte fallback) GetContentChannel(
        TextureChannelContent content, Material material)
    {
        foreach (TextureChannel textureChannel in Enum.GetValues(typeof(TextureChannel)))
        {
            var channel = _channels[textureChannel];
            // AlternativeAttribute names a property of the material; when it is non-empty and that
            // property converts to true, the channel reports its alternative content instead.
            var info = material?.GetType().GetProperty(channel.AlternativeAttribute);
            // An empty or unknown name, or a null material, gives no property, so the normal
            // content is used.
            if (info != null && Convert.ToBoolean((info.GetValue(material))))
            {
                // When the alternative applies and does not match, the normal content of that
                // channel is not checked at all.
                if (channel.AlternativeContent == content)
                {
                    return (textureChannel, channel.AlternativeInvert, channel.AlternateFallbackValue);
                }
            }
            else if (channel.Content == content)
            {
                return (textureChannel, channel.Invert, channel.FallbackValue);
            }
        }

        // Channel null means no channel of this texture holds the content; the fallback is then 0.
        return (null, false, 0);
    }

    /// <inheritdoc />
    public bool Equals(MaterialConverterTexture other)
    {
        if (other == null)
        {
            return false;
        }

        return Type.Equals(other.Type)
               && GetChannel(TextureChannel.R).Equals(other.GetChannel(TextureChannel.R))
               && GetChannel(TextureChannel.G).Equals(other.GetChannel(TextureChannel.G))
               && GetChannel(TextureChannel.B).Equals(other.GetChannel(TextureChannel.B))
               && GetChannel(TextureChannel.A).Equals(other.GetChannel(TextureChannel.A));
    }

    /// <inheritdoc />
    public override bool Equals(object obj)
    {
        return Equals(obj as MaterialConverterTexture);
    }

    /// <inheritdoc />
    public override int GetHashCode()
    {
        // Hashes the dictionary reference, not its contents, so two textures that are Equal can
        // still hash differently.
        return HashCode.Combine(_channels, (int)Type);
    }
}
