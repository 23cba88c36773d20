/*
 * Batch operator that gives the model a new GUID while keeping its scenery placements attached to
 * it.
 */
using System;

using EvviRex.ObjectModel3D;

namespace EvviRex.ObjectEditor
{
    /// <summary>
    /// Summary description for AssignNewGuid.
    /// </summary>
    [Serializable]
    public class AssignNewGuid : BatchOperator
    {
        #region Public methods
        public override string ToString()
        {
            return "Assign new GUID";
        }


        public void Register()
        {
            // Nothing to register
        }

        public bool AllowMultipleInstances()
        {
            return false;
        }

        public void Perform(ObjectModel obj, Scenery scen)
        {
            var newGuid = Guid.NewGuid();
            // Placements are found by the old GUID, so this lookup must happen before obj.GUID
            // changes; each placement gets the same new value.
            var placementList = scen.GetPlacementList(obj.GUID);
            foreach(var placement in placementList)
            {
                placement.GUID = newGuid;
            }
            obj.GUID = newGuid;
        }
        #endregion
    }
}
