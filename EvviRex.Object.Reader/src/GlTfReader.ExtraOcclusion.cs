using EvviRex.Geometry;
using EvviRex.Object.Reader;
using EvviRex.Object.DataModel;
using System;
using System.IO.Compression;
using System.Numerics;

namespace EvviRex.Object.Reader
{
    public partial class GlTfReader : ObjectReader
    {
        /// <summary>
        /// Reads the extra_occlusion section of a material (if present) into the EvviRex material.
        /// </summary>
        /// <param name="material">Deserialized glTF material entry</param>
        /// <param name="mat">EvviRex material model entry</param>
        private void ProcessExtraOcclusion(dynamic material, EvviRex.Object.DataModel.Material mat)
        {
            // The null-conditional covers only the extension entry; material.extensions itself is
            // read without a check, so a material with no extensions object fails here instead of
            // returning.
            if (material.extensions.ASOBO_extra_occlusion?.extraOcclusionTexture == null) return;

            // index and texCoord are each optional, so either property may be set without the
            // other.
            if (material.extensions.ASOBO_extra_occlusion.extraOcclusionTexture.index != null)
            {
                mat.ExtraOcclusionTexture = this.GetTexture((int)material.extensions.ASOBO_extra_occlusion.extraOcclusionTexture.index);
            }
            if (material.extensions.ASOBO_extra_occlusion.extraOcclusionTexture.texCoord != null)
            {
                // Assigned straight from the dynamic value with no cast, unlike index above.
                mat.ExtraOcclusionUvChannel = material.extensions.ASOBO_extra_occlusion.extraOcclusionTexture.texCoord;
            }
        }
    }
}
