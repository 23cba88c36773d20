/*
 * Three-way setting valued No 0, Yes 1, WhenNotExists 2 by position.
 */
namespace EvviRex.Object.Writer
{
    public enum WriteModelXml
    {
        No,
        Yes,
        WhenNotExists
    }
}
