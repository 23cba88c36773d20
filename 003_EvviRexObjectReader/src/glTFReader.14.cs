using System.Collections.Concurrent;
using EvviRex.Interfaces;
using EvviRex.Geometry;
using EvviRex.Geometry.Operations;
using EvviRex.FSUtils;
using EvviRex.ObjectModel3D;
using EvviRex.XPUtils;
using Microsoft.CSharp.RuntimeBinder;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms.VisualStyles;
using ZipTree = System.Collections.Generic.Dictionary<string, object>;
using TexTree = System.Collections.Generic.Dictionary<string, System.Drawing.Image>;
using MatTree = System.Collections.Generic.Dictionary<string, EvviRex.ObjectModel3D.Material>;
using EvviRex.Utils.Maths;
using Newtonsoft.Json.Linq;
using Assimp;
using Assimp.Configs;
using EvviRex.ObjectModel3D.Effects;
using EvviRex.Utils;
using System.Runtime.CompilerServices;

namespace EvviRex.ObjectReader
{
    /// <summary>
    /// An ObjectReader class for glTF version 2.0 (not validated so far)
    /// This class uses the AssimpNet tool.
    /// </summary>


    public partial class glTFReader : ISceneryReader, TransmitEventLogMessage, TransmitProgressMessage
    {

        private void ProcessMaterialPbr(dynamic material, EvviRex.ObjectModel3D.Material mat)
        {
            if (material.pbrMetallicRoughness != null)
            {
                dynamic pbr = material.pbrMetallicRoughness;
                // Only the colour factor is read here. Other keys are checked one by one below.
                if (pbr.baseColorFactor != null)
                {
                    mat.DiffuseColor = JsonHelper.GetColor(pbr.baseColorFactor);

                }
                if (pbr.baseColorTexture != null)
                {
                    // The texture info holds an index into the file's texture list. The dynamic
                    // JSON value is cast to int before the lookup.
                    int index = (int)pbr.baseColorTexture.index;
                    mat.DiffuseTexture = this.GetTexture(index);  // https://github.com/KhronosGroup/glTF/blob/master/specification/2.0/README.md#reference-textureinfo

                }
                // Absent factors leave the material's current values untouched instead of being
                // set to a default here.
                if (pbr.roughnessFactor != null)             // https://github.com/KhronosGroup/glTF/blob/master/specification/2.0/README.md#reference-material
                {
                    // The dynamic JSON value is converted to the type of Roughness at run time.
                    mat.Roughness = pbr.roughnessFactor;
                }
                if (pbr.metallicFactor != null)             // https://github.com/KhronosGroup/glTF/blob/master/specification/2.0/README.md#reference-material
                {
                    mat.Metallic = pbr.metallicFactor;
                }
                // The occlusion texture sits on the material, not on pbrMetallicRoughness, but it
                // is only read when that block exists. It fills the same slot as the
                // metal-roughness texture below.
                if (material.occlusionTexture != null)          // https://github.com/KhronosGroup/glTF/blob/master/specification/2.0/README.md#reference-normaltextureinfo
                {
                    int index = (int)material.occlusionTexture.index;
                    mat.MetalSmoothAOTexture = this.GetTexture(index);

                }
                // This runs after the occlusion step, so when both textures are given, this one is
                // the texture left in MetalSmoothAOTexture.
                if (pbr.metallicRoughnessTexture != null)   // https://github.com/KhronosGroup/glTF/blob/master/specification/2.0/README.md#reference-textureinfo
                {
                    int index = (int)pbr.metallicRoughnessTexture.index;
                    mat.MetalSmoothAOTexture = this.GetTexture(index);
                }
            }
        }
}
}
