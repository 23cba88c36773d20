/*
 * Reduces a model's draw calls by making materials share texture sheets. MinimizeDrawcalls acts
 * only when the model has more than one material. It first points parts at one copy of duplicated
 * textures. It then either moves material colours into vertex colours or gives each untextured
 * material a small texture of its diffuse colour. Finally it packs diffuse textures into combined
 * sheets, records each original name's placement in _attributeDict, builds matching companion
 * sheets in _subTexDict, caches all sheets, remaps texture coordinates and renames textures to the
 * final file names.
 */
using EvviRex.Geometry;
using EvviRex.Interfaces.Events;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Texture.Object;
using System.Drawing;
using Color = EvviRex.Object.DataModel.Color;

namespace EvviRex.Object.Processor;

public class DrawcallMinimizer : ITransmitProgressMessage
{
    private readonly ObjectModel            _obj;
    private readonly ITextureCache          _textureCache;
    private readonly ITextureWriter         _textureWriter;
    /// <summary>
    /// Companion texture types found across all packed materials, without Environment; each gets
    /// its own entry in _subTexDict.
    /// </summary>
    private List<TextureType>               _subTextures;
    private TextureCombiner                 _textureCombiner;
    /// <summary>
    /// Per companion type, maps a sheet index returned by the combiner to the companion sheet built
    /// at the same positions as that diffuse sheet.
    /// </summary>
    private Dictionary<TextureType, Dictionary<int, TextureImage>> _subTexDict;
    /// <summary>
    /// Maps an original texture name, diffuse or companion, to its placement; a diffuse name
    /// missing here was not packed, and later steps leave its parts unchanged.
    /// </summary>
    private Dictionary<string, TextureAttributes> _attributeDict;
    /// <summary>
    /// Suffix per companion type, used in both temporary names and final companion sheet file
    /// names.
    /// </summary>
    private Dictionary<TextureType, string> _texSuffix;

    /// <summary>
    /// Placement of one texture: Name is the temporary sheet name, Scale and Offset are in sheet UV
    /// units, and Rotated is true when the combiner turned the image.
    /// </summary>
    private struct TextureAttributes
    {
        public string   Name;
        public Vector3D Offset;
        public Vector3D Scale;
        public bool     Rotated;
    }
    public event ProgressMessage ProgressMessage;
    public DrawcallMinimizer(ObjectModel obj, ITextureCache textureCache, ITextureWriter textureWriter)
    {
        _obj          = obj;
        _textureCache = textureCache;
        _textureWriter = textureWriter;

        // Registers with the shared EventDistributor; the finalizer unregisters, so registration
        // lasts until the instance is collected.
        EventDistributor.Instance.RegisterComponent(this);
    }

    ~DrawcallMinimizer()
    {
        EventDistributor.Instance.UnRegisterComponent(this);
    }

    private void RaiseProgressMessage(double progress)
    {
        ProgressMessage?.Invoke(progress, "Minimizing drawcalls");
    }

    /// <summary>
    /// textureSize is the sheet size, border the pixel padding added around each packed image,
    /// repeatingTextures allows packing textures whose coordinates repeat, and skipAlpha and
    /// skipTextures exclude images with alpha or textures by name.
    /// </summary>
    public void MinimizeDrawcalls(string            textureFolder,
                                  string            baseName,
                                  bool              writeTextures,
                                  TextureFormatWrite textureFormat,
                                  TextureSize       textureSize,
                                  bool              repeatingTextures,
                                  int               border,
                                  bool              skipAlpha,
                                  List<string>      skipTextures,
                                  bool              colorToVertex)
    {
        // With one material or none there is nothing to merge, so only the final progress value is
        // raised.
        if (_obj.MaterialList.Count > 1)
        {
            RemoveDuplicateTextures();
            if (colorToVertex)
            {
                // Untextured materials stay untextured on this path, so GetCombinedTextureList
                // leaves them out of packing.
                ColorsToVertices();
            }
            else
            {
                ReplaceColoursByTextures();
            }

            MergeTextures(textureFolder, baseName, writeTextures, textureFormat, textureSize, repeatingTextures,
                          border, skipAlpha, skipTextures);
        }
        
        // Raised on both paths so listeners always see completion.
        RaiseProgressMessage(1.0);
    }
    
