/*
 * Tags a rectangle of a texture as a window, door or other region. Equality and hashing compare
 * the type and rectangle, so two semantics with the same content are equal.
 */
using System;
using System.Drawing;

namespace EvviRex.Object.Building;

public sealed class TextureSemantic : IEquatable<TextureSemantic>
{
    public TextureSemanticType Type { get; set; }
    public RectangleF Position { get; set; }

    public TextureSemantic(RectangleF rectangle, TextureSemanticType type)
    {
        Position = rectangle;
        Type = type;
    }

    public TextureSemantic(float x, float y, float width, float height, TextureSemanticType type)
    {
        Position = new RectangleF(x, y, width, height);
        Type = type;
    }

    public TextureSemantic Clone()
    {
        return new TextureSemantic(Position, Type);
    }

    public override bool Equals(object obj)
    {
        return obj is TextureSemantic semantic && Equals(semantic);
    }

    public bool Equals(TextureSemantic other)
    {
        if (other == null)
        {
            return false;
        }

        if (ReferenceEquals(this, other))
        {
            return true;
        }
        
        // Both properties have setters, so changing either one while the object is used as a hash
        // key changes its hash.
        return Type == other.Type && Position.Equals(other.Position);
    }

    public override int GetHashCode()
    {
        unchecked
        {
            // The type is scaled by 397 and combined by XOR with the rectangle's hash.
            return ((int)Type * 397) ^ Position.GetHashCode();
        }
    }
}
