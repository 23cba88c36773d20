/*
 * Reads the ASOBO_tags extension of a glTF material and turns its "Road" and "Collision" tags into
 * flags on the model material.
 */
using EvviRex.Interfaces;
using EvviRex.ObjectModel3D;
using EvviRex.Geometry;
using EvviRex.XPUtils;
using EvviRex.Utils;
using System.Xml.Serialization;
using EvviRex.FSUtils;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Drawing.Imaging;

namespace EvviRex.ObjectReader
{
    public partial class glTFReader : ISceneryReader, TransmitEventLogMessage, TransmitProgressMessage
    {
        #region Solid material model specifics
        /// <summary>
        /// Flags are only ever set to true, so a material without these tags keeps whatever values
        /// mat already had; extensions must be present, as only the deeper members are
        /// null-checked.
        /// </summary>
        private void ProcessMaterialTags(dynamic material, Material mat)
        {
            if (material.extensions.ASOBO_tags != null)
            {
                if (material.extensions.ASOBO_tags.tags != null)
                {
                    foreach (string tag in material.extensions.ASOBO_tags.tags)
                    {
                        // Matching is exact and case-sensitive; repeated tags just set the same
                        // flag again.
                        if (tag == "Road") { mat.RoadMaterial = true; }
                        if (tag == "Collision") { mat.CollisionMaterial = true; }
                    }
                }
            }
        }
        #endregion
    }
}
