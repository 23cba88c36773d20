/*
 * Converts one parsed glTF material, read through dynamic member access, into a Material. It first
 * sets the name, the material type, the base PBR values and the attributes. It then runs the
 * extension handlers, but only when the source has an extensions object. Every handler receives
 * the same result instance in the order listed.
 */
using System;
using EvviRex.Object.DataModel;

namespace EvviRex.Object.Reader;

public partial class GlTfReader : ObjectReader
{
    private Material ProcessMaterial(dynamic material)
    {
        // These defaults are set before any handler runs, and IsPbrMaterial is true whatever the
        // input holds.
        var result = new Material
        {
            IsPbrMaterial = true,
            DayNightSwitch = false
        };
        // A null name leaves Name at its default value.
        if (material.name != null) result.Name = material.name;
        result.MaterialType = DetermineMaterialType(material);
        ProcessMaterialPbr(material, result);
        ProcessMaterialAttributes(material, result);
        // Without an extensions object none of these handlers run, so the result keeps only the
        // core values set above.
        if (material.extensions != null)
        {
            ProcessMaterialDrawOrder(material, result);
            ProcessMaterialDisableMotionBlur(material, result);
            ProcessMaterialUvOptions(material, result);
            ProcessMaterialDetailMap(material, result);
            ProcessMaterialShadowOptions(material, result);
            ProcessMaterialFresnelFade(material, result);
            ProcessMaterialGlass(material, result);
            ProcessMaterialGlassV2(material, result);
            ProcessMaterialSss(material, result);
            ProcessMaterialParallaxWindow(material, result);
            ProcessMaterialBlendGBuffer(material, result);
            ProcessMaterialAnisotropic(material, result);
            ProcessMaterialAnisotropicV2(material, result);
            ProcessMaterialClearCoat(material, result);
            ProcessMaterialClearCoatV2(material, result);
            ProcessMaterialDayNightSwitch(material, result);
            ProcessMaterialAlphaModeDither(material, result);
            ProcessMaterialWindshield(material, result);
            ProcessMaterialWindshieldV3(material, result);
            ProcessMaterialIridescent(material, result);
            ProcessMaterialPearl(material, result);
            ProcessMaterialRain(material, result);
            ProcessMaterialGhost(material, result);
            ProcessMaterialSail(material, result);
            ProcessMaterialGeometryDecal(material, result);
            ProcessExtraOcclusion(material, result);
            ProcessMaterialTags(material, result);
        }

        return result;
    }
}
