/*
 * Chooses the vertical origin when writing; Default is the value used when the writer is not given
 * one.
 */
namespace EvviRex.Interfaces
{
    public enum TextureOrigin
    {
        Default,
        Top,
        Bottom
    }
}
