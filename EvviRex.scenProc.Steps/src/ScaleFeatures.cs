/*
 * Deprecated step ScaleFeatures that does nothing when run, with CalibrateFeatures named as its
 * replacement.
 */
namespace EvviRex.scenProc.Steps
{
    public class ScaleFeatures : DeprecatedStep
    {
        public ScaleFeatures() : base("ScaleFeatures", "CalibrateFeatures") { }
    }
}
