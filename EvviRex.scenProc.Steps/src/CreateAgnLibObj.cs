/*
 * Deprecated step registered as CreateAGNLibObj that does nothing when run, with
 * CreateAGNLibObject named as its replacement.
 */
using EvviRex.scenProc.DataModel;

// ReSharper disable once CheckNamespace
namespace EvviRex.scenProc.Steps
{
    class CreateAgnLibObj : DeprecatedStep
    {
        #region Constructor

        public CreateAgnLibObj() : 
            base("CreateAGNLibObj", "CreateAGNLibObject")
        {
        }
        #endregion
    }
}
