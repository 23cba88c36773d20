/*
 * Batch operator that places the model in a scenery: Perform builds one ObjectPlacement at the
 * configured latitude, longitude, altitude and heading with NORMAL image complexity, tags it with
 * the model's GUID and adds it to the scenery. The properties start at zero, and
 * AllowMultipleInstances reports false.
 */
using System;
using System.ComponentModel;

using EvviRex.ObjectModel3D;

namespace EvviRex.ObjectEditor
{
    /// <summary>
    /// Summary description for AddPlacement.
    /// </summary>
    [Serializable]
    public class AddPlacement : BatchOperator
    {
        #region Public properties
        [Description("Latitude of object placment")]
        [Browsable(true)]
        public double Latitude { get; set; }

        [Description("Longitude of object placment")]
        [Browsable(true)]
        public double Longitude { get; set; }

        [Description("Altitude of object placment")]
        [Browsable(true)]
        public double Altitude { get; set; }

        [Description("Heading of object placment")]
        [Browsable(true)]
        public double Heading { get; set; }
        #endregion

        #region Public methods
        public override string ToString()
        {
            return "Add placement";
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
            var p = new ObjectPlacement(Latitude, Longitude, ImageComplexity.NORMAL);
            p.Heading = Heading;
            p.Altitude = Altitude;
            // The GUID links the placement to this model; AssignNewGuid finds placements by this
            // same value.
            p.GUID = obj.GUID;
            scen.AddItem(p);
        }
        #endregion
    }
}
