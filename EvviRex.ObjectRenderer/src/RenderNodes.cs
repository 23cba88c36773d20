/*
 * Enumerates three render node kinds: NonAlpha, Alpha and Shadow.
 */
namespace EvviRex.ObjectRenderer
{
    public enum RenderNodes
    {
        NonAlpha,
        Alpha,
        Shadow
    }
}