    /// <summary>
    /// The cache's map goes from duplicate name to kept name. Only parts whose material has exactly
    /// one texture change, material names are cleared on both sides, and progress covers 0 to 0.25.
    /// </summary>
    private void RemoveDuplicateTextures()
    {
        Dictionary<string, string> dupList = _textureCache.GetDuplicateTextures();
        int i = 0;
        foreach (ModelPart p in _obj.ModelPartList)
        {
            // Example: part 4 of 10 reports 4 / 10 / 4 = 0.1.
            RaiseProgressMessage(Convert.ToDouble(i) / Convert.ToDouble(_obj.ModelPartList.Count) / 4);
            if (p.Material.HasTextures())
            {
                List<string> textures = p.Material.GetTextures();
                if (textures.Count == 1)
                {
                    string t = textures[0];
                    if (dupList.TryGetValue(t, out string str))
                    {
                        p.Material.ReplaceTexture(t, str);
                        p.Material.ClearName();
                        // Later parts using the same duplicate still find it in dupList, so
                        // removing it from the cache here does not stop their swap.
                        _textureCache.RemoveTexture(t);
                    }
                    else if (dupList.ContainsValue(t))
                    {
                        p.Material.ClearName();
                    }
                }
            }

            i++;
        }

        _obj.OptimizeSceneGraph();
    }

    /// <summary>
    /// Returns a clone of m whose diffuse texture is a new 32x32 image of m's diffuse colour. The
    /// image is named after m's position in MaterialList, so each material gets a distinct name,
    /// and is added to the cache.
    /// </summary>
    private Material CreateColorTexture(Material m)
    {
        Material clone = m.Clone();
        int index = _obj.MaterialList.IndexOf(m);
        TextureImage colImg = new TextureImage(32, 32, m.DiffuseColor.DrawingColor);
        string texName = $"col{index}.bmp";
        clone.DiffuseTexture = texName;
        _textureCache.AddTexture(texName, colImg);
        // A translucent diffuse colour yields an image with alpha, so the clone becomes
        // transparent at the image's lowest alpha value.
        if (colImg.HasAlphaChannel())
            clone.SetDefaultTransparent(colImg.GetMinimumAlphaValue());
        // Diffuse and ambient are set to white, leaving the colour to the texture.
        clone.DiffuseColor = new Color(1, 1, 1);
        clone.AmbientColor = new Color(1, 1, 1);
        return clone;
    }

    /// <summary>
    /// Every part using this material must be a MeshPart, otherwise Cast throws
    /// InvalidCastException.
    /// </summary>
    private void ResetTextureMapping(Material material)
    {
        foreach (MeshPart part in _obj.ModelPartList.Where(p => p.Material == material).Cast<MeshPart>())
        {
            part.ResetTextureMapping();
        }
    }

    private void ColorsToVertices()
    {
        foreach (ModelPart p in _obj.ModelPartList)
        {
            p.MaterialColorToVertexColor();
        }
    }
    
    /// <summary>
    /// Progress covers 0.25 to 0.5.
    /// </summary>
    private void ReplaceColoursByTextures()
    {
        int i = 0;
        foreach (Material m in _obj.MaterialList)
        {
            RaiseProgressMessage(0.25 + Convert.ToDouble(i) / Convert.ToDouble(_obj.MaterialList.Count) / 4);
            if (m.HasTextures() == false)
            {
                // create colored texture
                Material original = m.Clone();
                // The untouched clone is passed as the old material to UpdateMaterial; the parts
                // then get their texture coordinates reset for the new texture.
                Material material = CreateColorTexture(m);
                // update material
                _obj.UpdateMaterial(original, material);
                // reset texture coordinates
                ResetTextureMapping(material);
            }
            i++;
        }
    }

