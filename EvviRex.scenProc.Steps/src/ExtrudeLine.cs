/*
 * Deprecated step ExtrudeLine that does nothing when run, with LineToPolygon named as its
 * replacement.
 */
namespace EvviRex.scenProc.Steps
{
    class ExtrudeLine : DeprecatedStep
    {
        public ExtrudeLine() : base("ExtrudeLine", "LineToPolygon") { }
    }
}
