/*
 * Passed to ITextureWriter.Write, where Default is the default argument.
 */
namespace EvviRex.Interfaces.Interfaces
{
    public enum TextureOrigin
    {
        Default,
        Top,
        Bottom,
    }
}
