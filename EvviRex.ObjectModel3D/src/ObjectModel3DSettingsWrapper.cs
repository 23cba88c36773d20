/*
 * Exposes the shared ObjectModel3DSettings.Default values as a set of editable, attributed
 * properties, so a property-grid style editor can show them grouped under Optimize, Level of
 * detail, Placement, Shading, Texture and Material. The wrapper keeps no state of its own: every
 * getter reads from Default and every setter writes into Default at once, so any other code
 * reading Default sees an edit as soon as it is made. Reset and Save also act on that same shared
 * instance, so edits are kept or dropped only when one of them is called.
 */
namespace EvviRex.ObjectModel3D
{
    /// <summary>
    /// Any number of wrappers can be created, and all of them read and write the one Default
    /// instance, so two editors open at once see each other's changes.
    /// </summary>
    public class ObjectModel3DSettingsWrapper
    {
        /// <summary>
        /// Instance method, so an editor holding the wrapper can call it. It resets the shared
        /// Default, so every wrapper and every direct reader of Default sees the reset values
        /// afterwards.
        /// </summary>
        public void Reset() { ObjectModel3DSettings.Default.Reset(); }
        /// <summary>
        /// Static, unlike Reset, so callers can persist the settings without creating a wrapper.
        /// Setters do not call it, so edits made through the properties are only handed to the
        /// settings' own Save when this runs.
        /// </summary>
        public static void Save() { ObjectModel3DSettings.Default.Save(); }

        /// <summary>
        /// The Description, Category and Browsable attributes are the standard
        /// System.ComponentModel metadata that a property grid reads to show help text and
        /// grouping. Browsable(true) keeps each property visible there, and every property in this
        /// class repeats the same pattern.
        /// </summary>
        [System.ComponentModel.Description("Collapse modelparts with the same parameters during optimization")]
        [System.ComponentModel.Category("Optimize")]
        [System.ComponentModel.Browsable(true)]
        public bool CollapseModelParts { get { return ObjectModel3DSettings.Default.CollapseModelParts; } set { ObjectModel3DSettings.Default.CollapseModelParts = value; } }

        [System.ComponentModel.Description("Remove transformation that mirror the object during optimization")]
        [System.ComponentModel.Category("Optimize")]
        [System.ComponentModel.Browsable(true)]
        public bool RemoveMirrorTransform { get { return ObjectModel3DSettings.Default.RemoveMirrorTransform; } set { ObjectModel3DSettings.Default.RemoveMirrorTransform = value; } }

        /// <summary>
        /// Double passed through unchanged. The setter does no range check, so a negative or zero
        /// limit reaches Default as given.
        /// </summary>
        [System.ComponentModel.Description("Area below which a triangle is considered small and removed while optimizing")]
        [System.ComponentModel.Category("Optimize")]
        [System.ComponentModel.Browsable(true)]
        public double SmallTriangleLimit { get { return ObjectModel3DSettings.Default.SmallTriangleLimit; } set { ObjectModel3DSettings.Default.SmallTriangleLimit = value; } }

        /// <summary>
        /// The two Level of detail values are independent doubles stored separately in Default. Any
        /// use of them together lies outside this wrapper, which only relays them.
        /// </summary>
        [System.ComponentModel.Description("Field of view in degrees used for LOD calculations")]
        [System.ComponentModel.Category("Level of detail")]
        [System.ComponentModel.Browsable(true)]
        public double LODFOV { get { return ObjectModel3DSettings.Default.LODFOV; } set { ObjectModel3DSettings.Default.LODFOV = value; } }

        [System.ComponentModel.Description("Screen resolution used for LOD calculations")]
        [System.ComponentModel.Category("Level of detail")]
        [System.ComponentModel.Browsable(true)]
        public double LODResolution { get { return ObjectModel3DSettings.Default.LODResolution; } set { ObjectModel3DSettings.Default.LODResolution = value; } }

        /// <summary>
        /// Int, unlike the two doubles above it, and stored without any bounds check.
        /// </summary>
        [System.ComponentModel.Description("The default LOD value for a model part")]
        [System.ComponentModel.Category("Level of detail")]
        [System.ComponentModel.Browsable(true)]
        public int DefaultLOD { get { return ObjectModel3DSettings.Default.DefaultLOD; } set { ObjectModel3DSettings.Default.DefaultLOD = value; } }

        /// <summary>
        /// Typed as the ImageComplexity enum, so a property grid can offer its values as a list.
        /// The getter and setter pass the enum value through without conversion.
        /// </summary>
        [System.ComponentModel.Description("The image complexity used for object placement")]
        [System.ComponentModel.Category("Placement")]
        [System.ComponentModel.Browsable(true)]
        public ImageComplexity DefaultImageComplexity { get { return ObjectModel3DSettings.Default.DefaultImageComplexity; } set { ObjectModel3DSettings.Default.DefaultImageComplexity = value; } }

        /// <summary>
        /// By the description, the test compares a dot product with this value. For unit normals
        /// the dot product is the cosine of the angle between them. With a tolerance of 0.99,
        /// normals 10 degrees apart give about 0.985, which is below 0.99 and so counts as smooth
        /// shaded. Identical normals give 1.0, which is not below it.
        /// </summary>
        [System.ComponentModel.Description("The tolerance to determine if a polygon is smooth shaded or not. When the dot product of the vertex normal and the polygon normal is below the given value it is considered smooth shaded.")]
        [System.ComponentModel.Category("Shading")]
        [System.ComponentModel.Browsable(true)]
        public double SmoothShadingNormalTolerance { get { return ObjectModel3DSettings.Default.SmoothShadingNormalTolerance; } set { ObjectModel3DSettings.Default.SmoothShadingNormalTolerance = value; } }

