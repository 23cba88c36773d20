/*
 * Describes how one channel of a target texture is filled: from a channel of a source texture
 * type, or from a fixed value when there is no source. Inversion and content kind are recorded
 * too.
 */
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;

namespace EvviRex.Object.Processor
{
    public class MaterialConverterContentInfo : IEquatable<MaterialConverterContentInfo>
    {
        #region properties

        public TextureType? Type { get; set; }

        public TextureChannel? Channel { get; set; }

        public TextureChannelContent Content { get; set; }

        public bool Invert { get; set; }

        public byte FixedValue { get; set; }

        #endregion

        #region methods

        public bool Equals(MaterialConverterContentInfo? other)
        {
            if (other == null)
                return false;
            // Two instances are equal only when all five properties match.
            if (Type.Equals(other.Type) && Channel.Equals(other.Channel) && Content.Equals(other.Content) && Invert.Equals(other.Invert))
                return FixedValue.Equals(other.FixedValue);
            return false;
        }

        public override bool Equals(object? obj) => this.Equals(obj as MaterialConverterContentInfo);

        /// <summary>
        /// The hash uses the same five properties as Equals, so equal instances always hash alike.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(Type, Channel, (int)Content, Invert, FixedValue);

        #endregion
    }
}
