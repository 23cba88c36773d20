/*
 * Reduces a 3D model's draw calls by making its parts share textures. MinimizeDrawcalls runs three
 * stages on the same model. Duplicate textures are folded onto one name, and each untextured
 * material gets a generated solid-colour texture. Diffuse textures are then packed into combined
 * sheets by a TextureCombiner, and companion textures other than reflection ones are copied into
 * matching sheets at the same place. The packing fills dictionaries keyed by original texture
 * name, which later steps read to save the sheets, rewrite texture coordinates and rename
 * textures; progress is reported from 0 to 1.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Drawing;
using EvviRex.ObjectModel3D;
using EvviRex.TextureObject;
using EvviRex.TextureWriter;
using EvviRex.Interfaces;
using EvviRex.FSUtils;

namespace EvviRex.ObjectEditor 
{
    /// <summary>
    /// Works on the one model given at construction; the dictionaries below are replaced by
    /// InitObjects on each MinimizeDrawcalls call.
    /// </summary>
    public class DrawcallMinimizer : TransmitProgressMessage
    {
        /// <summary>
        /// The model edited in place; every stage reads and changes its parts, materials and
        /// texture dictionary.
        /// </summary>
        private ObjectModel3D.ObjectModel mObj;
        /// <summary>
        /// Companion texture types found on textured materials, without Reflection; subTexDict gets
        /// one entry per type.
        /// </summary>
        private List<TextureType> subTextures;
        private TextureCombiner textureCombiner;
        /// <summary>
        /// Per companion type, the sheet index returned by the combiner maps to the generated sheet
        /// holding that type's images.
        /// </summary>
        private Dictionary<TextureType, Dictionary<int, TextureImage>> subTexDict;
        /// <summary>
        /// Keyed by original texture name: true when the combiner rotated the image in its sheet,
        /// handed on to the part by UpdateTextureMapping.
        /// </summary>
        private Dictionary<string, bool> rotatedDict;
        /// <summary>
        /// Original texture name to its temporary name "__mcx_temp_&lt;sheet&gt;.&lt;ext&gt;" or
        /// "__mcx_temp_&lt;sheet&gt;_&lt;suffix&gt;.&lt;ext&gt;"; only textures placed in a sheet
        /// appear here, so all others keep their name and mapping.
        /// </summary>
        private Dictionary<string, string> nameDict;
        /// <summary>
        /// UV offset of the image interior in its sheet, already moved past the border.
        /// </summary>
        private Dictionary<string, Vector3d> offsetDict;
        /// <summary>
        /// UV scale of the image interior relative to its sheet, already shrunk to leave out the
        /// border.
        /// </summary>
        private Dictionary<string, Vector3d> scaleDict;
        /// <summary>
        /// Companion texture type to the suffix used in its sheet file names.
        /// </summary>
        private Dictionary<TextureType,string> texSuffix;
        public event ProgressMessage ProgressMessage;

        /// <summary>
        /// Registers this instance with the shared EventDistributor; the finalizer unregisters it.
        /// </summary>
        public DrawcallMinimizer(ObjectModel3D.ObjectModel obj)
        {
            mObj = obj;
            EventDistributor.Instance.RegisterComponent(this);
        }

        ~DrawcallMinimizer()
        {
            EventDistributor.Instance.UnRegisterComponent(this);
        }

        /// <summary>
        /// Sends the overall fraction done with a fixed text; with no subscribers nothing happens.
        /// </summary>
        private void RaiseProgressMessage(double progress)
        {
            if (ProgressMessage != null)
                ProgressMessage(progress, "Minimizing drawcalls");
        }

        /// <summary>
        /// The order is needed: removing duplicates first means a shared image is packed once, and
        /// colour-only materials must carry textures before MergeTextures so they are packed too.
        /// writeTextures only decides whether sheet files go to disk; the sheets are registered
        /// with the model either way. border is the pixel margin added around each packed image.
        /// </summary>
        public void MinimizeDrawcalls(string textureFolder, string baseName,bool writeTextures,TextureFormatWrite textureFormat, TextureSize textureSize, bool repeatingTextures, int border)
        {
            // remove duplicate tectures
            RemoveDuplicateTextures();
            // replace materials with only colours by generated color Textures
            ReplaceColoursByTextures();
            // merge all the textures into one combined texture + subtextures
            MergeTextures(textureFolder,baseName, writeTextures,textureFormat, textureSize, repeatingTextures, border);
            RaiseProgressMessage(1);
        }

        /// <summary>
        /// Handles only materials with exactly one texture; when that name is a key of the model's
        /// duplicate map, the material is pointed at the mapped name and the key's image is dropped
        /// from the model's texture dictionary. Progress covers 0 to 0.25.
        /// </summary>
        private void RemoveDuplicateTextures()
        {
            Dictionary<string, string> dup = mObj.GetDuplicateTextures();

            Int32 a=0;
            foreach (ModelPart part in mObj.ModelPartList)
            {
                // Example: the third of eight parts (a = 2) reports 2 / 8 / 4 = 0.0625.
                RaiseProgressMessage(Convert.ToDouble(a)/Convert.ToDouble(mObj.ModelPartList.Count)/4);
                if (part.Material.HasTextures())
                {
                    List<string> texList = part.Material.GetTextures();
                    if (texList.Count == 1)
                    {
                        String tex = texList[0];

                        if (dup.ContainsKey(tex))
                        {
                            part.Material.ReplaceTexture(tex, dup[tex]);
                            // remove of ObjectModel object 
                            mObj.RemoveTextureDict(tex);
                        }
                    }
                }
                a++;
            }
            mObj.OptimizeSceneGraph();
        }

        /// <summary>
        /// Returns a clone whose diffuse texture is a new 32x32 image filled with the diffuse
        /// colour, registered as "col&lt;n&gt;.bmp" with n the material's position in MaterialList,
        /// so materials at different positions get distinct names.
        /// </summary>
        private Material CreateColorTexture(Material m)
        {
            Material current_mat = m.Clone();
            Int32 number = mObj.MaterialList.IndexOf(m);
            TextureImage c=new TextureImage(32,32,m.DiffuseColor.DrawingColor);
            string texName=string.Format("col{0}.bmp",number);
            current_mat.DiffuseTexture = texName;
            mObj.AddTextureDict(texName,c);
            mObj.CountTexture(texName);
            // A colour with alpha makes the material transparent, using the image's lowest alpha
            // as the level.
            if (c.HasAlphaChannel())
            {
                current_mat.SetDefaultTransparent(c.GetMinimumAlphaValue());
            }
            // White diffuse and ambient with black specular and emissive leave the colour to the
            // texture instead of the material colours.
            current_mat.DiffuseColor = new ObjectModel3D.Color(1, 1, 1);
            current_mat.AmbientColor = new ObjectModel3D.Color(1, 1, 1);
            current_mat.SpecularColor = new ObjectModel3D.Color(0, 0, 0);
            current_mat.EmissiveColor = new ObjectModel3D.Color(0, 0, 0);
            return current_mat;
        }

        /// <summary>
        /// Compares with ==, so each part holding old_mat switches and parts with other materials
        /// are untouched.
        /// </summary>
        private void ReplaceMaterial(Material old_mat,Material new_mat)
        {
            foreach (ModelPart part in mObj.ModelPartList)
            {
                if (part.Material == old_mat)
                    part.Material = new_mat;
            }
        }

        /// <summary>
        /// Resets mapping only on parts holding m, so it must run after those parts were switched
        /// to it.
        /// </summary>
        private void ResetTextureMapping(Material m)
        {
            foreach (ModelPart part in mObj.ModelPartList)
            {
                if (part.Material == m)
                    part.ResetTextureMapping();
            }
        }

        /// <summary>
        /// Progress here starts at 0.25.
        /// </summary>
        private void ReplaceColoursByTextures()
        {
            Int32 a = 0;
            foreach (Material mat in mObj.MaterialList)
            {
                RaiseProgressMessage(0.25+Convert.ToDouble(a) / Convert.ToDouble(mObj.ModelPartList.Count) / 4);
                if (!mat.HasTextures())
                {
                    // The material itself is compared with == in ReplaceMaterial, so parts
                    // holding it or an equal material are switched.
                    Material old_mat = mat;
                    Material new_mat = CreateColorTexture(mat);
                    ReplaceMaterial(old_mat, new_mat);
                    // Runs after ReplaceMaterial, since it finds the parts by new_mat.
                    ResetTextureMapping(new_mat);
                }
                a++;
            }
        }

        /// <summary>
        /// Suffixes come from a default ObjectModel3DSetting, except Reflection, which uses a fixed
        /// word; only these seven types get a suffix.
        /// </summary>
        private static Dictionary<TextureType, string> GetTextureSuffices()
        {
            ObjectModel3DSetting tmpSetting=new ObjectModel3DSetting();
            Dictionary<TextureType, string> texSuffix = new Dictionary<TextureType, string>();
            texSuffix.Add(TextureType.Bump, tmpSetting.BumpTextureSuffix);
            texSuffix.Add(TextureType.Detail, tmpSetting.DetailTextureSuffix);
            texSuffix.Add(TextureType.Night, tmpSetting.NightTextureSuffix);
            texSuffix.Add(TextureType.Fresnel, tmpSetting.FresnelTextureSuffix);
            texSuffix.Add(TextureType.Reflection, "reflection");
            texSuffix.Add(TextureType.Specular, tmpSetting.SpecularTextureSuffix);
            texSuffix.Add(TextureType.Weather, tmpSetting.MetallicTextureSuffix);
            return texSuffix;
        }

        /// <summary>
        /// Replaces all per-run state so a second run starts empty; the combiner packs into sheets
        /// of textureSize.
        /// </summary>
        private void InitObjects(TextureSize textureSize)
        {
            scaleDict = new Dictionary<string, Vector3d>();
            offsetDict = new Dictionary<string, Vector3d>();
            nameDict = new Dictionary<string, string>();
            rotatedDict = new Dictionary<string, bool>();
            subTexDict = new Dictionary<TextureType, Dictionary<int, TextureImage>>();
            textureCombiner = new TextureCombiner(textureSize);
            texSuffix = GetTextureSuffices();
        }

        /// <summary>
        /// Sheets are named "&lt;baseName&gt;_&lt;i&gt;.&lt;ext&gt;" by list position i, companion
        /// sheets "&lt;baseName&gt;_&lt;index&gt;_&lt;suffix&gt;.&lt;ext&gt;"; these equal the
        /// temporary names from InsertInCombinedSheet once RenameTextures swaps "__mcx_temp" for
        /// baseName, as long as the list position matches the index AddTexture returned.
        /// </summary>
        private void SaveCombinedTextures(string textureFolder,string baseName, bool writeTextures,TextureFormatWrite texFormat)
        {
            string tFormat = texFormat.ToString().ToLower();
            // DXT data is saved with the bmp extension; the temporary names follow the same rule.
            if (tFormat == "dxtbmp")
                tFormat = "bmp";
            
            List<TextureImage> imageList = textureCombiner.TextureImages;
            AllTextureWriter textureWriter=new AllTextureWriter();
            
            foreach (TextureImage image in imageList)
            {
                string texPath = string.Format("{0}\\{1}_{2}.{3}", textureFolder,baseName, imageList.IndexOf(image), tFormat);
                if (writeTextures)
                {
                    // Path is set only when the file is written.
                    image.Path = texPath;
                    textureWriter.Write(image, texPath, texFormat);
                }
                // Parses the write format's name as a read format; Enum.Parse throws if
                // TextureFormatRead has no member of that name.
                image.SourceFormat = (TextureFormatRead)Enum.Parse(typeof(TextureFormatRead), texFormat.ToString());
                // Registered under the bare file name whether written or not, so renamed materials
                // can find it.
                mObj.AddTextureDict(Path.GetFileName(texPath), image);
                mObj.CountTexture(Path.GetFileName(texPath));
            }
            
            
            // create subTextures
            foreach (KeyValuePair<TextureType, Dictionary<int, TextureImage>> pair in subTexDict)
            {
                foreach (KeyValuePair<int, TextureImage> texPair in pair.Value)
                {
                    string texPath = string.Format("{0}\\{1}_{2}_{3}.{4}",  textureFolder,baseName, texPair.Key,texSuffix[pair.Key],tFormat);

                    if (writeTextures)
                    {                  
                        textureWriter.Write(texPair.Value, texPath, texFormat);
                    }
                    mObj.AddTextureDict(Path.GetFileName(texPath), texPair.Value);
                    mObj.CountTexture(Path.GetFileName(texPath));
                }
            }
        }

        /// <summary>
        /// Must run before ReplaceTextures, because parts are matched by their original diffuse
        /// name. Coordinates are normalized first, then moved into the image's area of the sheet
        /// with its scale, offset and rotation.
        /// </summary>
        private void UpdateTextureMapping()
        {
            foreach (ModelPart part in mObj.ModelPartList)
            {
                if (part.Material.HasTextures())
                {
                    String tex = part.Material.DiffuseTexture;
                    if (tex != null && nameDict.ContainsKey(tex))
                    {
                        part.NormalizeTextureCoordinates();
                        part.UpdateTextureMapping(scaleDict[tex], offsetDict[tex],
                            rotatedDict[tex]);
                    }
                }
            }
        }

        /// <summary>
        /// For a part whose diffuse texture was packed, every nameDict entry is applied, so its
        /// companion textures switch to their temporary names as well.
        /// </summary>
        private void ReplaceTextures()
        {
            foreach (ModelPart part in mObj.ModelPartList)
            {
                if (part.Material != null && part.Material.HasTextures())
                {
                    string tex = part.Material.DiffuseTexture;
                    if (tex != null && nameDict.ContainsKey(tex))
                    {
                        foreach (KeyValuePair<string, string> pair in nameDict)
                        {
                            part.Material.ReplaceTexture(pair.Key, pair.Value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns "__mcx_temp" into baseName in texture names, giving the file names that
        /// SaveCombinedTextures registered.
        /// </summary>
        private void RenameTextures(string baseName)
        {
            foreach (ModelPart part in mObj.ModelPartList)
            {
                if (part.Material != null && part.Material.HasTextures())
                {
                    if (part.Material.DiffuseTexture != null)
                    {
                        part.Material.ReplaceInTextureName("__mcx_temp", baseName);
                    }
                }
            }
        }

        /// <summary>
        /// img is the diffuse image after repetition, before its border is added. On success the
        /// combiner's placement is stored for the diffuse name and its companion names, and each
        /// companion image gets the same size, orientation and position in its own sheet, so one UV
        /// mapping serves all. When AddTexture returns -1 nothing is stored and the texture keeps
        /// its own file.
        /// </summary>
        private void InsertInCombinedSheet(TextureImage img, string tname, Dictionary<TextureType,string> subTexs,
            TextureFormatWrite texFormat, TextureSize texSize, Point repeat, int border)
        {
            PointF offset;
            PointF scale;
            bool rotated;

            TextureSize imgSize = img.Size;

            // The combiner measures the bordered image, so its scale is shrunk to the interior:
            // width 256 with border 2 gives 256/260, turning a combiner scale of 260/1024 into
            // 0.25.
            Vector3d scalCompensation = new Vector3d((double)imgSize.Width / (imgSize.Width + 2 * border), (double)imgSize.Height / (imgSize.Height + 2 * border), 0);
            // Moves the offset past the border: border 2 on a 1024 sheet adds 2/1024.
            Vector3d offsetCompensation = new Vector3d((double)border / texSize.Width, (double)border / texSize.Height, 0);

            int texIndex = textureCombiner.AddTexture(img.AddBorder(border), repeat, out scale, out offset, out rotated);
            string texExt = texFormat.ToString().ToLower();
            if (texExt == "dxtbmp")
                texExt = "bmp";
            if (texIndex != -1)
            {
                nameDict.Add(tname, string.Format("__mcx_temp_{0}.{1}", texIndex, texExt));
                scaleDict.Add(tname, new Vector3d(scale.X*scalCompensation.x, scale.Y* scalCompensation.y, 0));
                offsetDict.Add(tname, new Vector3d(offset.X+ offsetCompensation.x, offset.Y+ offsetCompensation.y, 0));
                rotatedDict.Add(tname, rotated);
                // also create subtextures image out of the combining
                foreach (KeyValuePair<TextureType,String> texPair in subTexs)
                {
                    string subTexname = texPair.Value;
                    TextureImage subImage = mObj.GetTextureImage(subTexname);
                    // Reflection companions have no subTexDict entry and are skipped, as are names
                    // with no image in the model.
                    if (subImage != null && subTexDict.ContainsKey(texPair.Key))
                    {
                        subImage = subImage.Repeat(repeat.X,repeat.Y);
                        // A companion shared by several diffuse textures keeps the placement of
                        // the first one packed.
                        if (!nameDict.ContainsKey(subTexname))
                        {
                            nameDict.Add(subTexname, string.Format("__mcx_temp_{0}_{1}.{2}", texIndex, texSuffix[texPair.Key], texExt));
                            scaleDict.Add(subTexname, new Vector3d(scale.X* scalCompensation.x, scale.Y* scalCompensation.y, 0));
                            offsetDict.Add(subTexname, new Vector3d(offset.X+ offsetCompensation.x, offset.Y+ offsetCompensation.y, 0));
                            rotatedDict.Add(subTexname, rotated);
                        }

                        // Repeated first, then resized to the repeated diffuse image, so its
                        // pixels line up with the diffuse area.
                        if ((subImage.Size.Width != img.Size.Width) || (subImage.Size.Height != img.Size.Height))
                        {
                            subImage = subImage.Resize(img.Size.Width,img.Size.Height);
                        }

                        // Follows the diffuse image's rotation so both face the same way in their
                        // sheets.
                        if (rotated)
                        {
                            subImage = subImage.Rotate();
                        }

                        // Companion sheets are created on first use, full sheet size and opaque
                        // black.
                        if (!subTexDict[texPair.Key].ContainsKey(texIndex))
                        {
                            subTexDict[texPair.Key].Add(texIndex,
                                new TextureImage(texSize.Width, texSize.Height, System.Drawing.Color.FromArgb(255, 0, 0, 0)));
                        }

                        // Placed at the diffuse image's pixel position inside its border, for example
                        // offset 0.25 on a 1024 sheet with border 2 gives 258.
                        subTexDict[texPair.Key][texIndex].Insert(subImage,
                            new Point((int) (offset.X*texSize.Width) + border,(int)( offset.Y*texSize.Height) + border));
                    }
                }
            }
        }
        
        /// <summary>
        /// Companion sheet slots are prepared before packing. A texture is packed only if
        /// repeatingTextures is true or its repetition is 1 by 1, and it fits the size limit in
        /// GenerateSortedImageList; others keep their own files.
        /// </summary>
        private void CombineTextures(TextureFormatWrite texFormat, TextureSize texSize, Boolean repeatingTextures,int border)
        {
            Dictionary<string, Dictionary<TextureType, string>> combinedTextureList = GetCombinedTextureList();
            Dictionary<string, Point> repeatingTexture = GetTextureRepetition();

            subTextures = GetSubTextureTypes(combinedTextureList);
            List<TextureImage> imageList;
            Dictionary<TextureImage, string> tDict;

            GenerateSortedImageList(combinedTextureList, repeatingTexture, texSize, out imageList, out tDict);
           
            foreach (TextureType texType in subTextures)
            {
                subTexDict.Add(texType, new Dictionary<Int32, TextureImage>());
            }

            foreach (TextureImage image in imageList)
            {
                string texName = tDict[image];
                // Repetition is looked up by diffuse name, which GetTextureRepetition takes from
                // the parts' materials.
                Point point = repeatingTexture[texName];
                // Example: repetition (2,1) is packed only with repeatingTextures true; (1,1) is
                // always tried.
                if (repeatingTextures || (point.X == 1 && point.Y == 1))
                {
                    InsertInCombinedSheet(image, texName, combinedTextureList[texName], texFormat, texSize, repeatingTexture[texName], border);
                }
            }
        }

        /// <summary>
        /// Progress runs from 0.55 to 0.9. Sheets must exist before saving, mapping must be updated
        /// while parts still carry original names, and renaming needs the temporary names set by
        /// ReplaceTextures.
        /// </summary>
        private void MergeTextures(string textureFolder, string baseName,bool writeTextures, TextureFormatWrite textureFormat, TextureSize textureSize, Boolean repeatingTextures, int border)
        {
            RaiseProgressMessage(0.55);
            InitObjects(textureSize);
            RaiseProgressMessage(0.6);
            CombineTextures(textureFormat, textureSize, repeatingTextures,border);
            RaiseProgressMessage(0.65);
            SaveCombinedTextures(textureFolder, baseName,writeTextures, textureFormat);
            RaiseProgressMessage(0.75);
            UpdateTextureMapping(); 
            RaiseProgressMessage(0.8);
            ReplaceTextures();
          
            RaiseProgressMessage(0.9);
            RenameTextures(baseName);
            mObj.OptimizeSceneGraph();
        }

        // get a sorted list of TextureImage starting with the biggest
        private void GenerateSortedImageList(Dictionary<string, Dictionary<TextureType, string>> combinedTextureList,
            Dictionary<string, Point> repeatingTexture, TextureSize texSize, 
            out List<TextureImage> iList, out Dictionary<TextureImage, string> tDict)
        {
            // The list holds repeated images, so their size includes all tiles.
            iList = new List<TextureImage>();
            tDict=new Dictionary<TextureImage, string>();
            int maxSize = Math.Max(texSize.Width, texSize.Height);
            foreach (string texName in combinedTextureList.Keys)
            {
                TextureImage texture = mObj.GetTextureImage(texName);
                if (texture != null)
                {
                    Point p=repeatingTexture[texName];
                    // Strictly smaller than the larger sheet side on both axes: on a 1024 sheet a
                    // 512-wide texture repeated twice (1024) is left out.
                    if (((p.X)*texture.Size.Width < maxSize) && ((p.Y)*texture.Size.Height < maxSize))
                    {
                        TextureImage combinedTexture = texture.Repeat(p.X, p.Y);
                        iList.Add(combinedTexture);
                        // Keyed by the repeated image object, so CombineTextures can find the
                        // texture name again.
                        tDict.Add(combinedTexture, texName);
                    }
                }
            }

            iList.Sort(TextureImage.SizeComparison);
        }

        /// <summary>
        /// Collects each companion type used by any textured material, once, leaving out
        /// Reflection.
        /// </summary>
        private static List<TextureType> GetSubTextureTypes(Dictionary<string, Dictionary<TextureType, string>> combinedTextureList)
        {
            List<TextureType> sTextures =new List<TextureType>();
            
            // check which subTextures are needed
            foreach (Dictionary<TextureType,string> dict in combinedTextureList.Values)
            {
                foreach (TextureType texType in dict.Keys)
                {
                    if (!sTextures.Contains(texType) && texType!=TextureType.Reflection )
                    {
                        sTextures.Add(texType);
                    }
                }
            }
            return sTextures;
        }   

        /// <summary>
        /// Groups companion textures under their diffuse name; for texture types 1 to 13, when
        /// several materials share a diffuse name, the first with a non-empty texture of a type
        /// decides it.
        /// </summary>
        private Dictionary<string, Dictionary<TextureType, string>> GetCombinedTextureList()
        {
            // get from every material with texture all subtextures
            Dictionary<string, Dictionary<TextureType, string>> combTexList = new Dictionary<string, Dictionary<TextureType, string>>();
            foreach (Material mat in mObj.MaterialList)
            {
                if (mat.HasTextures())
                {
                    string tex = mat.DiffuseTexture;
                    if (!combTexList.ContainsKey(tex))
                        combTexList.Add(tex, new Dictionary<TextureType,string>());
                    for (int i=1;i<14;i++)
                    {
                        if (mat.GetTexture((TextureType)i) != string.Empty)
                            if (!combTexList[tex].ContainsKey((TextureType)i))
                                combTexList[tex].Add((TextureType)i, mat.GetTexture((TextureType)i));

                    }
                }
            }
            return combTexList;
        }


        // get the amount of texture repitition of textures
        private Dictionary<string, Point> GetTextureRepetition()
        {
            Dictionary<string, Point> repeatingTexture = new Dictionary<string, Point>();

            foreach (ModelPart part in mObj.ModelPartList)
            {
                if (part.Material.HasTextures())
                {
                    string diffuseTexture = part.Material.DiffuseTexture;
                    if (!repeatingTexture.ContainsKey(diffuseTexture))
                        repeatingTexture.Add(diffuseTexture, part.GetTextureRepetition());
                    else
                    {
                        // a material may be used by several parts that need different repetitions
                        Point p = repeatingTexture[diffuseTexture];
                        Point n = part.GetTextureRepetition();
                        // Example: parts needing (2,1) and (1,3) give (2,3).
                        p.X = Math.Max(p.X, n.X);
                        p.Y = Math.Max(p.Y, n.Y);
                        // Point is a struct, so p is a copy and has to be written back.
                        repeatingTexture[diffuseTexture] = p;
                    }
                }
            }
            return repeatingTexture;
        }
    }
}
