/*
 * Per-edge settings: the gable mode to generate (default NoGable) and the preferred texture
 * content for the wall segment. Clone returns an object holding both values.
 */
using System.ComponentModel;

namespace EvviRex.Object.Building;

public class EdgeProperties
{
    [Description("The type of gable that should be generated for this edge. The HalfGable mode is only supported for Mansard roof types.")]
    public GableMode Gable { get; set; } = GableMode.NoGable;
    [Description("The preferred content for this wall segment when mapping the texture. When it is not possible to determine a mapping with this content an alternative fallback mode is used.")]
    public MappingPreference TextureMappingPreference { get; set; }

    public EdgeProperties Clone()
    {
        return new EdgeProperties
        {
            Gable = Gable,
            TextureMappingPreference = TextureMappingPreference,
        };
    }
}
