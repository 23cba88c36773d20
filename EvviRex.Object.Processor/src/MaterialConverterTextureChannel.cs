using EvviRex.Object.DataModel;

namespace EvviRex.Object.Processor;

/// <summary>
/// The definition of a texture channel of a profile.
/// </summary>
public class MaterialConverterTextureChannel : IEquatable<MaterialConverterTextureChannel>
{
    /// <summary>
    /// What the channel contains.
    /// </summary>
    public TextureChannelContent Content { get; set; }

    /// <summary>
    /// True if the channel should be inverted. False otherwise.
    /// </summary>
    public bool Invert { get; set; }

    /// <summary>
    /// The fallback value of the channel.
    /// </summary>
    public byte FallbackValue { get; set; }

    /// <summary>
    /// The name of a parameter of the material.
    /// If this value is True the content of the texture channel is the one
    /// defined by AlternativeContent, AlternativeInvert and AlternateFallbackValue.
    /// </summary>
    public string AlternativeAttribute { get; set; } = "";

    /// <summary>
    /// What the alternative channel contains.
    /// </summary>
    public TextureChannelContent AlternativeContent { get; set; }

    /// <summary>
    /// True if the alternative channel should be inverted. False otherwise.
    /// </summary>
    public bool AlternativeInvert { get; set; }

    /// <summary>
    /// The fallback value of the channel.
    /// </summary>
    public byte AlternateFallbackValue { get; set; }

    /// <inheritdoc />
    public bool Equals(MaterialConverterTextureChannel other)
    {
        if (other == null)
        {
            return false;
        }

        // Every field must match for two channels to be equal, including the alternative ones,
        // even when the alternative is not in use.
        if (Content.Equals(other.Content))
        {
            if (Invert.Equals(other.Invert))
            {
                if (FallbackValue.Equals(other.FallbackValue) &&
                    AlternativeAttribute.Equals(other.AlternativeAttribute))
                {
                    if (AlternativeContent.Equals(other.AlternativeContent))
                    {
                        if (AlternativeInvert.Equals(other.AlternativeInvert))
                        {
                            return AlternateFallbackValue.Equals(other.AlternateFallbackValue);
                        }
                    }
                }
            }
        }

        return false;
    }

    /// <inheritdoc />
    public override bool Equals(object obj)
    {
        return Equals(obj as MaterialConverterTextureChannel);
    }

    /// <inheritdoc />
    public override int GetHashCode()
    {
        return HashCode.Combine(
            (int)Content, Invert, FallbackValue, AlternativeAttribute,
            (int)AlternativeContent, AlternativeInvert, AlternateFallbackValue);
    }
}
