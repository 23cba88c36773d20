/*
 * Puts a material into its default transparent state when an alpha source is found. A final alpha
 * multiplier below 1 takes precedence. For textured materials, the diffuse image's alpha is used,
 * or else the diffuse colour's alpha, or a set value when no image is found. Untextured materials
 * use the diffuse colour's alpha.
 */
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;

namespace EvviRex.Object.Processor;

/// <summary>
/// The material template for transparency.
/// </summary>
public class MaterialTemplateTransparent : MaterialTemplate
{
    /// <inheritdoc />
    public MaterialTemplateTransparent(ITextureCache textureCache) : base("Set Default Transparent")
    {
        _textureCache = textureCache;
    }

    /// <inheritdoc />
    public override void Apply(ObjectModel obj, Material mat)
    {
        var color = mat.DiffuseColor;
        if (mat.SetFinalAlphaRender && mat.AlphaFinalMultiply < 1.0f)
        {
            // The 0–1 multiplier is scaled to the 0–255 range; for example, 0.5 becomes 127.5.
            mat.SetDefaultTransparent(mat.AlphaFinalMultiply * 255.0f);
        }
        else if (mat.HasTextures())
        {
            var image = TextureHelper.GetTextureImage(mat.DiffuseTexture, obj, _textureCache);
            if (image != null && image.HasAlphaChannel())
            {
                // The lowest alpha found in the image decides the transparency.
                mat.SetDefaultTransparent(image.GetMinimumAlphaValue());
            }
            else if ((image != null) && color.a < 1.0)
            {
                // The diffuse colour's alpha is copied into the image's alpha channel before the
                // material is made transparent.
                image.SetChannel(TextureChannel.A, Convert.ToByte(color.A));
                mat.SetDefaultTransparent(color.A);
                color.A = 255;
            }
            else if (image == null)
            {
                // Covers cases where there is no diffuse texture
                mat.SetDefaultTransparent(136);
            }
        }
        else if (mat.DiffuseColor.A < 255)
        {
            mat.SetDefaultTransparent(mat.DiffuseColor.A);
        }
    }

    /// <summary>
    /// The texture cache to use in this post-processing step.
    /// </summary>
    private readonly ITextureCache _textureCache;
}
