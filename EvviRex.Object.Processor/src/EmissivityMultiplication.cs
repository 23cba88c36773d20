/*
 * Batch operator that scales the strength of every attached light by LightStrengthFactor. It also
 * scales the emissive factor of each material with an emissive texture by EmissiveIntensityFactor;
 * both factors default to 1, leaving the model unchanged.
 */
using System.ComponentModel;
using EvviRex.Object.DataModel;

namespace EvviRex.Object.Processor;

public class EmissivityMultiplication : BatchOperator
{
    public EmissivityMultiplication()
        : base("Emissivity multiplication", false)
    {
    }
    
    [Description("The factor to multiply the emissive factor of materials with.")]
    [Browsable(true)]
    public double EmissiveIntensityFactor { get; set; } = 1.0;

    [Description("The factor to multiply the strength of attached lights with.")]
    [Browsable(true)]
    public double LightStrengthFactor { get; set; } = 1.0;

    public override void Perform(ObjectModel objectModel, Scenery scenery)
    {
        foreach (AttachedLight light in objectModel.AttachedObjectList.OfType<AttachedLight>())
        {
            light.Strength *= LightStrengthFactor;
        }
        // Materials are tracked by reference, so two distinct materials with equal values are each
        // scaled.
        var scaled = new List<Material>();
        foreach (ModelPart p in objectModel.ModelPartList)
        {
            // A material shared by several parts is scaled once.
            if(string.IsNullOrEmpty(p.Material.EmissiveTexture) == false && !scaled.Any(m => ReferenceEquals(m, p.Material)))
            {
                p.Material.EmissiveFactor *= EmissiveIntensityFactor;
                scaled.Add(p.Material);
            }
        }
    }
}
