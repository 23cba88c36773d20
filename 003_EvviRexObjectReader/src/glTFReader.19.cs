using System.Runtime.CompilerServices;
using EvviRex.Utils;
using EvviRex.Interfaces;
using EvviRex.ObjectModel3D;
using Mat4d = EvviRex.Utils.Mat4d<EvviRex.Utils.Radian>;
using Rot3d = EvviRex.Utils.Rot3d<EvviRex.Utils.Radian>;
using EvviRex.FSUtils;
using lib3dsNet;

namespace EvviRex.ObjectReader
{
    public partial class glTFReader : ISceneryReader, TransmitEventLogMessage, TransmitProgressMessage
    {
        #region Helper function

        private void ProcessMaterialAnisotropic(dynamic material, Material mat)
        {
            // With Newtonsoft's dynamic objects a missing property reads as null, so these checks
            // let a material without this extension, or without the texture entry, pass through
            // unchanged.
            if (material.extensions.ASOBO_material_anisotropic != null
                && material.extensions.ASOBO_material_anisotropic.wetnessAOTexture != null)
            {
                // The cast turns the dynamic JSON value into the int index that GetTexture takes.
                mat.AnisotropicDirectionTexture = GetTexture((int)material.extensions.ASOBO_material_anisotropic.wetnessAOTexture.index);
            }
        }
        #endregion

    }
}
