/*
 * Deprecated step CreateMaterial that does nothing when run; its replacement is given as "None".
 */
namespace EvviRex.scenProc.Steps
{
    public class CreateMaterial : DeprecatedStep
    {
        public CreateMaterial() : base("CreateMaterial", "None") { }
    }
}
