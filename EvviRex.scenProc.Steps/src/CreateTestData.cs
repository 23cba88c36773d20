/*
 * Deprecated step CreateTestData that does nothing when run; its replacement is given as "None".
 */
namespace EvviRex.scenProc.Steps
{
    class CreateTestData : DeprecatedStep
    {
        public CreateTestData() : base("CreateTestData", "None") { }
    }
}
