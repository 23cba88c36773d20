/*
 * For each part whose specular and diffuse textures are the same non-empty file, and whose diffuse
 * alpha is below 1, the diffuse alpha is moved into a final-alpha multiplier. Parts where
 * IsVcTexture holds are skipped.
 */
using EvviRex.Object.DataModel;
using EvviRex.Object.DataModel.Interfaces;

namespace EvviRex.Object.Processor;

public class SetMaterialFinalAlpha : IObjectProcessor
{
  public void Perform(ObjectModel objectModel)
  {
    foreach (ModelPart part in objectModel.ModelPartList)
    {
      Material material = part.Material;
      if (!string.IsNullOrEmpty(material.SpecularTexture) &&
          material.SpecularTexture == material.DiffuseTexture &&
          material.DiffuseColor.a < 1 &&
          !material.IsVcTexture())
      {
        material.SetFinalAlphaRender = true;
        // For example, a diffuse alpha of 0.4 becomes a multiplier of 0.4 and an opaque diffuse
        // colour.
        material.AlphaFinalMultiply = material.DiffuseColor.a;
        material.DiffuseColor.a = 1;
      }
    }
  }
}
