/*
 * Copies the glass reflection mask and deformation factors from a glTF material's glass extension
 * onto mat, setting each only when its JSON value is present.
 */
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using EvviRex.Geometry;
using EvviRex.Interfaces;
using EvviRex.ObjectModel3D;
using EvviRex.XPUtils;
using Newtonsoft.Json;
using glTFExport;
using static EvviRex.Geometry.TypesAndConstants;

namespace EvviRex.ObjectReader
{
    public partial class glTFReader : ISceneryReader, TransmitEventLogMessage, TransmitProgressMessage
    {

        private void ProcessMaterialGlass(dynamic material, Material mat)
        {
            // material.extensions must be non-null here; a missing glass extension leaves mat
            // unchanged.
            if (material.extensions.ASOBO_material_glass != null)
            {
                if (material.extensions.ASOBO_material_glass.glassReflectionMaskFactor != null)
                {
                    // The null checks keep any existing value on mat when a factor is absent.
                    mat.GlassReflectionMaskFactor = material.extensions.ASOBO_material_glass.glassReflectionMaskFactor;
                }
                if (material.extensions.ASOBO_material_glass.glassDeformationFactor != null)
                {
                    mat.GlassDeformationFactor = material.extensions.ASOBO_material_glass.glassDeformationFactor;
                }
            }
        }

    }
}
