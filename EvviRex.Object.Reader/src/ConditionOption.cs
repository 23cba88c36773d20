/*
 * Declares five condition options, each pinned to an explicit integer.
 */
namespace EvviRex.Object.Reader
{
    public enum ConditionOption
    {
        /// <summary>
        /// AlwaysTrue is zero, so it is the default value.
        /// </summary>
        AlwaysTrue = 0,
        AlwaysFalse = 1,
        DefaultValues = 2,
        UserSpecified = 3,
        VisibilityCondition = 4
    }
}
