/*
 * Maps vendor glTF material extensions onto a Material, turning ASOBO_tags strings into road,
 * collision and ground flags and an enabled dither extension into the dither alpha mode; values
 * are only ever set, never cleared.
 */
using EvviRex.Geometry;
using EvviRex.Object.DataModel;
using EvviRex.Utils;
using EvviRex.Utils.FS;
using EvviRex.Utils.glTf;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using System.Numerics;

namespace EvviRex.Object.Reader
{
    public partial class GlTfReader : ObjectReader
    {
        /// <summary>
        /// The extensions member must exist, since only the members below it are null-checked.
        /// </summary>
        private static void ProcessMaterialTags(dynamic material, Material mat)
        {
            if (material.extensions.ASOBO_tags?.tags != null)
            {
                foreach (string tag in material.extensions.ASOBO_tags.tags)
                {
                    // Matching is exact and case-sensitive; unknown tags are skipped and repeated
                    // tags set the same flag again.
                    switch (tag)
                    {
                        case "Road":
                            mat.RoadMaterial = true;
                            continue;
                        case "Collision":
                            mat.CollisionMaterial = true;
                            continue;
                        case "Ground":
                            mat.GroundCollisionMaterial = true;
                            continue;
                    }
                }
            }
        }

        private static void ProcessMaterialAlphaModeDither(dynamic material, Material mat)
        {
            // A missing extension, a missing enabled value or false leaves AlphaMode as it was.
            if (material.extensions.ASOBO_material_alphamode_dither?.enabled != null && material.extensions.ASOBO_material_alphamode_dither.enabled == true)
            {
                mat.AlphaMode = Material.EAlphaMode.Dither;
            }
        }
    }
}
