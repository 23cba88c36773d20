using EvviRex.Interfaces.Interfaces;
using System.ComponentModel;

namespace EvviRex.Object.Processor
{
    /// <summary>
    /// Wraps the processor settings in a wrapper that can be used by other classes withoutforcing it to reference that DLL.
    /// </summary>
    public class ObjectProcessorSettingsWrapper : ISettingsWrapper
    {
        /// <summary>
        /// Resets the settings to their default values.
        /// </summary>
        public static void Reset()
        {
            // Restores the DefaultSettingValue values, for example "bump" for the bump suffix and
            // True for removing duplicate extensions.
            ObjectProcessorSettings.Default.Reset();
        }

        /// <summary>
        /// Saves the existing settings.
        /// </summary>
        public static void Save()
        {
            // Setter changes stay in memory until this is called. The values are user scoped, so
            // each Windows user keeps a separate copy.
            ObjectProcessorSettings.Default.Save();
        }

        /// <summary>
        /// Gets or sets the suffix for night texture filenames.
        /// </summary>
        [Description("Suffix to use for night texture filenames")]
        [Category("Texture")]
        [Browsable(true)]
        public static string NightTextureSuffix
        {
            // Every property is static and forwards to the single synchronized
            // ObjectProcessorSettings.Default, so all callers share the same values.
            get => ObjectProcessorSettings.Default.NightTextureSuffix;
            set => ObjectProcessorSettings.Default.NightTextureSuffix = value;
        }

        /// <summary>
        /// Gets or sets the suffix for specular texture filenames.
        /// </summary>
        [Description("Suffix to use for specular texture filenames")]
        [Category("Texture")]
        [Browsable(true)]
        public static string SpecularTextureSuffix
        {
            // The default is "S".
            get => ObjectProcessorSettings.Default.SpecularTextureSuffix;
            set => ObjectProcessorSettings.Default.SpecularTextureSuffix = value;
        }

        /// <summary>
        /// Gets or sets the suffix for metallic texture filenames.
        /// </summary>
        [Description("Suffix to use for metallic texture filenames")]
        [Category("Texture")]
        [Browsable(true)]
        public static string MetallicTextureSuffix
        {
            // The default is "C". The night, specular and metallic defaults are short codes, while
            // the bump, detail and fresnel defaults are whole words.
            get => ObjectProcessorSettings.Default.MetallicTextureSuffix;
            set => ObjectProcessorSettings.Default.MetallicTextureSuffix = value;
        }

        /// <summary>
        /// Gets or sets the suffix for detail texture filenames.
        /// </summary>
        [Description("Suffix to use for detail texture filenames")]
        [Category("Texture")]
        [Browsable(true)]
        public static string DetailTextureSuffix
        {
            get => ObjectProcessorSettings.Default.DetailTextureSuffix;
            set => ObjectProcessorSettings.Default.DetailTextureSuffix = value;
        }

        /// <summary>
        /// Gets or sets the suffix for bump texture filenames.
        /// </summary>
        [Description("Suffix to use for bump texture filenames")]
        [Category("Texture")]
        [Browsable(true)]
        public static string BumpTextureSuffix
        {
            get => ObjectProcessorSettings.Default.BumpTextureSuffix;
            set => ObjectProcessorSettings.Default.BumpTextureSuffix = value;
        }

        /// <summary>
        /// Gets or sets the suffix for fresnel texture filenames.
        /// </summary>
        [Description("Suffix to use for fresnel texture filenames")]
        [Category("Texture")]
        [Browsable(true)]
        public static string FresnelTextureSuffix
        {
            get => ObjectProcessorSettings.Default.FresnelTextureSuffix;
            set => ObjectProcessorSettings.Default.FresnelTextureSuffix = value;
        }

        /// <summary>
        /// Gets or sets the setting for removing duplicate extensions when converting textures.
        /// </summary>
        [Description("Defines if the texture converter should remove duplicate extensions when converting textures. When set to true MSFS textures like texture.PNG.DDS will be stripped of both extensions before saving to a different format.")]
        [Category("Texture Converter")]
        [Browsable(true)]
        public static bool TextureConverterRemoveDuplicateExtensions
        {
            // Defaults to True.
            get => ObjectProcessorSettings.Default.TextureConverterRemoveDuplicateExtensions;
            set => ObjectProcessorSettings.Default.TextureConverterRemoveDuplicateExtensions = value;
        }

        /// <summary>
        /// Gets or sets the setting for white emissive colors on materials when they have an emissive texture.
        /// </summary>
        [Description("When enabled the emissive color of materials will be set to white for materials that have an emissive texture assigned. It only affects object readers that have this processing step enabled for them.")]
        [Category("Color")]
        [Browsable(true)]
        public static bool EmissiveTextureWhiteColor
        {
            // Defaults to False.
            get => ObjectProcessorSettings.Default.EmissiveTextureWhiteColor;
            set => ObjectProcessorSettings.Default.EmissiveTextureWhiteColor = value;
        }
    }
}
