/*
 * Gives the model a fresh GUID and moves every scenery placement that used the old GUID onto it,
 * so the placements keep referring to the model.
 */
using EvviRex.Object.DataModel;
using System;
using System.Windows.Forms.Design;

namespace EvviRex.Object.Processor
{
    public class AssignNewGuid : BatchOperator
    {
        public AssignNewGuid() 
            : base("Assign new GUID", false)
        {
        }

        public override void Perform(ObjectModel objectModel, Scenery scenery)
        {
            var guid = Guid.NewGuid();
            foreach (var placement in scenery.GetPlacementList(objectModel.Guid))
            {
                placement.GUID = guid;
            }
            // This comes after the loop because the placement lookup uses the old GUID.
            objectModel.Guid = guid;
        }
    }
}
