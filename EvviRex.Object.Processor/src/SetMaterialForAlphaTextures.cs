/*
 * Decides for each model part whether its material becomes transparent, and by how much. The
 * decision draws on the final-alpha multiplier, the diffuse texture's alpha inside the part's
 * area, or the diffuse colour alpha. For textured parts, it renders a mask of the part at the
 * texture's size, tinted by the diffuse alpha. The texture's alpha is then classified within that
 * mask. Textures come from the injected cache, which also receives any rewritten alpha channel.
 */
using EvviRex.Interfaces.Events;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Object.DataModel.Interfaces;
using Color = System.Drawing.Color;

namespace EvviRex.Object.Processor;

public class SetMaterialForAlphaTextures : IObjectProcessor, ITransmitProgressMessage
{
  public event ProgressMessage? ProgressMessage;
  
  public SetMaterialForAlphaTextures(ITextureCache textureCache)
  {
    _textureCache = textureCache;
    EventDistributor.Instance.RegisterComponent(this);
  }
  ~SetMaterialForAlphaTextures()
  {
    EventDistributor.Instance.UnRegisterComponent(this);
  }

  private void RaiseProgressMessage(double progress)
  {
    ProgressMessage?.Invoke(progress, "Set material for alpha textures");
  }
  public void Perform(ObjectModel objectModel)
  {
    UnwrapTextureCreator unwrapCreator = new();
    int n = objectModel.ModelPartList.Count;
    int modelPartCount = 0;
    foreach (ModelPart modelPart in objectModel.ModelPartList)
    {
      RaiseProgressMessage(Convert.ToDouble(modelPartCount)/n);
      modelPartCount++;
      Material material = modelPart.Material;
      EvviRex.Object.DataModel.Color diffuseColor = material.DiffuseColor;
      // Parts already given a final-alpha multiplier use it scaled to 0–255, e.g. 0.5 gives 127.5,
      // and skip all texture checks.
      if (material.SetFinalAlphaRender && material.AlphaFinalMultiply < 1)
      {
        material.SetDefaultTransparent(material.AlphaFinalMultiply * 255.0);
        continue;
      }

      if (material.DiffuseTexture != string.Empty)
      {
        ITextureImage? diffuseTexture =
                    TextureHelper.GetTextureImage(material.DiffuseTexture, objectModel, _textureCache);
        // If the texture can't be obtained, the part is left unchanged.
        if (diffuseTexture == null) continue;
                
        // Grey tint built from the diffuse alpha byte, e.g. alpha 128 gives mid grey in every
        // colour channel.
        Color multColor = Color.FromArgb(255, diffuseColor.A, diffuseColor.A, diffuseColor.A);
        unwrapCreator.MaskMode(multColor);
        // Make the mask image the same size as the original texture
        unwrapCreator.Width = diffuseTexture.Width;
        unwrapCreator.Height = diffuseTexture.Height;
        ITextureImage mask = unwrapCreator.Create(modelPart);
        AlphaType atype = diffuseTexture.GetAlphaChannelType(mask);
        const int maxAlpha = 255;
        // An all-white alpha channel means opaque, black or black-and-white means 0, and a
        // gradient uses the lowest alpha found under the mask.
        int alpha = atype switch
        {
          AlphaType.White => maxAlpha,
          AlphaType.Black => 0,
          AlphaType.BlackWhite => 0,
          AlphaType.Gradient => diffuseTexture.GetMinimumAlphaValue(mask),
          _ => maxAlpha,
        };

        // Transparency from the texture is applied only when the specular texture is a different
        // file from the diffuse one.
        if (alpha < maxAlpha && material.SpecularTexture != material.DiffuseTexture)
        {
          material.SetDefaultTransparent(alpha);
        }
        else if (diffuseColor.a < 1)
        {
          // We have to create a texture for the mixture of vertex color alpha and texture alpha
          byte[] textureChannelBytes = mask.GetChannelBytes(TextureChannel.R);
          // The mask's red channel carries the grey tint; it becomes the texture's alpha, and the
          // same bytes are registered in the cache under the texture name.
          diffuseTexture.SetChannel(TextureChannel.A, textureChannelBytes, true);
          _textureCache.AddAlphaOverwrite(material.DiffuseTexture, textureChannelBytes);
          material.SetDefaultTransparent(diffuseColor.A);
          // The diffuse alpha now lives in the texture and the material's transparency, so the
          // colour is made opaque.
          diffuseColor.A = 255;
        }
      }
      else
      {
        if (diffuseColor.a < 1)
        {
          // This passes the byte value A, as the textured branch above does.
          material.SetDefaultTransparent(diffuseColor.A);
        }
      }
    }
  }
  
  private readonly ITextureCache _textureCache;
}
