/*
 * Converts a model's textures to a chosen output format, size and naming scheme, writes them to
 * disk, and points the model and the texture cache at the new files. On construction an instance
 * registers with EventDistributor. It then takes one of two requests. A whole-model request copies
 * its settings into fields, and Process runs the optional drawcall minimizer and then
 * ConvertAllTextures. A single-texture request goes straight to ConvertTexture. Both paths set
 * _obj, which ConvertTexture, VerifyUniqueTextureName and WriteTextureXml all read, so an entry
 * point must run first. TextureHelper holds the cache lookup and reference replacement, which
 * TextureMatcher also uses.
 */
using EvviRex.Interfaces.Events;
using System;
using System.IO;
using EvviRex.Object.DataModel;
using EvviRex.Texture.Transform;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Texture.Object;

namespace EvviRex.Object.Processor
{
    public class TextureConverterService : IReceiveConvertTextures, IReceiveConvertSingleTexture
    {
        /// <summary>
        /// The model being processed, replaced by each incoming request. If the request's model is
        /// not an ObjectModel, the 'as' cast leaves this null.
        /// </summary>
        ObjectModel _obj=null;

        private readonly ITextureCache _textureCache;
        private readonly ITextureWriter _textureWriter;
        private bool _prefixWithModelName;
        private string _overwritePrefixName;
        private string _outputPath;
        private bool _overwriteExistingTextures;
        private TextureSizeType _requireTextureSize;
        private TextureFormatWrite _textureFormat;
        /// <summary>
        /// Set in the constructor from TextureSettingsWrapper and overwritten only by whole-model
        /// requests. The single-texture path writes with whatever value is current.
        /// </summary>
        private TextureOrigin _textureOrigin;
        private bool _minimizeAmountTextures;
        private int _borderSize;
        private bool _skipAlpha;
        private CommonTextureSize _textureSize;
        private bool _colorsToVertices;
        private bool _writeMsfsTextureXml;

        public void OnConvertTextures(ConvertTexturesParameters parameters)
        {
            StoreConversionParameters(parameters);
            Process();
        }

        public void OnConvertSingleTexture(ConvertSingleTextureParameters parameters)
        {
            // Only the model is taken from the request here; the output format, size and overwrite
            // settings travel as arguments instead of through the fields.
            _obj = parameters.ObjectModel as ObjectModel;
            ConvertTexture(
                parameters.TextureImage,
                parameters.Width,
                parameters.Height,
                parameters.OutputFolder,
                parameters.TextureFormat,
                parameters.OutputTextureName,
                parameters.OverwriteExistingTexture,
                parameters.OriginalTextureName,
                parameters.WriteMsfsTextureXml
            );
        }

        /// <summary>
        /// Every whole-model setting is copied into a field so Process and ConvertAllTextures can
        /// use them without passing the parameter object around.
        /// </summary>
        private void StoreConversionParameters(ConvertTexturesParameters convertTexturesParameters)
        {
            _obj = convertTexturesParameters.ObjectModel as ObjectModel;
            _outputPath = convertTexturesParameters.OutputPath;
            _prefixWithModelName = convertTexturesParameters.PrefixWithModelName;
            _overwritePrefixName = convertTexturesParameters.OverwritePrefixName;
            _overwriteExistingTextures = convertTexturesParameters.OverwriteExistingTextures;
            _requireTextureSize = convertTexturesParameters.RequireTextureSize;
            _textureFormat = convertTexturesParameters.TextureFormat;
            _textureOrigin = convertTexturesParameters.TextureOrigin;
            _minimizeAmountTextures = convertTexturesParameters.MinimizeAmountTextures;
            _borderSize = convertTexturesParameters.BorderSize;
            _skipAlpha = convertTexturesParameters.SkipAlpha;
            _textureSize = convertTexturesParameters.TextureSize;
            _colorsToVertices = convertTexturesParameters.ColorsToVertices;
            _writeMsfsTextureXml = convertTexturesParameters.WriteMsfsTextureXml;
        }

