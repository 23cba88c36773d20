/*
 * Exposes the object-model settings as static properties that read and write straight through to
 * ObjectModel3DSettings.Default, so the wrapper keeps no state of its own and each change lands in
 * that shared instance at once. The attributes on each property supply the description text,
 * category grouping and visibility used by a property browser, and DefaultSeason also names
 * SeasonsEditor as its editor. Save and Reset only forward to the settings object, so persisting
 * and restoring values is left entirely to it.
 */
using EvviRex.Interfaces.Interfaces;
using System.ComponentModel;
using System.Drawing.Design;

namespace EvviRex.Object.DataModel
{
    /// <summary>
    /// Every member is static and is a one-line pass-through, so adding a setting means adding the
    /// matching value to ObjectModel3DSettings and a property here with the same shape.
    /// </summary>
    public class ObjectModel3DSettingsWrapper : ISettingsWrapper
    {
        /// <summary>
        /// Nothing here caches values, so any property read after this call reflects whatever Reset
        /// leaves in Default.
        /// </summary>
        public static void Reset()
        {
            ObjectModel3DSettings.Default.Reset();
        }

        /// <summary>
        /// The setters never call this themselves, so a caller that changes several values decides
        /// when they are handed on in one Save.
        /// </summary>
        public static void Save()
        {
            ObjectModel3DSettings.Default.Save();
        }

        [Description("Disable the scenegraph optimization, this is not advised in general but can be " +
            "useful if you want to see the original structure of an imported file.")]
        [Category("Optimize")]
        [Browsable(true)]
        public static bool DisableOptimize
        {
            get { return ObjectModel3DSettings.Default.DisableOptimize; }
            // No setter in this class validates or clamps its value; whatever is assigned,
            // including negative or out-of-range numbers, reaches Default unchanged.
            set { ObjectModel3DSettings.Default.DisableOptimize = value; }
        }

        [Description("Preserve node names while optimizing (this could lead to less optimal optimization results).")]
        [Category("Optimize")]
        [Browsable(true)]
        public static bool PreserveNodeNames
        {
            get { return ObjectModel3DSettings.Default.PreserveNodeNames; }
            // This and the other Optimize flags are separate values, and setting DisableOptimize
            // does not change any of them here.
            set { ObjectModel3DSettings.Default.PreserveNodeNames = value; }
        }

        [Description("Collapse modelparts with the same parameters during optimization")]
        [Category("Optimize")]
        [Browsable(true)]
        public static bool CollapseModelParts
        {
            get { return ObjectModel3DSettings.Default.CollapseModelParts; }
            set { ObjectModel3DSettings.Default.CollapseModelParts = value; }
        }

        [Description("Remove transformation that mirror the object during optimization")]
        [Category("Optimize")]
        [Browsable(true)]
        public static bool RemoveMirrorTransform
        {
            get { return ObjectModel3DSettings.Default.RemoveMirrorTransform; }
            set { ObjectModel3DSettings.Default.RemoveMirrorTransform = value; }
        }

        [Description("Area below which a triangle is considered small and removed while optimizing")]
        [Category("Optimize")]
        [Browsable(true)]
        public static double SmallTriangleThreshold
        {
            // The value is an area, so its unit is the square of whatever length unit the geometry
            // uses; no conversion happens in this property.
            get { return ObjectModel3DSettings.Default.SmallTriangleThreshold; }
            set { ObjectModel3DSettings.Default.SmallTriangleThreshold = value; }
        }

        [Description("The threshold to determine if non-position animations are empty")]
        [Category("Optimize")]
        [Browsable(true)]
        public static double EmptyAnimationThreshold
        {
            // This threshold covers non-position animations, while position animations use
            // EmptyAnimationThresholdVector, so the two can be tuned independently.
            get { return ObjectModel3DSettings.Default.EmptyAnimationThreshold; }
            set { ObjectModel3DSettings.Default.EmptyAnimationThreshold = value; }
        }

        [Description("The threshold to determine if position animations are empty")]
        [Category("Optimize")]
        [Browsable(true)]
        public static double EmptyAnimationThresholdVector
        {
            get { return ObjectModel3DSettings.Default.EmptyAnimationThresholdVector; }
            set { ObjectModel3DSettings.Default.EmptyAnimationThresholdVector = value; }
        }

        [Description("Field of view in degrees used for LOD calculations")]
        [Category("Level of detail")]
        [Browsable(true)]
        public static double LodFov
        {
            // The value is kept in degrees as entered; any conversion to radians is up to the code
            // that reads it.
            get { return ObjectModel3DSettings.Default.LodFov; }
            set { ObjectModel3DSettings.Default.LodFov = value; }
        }

        [Description("Screen resolution used for LOD calculations")]
        [Category("Level of detail")]
        [Browsable(true)]
        public static ScreenResolution.ScreenResolutionValues LodResolution
        {
            // The type is an enumeration nested inside ScreenResolution, so only its defined
            // values can be chosen from a property browser.
            get { return ObjectModel3DSettings.Default.LodResolution; }
            set { ObjectModel3DSettings.Default.LodResolution = value; }
        }

