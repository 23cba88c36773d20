/*
 * Exposes the texture settings as static properties for a settings editor. Each getter and setter
 * goes straight to the shared TextureSettings.Default instance, and the attributes supply the
 * description, the category and, for two properties, a custom editor. Reset and Save act on that
 * same instance, so values read here always reflect what TextureSearcher and other readers of
 * TextureSettings.Default see.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Utils;

namespace EvviRex.Texture.Object
{
    public class TextureSettingsWrapper : ISettingsWrapper
    {
        public static void Reset()
        {
            TextureSettings.Default.Reset();
        }

        public static void Save()
        {
            TextureSettings.Default.Save();
        }

        /// <summary>
        /// A ';'-separated list that TextureSearcher reads on every search. Entries may contain
        /// [FSPATH] and [MCXTEMP]; an entry containing ':' is absolute, and any other is relative
        /// to the model's folder. An empty entry adds nothing.
        /// </summary>
        [Description("Search folder for the textures"), Category("TextureLoader"), Browsable(true), Editor(typeof(SearchPathEditor), typeof(UITypeEditor))]
        public static string TextureSearchPath
        {
            get => TextureSettings.Default.TextureSearchPath;
            set => TextureSettings.Default.TextureSearchPath = value;
        }

        /// <summary>
        /// Read at the start of each FindTexture; while false, the searcher raises no log events.
        /// Defaults to false.
        /// </summary>
        [Description("Show debug output of the texture searcher."), Category("TextureLoader"), Browsable(true)]
        public static bool TextureSearchDebugOutput
        {
            get => TextureSettings.Default.TextureSearchDebugOutput;
            set => TextureSettings.Default.TextureSearchDebugOutput = value;
        }

        /// <summary>
        /// When true, the searcher also tries .dds for a .bmp name and .bmp for a .dds name.
        /// Defaults to true.
        /// </summary>
        [Description("Assume the BMP and DDS extensions are equivalent when searching for a texture as FSX does"), Category("TextureLoader"), Browsable(true)]
        public static bool BMPDDSEquivalence
        {
            get => TextureSettings.Default.BMPDDSEquivalence;
            set => TextureSettings.Default.BMPDDSEquivalence = value;
        }

        /// <summary>
        /// When true, the searcher also tries .dds for a .png name and, if nothing else matched,
        /// .png for a .dds name. Defaults to true.
        /// </summary>
        [Description("Assume the PNG and DDS extensions are equivalent when searching for a texture as MSFS does"), Category("TextureLoader"), Browsable(true)]
        public static bool PNGDDSEquivalence
        {
            get => TextureSettings.Default.PNGDDSEquivalence;
            set => TextureSettings.Default.PNGDDSEquivalence = value;
        }

        [Description("The folder where ImageTool is installed"), Category("TextureWriter"), Browsable(true), Editor(typeof(System.Windows.Forms.Design.FileNameEditor), typeof(UITypeEditor))]
        public static string ImageToolPath
        {
            get => TextureSettings.Default.ImageToolPath;
            set => TextureSettings.Default.ImageToolPath = value;
        }

        /// <summary>
        /// Defaults to DDS in the settings class.
        /// </summary>
        [Description("The default texture type used for exporting textures"), Category("TextureWriter")]
        public static TextureFormatWrite DefaultType
        {
            get => TextureSettings.Default.DefaultType;
            set => TextureSettings.Default.DefaultType = value;
        }

        /// <summary>
        /// Defaults to true.
        /// </summary>
        [Description("Add mipmaps when writing DDS or DXT BMP files"), Category("TextureWriter")]
        public static bool AddMipMap
        {
            get => TextureSettings.Default.AddMipMap;
            set => TextureSettings.Default.AddMipMap = value;
        }

        /// <summary>
        /// Defaults to true.
        /// </summary>
        [Description("Compress textures when writing DDS or DXT BMP files."), Category("TextureWriter")]
        public static bool CompressTexture
        {
            get => TextureSettings.Default.CompressTexture;
            set => TextureSettings.Default.CompressTexture = value;
        }

        /// <summary>
        /// Defaults to false.
        /// </summary>
        [Description("Add an alpha channel also when it is fully white when wrting DDS or DXT BMP files."), Category("TextureWriter")]
        public static bool IncludeWhiteAlpha
        {
            get => TextureSettings.Default.IncludeWhiteAlpha;
            set => TextureSettings.Default.IncludeWhiteAlpha = value;
        }

        /// <summary>
        /// Defaults to false.
        /// </summary>
        [Description("When a alpha channel with only white and black is found write it as DXT1 instead of DXT3/5."), Category("TextureWriter")]
        public static bool BlackWhiteAlphaAsDxt1
        {
            get => TextureSettings.Default.BlackWhiteAlphaAsDxt1;
            set => TextureSettings.Default.BlackWhiteAlphaAsDxt1 = value;
        }

        /// <summary>
        /// Both origin settings default to the TextureOrigin value named Default.
        /// </summary>
        [Description("The location of the texture origin when reading textures (not all formats use this setting). For DDS files FSX/P3D use a top origin, and MSFS/X-Plane use a bottom origin."), Category("TextureLoader")]
        public static TextureOrigin TextureOriginRead
        {
            get => TextureSettings.Default.TextureOriginRead;
            set => TextureSettings.Default.TextureOriginRead = value;
        }

        [Description("The location of the texture origin when writing textures (not all formats use this setting). For DDS files FSX/P3D use a top origin, and MSFS/X-Plane use a bottom origin."), Category("TextureWriter")]
        public static TextureOrigin TextureOriginWrite
        {
            get => TextureSettings.Default.TextureOriginWrite;
            set => TextureSettings.Default.TextureOriginWrite = value;
        }

        /// <summary>
        /// Defaults to 5.
        /// </summary>
        [Description("Alpha values under this threshold are not considered as transparent. Use this setting to improve the minimum alpha value detection for compressed textures like JPG or PNG."), Category("Transparency")]
        public static int AlphaDetectionThreshold
        {
            get => TextureSettings.Default.AlphaDetectionThreshold;
            set => TextureSettings.Default.AlphaDetectionThreshold = value;
        }
    }
}