        private void Process()
        {
            if (_minimizeAmountTextures)
            {
                // Runs before ConvertAllTextures, so the texture list is read only after the
                // minimizer has run.
                var textureSize = new TextureSize(_textureSize);
                var minimizer = new DrawcallMinimizer(_obj, _textureCache, _textureWriter);
                minimizer.MinimizeDrawcalls(_outputPath, _obj.Name, false, _textureFormat, textureSize, true, _borderSize, _skipAlpha, null, _colorsToVertices);
            }

            ConvertAllTextures();
        }

        public TextureConverterService(ITextureCache textureCache, ITextureWriter textureWriter)
        {
            _textureOrigin = TextureSettingsWrapper.TextureOriginWrite;
            _textureCache = textureCache;
            _textureWriter = textureWriter;
            // Registration lets EventDistributor route conversion requests to the two OnConvert
            // methods; the finalizer removes it again.
            EventDistributor.Instance.RegisterComponent(this);
        }

        ~TextureConverterService()
        {
            EventDistributor.Instance.UnRegisterComponent(this);
        }

        private void ConvertAllTextures()
        {
            foreach (var tex in _obj.TextureList)
            {
                var texImage = TextureHelper.GetTextureImage(tex, _obj, _textureCache);
                // Stays 0 by 0 when the cache has no image, and ConvertTexture then skips resizing
                // and writing. It still replaces references and may still write the XML file.
                var newTextureSize = new TextureSize(0, 0);
                if (texImage != null)
                {
                    newTextureSize = new TextureSize(texImage);
                    // Sizes that already meet the requirement are kept. Any other TextureSizeType
                    // value keeps the source size.
                    if (_requireTextureSize == TextureSizeType.PowerOfTwo)
                    {
                        if (!newTextureSize.IsPowerOfTwo())
                            newTextureSize = newTextureSize.GetPreferredPowerOfTwo();
                    }
                    else if (_requireTextureSize == TextureSizeType.MultipleOfFour)
                    {
                        if (!newTextureSize.IsMultipleOfFour())
                            newTextureSize = newTextureSize.GetPreferredMultipleOfFour();
                    }
                }

                string outputTextureName = tex;
                // Prefixing drops any directory part of the texture name. With an empty override,
                // model "house" and texture "sub/wall.bmp", the result is "house_wall.bmp";
                // without prefixing the name is used as stored.
                if (_prefixWithModelName)
                    outputTextureName = (_overwritePrefixName != string.Empty ? _overwritePrefixName : _obj.Name) + "_" + Path.GetFileName(tex);
                // Strips every extension and any directory. For "wall.dds.bmp", the first call
                // gives "wall.dds" and the loop repeats until the name stops changing, leaving
                // "wall".
                if (ObjectProcessorSettings.Default.TextureConverterRemoveDuplicateExtensions)
                {
                    var testPath = Path.GetFileNameWithoutExtension(outputTextureName);
                    while (Path.GetFileNameWithoutExtension(testPath) != testPath)
                        testPath = Path.GetFileNameWithoutExtension(testPath);

                    outputTextureName = testPath;
                }

                // The original name is passed alongside the new one so that references to it can
                // be replaced after writing.
                ConvertTexture(
                    texImage,
                    newTextureSize.Width,
                    newTextureSize.Height,
                    _outputPath,
                    _textureFormat,
                    outputTextureName,
                    _overwriteExistingTextures,
                    tex,
                    _writeMsfsTextureXml);
            }
        }

