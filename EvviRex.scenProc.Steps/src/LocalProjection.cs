/*
 * Deprecated step LocalProjection that does nothing when run; its replacement is given as "None".
 */
namespace EvviRex.scenProc.Steps
{
    public class LocalProjection : DeprecatedStep
    {
        public LocalProjection() : base("LocalProjection", "None") { }
    }
}
