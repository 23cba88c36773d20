/*
 * Copies the two optional values of a glTF material's ASOBO_material_fresnel_fade extension from
 * dynamically parsed JSON onto an object-model Material, leaving any absent value on mat as it
 * was.
 */
using EvviRex.FSUtils;
using EvviRex.Geometry;
using EvviRex.Interfaces;
using EvviRex.ObjectModel3D;
using EvviRex.Utils;
using EvviRex.XPUtils;

namespace EvviRex.ObjectReader {
    /// <summary>
    /// Class glTFReader
    /// 
    /// Implements
    ///     ISceneryReader
    ///     TransmitEventLogMessage
    ///     TransmitProgressMessage
    ///     
    /// This class parses glTF models within MSFS.
    /// </summary>
    public partial class glTFReader: ISceneryReader, TransmitEventLogMessage, TransmitProgressMessage
    {
        #region Private methods

        /// <summary>
        /// Fills mat in place; material.extensions is read without a null check, so the caller must
        /// pass a material that has it.
        /// </summary>
        void ProcessMaterialFresnelFade(dynamic material, EvviRex.ObjectModel3D.Material mat) {
            if (material.extensions.ASOBO_material_fresnel_fade != null) {
                if (material.extensions.ASOBO_material_fresnel_fade.fresnelFactor != null) {
                    // The explicit cast converts the dynamic value to double at run time; each
                    // property is checked on its own, so either can be set without the other.
                    mat.FresnelFactor = (double)material.extensions.ASOBO_material_fresnel_fade.fresnelFactor;
                }

                if (material.extensions.ASOBO_material_fresnel_fade.fresnelOpacityOffset != null) {
                    mat.FresnelOpacityOffset = (double)material.extensions.ASOBO_material_fresnel_fade.fresnelOpacityOffset;
                }
            }
        }
        #endregion
    }
}
