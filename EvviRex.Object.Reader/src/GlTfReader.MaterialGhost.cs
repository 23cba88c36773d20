/*
 * Copies optional ghost-effect settings from a glTF material's extension data onto a Material.
 */
using EvviRex.Object.DataModel;

namespace EvviRex.Object.Reader;

public partial class GlTfReader
    : ObjectReader
{
    private static void ProcessMaterialGhost(dynamic? material, Material mat)
    {
        if (material.extensions.ASOBO_material_ghost_effect == null) return;

        // Each field is checked on its own, so an extension that gives only some values overrides
        // just those, and mat keeps its existing values for the rest.
        if (material.extensions.ASOBO_material_ghost_effect.bias != null)
            mat.GhostBias = material.extensions.ASOBO_material_ghost_effect.bias;
        if (material.extensions.ASOBO_material_ghost_effect.power != null)
            mat.GhostPower = material.extensions.ASOBO_material_ghost_effect.power;
        if (material.extensions.ASOBO_material_ghost_effect.scale != null)
            mat.GhostScale = material.extensions.ASOBO_material_ghost_effect.scale;
    }
}
