/*
 * Bakes each textured material's diffuse color into a copy of its diffuse texture. The result goes
 * into the texture cache under a generated name, the material points to it, and the material's
 * color is reset to white.
 */
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;

namespace EvviRex.Object.Processor
{
    public class BurnMaterialColorIntoTexture
    {
        private readonly ITextureCache _textureCache;

        public BurnMaterialColorIntoTexture(ITextureCache textureCache)
        {
            _textureCache = textureCache;
        }

        public void Perform(ObjectModel obj)
        {
            // Counts only burned materials, so names stay consecutive: an object named "car" with
            // two burned materials gives car_tex_0.bmp and car_tex_1.bmp.
            var textureIndex = 0;
            foreach (var material in obj.MaterialList)
            {
                if (!material.HasTextures())
                {
                    continue;
                }
                var textureImage = TextureHelper.GetTextureImage(material.DiffuseTexture, obj, _textureCache);
                if (textureImage == null)
                {
                    continue;
                }
                var color = material.DiffuseColor;
                var burnedImage = textureImage.MultiplyColor(color.r, color.g, color.b, color.a);
                var filename = $"{obj.Name}_tex_{textureIndex}.bmp";
                textureIndex++;
                material.DiffuseTexture = filename;
                // White keeps the burned color from being applied a second time through the
                // material.
                material.DiffuseColor = new Color(1, 1, 1);
                _textureCache.AddTexture(filename, burnedImage, 1);
            }
        }
    }
}
