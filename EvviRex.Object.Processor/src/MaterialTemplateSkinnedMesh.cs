using EvviRex.Object.DataModel;

namespace EvviRex.Object.Processor;

/// <summary>
/// The material template that set the skinned mesh state of the material. 
/// </summary>
public class MaterialTemplateSkinnedMesh : MaterialTemplate
{
    /// <inheritdoc />
    public MaterialTemplateSkinnedMesh() : base("Set Skinned Mesh")
    {
    }

    /// <inheritdoc />
    public override void Apply(ObjectModel obj, Material mat)
    {
        // Skinning is set only when at least one part using this material has bone weights;
        // otherwise the flag is left as it was.
        foreach (var part in obj.ModelPartList)
        {
            if (part.Material == mat)
            {
                if (part.HasBoneWeight)
                {
                    mat.SkinnedMesh = true;
                    return;
                }
            }
        }
    }
}
