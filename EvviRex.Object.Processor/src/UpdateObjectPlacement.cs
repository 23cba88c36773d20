/*
 * Sets rendering and collision flags on object placements in a scenery. Perform copies all six
 * boolean properties onto every placement whose GUID equals the model's Guid, or onto every
 * placement when ProcessAllPlacements is set. Both true and false values are written, so flags
 * left unset here clear any existing ones on the affected placements.
 */
using EvviRex.Object.DataModel;
using System;

namespace EvviRex.Object.Processor
{
    public class UpdateObjectPlacement : BatchOperator
    {
        public UpdateObjectPlacement()
            : base("Update object placement")
        {
        }

        [System.ComponentModel.Description("Process all placements in the scenery and not only those of objects in the scenery")]
        [System.ComponentModel.Browsable(true)]
        public bool ProcessAllPlacements { get; set; }

        [System.ComponentModel.Description("No autogen suppression")]
        [System.ComponentModel.Browsable(true)]
        public bool NoAutogenSuppression { get; set; }

        [System.ComponentModel.Description("No crash")]
        [System.ComponentModel.Browsable(true)]
        public bool NoCrash { get; set; }

        [System.ComponentModel.Description("No fog")]
        [System.ComponentModel.Browsable(true)]
        public bool NoFog { get; set; }

        [System.ComponentModel.Description("No shadow")]
        [System.ComponentModel.Browsable(true)]
        public bool NoShadow { get; set; }

        [System.ComponentModel.Description("No Z test")]
        [System.ComponentModel.Browsable(true)]
        public bool NoZTest { get; set; }

        [System.ComponentModel.Description("No Z write")]
        [System.ComponentModel.Browsable(true)]
        public bool NoZWrite { get; set; }

        public override void Perform(ObjectModel objectModel, Scenery scenery)
        {
            // Loop all object placements in scenery
            foreach (ObjectPlacement placement in scenery.PlacementList)
            {
                // Process on found match
                if (this.ProcessAllPlacements || placement.GUID == objectModel.Guid)
                {
                    // The assignment overwrites the flag rather than combining with it, so a false
                    // property clears a flag that was already set.
                    placement.NoAutogenSuppresion = this.NoAutogenSuppression;
                    placement.NoCrash = this.NoCrash;
                    placement.NoFog = this.NoFog;
                    placement.NoShadow = this.NoShadow;
                    placement.NoZTest = this.NoZTest;
                    placement.NoZWrite = this.NoZWrite;
                }
            }
        }
    }
}
