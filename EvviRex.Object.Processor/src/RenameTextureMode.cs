/*
 * Two texture renaming choices, fixed to the values 0 and 1.
 */
namespace EvviRex.Object.Processor
{
    public enum RenameTextureMode
    {
        Replace = 0,
        ModelNameIndex = 1
    }
}
