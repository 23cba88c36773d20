/*
 * Four preference options whose implicit values run 0 to 3 in order.
 */
namespace EvviRex.Object.Writer
{
    public enum MultipleRepresentationPreference
    {
        SeparateFiles,
        PreferExternalModel,
        PreferInternalModel,
        PreferActive
    }
}
