/*
 * Reads two glTF material settings: the draw-order extension's offset, copied into the material's
 * ZBias, and the alphaMode string, mapped to one of three alpha modes.
 */
using EvviRex.FSUtils;
using EvviRex.Interfaces;
using EvviRex.Geometry;
using EvviRex.ObjectModel3D;
using EvviRex.ObjectReader.glTF;
using EvviRex.XPUtils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Drawing.Imaging;
using KhronosGroup.glTFTools;
using EvviRex.Unsupported;
using EvviRex.ObjectModel3D.Animation;
using EvviRex.Utils;

namespace EvviRex.ObjectReader
{
    public partial class glTFReader : ISceneryReader, TransmitEventLogMessage, TransmitProgressMessage
    {
        #region Private Methods

        private void ProcessMaterialDrawOrder(dynamic material, Material mat)
        {
            // The extension and its offset are both null-checked before the cast, so a material
            // without them keeps its current ZBias.
            if (material.extensions.ASOBO_material_draw_order != null)
            {
                if (material.extensions.ASOBO_material_draw_order.drawOrderOffset != null)
                {
                    mat.ZBias = (double)material.extensions.ASOBO_material_draw_order.drawOrderOffset;
                }
            }
        }

        /// <summary>
        /// Matching is exact and case-sensitive: "MASK" gives cutout and "BLEND" gives blend.
        /// </summary>
        private Material.EAlphaMode ParseAlphaMode(string value)
        {
            if (value == "MASK")
            {
                return Material.EAlphaMode.cutout;
            }
            else if (value == "BLEND")
            {
                return Material.EAlphaMode.blend;
            }
            else
            {
                // Any other value, including null or a lowercase "mask", falls back to opaque.
                return Material.EAlphaMode.opaque;
            }
        }

        #endregion Private Methods
    }
}
