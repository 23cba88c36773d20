/*
 * Selects one of four texture channels, listed in blue, green, red, alpha order.
 */
namespace EvviRex.Interfaces.Interfaces
{
    public enum TextureChannel // Must be 0, 1, 2, 3
    {
        B,
        G,
        R,
        A,
    }
}
