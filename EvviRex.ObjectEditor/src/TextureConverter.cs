/*
 * Batch step that writes an object's textures to an output folder in a chosen format and points
 * the model at the new files. Perform can first merge textures through DrawcallMinimizer. Then,
 * when the settings check allows it, ConvertAllTextures picks a target size and name for each
 * texture, and ConvertTexture resizes it, writes it and renames it in the model.
 * VerifyUniqueTextureName keeps a new file name from clashing with another texture of the same
 * model. The conversion methods need mObj and texWriter, which Perform or the one-argument
 * constructor set.
 */
using EvviRex.FSUtils;
using EvviRex.ObjectModel3D;
using EvviRex.TextureObject;
using EvviRex.TextureWriter;
using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms.Design;
using System.IO;
using System.ComponentModel.Design;
namespace EvviRex.ObjectEditor
{
    [System.Serializable()]
    public class TextureConverter : BatchOperator
    {
        #region Private Fields

        /// <summary>
        /// Runtime-only state, excluded from serialization and set by Perform or the constructors.
        /// </summary>
        [NonSerialized]
        private ObjectModel mObj;
        [NonSerialized]
        private AllTextureWriter texWriter;


        #endregion Private Fields

        #region BatchOperator
        public bool AllowMultipleInstances()
        {
            return false;
        }

        public void Perform(ObjectModel obj, Scenery scen)
        {
            mObj = obj;
            texWriter = new AllTextureWriter();
            if (MinimizeAmountTextures)
            {
                // Minimizing runs before conversion, using the common texture size and border
                // width taken from the properties.
                TextureSize common_size = new TextureSize(TextureSize);
                DrawcallMinimizer generator = new DrawcallMinimizer(mObj);
                generator.MinimizeDrawcalls(OutputPath, obj.Name, false, TextureFormat, common_size, true, BorderSize);
            }
            // Conversion runs only when CheckSettingsMessageBox returns false.
            if (!CheckSettingsMessageBox(TextureFormat))
            {
                ConvertAllTextures(OutputPath, PrefixWithModelName, obj.Name, OverwriteExistingTextures, RequirePowerOfTwo, TextureFormat);
            }
        }

        #endregion BatchOperator

        #region Public Properties

        /// <summary>
        /// Prefix texture names with model name
        /// </summary>
        [System.ComponentModel.Description("Prefix texture names with model name")]
        [System.ComponentModel.Browsable(true)]
        public bool PrefixWithModelName { set; get; }

        /// <summary>
        /// Folder to export the textures to
        /// </summary>
        [System.ComponentModel.Description("Folder to export the textures to")]
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Editor(typeof(FolderNameEditor), typeof(UITypeEditor))]
        public string OutputPath { set; get; }

        /// <summary>
        /// Overwrite textures when they already exist
        /// </summary>
        [System.ComponentModel.Description("Overwrite textures when they already exist")]
        [System.ComponentModel.Browsable(true)]
        public bool OverwriteExistingTextures { set; get; }

        /// <summary>
        /// Require the textures to be a power of two in size
        /// </summary>
        [System.ComponentModel.Description("Require the textures to be a power of two in size")]
        [System.ComponentModel.Browsable(true)]
        public bool RequirePowerOfTwo { set; get; }

        /// <summary>
        /// Texture format to convert to
        /// </summary>
        [System.ComponentModel.Description("Texture format to convert to")]
        [System.ComponentModel.Browsable(true)]
        public TextureFormatWrite TextureFormat { set; get; }

        /// <summary>
        /// Minimize the amount of textures in the model
        /// </summary>
        [System.ComponentModel.Description("Minimize the amount of textures in the model")]
        [System.ComponentModel.Browsable(true)]
        public bool MinimizeAmountTextures { set; get; }


        /// <summary>
        /// Border size in pixels that will be added around each texture to prevent visible seams when minimizing textures
        /// </summary>
        [System.ComponentModel.Description("Border size in pixels that will be added around each texture to prevent visible seams when minimizing textures")]
        [System.ComponentModel.Browsable(true)]
        public int BorderSize { set; get; }



        /// <summary>
        /// The texture size to use when minimizing textures
        /// </summary>
        [System.ComponentModel.Description("The texture size to use when minimizing textures")]
        [System.ComponentModel.Browsable(true)]
        public CommonTextureSize TextureSize { set; get; }
        #endregion Public Properties

        #region Public Methods

        public override string ToString()
        {
            return "Convert textures";
        }

