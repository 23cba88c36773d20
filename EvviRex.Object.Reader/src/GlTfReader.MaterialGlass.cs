/*
 * Copies the optional glass reflection-mask and deformation factors from a dynamically parsed glTF
 * material's ASOBO_material_glass extension onto a Material, leaving any absent factor unchanged.
 */
using EvviRex.Geometry;
using EvviRex.Object.DataModel;
using EvviRex.Utils;
using System.Windows.Forms;

namespace EvviRex.Object.Reader
{
    public partial class GlTfReader : ObjectReader
    {
        /// <summary>
        /// A non-null mat is required whenever either factor is present, since it is dereferenced
        /// with !.
        /// </summary>
        private static void ProcessMaterialGlass(dynamic material, Material? mat)
        {
            // Returning here when extensions or the glass block is null keeps the later member
            // accesses off a null dynamic value.
            if (material.extensions == null || material.extensions.ASOBO_material_glass == null)
                return;
            else
            {
                if (material.extensions.ASOBO_material_glass?.glassReflectionMaskFactor != null)
                {
                    mat!.GlassReflectionMaskFactor = (double)material.extensions.ASOBO_material_glass.glassReflectionMaskFactor;
                }

                if (material.extensions.ASOBO_material_glass?.glassDeformationFactor != null)
                {
                    mat!.GlassDeformationFactor = (double)material.extensions.ASOBO_material_glass.glassDeformationFactor;
                }
            }
        }
    }
}