    /// <summary>
    /// Explicit suffixes come from settings; TryAdd fills the other types with their lowercased
    /// enum name without overwriting those entries.
    /// </summary>
    private void FillTextureSuffices()
    {
        _texSuffix = new Dictionary<TextureType, string>
                     {
                         { TextureType.Normal,     ObjectProcessorSettings.Default.BumpTextureSuffix    },
                         { TextureType.Detail,   ObjectProcessorSettings.Default.DetailTextureSuffix  },
                         { TextureType.Emissive, ObjectProcessorSettings.Default.NightTextureSuffix   },
                         { TextureType.Fresnel,  ObjectProcessorSettings.Default.FresnelTextureSuffix },
                         { TextureType.Environment, "reflection"},
                         { TextureType.Specular,  ObjectProcessorSettings.Default.SpecularTextureSuffix },
                         { TextureType.MetallicSmoothAo, ObjectProcessorSettings.Default.MetallicTextureSuffix  }
                     };
        // Companion types without a setting are named after their type.
        foreach (TextureType type in Enum.GetValues<TextureType>())
            _texSuffix.TryAdd(type, type.ToString().ToLower());
    }
    
    /// <summary>
    /// Creates fresh state for one merge run; it must run before CombineTextures, which fills these
    /// collections.
    /// </summary>
    private void InitObjects(TextureSize textureSize)
    {
        _attributeDict = new Dictionary<string, TextureAttributes>();
        _subTexDict    = new Dictionary<TextureType, Dictionary<int, TextureImage>>();
        _textureCombiner = new TextureCombiner(textureSize);
        FillTextureSuffices();
    }
    
    /// <summary>
    /// Sheet i is named {baseName}_{i}.{ext} and companion sheets {baseName}_{i}_{suffix}.{ext}.
    /// They are cached under the file name alone, which matches the names RenameTextures produces.
    /// Files are written only when writeTextures is set and a writer exists.
    /// </summary>
    private void SaveCombinedTextures(string textureFolder, string baseName, bool writeTextures, TextureFormatWrite texFormat)
    {
        string ext = texFormat == TextureFormatWrite.BMP ? "bmp" : texFormat.ToString().ToLower();
        List<TextureImage> images = _textureCombiner.TextureImages;
        foreach (TextureImage img in images)
        {
            string newName = $"{textureFolder}\\{baseName}_{images.IndexOf(img)}.{ext}";
            // store it in memory or write to file if specified by the user
            if (writeTextures && _textureWriter != null)
            {
                img.Path = newName;
                _textureWriter.Write(img, newName, texFormat);
            }
            // Enum.Parse needs a TextureFormatRead member named like the write format, otherwise
            // it throws ArgumentException.
            img.SourceFormat = Enum.Parse<TextureFormatRead>(texFormat.ToString());
            _textureCache.AddTexture(Path.GetFileName(newName), img);
        }

        foreach (KeyValuePair<TextureType, Dictionary<int, TextureImage>> pair in _subTexDict)
        {
            foreach (KeyValuePair<int, TextureImage> texPair in pair.Value)
            {
                string newName = $"{textureFolder}\\{baseName}_{texPair.Key}_{_texSuffix[pair.Key]}.{ext}";
                if (writeTextures && _textureWriter != null)
                {
                    _textureWriter.Write(texPair.Value, newName, texFormat);
                }
                _textureCache.AddTexture(Path.GetFileName(newName), texPair.Value);
            }
        }
    }

    /// <summary>
    /// Placements are looked up by the original diffuse name, so this must run before
    /// ReplaceTextures. Coordinates are normalized first, then scaled, offset and rotated into the
    /// sheet area; parts are used as MeshPart.
    /// </summary>
    private void UpdateTextureMapping()
    {
        foreach (ModelPart p in _obj.ModelPartList)
        {
            if (p.Material.HasTextures())
            {
                string tex = p.Material.DiffuseTexture;
                if(tex != null && _attributeDict.ContainsKey(tex))
                {
                    // first normalize the grid coordinates on MeshParts
                    (p as MeshPart).NormalizeTextureCoordinates(true);
                    (p as MeshPart).UpdateTextureMapping(_attributeDict[tex].Scale, _attributeDict[tex].Offset, _attributeDict[tex].Rotated);
                }
            }
        }
    }
    