        public void Register()
        {
        }

        public TextureConverter()
        {
            // Defaults require power-of-two sizes, use a 512x512 common size and 8-bit-per-channel
            // ARGB output, and build the output folder from the FSX path of FSSetting.
            RequirePowerOfTwo = true;
            TextureSize = CommonTextureSize.npot512x512;
            TextureFormat = TextureFormatWrite.ARGB8_8_8_8;
            FSSetting fsSetting = new FSSetting();
            OutputPath = fsSetting.FSXPath + "\\Addon scenery\\texture";
            texWriter = new AllTextureWriter();

        }

        public TextureConverter(ObjectModel obj)
        {
            // Only the model and writer are set; the properties keep their type defaults, which
            // the conversion methods do not read since they take explicit arguments.
            mObj = obj;
            texWriter = new AllTextureWriter();
        }

        public static bool CheckSettingsMessageBox(TextureFormatWrite format)
        {
            return AllTextureWriter.CheckSettingsMessageBox(format);
        }

        public void ConvertAllTextures(string outputPath, bool prefixTextureNames, string prefixString, bool overwriteExisting, bool requirePowerOfTwo, TextureFormatWrite outputFormat)
        {
            // A texture whose image cannot be loaded keeps a null size but still gets a new name
            // and a model update.
            foreach (string orgTexName in mObj.TextureList)
            {
                TextureImage texImage = mObj.GetTextureImage(orgTexName);
                TextureSize size = null;
                if (texImage != null)
                {
                    size = texImage.Size;
                    // When RequirePowerOfTwo is set, a texture that is not already power-of-two
                    // gets the size GetPreferedPowerOfTwo suggests; otherwise it keeps its own
                    // size.
                    if (requirePowerOfTwo && !texImage.Size.IsSizePowerOfTwo())
                    {
                        size = texImage.Size.GetPreferedPowerOfTwo();
                    }
                }
                string texName = orgTexName;
                if (prefixTextureNames)
                {
                    // Only the file name follows the prefix: prefix "Hangar" and texture
                    // "tex\roof.bmp" give "Hangar_roof.bmp".
                    texName = String.Format("{0}_{1}", prefixString, Path.GetFileName(orgTexName));
                }
                ConvertTexture(texImage, size, outputPath, outputFormat, texName, overwriteExisting, orgTexName);
                
            }
        }

        public void ConvertTexture(TextureImage texImage, TextureSize size, string outputPath, TextureFormatWrite outputFormat, string texName, bool overwriteExisting, string orgTexName)
        {
            //Resize the texture
            if (texImage != null && texImage.Size != size)
            {    
                // Resized only when the target size differs from the current one; a null image
                // skips both the resize and the write.
                texImage = texImage.Resize(size);
            }
            
            string texturePath = TexturePath.ConstructTexturePath(outputPath, texName, outputFormat);
            
            // The name is made unique against the model's other textures before anything is
            // written.
            texturePath = VerifyUniqueTextureName(texturePath, orgTexName);

            //Write the texture (if it does not exist or overwrite is true)
            if (texImage != null)
            {
                texImage.Path = texturePath;
                texImage.SourceFormat = outputFormat;
                // An existing file is kept unless overwriting is allowed; the non-short-circuit |
                // evaluates both sides but gives the same result as ||.
                if (!File.Exists(texturePath) | overwriteExisting)
                {
                    texWriter.Write(texImage, texturePath, outputFormat);
                }
            }

            // The model is pointed at the new file name even when the file was not rewritten or
            // the image is null.
            mObj.UpdateTextures(orgTexName, Path.GetFileName(texturePath), texImage);
        }

        private string VerifyUniqueTextureName(string texturePath, string orgTexName)
        {
            string filename = Path.GetFileName(texturePath);
            foreach (string existingtexName in mObj.TextureList)
            {

                // The match ignores case and skips the texture being converted. On a clash, an "a"
                // is inserted before the extension and the check repeats, so "roof.dds" becomes
                // "roofa.dds", then "roofaa.dds".
                if (existingtexName.ToLower() == filename.ToLower() && existingtexName.ToLower() != orgTexName.ToLower())
                {
                    string newtexPath = Path.GetDirectoryName(texturePath) + "\\" + Path.GetFileNameWithoutExtension(texturePath) + "a" + Path.GetExtension(texturePath);
                    return VerifyUniqueTextureName(newtexPath, orgTexName);
                }
            }
            return texturePath;
        }

       
        #endregion Public Methods
    }
}
