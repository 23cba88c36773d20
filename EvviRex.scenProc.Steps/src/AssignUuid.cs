/*
 * Deprecated step AssignUuid that does nothing when run; AddAttribute is named as its replacement.
 */
namespace EvviRex.scenProc.Steps
{
    class AssignUuid : DeprecatedStep
    {
        public AssignUuid() : base("AssignUuid", "AddAttribute") { }
    }
}
