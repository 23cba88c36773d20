/*
 * Holds the settings for a batch texture conversion. It is sent as the argument of the
 * ConvertTextures event, which EventDistributor passes unchanged to each registered receiver.
 */
namespace EvviRex.Interfaces.Events
{
    // inside the namespace, so these names bind here before the older EvviRex.Interfaces copies
    using EvviRex.Interfaces.Interfaces;

    public class ConvertTexturesParameters
    {
        /// <summary>
        /// These three initializers give a new instance power-of-two sizing, DDS output and a
        /// 1024x1024 size. Every other property starts at its type default, such as false, zero or
        /// null, until the caller sets it.
        /// </summary>
        public TextureSizeType RequireTextureSize { get; set; } = TextureSizeType.PowerOfTwo;
        public TextureFormatWrite TextureFormat { get; set; } = TextureFormatWrite.DDS;
        public CommonTextureSize TextureSize { get; set; } = CommonTextureSize.size_1024x1024;
        public object ObjectModel { get; set; }
        public string OutputPath { get; set; }
        public bool PrefixWithModelName { get; set; }
        public string OverwritePrefixName { get; set; }
        public bool OverwriteExistingTextures { get; set; }
        public TextureOrigin TextureOrigin { get; set; }
        public bool MinimizeAmountTextures { get; set; }
        public int BorderSize { get; set; }
        public bool SkipAlpha { get; set; }
        public bool ColorsToVertices { get; set; }
        public bool WriteMsfsTextureXml { get; set; }
    }
}
