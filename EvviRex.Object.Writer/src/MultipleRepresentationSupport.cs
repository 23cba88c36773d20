/*
 * Three support levels; None is 0, the default for unset fields.
 */
namespace EvviRex.Object.Writer
{
    public enum MultipleRepresentationSupport
    {
        None,
        ExternalShadow,
        Full
    }
}