    /// <summary>
    /// For each part whose diffuse texture was packed, every packed name in _attributeDict is
    /// swapped for its temporary name, which also moves the material's companions to their
    /// companion sheets.
    /// </summary>
    private void ReplaceTextures()
    {
        foreach (ModelPart p in _obj.ModelPartList)
        {
            if(p.Material?.HasTextures() == true)
            {
                string tex = p.Material.DiffuseTexture;
                if (tex != null && _attributeDict.ContainsKey(tex))
                {
                    foreach (KeyValuePair<string, TextureAttributes> kv in _attributeDict)
                        p.Material.ReplaceTexture(kv.Key, kv.Value.Name);
                    p.Material.ClearName();
                }
            }
        }
    }
    
    /// <summary>
    /// Turns __mcx_temp_3.&lt;ext&gt; into {baseName}_3.&lt;ext&gt;, the name under which
    /// SaveCombinedTextures cached that sheet.
    /// </summary>
    private void RenameTextures(string baseName)
    {
        const string mcxPrefix = "__mcx_temp";
        foreach (ModelPart p in _obj.ModelPartList)
        {
            if (p.Material?.HasTextures() == true && p.Material.DiffuseTexture != null)
            {
                p.Material.ReplaceInTextureName(mcxPrefix, baseName);
            }
        }
    }

    /// <summary>
    /// img is already repeated, texName is its original name, subTextures maps companion types to
    /// names, and repeat is the repetition applied to img.
    /// </summary>
    private void InsertInCombinedSheet(ITextureImage   img,
                                       string          texName,
                                       Dictionary<TextureType, string> subTextures,
                                       TextureFormatWrite texFormat,
                                       TextureSize     texSize,
                                       Point           repeat,
                                       int             border)
    {
        // geomScale shrinks coordinates to the unbordered interior: a 256 pixel side with border 4
        // is packed as 264 pixels, giving 256/264 ≈ 0.97. borderOffset moves past the border:
        // 4/2048 ≈ 0.002 on a 2048 sheet.
        TextureSize imgSize = new TextureSize(img);
        // the texture coordinates of the packed geometry
        Vector3D geomScale = new(
                                 Convert.ToDouble(imgSize.Width)  / Convert.ToDouble(imgSize.Width  + 2 * border),
                                 Convert.ToDouble(imgSize.Height) / Convert.ToDouble(imgSize.Height + 2 * border),
                                 0
                                );
        Vector3D borderOffset = new(
                                    Convert.ToDouble(border) / texSize.Width,
                                    Convert.ToDouble(border) / texSize.Height ,
                                    0
                                   );
        // Returns the sheet index plus the bordered image's scale and offset; -1 means no place
        // was found, so the texture stays unpacked and gets no attribute.
        var index = _textureCombiner.AddTexture(img.AddBorder(border), repeat, out PointF scale, out PointF offset, out bool rotated);
        if (index == -1)
            return;
        // Final scale is sheet scale times geomScale and final offset is sheet offset plus
        // borderOffset, so coordinates land inside the border.
        TextureAttributes attribute = new TextureAttributes
                                      {
                                          Name    = $"__mcx_temp_{index}.{texFormat.ToString().ToLower()}",
                                          Scale   = new Vector3D(scale.X * geomScale.X, scale.Y * geomScale.Y, 0),
                                          Offset  = new Vector3D(offset.X + borderOffset.X, offset.Y + borderOffset.Y, 0),
                                          Rotated = rotated
                                      };
        _attributeDict.Add(texName, attribute);
        foreach (KeyValuePair<TextureType, string> pair in subTextures)
        {
            string subTexName = pair.Value;
            ITextureImage subImage = _textureCache.GetTextureImage(subTexName, _obj.FilePath, _obj.ActiveLivery);
            if (subImage != null)
            {
                if (repeat.X != 1 || repeat.Y != 1)
                {
                    // Companions repeat like the diffuse image so their pixels line up with it.
                    subImage = subImage.Repeat(repeat.X, repeat.Y);
                }
                // Save the coordinates
                if (!_attributeDict.ContainsKey(subTexName))
                {
                    // A companion shared by several diffuse textures keeps the placement of the
                    // first one packed.
                    TextureAttributes attribute2 = new TextureAttributes
                                                  {
                                                      Name    = $"__mcx_temp_{index}_{_texSuffix[pair.Key]}.{texFormat.ToString().ToLower()}",
                                                      Scale   = attribute.Scale,
                                                      Offset  = attribute.Offset,
                                                      Rotated = rotated
                                                  };
                    _attributeDict.Add(subTexName, attribute2);
                }
                // resize image to the same size as the normal image 
                if (subImage.Width != img.Width || subImage.Height != img.Height)
                {
                    // img's size already includes repetition, so resizing keeps the companion
                    // aligned pixel for pixel.
                    subImage = subImage.Resize(img.Width, img.Height, 0);
                }
                // rotate if the normal image was rotated
                if (rotated)
                    subImage = subImage.RotateClockwise();
                // add or insert the image
                if (!_subTexDict[pair.Key].TryGetValue(index, out TextureImage current))
                {
                    // Created on first use at full sheet size in opaque black; _subTexDict holds
                    // every companion type here, because FillSubTextureTypes collected them from
                    // the same lists.
                    current = new TextureImage(texSize.Width, texSize.Height, System.Drawing.Color.FromArgb(255, 0, 0, 0));
                    _subTexDict[pair.Key].Add(index, current);
                }
                // Pixel position is offset times sheet size, e.g. 0.25 on a 2048 sheet gives x
                // 512; the companion gets the same border, so it covers the bordered diffuse area.
                current.Insert(subImage.AddBorder(border),
                               new Point((int)(offset.X * texSize.Width), (int)(offset.Y * texSize.Height)));
            }
        }
    }

