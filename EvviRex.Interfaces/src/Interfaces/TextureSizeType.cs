/*
 * Names a texture size rule: none, powers of two, or multiples of four.
 */
namespace EvviRex.Interfaces.Interfaces
{
    public enum TextureSizeType
    {
        None,
        PowerOfTwo,
        MultipleOfFour,
    }
}
