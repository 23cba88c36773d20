/*
 * Deprecated step CreatePolygon that does nothing when run; its replacement is given as "None".
 */
namespace EvviRex.scenProc.Steps
{
    class CreatePolygon : DeprecatedStep
    {
        #region Constructor

        public CreatePolygon() : base("CreatePolygon", "None")
        {
        }
        #endregion
    }
}
