/*
 * Copies the subsurface-scattering color from a glTF material's ASOBO_material_SSS extension into
 * the data-model material, converted by GlTfHelper.GetColor.
 */
using System;
using EvviRex.Coordinates;
using EvviRex.Geometry;
using EvviRex.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Texture.Object;
using EvviRex.Utils;
using EvviRex.Utils.FS;
using EvviRex.Utils.glTf;
using Material = EvviRex.Object.DataModel.Material;

namespace EvviRex.Object.Reader {
    public partial class GlTfReader : ObjectReader {
        private static void ProcessMaterialSss(dynamic material, Material mat) {
            // If the extension or its SSSColor entry is absent, the null-conditional yields null
            // and SssColor keeps its previous value.
            if (material.extensions.ASOBO_material_SSS?.SSSColor != null) {
                mat.SssColor = GlTfHelper.GetColor(material.extensions.ASOBO_material_SSS.SSSColor);
            }
        }
    }
}