    /// <summary>
    /// Collects diffuse-to-companion names and repetition first, then companion types and the
    /// filtered, sorted images, and creates empty companion maps before any packing.
    /// </summary>
    private void CombineTextures(TextureFormatWrite texFormat,
                                 TextureSize        texSize,
                                 bool              repeatingTextures,
                                 int               border,
                                 bool              skipAlpha,
                                 List<string>      skipTextures)
    {
        var   combined       = GetCombinedTextureList();
        var   repetition     = GetTextureRepetition();

        FillSubTextureTypes(combined);
        GenerateSortedImageList(combined, repetition, texSize, out List<ITextureImage> imgList, out Dictionary<ITextureImage, string> dict);

        foreach (TextureType type in _subTextures)
        {
            _subTexDict.Add(type, new Dictionary<int, TextureImage>());
        }

        foreach (ITextureImage img in imgList)
        {
            string t       = dict[img];
            var    repeats = repetition[t];
            // Repeating textures are packed only when allowed; a texture with 1x1 repetition is
            // always considered.
            if (repeatingTextures || (repeats.X == 1 && repeats.Y == 1))
            {
                // With skipAlpha set, images with an alpha channel are skipped; names in
                // skipTextures are always skipped, and a null list skips nothing.
                if ((!skipAlpha || img.HasAlphaChannel() == false) && !(skipTextures?.Contains(t) == true))
                {                
                    InsertInCombinedSheet(img, t, combined[t], texFormat, texSize, repetition[t], border);
                }
            }
        }
    }

    /// <summary>
    /// Progress goes from 0.55 to 0.9. Mapping must precede replacement, and both must precede
    /// RenameTextures, because they read placements under the original names.
    /// </summary>
    private void MergeTextures(string      textureFolder,
                               string      baseName,
                               bool        writeTextures,
                               TextureFormatWrite textureFormat,
                               TextureSize textureSize,
                               bool        repeatingTextures,
                               int         border,
                               bool        skipAlpha,
                               List<string> skipTextures)
    {
        RaiseProgressMessage(0.55);
        // Init some objects we need as reference
        InitObjects(textureSize);
        RaiseProgressMessage(0.6);
        // combine them
        CombineTextures(textureFormat, textureSize, repeatingTextures, border, skipAlpha, skipTextures);        
        RaiseProgressMessage(0.65);
        // Save the new composite textures
        SaveCombinedTextures(textureFolder, baseName, writeTextures, textureFormat);
        RaiseProgressMessage(0.75);
        // adapt the mesh part texture coordinates
        UpdateTextureMapping();
        RaiseProgressMessage(0.8);
        // replace the original textures by the combined textures
        ReplaceTextures();        
        RaiseProgressMessage(0.9);
        // Rename the temporary texture names to the desired name
        RenameTextures(baseName);
        // update scene graph structure of objects
        _obj.OptimizeSceneGraph();        
    }
    
