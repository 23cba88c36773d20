using EvviRex.Object.DataModel;

namespace EvviRex.Object.Reader
{
    public partial class GlTfReader : ObjectReader
    {
        #region Helper function

        private void ProcessMaterialAnisotropic(dynamic material, Material mat)
        {
            // With Newtonsoft's dynamic objects a missing property reads as null, so these checks
            // let a material without this extension, or without the texture entry, pass through
            // unchanged. The texture is anisotropicTexture; files from the glTF writer (EvviRex.Object.Writer) name
            // it wetnessAOTexture, which is read when anisotropicTexture is missing.
            dynamic anisotropicTexture = material.extensions.ASOBO_material_anisotropic?.anisotropicTexture
                ?? material.extensions.ASOBO_material_anisotropic?.wetnessAOTexture;
            if (anisotropicTexture != null)
            {
                // The cast turns the dynamic JSON value into the int index that GetTexture takes.
                mat.AnisotropicDirectionTexture = GetTexture((int)anisotropicTexture.index);
            }
        }
        private void ProcessMaterialClearCoat(dynamic material, Material mat)
        {
          if (material.extensions.ASOBO_material_clear_coat != null)
          {
            if (material.extensions.ASOBO_material_clear_coat.dirtTexture != null )
            {
              // The dirt texture's index is cast to int and passed to GetTexture; a missing index
              // member fails that cast at runtime.
              mat.ClearCoatTexture = GetTexture((int)material.extensions.ASOBO_material_clear_coat.dirtTexture.index);
            }
          }
        }
        #endregion

    }
}
