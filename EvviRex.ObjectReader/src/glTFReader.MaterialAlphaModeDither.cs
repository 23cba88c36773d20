/*
 * Switches a material's alpha mode to dither when the glTF material's
 * ASOBO_material_alphamode_dither extension is enabled.
 */
using EvviRex.ObjectModel3D;
using EvviRex.Interfaces;
namespace EvviRex.ObjectReader
{
    public partial class glTFReader : ISceneryReader, TransmitEventLogMessage, TransmitProgressMessage
    {
        private void ProcessMaterialAlphaModeDither(dynamic material, Material mat)
        {
            if (material.extensions.ASOBO_material_alphamode_dither != null)
            {
                // The null check comes first so that an extension object without an enabled value
                // is skipped.
                if (material.extensions.ASOBO_material_alphamode_dither.enabled != null)
                {
                    // Only an explicit true changes the mode; false or a missing value leaves the
                    // existing AlphaMode as it was.
                    if (material.extensions.ASOBO_material_alphamode_dither.enabled == true)
                    {
                        mat.AlphaMode = Material.EAlphaMode.Dither;
                    }
                }
            }
        }
    }
}
