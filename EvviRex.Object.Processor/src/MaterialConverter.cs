/*
 * Converts a model's materials from one material profile to another. Perform loads both profiles
 * by name from the profile folder. For each textured material it finds the target textures whose
 * content differs between the profiles, rebuilds them channel by channel from the source textures
 * via the texture cache, and replaces them in the model. It then removes texture types the target
 * profile lacks and takes over its texture layout style. ConvertTextureImage applies the same
 * channel mapping to a single image without a material.
 */
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using System.ComponentModel;
using EvviRex.Texture.Object;

namespace EvviRex.Object.Processor
{
    public class MaterialConverter : BatchOperator
    {
        #region variables

        ITextureCache _textureCache;
        string _profileFolder;
        ObjectModel? _objectModel;
        MaterialConverterProfile? _fromProfile;
        MaterialConverterProfile? _toProfile;
        /// <summary>
        /// Textures to replace for the current material, keyed by file name; rebuilt for each
        /// material.
        /// </summary>
        Dictionary<string, ITextureImage>? _texturesToUpdate;

        #endregion

        #region properties
        
        [Description("Material profile to convert from")]
        [Browsable(true)]
        [TypeConverter(typeof (MaterialConverterProfileConverter))]
        public string FromProfile { get; set; }
        
        [Description("Material profile to convert to")]
        [Browsable(true)]
        [TypeConverter(typeof (MaterialConverterProfileConverter))]
        public string ToProfile { get; set; }

        #endregion

        #region constructors & destructors

        /// <summary>
        /// The model can be omitted here, because Perform sets it; GetTextureImage uses it to
        /// resolve texture paths and the livery.
        /// </summary>
        public MaterialConverter(ITextureCache textureCache, ObjectModel? objectModel = null, string profileFolder = "") : 
            base("Convert materials")
        {
            this._textureCache = textureCache;
            this._profileFolder = profileFolder;
            this._objectModel = objectModel;
            this.FromProfile = "FSX/P3D";
            this.ToProfile = "MSFS";
        }

        #endregion

        #region methods

        public ITextureImage ConvertTextureImage(ITextureImage inputTextureImage, TextureType textureType)
        {
            this.LoadProfiles();
            // No material is passed, so the mapping comes from the profiles alone. The output
            // keeps the input size, and every TextureChannel must have an entry in the mapping or
            // the lookup throws.
            MaterialConverterTexture textureInfo = this._toProfile.GetTexture(textureType);
            Dictionary<TextureChannel, MaterialConverterContentInfo> dictionary = this._fromProfile.GetContentInformation(textureInfo, (Material)null);
            TextureImage textureImage = new TextureImage(inputTextureImage.Width, inputTextureImage.Height);
            foreach (TextureChannel key in Enum.GetValues<TextureChannel>())
            {
                TextureChannel? channel = dictionary[key].Channel;
                if (dictionary[key].Type.HasValue)
                {
                    byte[] channelBytes = inputTextureImage.GetChannelBytes(channel.Value);
                    textureImage.SetChannel(key, channelBytes, false);
                    // A channel is inverted when the source and target profiles disagree on its
                    // inversion.
                    if (dictionary[key].Invert != textureInfo.GetChannel(key).Invert)
                        textureImage.InvertChannel(key);
                }
                else
                    textureImage.SetChannel(key, dictionary[key].FixedValue);
            }
            return (ITextureImage)textureImage;
        }

        private void DetermineTexturesToUpdate(Material material)
        {
            this._texturesToUpdate = new Dictionary<string, ITextureImage>();
            foreach (TextureType texturetype in this._toProfile.GetTextureTypes())
            {
                string texture = material.GetTexture(texturetype);
                // A texture is skipped if its name is already queued or if both profiles define
                // the same content for this texture type.
                if (!this._texturesToUpdate.ContainsKey(texture) && !this._fromProfile.TextureContentIsTheSame(this._toProfile, texturetype, material))
                {
                    ITextureImage textureImage = this.GetTextureImage(texturetype, material);
                    if (textureImage != null)
                    {
                        // When the material has no texture for this type, a name is made from the
                        // diffuse texture and written to the material.
                        if (texture == "")
                        {
                            texture = MaterialConverter.DetermineTextureName(texturetype, material.DiffuseTexture);
                            material.SetTexture(texturetype, texture);
                        }
                        this._texturesToUpdate.Add(texture, textureImage);
                    }
                }
            }
        }

