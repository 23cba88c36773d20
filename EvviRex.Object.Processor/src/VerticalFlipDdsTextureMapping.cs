namespace EvviRex.Object.Processor
{
  using EvviRex.Interfaces.Interfaces;
  using EvviRex.Object.DataModel;
  using EvviRex.Object.DataModel.Interfaces;

  /// <summary>
  /// An object processor that flips V-coordinates for meshes that have DDS diffuse textures.
  /// </summary>
  public class VerticalFlipDdsTextureMapping : IObjectProcessor
  {
    /// <summary>
    /// The texture cache reference.
    /// </summary>
    private ITextureCache textureCache;

    /// <summary>
    /// Initializes a new instance of the <see cref="VerticalFlipDdsTextureMapping"/> class.
    /// </summary>
    /// <param name="textureCache">The texture cache instance to use.</param>
    public VerticalFlipDdsTextureMapping(ITextureCache textureCache)
    {
      this.textureCache = textureCache;
    }

    /// <summary>
    /// Performs mesh texture mapping vertical flips for meshes with DDS textures.
    /// </summary>
    /// <param name="objectModel">
    /// The input ObjectModel.
    /// </param>
    public void Perform(ObjectModel objectModel)
    {
      foreach (ModelPart part in objectModel.ModelPartList)
      {
        // The flag is on the model, not on the part, so when it is false the method returns on the
        // first part and nothing is flipped.
        if (!objectModel.PerformDdsVerticalFlip)
        {
          return;
        }

        foreach (string path in part.Material.GetTextures())
        {
          ITextureImage image = this.textureCache.GetTextureImage(path, objectModel.FilePath, objectModel.ActiveLivery);
          // One DDS texture is enough to flip the part once; the break stops a second texture from
          // flipping it back.
          if (image != null && image.SourceFormat == TextureFormatRead.DDS)
          {
            ((MeshPart)part).FlipUv();
            break;
          }
        }
      }
    }
  }
}
