/*
 * Copies the sail light absorption value from a glTF material's sail extension onto the model
 * material, leaving it unchanged when that value is null.
 */
using EvviRex.Geometry;
using EvviRex.Object.DataModel;
using System;
using System.Linq;
using System.Numerics;

namespace EvviRex.Object.Reader
{
    public partial class GlTfReader : ObjectReader
    {
        // ============================================================
        // Sail material extension — propagation from asset → modèle
        // ============================================================
        private static void ProcessMaterialSail(dynamic material, Material mat)
        {

            // The null-conditional operator yields null when the sail extension is null, so the
            // assignment is skipped.
            if (material.extensions.ASOBO_material_sail?.sailLightAbsorption != null)
            {
                // The double cast converts the dynamic value at runtime.
                mat.SailLightAbsorption = (double)material.extensions.ASOBO_material_sail.sailLightAbsorption;
            }

        }

    }
 

}
