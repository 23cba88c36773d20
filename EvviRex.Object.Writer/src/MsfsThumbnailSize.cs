/*
 * Enumerates two thumbnail size choices; each member name spells its dimensions.
 */
namespace EvviRex.Object.Writer
{
    public enum MsfsThumbnailSize
    {
        size_360x240,
        size_412x170
    }
}