    /// <summary>
    /// max1 is the larger sheet side. An image is kept only when its repeated size fits within max1
    /// and neither side equals max1: on a 2048 sheet, 512x512 repeated 2x3 (1024x1536) is kept, a
    /// 2048-wide image is not. tDict maps each kept image back to its name.
    /// </summary>
    private void GenerateSortedImageList(Dictionary<string, Dictionary<TextureType, string>> combinedTextureList, Dictionary<string, Point> repeatingTexture, TextureSize texSize, out List<ITextureImage> iList, out Dictionary<ITextureImage, string> tDict)
    {
        iList   = new List<ITextureImage>();
        tDict   = new Dictionary<ITextureImage, string>();
        int max1 = Math.Max(texSize.Width, texSize.Height);
        foreach( string key in combinedTextureList.Keys)
        {
            ITextureImage img = _textureCache.GetTextureImage(key, _obj.FilePath, _obj.ActiveLivery);
            if (img != null)
            {
                Point pt = repeatingTexture[key];
                if (pt.X * img.Width <= max1 && pt.Y * img.Height <= max1 && img.Width != max1 && img.Height != max1)
                {
                    var newImg = img;
                    if (pt.X != 1 || pt.Y != 1)
                        newImg = img.Repeat(pt.X, pt.Y);
                    iList.Add(newImg);
                    tDict.Add(newImg, key);
                }
            }
        }
        // Sorted with TextureImage.SizeComparison before packing.
        iList.Sort(TextureImage.SizeComparison);
    }
    
    /// <summary>
    /// Distinct companion types in first-seen order, without Environment.
    /// </summary>
    private void FillSubTextureTypes(Dictionary<string, Dictionary<TextureType, string>> combinedTextureList)
    {
        _subTextures = [];
        foreach (Dictionary<TextureType, string> dict in combinedTextureList.Values)
        {
            foreach (TextureType t in dict.Keys)
            {
                if (!_subTextures.Contains(t) && t != TextureType.Environment)
                {
                    _subTextures.Add(t);
                }
            }
        }
    }

    /// <summary>
    /// Maps each diffuse texture name to its companion texture names; when materials share a
    /// diffuse texture, the first material naming a given companion type wins.
    /// </summary>
    private Dictionary<string, Dictionary<TextureType, string>> GetCombinedTextureList()
    {
        Dictionary<string, Dictionary<TextureType, string>> textures = new();
        foreach (Material m in _obj.MaterialList)
        {            
            if (m.HasTextures())
            {
                string key = m.DiffuseTexture;
                if(!textures.TryGetValue(key, out Dictionary<TextureType, string> dict))
                {
                    dict = new Dictionary<TextureType, string>();
                    textures.Add(key, dict);
                }
                foreach (TextureType type in Enum.GetValues<TextureType>())
                {
                    // Diffuse is the key itself, cube maps cannot be packed and NumberOfTextures
                    // is only the count, so none is listed as a companion.
                    if (type == TextureType.Environment || type == TextureType.Diffuse || type == TextureType.NumberOfTextures) continue;
                    // A type counts only when its name is not the empty string.
                    if (m.GetTexture(type) != string.Empty && dict.ContainsKey(type) == false)
                    {
                        dict.Add(type, m.GetTexture(type));
                    }
                }
            }
        }
        return textures;
    }

    /// <summary>
    /// Each diffuse name gets the maximum repetition per axis over all parts using it: parts with
    /// (2,1) and (1,3) give (2,3). Parts are used as MeshPart.
    /// </summary>
    private Dictionary<string, Point> GetTextureRepetition()
    {
        Dictionary<string, Point> repetition = new();
        foreach (ModelPart p in _obj.ModelPartList)
        {            
            if (p.Material.HasTextures())
            { 
                string key = p.Material.DiffuseTexture;
                if (!repetition.TryGetValue(key, out Point value))
                {
                    repetition.Add(key, (p as MeshPart).GetTextureCoordinateRepetition());
                    continue;
                }
                Point rep = value;
                Point  p2   = (p as MeshPart).GetTextureCoordinateRepetition();
                rep.X = Math.Max(rep.X, p2.X);
                rep.Y = Math.Max(rep.Y, p2.Y);
                repetition[key] = rep;
            }
        }
        return repetition;
    }
}
