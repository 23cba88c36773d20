/*
 * Two object renaming choices, fixed to the values 0 and 1.
 */
namespace EvviRex.Object.Processor
{
    public enum RenameObjectMode
    {
        Prefix = 0,
        Rename = 1,
    }
}
