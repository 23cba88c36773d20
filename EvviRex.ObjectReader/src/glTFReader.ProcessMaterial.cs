/*
 * Builds a Material from one dynamically typed glTF material object: it marks the result as PBR,
 * copies the name, sets the material type, applies PBR and attribute settings, and only when an
 * extensions object exists runs a fixed series of extension handlers that each fill the same
 * Material in place.
 */
using EvviRex.Interfaces;
using EvviRex.Utils;
using EvviRex.ObjectModel3D;
using EvviRex.ObjectModel3D.Textures;
using EvviRex.Geometry;

namespace EvviRex.ObjectReader
{
  public partial class glTFReader : ISceneryReader, TransmitEventLogMessage, TransmitProgressMessage
  {
    private Material ProcessMaterial(dynamic material)
    {
      var myMaterial = new Material();
      myMaterial.IsPBRMaterial = true;
      // The name is copied only when present, so an unnamed material keeps the default Name of a
      // new Material.
      if (material.name != null)
        myMaterial.Name = material.name;
      
      myMaterial.MaterialType = DetermineMaterialType(material);
      ProcessMaterialPbr(material, myMaterial);
      ProcessMaterialAttributes(material, myMaterial);
      // When extensions is null, none of the extension handlers run.
      if (material.extensions != null)
      {
        ProcessMaterialDrawOrder(material, myMaterial);
        ProcessMaterialUvOptions(material, myMaterial);
        ProcessMaterialDetailMap(material, myMaterial);
        ProcessMaterialShadowOptions(material, myMaterial);
        ProcessMaterialFresnelFade(material, myMaterial);
        ProcessMaterialGlass(material, myMaterial);
        ProcessMaterialSSS(material, myMaterial);
        ProcessMaterialParallaxWindow(material, myMaterial);
        ProcessMaterialBlendGBuffer(material, myMaterial);
        ProcessMaterialAnisotropic(material, myMaterial);
        ProcessMaterialClearCoat(material, myMaterial);
        ProcessMaterialDayNightSwitch(material, myMaterial);
        ProcessMaterialAlphaModeDither(material, myMaterial);
        ProcessMaterialWindshield(material, myMaterial);
        ProcessMaterialTags(material, myMaterial);
      }
      return myMaterial;
    }
  }
}
