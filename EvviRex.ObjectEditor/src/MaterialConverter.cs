/*
 * Batch operation that converts an object's materials and textures between the formats named in
 * MaterialConvertVersion. Perform stores the object in mObj and chooses one of six conversion
 * methods from the FromVersion and ToVersion pair; any other pair, including two equal versions,
 * changes nothing. Each conversion empties some texture slots and rewrites textures through shared
 * helpers. These helpers gather distinct texture names from mObj.MaterialList, load each image and
 * store the result back under the same name with UpdateTextures. SplitSpecularFromBump also writes
 * new specular images to disk through SaveTexture.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

using EvviRex.ObjectModel3D;
using EvviRex.TextureObject;
using EvviRex.TextureWriter;

namespace EvviRex.ObjectEditor
{
    [Serializable]
    public class MaterialConverter : BatchOperator
    {
        /// <summary>
        /// Object being converted; every helper reads it, so it must be set by Perform or the
        /// constructor taking an ObjectModel before any conversion method is called. It is excluded
        /// from serialization, so only the two version properties are persisted.
        /// </summary>
        [NonSerialized]
        private ObjectModel mObj;

        public bool AllowMultipleInstances()
        {
            return false;
        }

        public void Perform(ObjectModel obj, Scenery scen)
        {
            // mObj is replaced on every call, so one instance can be run over many objects in
            // turn.
            mObj = obj;

            // The pairs are checked one after another, and each match returns as soon as its
            // conversion finishes.
            if (this.FromVersion == MaterialConvertVersion.FSX_P3D
                && this.ToVersion == MaterialConvertVersion.AeroFly)
            {
                this.FS2AeroFly();
                return;
            }

            if (this.FromVersion == MaterialConvertVersion.FSX_P3D
                && this.ToVersion == MaterialConvertVersion.XPlane)
            {
                this.FS2XPlane();
                return;
            }

            if (this.FromVersion == MaterialConvertVersion.AeroFly
                && this.ToVersion == MaterialConvertVersion.FSX_P3D)
            {
                this.AeroFly2FS();
                return;
            }

            if (this.FromVersion == MaterialConvertVersion.XPlane
                && this.ToVersion == MaterialConvertVersion.FSX_P3D)
            {
                this.XPlane2FS();
                return;
            }

            if (this.FromVersion == MaterialConvertVersion.FSX_P3D
                && this.ToVersion == MaterialConvertVersion.MSFS)
            {
                this.FS2MSFS();
                return;
            }

            if (this.FromVersion == MaterialConvertVersion.MSFS
                && this.ToVersion == MaterialConvertVersion.FSX_P3D)
            {
                this.MSFS2FS();
                return;
            }

        }

        /////////////
        // Enums for available version


        public enum MaterialConvertVersion
        {
            /// <summary>
            /// First member, so it has value 0 and is the default for both properties when the
            /// constructor taking an ObjectModel leaves them unset.
            /// </summary>
            FSX_P3D,
            AeroFly,
            XPlane,
            MSFS             // Microsoft Flight Simulator 2020
        }

        /// <summary>
        /// Version to convert from
        /// </summary>
        [Description("Version to convert from")]
        [Browsable(true)]
        public MaterialConvertVersion FromVersion { get; set; }

        /// <summary>
        /// Version to convert to
        /// </summary>
        [Description("Version to convert to")]
        [Browsable(true)]
        public MaterialConvertVersion ToVersion { get; set; }

        /////////////
        // Ctors

        public override string ToString()
        {
            return "Convert materials";
        }

        public void Register()
        {
        }

        public MaterialConverter()
        {
            // The default direction is FSX_P3D to AeroFly.
            this.FromVersion = MaterialConvertVersion.FSX_P3D;
            this.ToVersion = MaterialConvertVersion.AeroFly;
        }

        public MaterialConverter(ObjectModel obj)
        {
            // Both versions stay at FSX_P3D here, a pair Perform does not convert until the
            // properties are changed.
            this.mObj = obj;
        }

        // Handling of double textures
        private void ConvertPBRCombinedTextures(bool inverse)
        {
            // Each name is collected once, so a texture shared by several materials is converted a
            // single time and not once per material.
            List<string> pbrTextures = new List<string>();
            foreach (Material mat in mObj.MaterialList)
            {
                if (mat.MetalSmoothAOTexture != string.Empty)
                {
                    if (!pbrTextures.Contains(mat.MetalSmoothAOTexture))
                    {
                        pbrTextures.Add(mat.MetalSmoothAOTexture);
                    }
                }
            }

            foreach (string pbrTexture in pbrTextures)
            {
                TextureImage tex = mObj.GetTextureImage(pbrTexture);

                // Names whose image cannot be found are skipped.
                if (tex != null)
                {
                    TextureImage temp;
                    // inverse selects the ConvertTextureImageBack direction; the FSX_P3D-to-other
                    // conversions pass true for bumps.
                    if (inverse)
                    {
                        temp = PBRMapCreator.ConvertTextureImageBack(tex);
                    }
                    else
                    {
                        temp = PBRMapCreator.ConvertTextureImage(tex);
                    }
                    // The converted image takes the original's path and source format and replaces
                    // it under the same name.
                    temp.Path = tex.Path;
                    temp.SourceFormat = tex.SourceFormat;
                    mObj.UpdateTextures(pbrTexture, pbrTexture, temp);
                }
            }
        }

        private void ConvertBumpTextures(bool inverse)
        {
            List<string> bumpTextures = new List<string>();
            foreach (Material mat in mObj.MaterialList)
            {
                if (mat.BumpTexture != string.Empty)
                {
                    if (!bumpTextures.Contains(mat.BumpTexture))
                    {
                        bumpTextures.Add(mat.BumpTexture);
                    }
                }
            }

            foreach (string bumpTexture in bumpTextures)
            {
                TextureImage tex = mObj.GetTextureImage(bumpTexture);

                if (tex != null)
                {
                    TextureImage temp;
                    if (inverse)
                    {
                        temp = NormalMapCreator.ConvertTextureImageBack(tex);
                    }
                    else
                    {
                        temp = NormalMapCreator.ConvertTextureImage(tex);
                    }
                    temp.Path = tex.Path;
                    temp.SourceFormat = tex.SourceFormat;
                    // Bump images also keep their DXT compression setting, which the PBR
                    // conversion does not copy.
                    temp.DXTCompression = tex.DXTCompression;
                    mObj.UpdateTextures(bumpTexture, bumpTexture, temp);
                }
            }
        }

        private void RemoveDiffuseTextureReflectionAlpha()
        {
            foreach (Material mat in mObj.MaterialList)
            {
                // Only materials with BlendEnvironmentByInverseDiffuseAlpha set are changed, and
                // the flag itself is left unchanged.
                if (mat.BlendEnvironmentByInverseDiffuseAlpha)
                {
                    TextureImage diffuse = mObj.GetTextureImage(mat.DiffuseTexture);
                    if (diffuse != null)
                    {
                        // Alpha becomes 255 everywhere; doing this again for a diffuse texture
                        // shared by several materials gives the same result.
                        diffuse.SetChannel(TextureChannel.Alpha, 255);
                        mObj.UpdateTextures(mat.DiffuseTexture, mat.DiffuseTexture, diffuse);
                    }
                }
            }
        }

        private string GetBumpTextureName(string diffuseTexture)
        {
            // For wall.dds this returns wall_bump.dds; any directory in the diffuse name is
            // dropped.
            string path = Path.GetFileNameWithoutExtension(diffuseTexture);
            string ext = Path.GetExtension(diffuseTexture);
            return string.Format("{0}_bump{1}", path, ext);
        }
        private string GetSpecularTextureName(string diffuseTexture)
        {
            string path = Path.GetFileNameWithoutExtension(diffuseTexture);
            string ext = Path.GetExtension(diffuseTexture);
            return string.Format("{0}_specular{1}", path, ext);
        }

        private void SplitSpecularFromBump()
        {
            List<string> splitBumps = new List<string>();
            foreach (Material mat in mObj.MaterialList)
            {
                if (mat.BumpTexture.Length > 0)
                {
                    TextureImage bumpTexture = mObj.GetTextureImage(mat.BumpTexture);
                    if (bumpTexture != null && bumpTexture.HasAlphaChannel())
                    {
                        // The specular image is uniformly gray, matches the bump's size and takes
                        // its alpha from the bump.
                        TextureImage specTexture = new TextureImage(bumpTexture.Size.Width, bumpTexture.Size.Height, System.Drawing.Color.Gray);
                        specTexture.SetChannel(TextureChannel.Alpha, bumpTexture.GetChannelBytes(TextureChannel.Alpha));
                        // The name comes from the diffuse texture, so materials that share one
                        // bump but have different diffuse textures each get their own specular
                        // file.
                        mat.SpecularTexture = this.GetSpecularTextureName(mat.DiffuseTexture);
                        specTexture.Path = mat.SpecularTexture;
                        SaveTexture(specTexture, bumpTexture);
                        // Bump alpha is cleared only after all specular copies are saved,
                        // because those copies read it.
                        if (!splitBumps.Contains(mat.BumpTexture))
                        {
                            splitBumps.Add(mat.BumpTexture);
                        }
                    }
                }
            }

            foreach (string bumpName in splitBumps)
            {
                TextureImage bumpTexture = mObj.GetTextureImage(bumpName);
                if (bumpTexture != null)
                {
                    bumpTexture.SetChannel(TextureChannel.Alpha, 0);
                    mObj.UpdateTextures(bumpName, bumpName, bumpTexture);
                }
            }
        }

        private TextureFormatWrite GetFormat(TextureFormatRead sourceFormat)
        {
            // Each read format maps to the write format of the same name; any other value falls
            // back to Bitmap.
            if (sourceFormat == TextureFormatRead.Bitmap)
            {
                return TextureFormatWrite.Bitmap;
            }
            else if (sourceFormat == TextureFormatRead.DDS)
            {
                return TextureFormatWrite.DDS;
            }
            else if (sourceFormat == TextureFormatRead.DSS)
            {
                return TextureFormatWrite.DSS;
            }
            else if (sourceFormat == TextureFormatRead.Jpeg)
            {
                return TextureFormatWrite.Jpeg;
            }
            else if (sourceFormat == TextureFormatRead.Png)
            {
                return TextureFormatWrite.Png;
            }
            else if (sourceFormat == TextureFormatRead.Tiff)
            {
                return TextureFormatWrite.Tiff;
            }
            else if (sourceFormat == TextureFormatRead.TGA)
            {
                return TextureFormatWrite.TGA;
            }
            else
            {
                return TextureFormatWrite.Bitmap;
            }

        }
        private void SaveTexture(TextureImage spec, TextureImage bump)
        {
            // The file goes next to the bump: spec path wall_specular.dds with bump
            // C:\tex\wall_nm.dds gives C:\tex\wall_specular.dds, written in the bump's source
            // format.
            string path = Path.Combine(Path.GetDirectoryName(bump.Path), Path.GetFileName(spec.Path));
            TextureFormatWrite format = this.GetFormat(bump.SourceFormat);
            new AllTextureWriter().Write(spec, path, format);
        }

        private void MergeSpecularIntoBump()
        {
            // Maps each specular name to the bump that receives its alpha; when materials share a
            // specular texture but have different bumps, the last material in the list decides.
            Dictionary<string, string> specToBumpMap = new Dictionary<string, string>();
            foreach (Material mat in mObj.MaterialList)
            {
                if (mat.SpecularTexture.Length > 0)
                {
                    if (!specToBumpMap.ContainsKey(mat.SpecularTexture))
                    {
                        specToBumpMap.Add(mat.SpecularTexture, string.Empty);
                    }
                    if (mat.BumpTexture.Length == 0)
                    {
                        // A material with a specular texture but no bump is given a bump named
                        // after its diffuse texture, for example wall.dds becomes wall_bump.dds.
                        mat.BumpTexture = this.GetBumpTextureName(mat.DiffuseTexture);
                    }
                    specToBumpMap[mat.SpecularTexture] = mat.BumpTexture;
                }
            }

            foreach (KeyValuePair<string, string> kvp in specToBumpMap)
            {
                TextureImage specImage = mObj.GetTextureImage(kvp.Key);
                if (specImage != null)
                {
                    TextureImage bump = mObj.GetTextureImage(kvp.Value);
                    // A bump with no image is created blank at the specular size and registered
                    // before its alpha is filled.
                    if (bump == null)
                    {
                        bump = new TextureImage(specImage.Size.Width, specImage.Size.Height);
                        mObj.AddTextureDict(kvp.Value, bump);
                    }
                    bump.SetChannel(TextureChannel.Alpha, specImage.GetChannelBytes(TextureChannel.Alpha));
                    mObj.UpdateTextures(kvp.Value, kvp.Value, bump);
                }
            }
        }

        /////////////
        // FSX to AeroFly conversion
        public void FS2AeroFly()
        {
            foreach (Material mat in mObj.MaterialList)
            {
                // The Fresnel, environment and detail slots are emptied, but the texture images
                // themselves are not removed.
                mat.FresnelTexture = string.Empty;
                mat.EnvironmentTexture = string.Empty;
                mat.DetailTexture = string.Empty;
            }

            this.RemoveDiffuseTextureReflectionAlpha();
            this.ConvertBumpTextures(true);
        }

        /////////////
        // AeroFly to FSX conversion
        public void AeroFly2FS()
        {
            this.ConvertBumpTextures(false);
        }

        /////////////
        // FSX to X-Plane conversion
        public void FS2XPlane()
        {
            // Remove Fresnel, Environment and detail maps 
            foreach (Material mat in mObj.MaterialList)
            {
                mat.FresnelTexture = string.Empty;
                mat.EnvironmentTexture = string.Empty;
                mat.DetailTexture = string.Empty;
            }

            // Convert diffuse textures with reflection alpha to non-reflection textures with reflection alpha
            this.RemoveDiffuseTextureReflectionAlpha();

            // Convert bump textures
            this.ConvertBumpTextures(true);

            // Merge specular maps in to bump
            this.MergeSpecularIntoBump();
            // Specular slots are cleared only after the merge, because the merge reads them to
            // find each specular image; bumps the merge creates were not passed through
            // ConvertBumpTextures, which ran earlier.
            foreach (Material mat in mObj.MaterialList)
            {
                mat.SpecularTexture = string.Empty;
            }
        }

        /////////////
        // X-Plane to FSX conversion
        public void XPlane2FS()
        {
            // Splitting first lets the specular copies read the bump alpha before
            // ConvertBumpTextures(false) processes the bumps, which by then have zero alpha.
            this.SplitSpecularFromBump();
            this.ConvertBumpTextures(false);
        }

        /////////////
        // FSX to MSFS conversion
        public void FS2MSFS()
        {
            // Remove Fresnel and Environment maps 
            foreach (Material mat in mObj.MaterialList)
            {
                // Unlike FS2AeroFly and FS2XPlane, this conversion keeps DetailTexture.
                mat.FresnelTexture = string.Empty;
                mat.EnvironmentTexture = string.Empty;
            }

            // Convert diffuse textures with reflection alpha to non-reflection textures with reflection alpha
            this.RemoveDiffuseTextureReflectionAlpha();

            // Convert bump textures
            this.ConvertBumpTextures(true);

            // Convert Specular textures
            this.ConvertPBRCombinedTextures(false);
        }

        /////////////
        // MSFS to FSX conversion
        public void MSFS2FS()
        {
            // Convert bump textures
            this.ConvertBumpTextures(false);

            // Convert Specular textures
            this.ConvertPBRCombinedTextures(true);
        }

    }
}
