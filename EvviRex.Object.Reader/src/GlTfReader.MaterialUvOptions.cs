/*
 * Copies the optional UV clamp, offset, tiling and rotation settings from a glTF material's
 * ASOBO_material_UV_options extension onto a Material, leaving any setting the extension omits
 * unchanged.
 */
using System;

using EvviRex.Object.DataModel;
using EvviRex.Texture;
using EvviRex.Utils;
using EvviRex.Utils.glTf;

using System.Numerics;
using System.Collections.Concurrent;
using Newtonsoft.Json;

namespace EvviRex.Object.Reader
{
    public partial class GlTfReader : ObjectReader
    {
        /// <summary>
        /// The material argument is read through dynamic binding, so each assignment converts the
        /// JSON value to the property's type at runtime and throws if that conversion fails.
        /// </summary>
        private static void ProcessMaterialUvOptions(dynamic material, Material mat)
        {
            // This requires material.extensions to be non-null, because reading a member of a null
            // dynamic value throws at runtime.
            if (material.extensions.ASOBO_material_UV_options != null)
            {
                if (material.extensions.ASOBO_material_UV_options.clampUVX != null)
                {
                    mat.ClampUvX = material.extensions.ASOBO_material_UV_options.clampUVX;
                }

                if (material.extensions.ASOBO_material_UV_options.clampUVY != null)
                {
                    mat.ClampUvY = material.extensions.ASOBO_material_UV_options.clampUVY;
                }

                // Offsets and tilings are set per axis, so a file may specify U without V.
                if (material.extensions.ASOBO_material_UV_options.UVOffsetU != null)
                {
                    mat.UvOffsetU = material.extensions.ASOBO_material_UV_options.UVOffsetU;
                }

                if (material.extensions.ASOBO_material_UV_options.UVOffsetV != null)
                {
                    mat.UvOffsetV = material.extensions.ASOBO_material_UV_options.UVOffsetV;
                }

                if (material.extensions.ASOBO_material_UV_options.UVTilingU != null)
                {
                    mat.UvTilingU = material.extensions.ASOBO_material_UV_options.UVTilingU;
                }

                if (material.extensions.ASOBO_material_UV_options.UVTilingV != null)
                {
                    mat.UvTilingV = material.extensions.ASOBO_material_UV_options.UVTilingV;
                }

                // Rotation is a single value, checked like the others so that an absent field
                // keeps the existing rotation.
                if (material.extensions.ASOBO_material_UV_options.UVRotation != null)
                {
                    mat.UvRotation = material.extensions.ASOBO_material_UV_options.UVRotation;
                }
            }
        }
    }
}
