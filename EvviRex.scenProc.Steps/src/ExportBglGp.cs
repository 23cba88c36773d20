/*
 * Deprecated step ExportBGLGP that does nothing when run; its replacement is given as "None".
 */
namespace EvviRex.scenProc.Steps
{
    public class ExportBglGp : DeprecatedStep
    {
        public ExportBglGp() : base("ExportBGLGP", "None") { }
    }
}