        [Description("The default LOD value for a model part")]
        [Category("Level of detail")]
        [Browsable(true)]
        public static int DefaultLod
        {
            get { return ObjectModel3DSettings.Default.DefaultLod; }
            set { ObjectModel3DSettings.Default.DefaultLod = value; }
        }

        [Description("The image complexity used for object placement")]
        [Category("Placement")]
        [Browsable(true)]
        public static ImageComplexity DefaultImageComplexity
        {
            // ObjectPlacement copies this value into Complexity when a placement is constructed,
            // so changing it later does not affect placements that already exist.
            get { return ObjectModel3DSettings.Default.DefaultImageComplexity; }
            set { ObjectModel3DSettings.Default.DefaultImageComplexity = value; }
        }

        [Description("The threshold that is applied when determining if a polygon is smooth shaded or not. " +
            "This is used when splitting smooth shaded polygons from a modelpart. When the dot product of " +
            "the vertex normal and polygon normal is below this threshold it is considered smooth shaded and split.")]
        [Category("Shading")]
        [Browsable(true)]
        public static double SplitSmoothPolygonsThreshold
        {
            // This threshold is compared against a dot product, unlike
            // SmoothShadingThresholdAngle, which is an angle, so the two are not interchangeable.
            get { return ObjectModel3DSettings.Default.SplitSmoothPolygonsThreshold; }
            set { ObjectModel3DSettings.Default.SplitSmoothPolygonsThreshold = value; }
        }

        [Description("The threshold angle that is applied when smooth shading a model part. Only vertices for which the " +
            "angle between the normals of the different triangles is below the specified threshold angle are are smooth shaded.")]
        [Category("Shading")]
        [Browsable(true)]
        public static double SmoothShadingThresholdAngle
        {
            // The unit of the angle is not fixed here; the value passes through exactly as stored
            // in Default.
            get { return ObjectModel3DSettings.Default.SmoothShadingThresholdAngle; }
            set { ObjectModel3DSettings.Default.SmoothShadingThresholdAngle = value; }
        }

        [Description("Suffix to use for spring texture filenames")]
        [Category("Texture")]
        [Browsable(true)]
        public static string SpringTextureSuffix
        {
            // There is one suffix setting per season, five in all, and each is returned exactly as
            // stored, with no trimming or checks on it.
            get { return ObjectModel3DSettings.Default.SpringTextureSuffix; }
            set { ObjectModel3DSettings.Default.SpringTextureSuffix = value; }
        }

        [Description("Suffix to use for summer texture filenames")]
        [Category("Texture")]
        [Browsable(true)]
        public static string SummerTextureSuffix
        {
            get { return ObjectModel3DSettings.Default.SummerTextureSuffix; }
            set { ObjectModel3DSettings.Default.SummerTextureSuffix = value; }
        }


        [Description("Suffix to use for autumn texture filenames")]
        [Category("Texture")]
        [Browsable(true)]
        public static string AutumnTextureSuffix
        {
            get { return ObjectModel3DSettings.Default.AutumnTextureSuffix; }
            set { ObjectModel3DSettings.Default.AutumnTextureSuffix = value; }
        }

        [Description("Suffix to use for winter texture filenames")]
        [Category("Texture")]
        [Browsable(true)]
        public static string WinterTextureSuffix
        {
            get { return ObjectModel3DSettings.Default.WinterTextureSuffix; }
            set { ObjectModel3DSettings.Default.WinterTextureSuffix = value; }
        }

        [Description("Suffix to use for hard winter texture filenames")]
        [Category("Texture")]
        [Browsable(true)]
        public static string HardWinterTextureSuffix
        {
            get { return ObjectModel3DSettings.Default.HardWinterTextureSuffix; }
            set { ObjectModel3DSettings.Default.HardWinterTextureSuffix = value; }
        }

        [Description("Determines if the material name of a material is used for the display name. When the material name is not used, the display name is derived from the color and texture of the material.")]
        [Category("Material")]
        [Browsable(true)]
        public static bool UseMaterialName
        {
            get { return ObjectModel3DSettings.Default.UseMaterialName; }
            // When false, the display name comes from the material's color and texture, as the
            // attribute text explains.
            set { ObjectModel3DSettings.Default.UseMaterialName = value; }
        }

        [Description("The default season settings used for objects.")]
        [Category("Season")]
        [Browsable(true)]
        [Editor(typeof(SeasonsEditor), typeof(UITypeEditor))]
        public static string DefaultSeason
        {
            // This is a plain string edited through SeasonsEditor instead of a text box, so its
            // format is whatever that editor and the stored setting agree on.
            get { return ObjectModel3DSettings.Default.DefaultSeason; }
            set { ObjectModel3DSettings.Default.DefaultSeason = value; }
        }
    }
}
