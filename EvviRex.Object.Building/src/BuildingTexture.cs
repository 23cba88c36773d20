using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms.Design;

namespace EvviRex.Object.Building
{
    /// <summary>
    /// Stores the building texture sheet, which is used to texture building models. Besides the texture files it
    /// describes the area of the sheet to use, the material settings and the semantics found on the texture.
    /// </summary>
    public class BuildingTexture
    {
        /// <summary>
        /// Gets or sets the diffuse or albedo texture file.
        /// </summary>
        /// <value>The file.</value>
        [Browsable(false)]
        public string File { get; set; }

        /// <summary>
        /// Gets or sets the diffuse or albedo texture file.
        /// </summary>
        /// <value>The file.</value>
        [Description("The diffuse or albedo texture file to use."), Category("Material"), DisplayName("Diffuse texture"), Editor(typeof(FileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string DiffuseTexture
        {
            get
            {
                // The grid shows only the file name, while File keeps the full path used to locate
                // the texture.
                return Path.GetFileName(File);
            }
            set
            {
                // A value with no folder part is taken as a bare file name and keeps the folder of
                // the current File. A value with a folder replaces File entirely. For example,
                // File "C:\tex\a.png" set to "b.png" becomes "C:\tex\b.png".
                File = string.IsNullOrEmpty(value) || string.IsNullOrEmpty(File) || !string.IsNullOrEmpty(Path.GetDirectoryName(value)) ? value : Path.Combine(Path.GetDirectoryName(File) ?? string.Empty, value);
            }
        }

        /// <summary>
        /// This holds the bare emissive file name set through EmissiveTexture. It is private, so
        /// the grid only sees the public wrapper.
        /// </summary>
        private string EmissiveTextureInternal { get; set; }

        /// <summary>
        /// Gets or sets the emissive texture file.
        /// </summary>
        /// <value>The file.</value>
        [Description("The emissive texture file to use."), Category("Material"), DisplayName("Emissive texture"), Editor(typeof(FileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string EmissiveTexture
        {
            get
            {
                return EmissiveTextureInternal;
            }
            set
            {
                // Only the file name is kept and any folder chosen in the file editor is dropped.
                // The getter therefore never returns a path.
                EmissiveTextureInternal = Path.GetFileName(value);
            }
        }

        /// <summary>
        /// This holds the bare normal map file name set through NormalTexture.
        /// </summary>
        private string NormalTextureInternal { get; set; }

        /// <summary>
        /// Gets or sets the normal texture file.
        /// </summary>
        /// <value>The file.</value>
        [Description("The normal texture file to use (for PBR material only)."), Category("Material"), DisplayName("Normal texture"), Editor(typeof(FileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string NormalTexture
        {
            get
            {
                return NormalTextureInternal;
            }
            set
            {
                // As with the emissive map, only the file name is kept.
                NormalTextureInternal = Path.GetFileName(value);
            }
        }

        /// <summary>
        /// This holds the bare metallic/smoothness/AO file name set through MetalSmoothAoTexture.
        /// </summary>
        private string MetalSmoothAoTextureInternal { get; set; }

        /// <summary>
        /// Gets or sets the metallic/smoothness/AO texture file.
        /// </summary>
        /// <value>The file.</value>
        [Description("The Metallic/Smoothness/AO texture file to use (for PBR material only)."), Category("Material"), DisplayName("Metal/smooth/AO texture"), Editor(typeof(FileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string MetalSmoothAoTexture
        {
            get
            {
                return MetalSmoothAoTextureInternal;
            }
            set
            {
                // As with the other maps, only the file name is kept.
                MetalSmoothAoTextureInternal = Path.GetFileName(value);
            }
        }

        /// <summary>
        /// Gets or sets if the texture sheet has PBR properties
        /// </summary>
        /// <value>If the texture sheet has PBR properties.</value>
        [Description("Use PBR material for the building. When set to false a standard FSX material is used, when set to true a PBR material is used.")]
        [DisplayName("Use PBR material")]
        [Category("Material")]
        public bool UsePbrMaterial { get; set; }

        /// <summary>
        /// Gets or sets if the texture may be flipped horizontally
        /// </summary>
        /// <value>If the texture may be flipped horizontally.</value>
        [Description("Allow the texture to be flipped horizontally when mapping it to the building. This gives more variation in the building output, but might not be desired if the texture contains items like text or signs."), DisplayName("Allow horizontal flip"), Category("Material")]
        public bool AllowHorizontalFlip { get; set; } = true;

        /// <summary>
        /// Gets or sets the metallic map properties
        /// </summary>
        /// <value>The metallic map properties</value>
        [Description("Specifies if the metcallic map has ambient occlusion in it's green channel. This is only used for PBR materials"), DisplayName("Metallic has occlusion"), Category("Material")]
        public bool MetallicHasOcclusion { get; set; }

        /// <summary>
        /// Gets or sets the metallic map properties
        /// </summary>
        /// <value>The metallic map properties</value>
        [Description("Specifies if the metallic map has specular reflectance in it's blue channel. This is only used for PBR materials.."), DisplayName("Metallic has reflectance"), Category("Material")]
        public bool MetallicHasReflectance { get; set; }

        /// <summary>
        /// Gets or sets if the emissive map alpha is used as heatmap
        /// </summary>
        /// <value>If the emissive map alpha is used as heatmap</value>
        [Description("Specifies if the emissive map alpha is used as heatmap. This is only used for PBR materials.."), DisplayName("Use emissive map alpha as heatmap"), Category("Material")]
        public bool UseEmissiveMapAlphaAsHeatMap { get; set; }

        /// <summary>
        /// Gets or sets the metallic property
        /// </summary>
        /// <value>The metallic property</value>
        [Description("Metallic value of the PBR material"), Category("Material")]
        public double Metallic { get; set; }

        /// <summary>
        /// Gets or sets the smoothness property
        /// </summary>
        /// <value>The smoothness property</value>
        [Description("Smoothness value of the PBR material"), Category("Material")]
        public double Smoothness { get; set; }

        /// <summary>
        /// Gets or sets the ground floor height.
        /// </summary>
        /// <value>The ground floor height.</value>
        [Description("The height of the ground floor segment of the texture. For tall buildings the texture is applied multiple times, but the ground floor will be cut off."), DisplayName("Ground floor height"), Category("Texture characteristics")]
        public double GroundFloorHeight { get; set; }

        /// <summary>
        /// Gets the offset to apply around semantic objects.
        /// </summary>
        /// <value>The offset around semantic objects.</value>
        [Browsable(false)]
        public PointF SemanticOffset { get; private set; } = new PointF(0.0f, 0.0f);

        /// <summary>
        /// Gets or sets the offset of the texture sheet from the bottom left corner.
        /// </summary>
        /// <value>The offset.</value>
        [Browsable(false)]
        public PointF Offset { get; set; } = new PointF(0.0f, 0.0f);

        /// <summary>
        /// Gets or sets the semantics.
        /// </summary>
        /// <value>The semantics.</value>
        [Browsable(false)]
        public List<TextureSemantic> Semantics { get; set; } = new List<TextureSemantic>();

        /// <summary>
        /// Gets or sets the size of the texture.
        /// </summary>
        /// <value>The size.</value>
        [Browsable(false)]
        public PointF Size { get; set; } = new PointF(1.0f, 1.0f);

        /// <summary>
        /// Gets or sets the maximum length of a model wall that can be textured using
        /// this texture.
        /// </summary>
        /// <value>The maximum length.</value>
        [Description("The maximum length in meters that a building segment can have with this texture."), DisplayName("Maximum segment length"), Category("Texture characteristics")]
        public double MaximumSegmentLength { get; set; } = 32.0;

        /// <summary>
        /// Gets or sets the maximum height of a model wall that can be textured using
        /// this texture.
        /// </summary>
        /// <value>The maximum height.</value>
        [Description("The maximum height in meters that a building segment can have with this texture."), DisplayName("Maximum segment height"), Category("Texture characteristics")]
        public double MaximumSegmentHeight { get; set; } = 32.0;

        /// <summary>
        /// Gets or sets the X size of the texture, as ratio of the total width.
        /// </summary>
        /// <value>The X size.</value>
        [Description("The X size (width) of the texture segment, specified as ratio of the total texture width."), DisplayName("Size X"), Category("Texture area")]
        public float SizeX
        {
            get
            {
                return Size.X;
            }
            set
            {
                // PointF is a struct, so Size.X cannot be assigned through the property. The whole
                // point is replaced, keeping the current Y. The value is a ratio of the sheet
                // width; 1.0 is the full width.
                Size = new PointF(value, Size.Y);
            }
        }

        /// <summary>
        /// Gets or sets the Y size of the texture, as ratio of the total height.
        /// </summary>
        /// <value>The Y size.</value>
        [Description("The Y size (height) of the texture segment, specified as ratio of the total texture height."), DisplayName("Size Y"), Category("Texture area")]
        public float SizeY
        {
            get
            {
                return Size.Y;
            }
            set
            {
                // The whole point is replaced, keeping the current X. The value is a ratio of the
                // sheet height.
                Size = new PointF(Size.X, value);
            }
        }

        /// <summary>
        /// Gets or sets the X offset of the texture from the bottom left corner of the texture sheet.
        /// </summary>
        /// <value>The X offset.</value>
        [Description("The X offset of the texture segment from the bottom left corner of the texture sheet, specified as a floating point numner (1.0,1.0 is top right of the texture sheet)."), DisplayName("Offset X"), Category("Texture area")]
        public float OffsetX
        {
            get
            {
                return Offset.X;
            }
            set
            {
                // PointF is a struct, so the whole point is replaced, keeping the current Y. The
                // offset is measured from the bottom left of the sheet, where (1.0, 1.0) is the
                // top right.
                Offset = new PointF(value, Offset.Y);
            }
        }

        /// <summary>
        /// Gets or sets the Y offset of the texture from the bottom left corner of the texture sheet.
        /// </summary>
        /// <value>The Y offset.</value>
        [Description("The Y offset of the texture segment from the bottom left corner of the texture sheet, specified as a floating point numner (1.0,1.0 is top right of the texture sheet)."), DisplayName("Offset Y"), Category("Texture area")]
        public float OffsetY
        {
            get
            {
                return Offset.Y;
            }
            set
            {
                // The whole point is replaced, keeping the current X.
                Offset = new PointF(Offset.X, value);
            }
        }

        /// <summary>
        /// Gets or sets the X offset to apply around semantic objects, as ratio of the total width.
        /// </summary>
        /// <value>The X offset around semantic objects.</value>
        [Description("Addition X offset to apply around semantic objects (window, door, etc.) when mapping the texture, specified relative to the width of the texture segment."), DisplayName("Semantic Offset X"), Category("Texture characteristics")]
        public float SemanticOffsetX
        {
            get
            {
                return SemanticOffset.X;
            }
            set
            {
                // SemanticOffset has a private setter, so these component setters and Clone are
                // the only ways to change it. The value is relative to the texture segment width,
                // not to the whole sheet.
                SemanticOffset = new PointF(value, SemanticOffset.Y);
            }
        }

        /// <summary>
        /// Gets or sets the Y offset to apply around semantic objects, as ratio of the total height.
        /// </summary>
        /// <value>The Y offset around semantic objects.</value>
        [Description("Addition Y offset to apply around semantic objects (window, door, etc.) when mapping the texture, specified relative to the height of the texture segment."), DisplayName("Semantic Offset Y"), Category("Texture characteristics")]
        public float SemanticOffsetY
        {
            get
            {
                return SemanticOffset.Y;
            }
            set
            {
                // The whole point is replaced, keeping the current X. The value is relative to the
                // segment height.
                SemanticOffset = new PointF(SemanticOffset.X, value);
            }
        }

        /// <summary>
        /// Gets or sets the percetange of gabled windows that should get a window. 0.0 means
        /// no gables should have windows, 1.0 means all gables should have a window.
        /// </summary>
        /// <value>The percentage of windowed gables.</value>
        [Description("The percetange of gabled windows that should get a window. 0.0 means no gables should have windows, 1.0 means all gables should have a window."), DisplayName("Windowed gable percentage"), Category("Texture characteristics")]
        public float WindowedGablePercentage { get; set; }

        /// <summary>
        /// Clones this texture.
        /// </summary>
        /// <returns></returns>
        public BuildingTexture Clone()
        {
            // DiffuseTexture is assigned after File on purpose. Its setter combines the bare name
            // from this texture's getter with the folder of the clone's File, which rebuilds the
            // same full path. If the order were reversed, the setter would read a File that was
            // not set yet.
            BuildingTexture buildingTexture = new BuildingTexture
            {
                Size = Size,
                Offset = Offset,
                SemanticOffset = SemanticOffset,
                File = File,
                MaximumSegmentLength = MaximumSegmentLength,
                MaximumSegmentHeight = MaximumSegmentHeight,
                GroundFloorHeight = GroundFloorHeight,
                WindowedGablePercentage = WindowedGablePercentage,
                AllowHorizontalFlip = AllowHorizontalFlip,
                UsePbrMaterial = UsePbrMaterial,
                Metallic = Metallic,
                MetallicHasOcclusion = MetallicHasOcclusion,
                MetallicHasReflectance = MetallicHasReflectance,
                UseEmissiveMapAlphaAsHeatMap = UseEmissiveMapAlphaAsHeatMap,
                Smoothness = Smoothness,
                MetalSmoothAoTexture = MetalSmoothAoTexture,
                NormalTexture = NormalTexture,
                EmissiveTexture = EmissiveTexture,
                DiffuseTexture = DiffuseTexture
            };
            // Semantics are cloned one by one into the new list. Adding, removing or editing a
            // semantic on the clone then leaves this texture's list untouched.
            foreach (TextureSemantic buildingTextureSemantic in Semantics)
            {
                buildingTexture.Semantics.Add(buildingTextureSemantic.Clone());
            }

            return buildingTexture;
        }

        /// <summary>
        /// Finds the mapping information based on the requested mapping information and the mapping type.
        /// </summary>
        /// <param name="requestedMapping">The requested mapping information.</param>
        /// <param name="textureMappingMode">Type of the texture mapping.</param>
        /// <returns></returns>
        public ResultingMapping FindMapping(RequestedMapping requestedMapping, TextureMappingMode textureMappingMode)
        {
            // Each call builds a fresh finder bound to this texture. The finder reads the current
            // property values at call time, so edits made in the grid apply to the next mapping
            // without any reset.
            switch (textureMappingMode)
            {
                case TextureMappingMode.NoPreference:
                case TextureMappingMode.Window:
                case TextureMappingMode.Door:
                case TextureMappingMode.DoorWindow:
                case TextureMappingMode.NoSemantics:
                    {
                        var mappingFinder = new MappingFinderSemantics(this);
                        // All modes in this group share one finder, and the mode is passed through
                        // so the finder can tell the window, door and no-semantics requests apart.
                        return mappingFinder.FindMapping(requestedMapping, textureMappingMode);
                    }
                case TextureMappingMode.NoSemanticsFocus:
                    {
                        var mappingFinderNoSemanticFocus = new MappingFinderNoSemanticFocus(this);
                        // This finder takes no mode, because the mode itself selects the strategy.
                        return mappingFinderNoSemanticFocus.FindMapping(requestedMapping);
                    }
                case TextureMappingMode.SemanticFocus:
                    {
                        var mappingFinderSemanticFocus = new MappingFinderSemanticFocus(this);
                        // This finder also takes no mode, because the mode itself selects the
                        // strategy.
                        return mappingFinderSemanticFocus.FindMapping(requestedMapping);
                    }
                case TextureMappingMode.GableNoSemantics:
                case TextureMappingMode.GableWindow:
                    {
                        var mappingFinderGable = new MappingFinderGable(this);
                        // Both gable modes use the gable finder. The mode is passed on so it can
                        // tell a windowed gable from a plain one; the third argument is always
                        // true here.
                        return mappingFinderGable.FindMapping(requestedMapping, textureMappingMode, true);
                    }
            }
            // Any mode not listed above, including a value added to the enum later, ends up here
            // and throws instead of returning a null mapping.
            throw new System.NotSupportedException($"Mapping mode {textureMappingMode} is not supported");
        }
    }
}