        /// <summary>
        /// The slot is looked up by the written file name. This works because ConvertTexture
        /// replaces the model's references with that name before calling here.
        /// </summary>
        private void WriteTextureXml(string texturePath)
        {
            // The XML sits beside the texture with ".xml" appended to the full name, so
            // "out/wall.dds" gets "out/wall.dds.xml".
            var xmlFilename = texturePath + ".xml";
            var resourceFilename = Path.GetFileName(texturePath);
            var type = _obj.GetTextureType(resourceFilename);
            switch (type)
            {
                case TextureType.Normal:
                    WriteTextureXml(xmlFilename, "MTL_BITMAP_NORMAL");
                    break;
                case TextureType.MetallicSmoothAo:
                    // Only the two metal/rough/AO slots set ForceNoAlpha.
                    WriteTextureXml(xmlFilename, "MTL_BITMAP_METAL_ROUGH_AO", true);
                    break;
                case TextureType.DetailMetalicRoughAo:
                    WriteTextureXml(xmlFilename, "MTL_BITMAP_DETAIL_METAL_ROUGH_AO", true);
                    break;
                case TextureType.DetailNormal:
                    WriteTextureXml(xmlFilename, "MTL_BITMAP_DETAILNORMAL");
                    break;
                case TextureType.Detail:
                    WriteTextureXml(xmlFilename, "MTL_BITMAP_DETAILDIFFUSE");
                    break;
                case TextureType.Emissive:
                    WriteTextureXml(xmlFilename, "MTL_BITMAP_EMISSIVE");
                    break;
                case TextureType.ExtraOcclusion:
                    WriteTextureXml(xmlFilename, "MTL_BITMAP_OCCLUSION");
                    break;
                case TextureType.WiperMask:
                    WriteTextureXml(xmlFilename, "MTL_BITMAP_WIPERMASK");
                    break;
                case TextureType.ClearCoat:
                    WriteTextureXml(xmlFilename, "MTL_BITMAP_CLEARCOATCOLORROUGHNESS");
                    break;
                case TextureType.ClearCoatNormal:
                    WriteTextureXml(xmlFilename, "MTL_BITMAP_CLEARCOATNORMAL");
                    break;
                case TextureType.AnisotropicDirection:
                    WriteTextureXml(xmlFilename, "MTL_BITMAP_ANISO_DIR_ROUGH");
                    break;
                case TextureType.ScratchesNormal:
                    WriteTextureXml(xmlFilename, "MTL_BITMAP_SCRATCHESNORMAL");
                    break;
                case TextureType.WindshieldDetailNormal:
                    WriteTextureXml(xmlFilename, "MTL_BITMAP_WINDSHIELDDETAILNORMAL");
                    break;
                case TextureType.InsectsAlbedo:
                    WriteTextureXml(xmlFilename, "MTL_BITMAP_WINDSHIELDINSECTS");
                    break;
                case TextureType.InsectsMask:
                    WriteTextureXml(xmlFilename, "MTL_BITMAP_WINDSHIELDINSECTSMASK");
                    break;
                case TextureType.IridescentThickness:
                    WriteTextureXml(xmlFilename, "MTL_BITMAP_IRIDESCENTTHICKNESS");
                    break;
                // Any type not listed, including unknown ones, falls back to the decal slot.
                default:
                    WriteTextureXml(xmlFilename, "MTL_BITMAP_DECAL0");
                    break;
            }
        }

        private static void WriteTextureXml(string filename, string textureType, bool forceNoAlpha = false)
        {
            // The StreamWriter creates or overwrites the file. For a normal map the output is
            // "<BitmapConfiguration><BitmapSlot>MTL_BITMAP_NORMAL</BitmapSlot></BitmapConfiguration>".
            StreamWriter streamWriter = new StreamWriter(filename);
            streamWriter.Write("<BitmapConfiguration><BitmapSlot>" + textureType + "</BitmapSlot>");
            if (forceNoAlpha)
            {
                streamWriter.Write("<ForceNoAlpha>true</ForceNoAlpha>");
            }
            streamWriter.Write("</BitmapConfiguration>");
            // Close flushes the buffered text to the file.
            streamWriter.Close();
        }