        /// <summary>
        /// Each texture suffix is a plain string passed straight through. Null or empty values are
        /// stored as given, with no check on the characters a filename can hold.
        /// </summary>
        [System.ComponentModel.Description("Suffix to use for night texture filenames")]
        [System.ComponentModel.Category("Texture")]
        [System.ComponentModel.Browsable(true)]
        public string NightTextureSuffix { get { return ObjectModel3DSettings.Default.NightTextureSuffix; } set { ObjectModel3DSettings.Default.NightTextureSuffix = value; } }

        [System.ComponentModel.Description("Suffix to use for specular texture filenames")]
        [System.ComponentModel.Category("Texture")]
        [System.ComponentModel.Browsable(true)]
        public string SpecularTextureSuffix { get { return ObjectModel3DSettings.Default.SpecularTextureSuffix; } set { ObjectModel3DSettings.Default.SpecularTextureSuffix = value; } }

        [System.ComponentModel.Description("Suffix to use for metallic texture filenames")]
        [System.ComponentModel.Category("Texture")]
        [System.ComponentModel.Browsable(true)]
        public string MetallicTextureSuffix { get { return ObjectModel3DSettings.Default.MetallicTextureSuffix; } set { ObjectModel3DSettings.Default.MetallicTextureSuffix = value; } }

        [System.ComponentModel.Description("Suffix to use for detail texture filenames")]
        [System.ComponentModel.Category("Texture")]
        [System.ComponentModel.Browsable(true)]
        public string DetailTextureSuffix { get { return ObjectModel3DSettings.Default.DetailTextureSuffix; } set { ObjectModel3DSettings.Default.DetailTextureSuffix = value; } }

        [System.ComponentModel.Description("Suffix to use for bump texture filenames")]
        [System.ComponentModel.Category("Texture")]
        [System.ComponentModel.Browsable(true)]
        public string BumpTextureSuffix { get { return ObjectModel3DSettings.Default.BumpTextureSuffix; } set { ObjectModel3DSettings.Default.BumpTextureSuffix = value; } }

        [System.ComponentModel.Description("Suffix to use for fresnel texture filenames")]
        [System.ComponentModel.Category("Texture")]
        [System.ComponentModel.Browsable(true)]
        public string FresnelTextureSuffix { get { return ObjectModel3DSettings.Default.FresnelTextureSuffix; } set { ObjectModel3DSettings.Default.FresnelTextureSuffix = value; } }

        /// <summary>
        /// The four seasonal suffixes below, together with hard winter, follow the same
        /// pass-through pattern as the texture suffixes above. Each is stored as its own
        /// independent value in Default.
        /// </summary>
        [System.ComponentModel.Description("Suffix to use for spring texture filenames")]
        [System.ComponentModel.Category("Texture")]
        [System.ComponentModel.Browsable(true)]
        public string SpringTextureSuffix { get { return ObjectModel3DSettings.Default.SpringTextureSuffix; } set { ObjectModel3DSettings.Default.SpringTextureSuffix = value; } }

        [System.ComponentModel.Description("Suffix to use for summer texture filenames")]
        [System.ComponentModel.Category("Texture")]
        [System.ComponentModel.Browsable(true)]
        public string SummerTextureSuffix { get { return ObjectModel3DSettings.Default.SummerTextureSuffix; } set { ObjectModel3DSettings.Default.SummerTextureSuffix = value; } }

        [System.ComponentModel.Description("Suffix to use for autumn texture filenames")]
        [System.ComponentModel.Category("Texture")]
        [System.ComponentModel.Browsable(true)]
        public string AutumnTextureSuffix { get { return ObjectModel3DSettings.Default.AutumnTextureSuffix; } set { ObjectModel3DSettings.Default.AutumnTextureSuffix = value; } }

        [System.ComponentModel.Description("Suffix to use for winter texture filenames")]
        [System.ComponentModel.Category("Texture")]
        [System.ComponentModel.Browsable(true)]
        public string WinterTextureSuffix { get { return ObjectModel3DSettings.Default.WinterTextureSuffix; } set { ObjectModel3DSettings.Default.WinterTextureSuffix = value; } }

        [System.ComponentModel.Description("Suffix to use for hard winter texture filenames")]
        [System.ComponentModel.Category("Texture")]
        [System.ComponentModel.Browsable(true)]
        public string HardWinterTextureSuffix { get { return ObjectModel3DSettings.Default.HardWinterTextureSuffix; } set { ObjectModel3DSettings.Default.HardWinterTextureSuffix = value; } }

        /// <summary>
        /// Bool that, by its description, chooses between the material's own name and a name built
        /// from its color and texture. The choice itself is made wherever Default.UseMaterialName
        /// is read, not in this wrapper.
        /// </summary>
        [System.ComponentModel.Description("Determines if the material name of a material is used for the display name. When the material name is not used, the display name is derived from the color and texture of the material.")]
        [System.ComponentModel.Category("Material")]
        [System.ComponentModel.Browsable(true)]
        public bool UseMaterialName { get { return ObjectModel3DSettings.Default.UseMaterialName; } set { ObjectModel3DSettings.Default.UseMaterialName = value; } }
    }
}
