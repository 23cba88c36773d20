/*
 * Holds the settings for converting one texture image. It is sent as the argument of the
 * ConvertSingleTexture event, which EventDistributor passes unchanged to each registered receiver.
 */
namespace EvviRex.Interfaces.Events
{
    // inside the namespace, so these names bind here before the older EvviRex.Interfaces copies
    using EvviRex.Interfaces.Interfaces;

    public class ConvertSingleTextureParameters
    {
        public object ObjectModel { get; set; }
        public ITextureImage TextureImage { get; set; }
        /// <summary>
        /// Width and Height have no initializer and are not checked here, so a value left unset
        /// reaches receivers as zero.
        /// </summary>
        public int Width { get; set; }
        public int Height { get; set; }
        public string OutputFolder { get; set; }
        public TextureFormatWrite TextureFormat { get; set; }
        public string OutputTextureName { get; set; }
        public bool OverwriteExistingTexture { get; set; }
        public string OriginalTextureName { get; set; }
        public bool WriteMsfsTextureXml { get; set; }
    }
}