        private void ConvertTexture(ITextureImage texImage, int width, int height, string outputPath, TextureFormatWrite outputFormat, string texName, bool overwriteExisting, string orgTexName, bool writeMsfsTextureXml)
        {
            if (texImage != null)
            {
                // The image is resized only when a dimension differs, using a Kaiser filter.
                if (texImage.Width != width || texImage.Height != height)
                    texImage = texImage.Resize(width, height, TextureResizeFilter.KaiserFilter);
            }

            var texturePath = TexturePath.ConstructTexturePath(outputPath, texName, outputFormat);
            // The path is renamed if its file name would clash with another texture already in the
            // model.
            texturePath = VerifyUniqueTextureName(texturePath, orgTexName);

            if(texImage != null)
            {
                texImage.Path = texturePath;
                // The write format's member name is parsed into the read-format enum. Enum.Parse
                // throws ArgumentException if TextureFormatRead has no member with that name.
                texImage.SourceFormat = (TextureFormatRead)Enum.Parse(typeof(TextureFormatRead), outputFormat.ToString());

                // An existing file is kept unless overwriting is requested. The path, model
                // references and cache still switch to the in-memory image either way.
                if (!File.Exists(texturePath) || overwriteExisting)
                    _textureWriter.Write(texImage, texturePath, outputFormat, _textureOrigin);
            }

            // Only the file name, not the full path, goes into the model and cache. This runs even
            // when no image was found.
            TextureHelper.ReplaceTexture(_obj, orgTexName, Path.GetFileName(texturePath), texImage, _textureCache);

            if (writeMsfsTextureXml)
                WriteTextureXml(texturePath);
        }

        /// <summary>
        /// Recursive. Each rename builds the new path from lowercased directory and name parts, so
        /// any renamed path comes back in lower case.
        /// </summary>
        private string VerifyUniqueTextureName(string texturePath, string orgTexName, bool firstPass = true)
        {
            var srcpath = Path.GetDirectoryName(texturePath).ToLower();
            var dstName = Path.GetFileName(texturePath).ToLower();
            var dstNameWithoutExtension = Path.GetFileNameWithoutExtension(texturePath).ToLower();
            var dstExt = Path.GetExtension(texturePath).ToLower();
            var orgExt = Path.GetExtension(orgTexName).ToLower();

            // On the first pass only, the character after the dot of an original extension ending
            // in "af" is appended to the name. For "roof.2af" and "out/roof.dds" the result is
            // "out/roof2.dds". The recursive call passes false so the character is not added
            // twice.
            if (orgExt.EndsWith("af") && firstPass)
            {
                //Check if original extension contains resource number, add it to texture name
                var resourceNumber = orgExt.Substring(1, 1);
                var newPath = Path.Combine(srcpath, dstNameWithoutExtension + resourceNumber + dstExt);
                return VerifyUniqueTextureName(newPath, orgTexName, false);
            }

            var org = orgTexName.ToLower();

            // If the output name matches another texture in the model (case-insensitively, and not
            // the original itself), "a" is appended and the check repeats. "wall.dds" becomes
            // "walla.dds", then "wallaa.dds" if that also clashes.
            foreach (var tex in _obj.TextureList)
            {
                var texture = tex.ToLower();

                //Check if filename is already included in the object path
                //Only needed when we are writing to different folder
                if (texture == dstName && texture != org)
                {
                    var newPath = Path.Combine(srcpath, dstNameWithoutExtension + "a" + dstExt);
                    return VerifyUniqueTextureName(newPath, orgTexName);
                }
            }

            return texturePath;
        }
    }

    public static class TextureHelper
    {
        public static ITextureImage GetTextureImage(string texname, ObjectModel obj, ITextureCache textureCache)
        {
            // Looks the image up by name, relative to the model's file path and active livery.
            return textureCache.GetTextureImage(texname, obj.FilePath, obj.ActiveLivery);
        }

        public static void ReplaceTexture(ObjectModel obj, string fromTex, string toTex, ITextureImage texImage, ITextureCache textureCache)
        {
            //replace texture in object
            foreach (var part in obj.ModelPartList)
            {
                // Parts with no material or no textures are skipped; each of the others has its
                // material's references renamed.
                if (part.Material?.HasTextures() == true)
                    part.Material.ReplaceTexture(fromTex, toTex);
            }

            //Replace texture in cache
            textureCache.RemoveTexture(fromTex);
            // The old name is always removed from the cache, but the new name is added only when
            // an image exists.
            if (texImage != null)
                textureCache.AddTexture(toTex, texImage);
        }
    }
}
