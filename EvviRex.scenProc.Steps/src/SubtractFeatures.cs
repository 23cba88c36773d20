/*
 * Deprecated step SubtractFeatures that does nothing when run, with BooleanFeatures named as its
 * replacement.
 */
namespace EvviRex.scenProc.Steps
{
    public class SubtractFeatures : DeprecatedStep
    {
        public SubtractFeatures() : base("SubtractFeatures", "BooleanFeatures") { }
    }
}