        private TextureImage? GetTextureImage(TextureType textureType, Material material)
        {
            // Builds one target texture by combining channels from possibly different source
            // textures. Returns null when no channel has useful source data.
            MaterialConverterTexture targetTexture = this._toProfile.GetTexture(textureType);
            Dictionary<TextureChannel, MaterialConverterContentInfo> contentInfo = this._fromProfile.GetContentInformation(targetTexture, material);
            Dictionary<TextureChannel, ITextureImage> sourceImages = new Dictionary<TextureChannel, ITextureImage>();
            Dictionary<TextureChannel, TextureSize> sourceSizes = new Dictionary<TextureChannel, TextureSize>();
            foreach (TextureChannel targetChannel in Enum.GetValues<TextureChannel>())
            {
                TextureType? type = contentInfo[targetChannel].Type;
                if (type.HasValue && material.HasTexture(type.Value))
                {
                    string texture = material.GetTexture(type.Value);
                    ITextureImage textureImage = this._textureCache.GetTextureImage(texture, this._objectModel!.FilePath, this._objectModel.ActiveLivery);
                    if (textureImage != null)
                    {
                        byte[] channelBytes = textureImage.GetChannelBytes(contentInfo[targetChannel].Channel.Value);
                        byte min = channelBytes.Min<byte>();
                        byte max = channelBytes.Max<byte>();
                        // A source channel is kept unless all its bytes are equal to the target's
                        // fallback value; for a fallback of 255, an all-255 channel is dropped and
                        // gets the fixed value.
                        if (min != max || min != targetTexture.GetChannel(targetChannel).FallbackValue)
                        {
                            sourceSizes.Add(targetChannel, new TextureSize(textureImage.Width, textureImage.Height));
                            sourceImages.Add(targetChannel, textureImage);
                        }
                    }
                }
            }
            int width = 0;
            int height = 0;
            foreach (TextureSize textureSize in sourceSizes.Values)
            {
                // The output size is the largest width and largest height among the kept sources,
                // taken separately: sources of 512x1024 and 1024x512 give 1024x1024.
                width = Math.Max(width, textureSize.Width);
                height = Math.Max(height, textureSize.Height);
            }
            if (width == 0 || height == 0)
                return null;
            TextureImage combined = new TextureImage(width, height);
            foreach (TextureChannel targetChannel in Enum.GetValues<TextureChannel>())
            {
                TextureChannel? channel = contentInfo[targetChannel].Channel;
                if (sourceSizes.ContainsKey(targetChannel))
                {
                    ITextureImage textureImage = sourceImages[targetChannel];
                    if (textureImage.Width != width || textureImage.Height != height)
                        textureImage = textureImage.Resize(width, height, 0);
                    if (contentInfo[targetChannel].Invert != targetTexture.GetChannel(targetChannel).Invert)
                        textureImage.InvertChannel(channel.Value);
                    byte[] channelBytes = textureImage.GetChannelBytes(channel.Value);
                    combined.SetChannel(targetChannel, channelBytes, false);
                }
                else
                    combined.SetChannel(targetChannel, contentInfo[targetChannel].FixedValue);
            }
            return combined;
        }

        public override void Perform(ObjectModel objectModel, Scenery scenery)
        {
            this._objectModel = objectModel;
            this.LoadProfiles();
            this.ConvertMaterials();
            this.RemoveUnsupportedTextures();
            // The model's layout style is set after the materials are converted and unsupported
            // textures removed.
            this._objectModel.TextureLayoutStyle = this._toProfile!.TextureLayoutStyle;
        }

        private void LoadProfiles()
        {
            // Profiles are read from the folder again on every call, so changes to FromProfile or
            // ToProfile take effect on the next run.
            this._fromProfile = this.GetProfile(this.FromProfile);
            this._toProfile = this.GetProfile(this.ToProfile);
        }

        /// <summary>
        /// Returns null when no profile in the folder has the given name.
        /// </summary>
        private MaterialConverterProfile? GetProfile(string profileName) => MaterialConverterProfile.GetProfiles(this._profileFolder).FirstOrDefault(p => p.Name == profileName);

        private void ConvertMaterials()
        {
            // Only materials that have at least one texture are converted.
            IEnumerable<Material> source = this._objectModel!.MaterialList.Where<Material>(mat => mat.HasTextures());
            foreach (Material material in source)
            {
                this.DetermineTexturesToUpdate(material);
                material.IsPbrMaterial = this._toProfile.IsPbrMaterial;
                if (this._fromProfile.TexturedMaterialWhiteColor)
                    material.DiffuseColor = new Color(1.0, 1.0, 1.0, 1.0);
                foreach (KeyValuePair<string, ITextureImage> localStorageTexture in this._texturesToUpdate!)
                    TextureHelper.ReplaceTexture(_objectModel, localStorageTexture.Key, localStorageTexture.Key, localStorageTexture.Value, _textureCache);
            }
        }

        private void RemoveUnsupportedTextures()
        {
            // Texture types used in the model that the target profile does not know are removed
            // from the model.
            foreach (TextureType usedTextureType in this._objectModel!.GetUsedTextureTypes())
            {
                if (!this._toProfile!.ContainsTextureType(usedTextureType))
                    this._objectModel.RemoveTextureType(usedTextureType);
            }
        }

        private static string DetermineTextureName(TextureType textureType, string diffuseTexture)
        {
            string nameWithoutExtension = Path.GetFileNameWithoutExtension(diffuseTexture);
            string extension = Path.GetExtension(diffuseTexture);
            string textureSuffix = MaterialConverter.GetTextureSuffix(textureType);
            // With a diffuse texture "wall.png" and a suffix setting of "spec", this returns
            // "wall_spec.png".
            return nameWithoutExtension + "_" + textureSuffix + extension;
        }

        private static string GetTextureSuffix(TextureType textureType)
        {
            string textureSuffix;
            switch (textureType)
            {
                case TextureType.Specular:
                    textureSuffix = ObjectProcessorSettings.Default.SpecularTextureSuffix;
                    break;
                case TextureType.Detail:
                    textureSuffix = ObjectProcessorSettings.Default.DetailTextureSuffix;
                    break;
                case TextureType.Normal:
                    textureSuffix = ObjectProcessorSettings.Default.BumpTextureSuffix;
                    break;
                case TextureType.Fresnel:
                    textureSuffix = ObjectProcessorSettings.Default.FresnelTextureSuffix;
                    break;
                case TextureType.MetallicSmoothAo:
                    textureSuffix = ObjectProcessorSettings.Default.MetallicTextureSuffix;
                    break;
                case TextureType.Emissive:
                    textureSuffix = ObjectProcessorSettings.Default.NightTextureSuffix;
                    break;
                // Texture types with no suffix setting, such as any not listed above, throw here.
                default:
                    throw new NotSupportedException($"Texture type {textureType} not supported in GetTextureSuffix.");
            }
            return textureSuffix;
        }

        #endregion
    }
}
