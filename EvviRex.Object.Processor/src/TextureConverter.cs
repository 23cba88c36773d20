/*
 * Holds the texture conversion settings as properties that can be shown in a property grid, and
 * hands them on instead of converting anything itself. Each Perform call copies the current
 * settings and the model into one parameter object and raises the ConvertTextures event with it.
 * The scenery-free Perform simply forwards to the override with a null scenery. The instance
 * registers with the shared event distributor when it is built and unregisters only when the
 * finalizer runs.
 */
using EvviRex.Interfaces.Events;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Object.DataModel.Interfaces;
using EvviRex.Texture.Object;
using EvviRex.Utils.FS;
using System.ComponentModel;
using System.Windows.Forms.Design;

namespace EvviRex.Object.Processor;

public class TextureConverter : BatchOperator, IObjectProcessor, ITransmitConvertTextures
{
  public event ConvertTextures? ConvertTextures;

  /// <summary>
  /// The base class receives the operation name and a flag. The registration that follows is paired
  /// with the unregistering in the finalizer, so the instance stays registered until it is
  /// collected.
  /// </summary>
  public TextureConverter() : base("Convert textures", false)
  {
    EventDistributor.Instance.RegisterComponent(this);
  }
  ~TextureConverter()
  {
    EventDistributor.Instance.UnRegisterComponent(this);
  }
  /// <summary>
  /// Without a scenery the same settings are sent on; only the scenery-free path calls this.
  /// </summary>
  public void Perform(ObjectModel objectModel)
  {
    Perform(objectModel, null);
  }
  
  /// <summary>
  /// The default path is built once per instance from the configured simulator folder plus a fixed
  /// subfolder. Changing that folder later does not change the value of an existing instance.
  /// </summary>
  [Description("Folder to export the textures to")]
  [Browsable(true)]
#pragma warning disable CA1416
  [Editor(typeof(FolderNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
#pragma warning restore CA1416
  public string OutputPath { get; set; } = FsUtilsSettingsWrapper.GetFsFolder() + @"\Addon scenery\texture";

  [Description("Prefix texture names with model name")]
  [Browsable(true)]
  public bool PrefixWithModelName { get; set; }

  /// <summary>
  /// This is hidden from the property grid and has no initializer, so it stays null unless code
  /// sets it.
  /// </summary>
  [Description("Overwrite the model name with this value when prefixing texture names.")]
  [Browsable(false)]
  public string OverwritePrefixName { get; set; }
  
  [Description("Overwrite textures when they already exist")]
  [Browsable(true)]
  public bool OverwriteExistingTextures { get; set; }
  
  [Description("Specifies if the texture is required to have a specific size.")]
  [Browsable(true)]
  public TextureSizeType RequireTextureSize { get; set; } = TextureSizeType.None;
  
  [Description("Minimize the amount of textures in the model")]
  [Browsable(true)]
  public bool MinimizeAmountTextures { get; set; }

  /// <summary>
  /// With no initializer the border defaults to 0 pixels. Like SkipAlpha and TextureSize, it is
  /// still copied into the parameters when minimizing is off.
  /// </summary>
  [Description("Border size in pixels that will be added around each texture to prevent visible seams when minimizing textures")]
  [Browsable(true)]
  public int BorderSize { get; set; }
  
  [Description("Skip textures with an alpha channel when minimizing textures")]
  [Browsable(true)]
  public bool SkipAlpha { get; set; }
  
  [Description("Texture format to convert to")]
  [Browsable(true)]
  public TextureFormatWrite TextureFormat { get; set; } = TextureFormatWrite.DDS;
  
  /// <summary>
  /// The default is read from the texture settings when the instance is created, not when Perform
  /// runs.
  /// </summary>
  [Description("The location of the texture origin (not used for all formats, but FSX/P3D use top for DDS, while MSFS and X-Plane use bottom.")]
  [Browsable(true)]
  public TextureOrigin TextureOrigin { get; set; } = TextureSettingsWrapper.TextureOriginWrite;
  
  [Description("When set to true material colors are converted to vertex colors, when set to false they will be turned into textures.")]
  [Browsable(true)]
  public bool ColorsToVertices { get; set; }
  
  [Description("The texture size to use when minimizing textures")]
  [Browsable(true)]
  public CommonTextureSize TextureSize { get; set; } = CommonTextureSize.size_1024x1024;
  
  [Description("When set to true a MSFS 2024 XML file with meta data about the texture is written together with the texture.")]
  [Browsable(true)]
  public bool WriteMsfsTextureXml { get; set; }

  /// <summary>
  /// No conversion happens here. The settings are packed and sent to whichever handler subscribed
  /// through the event distributor, and with no subscriber nothing is done.
  /// </summary>
  public override void Perform(ObjectModel objectModel, Scenery? scenery)
  {
    // Every setting is copied when the call is made, so later property changes do not affect a
    // conversion already requested.
    ConvertTexturesParameters param = new()
    {
      ObjectModel = objectModel,
      BorderSize = BorderSize,
      ColorsToVertices = ColorsToVertices,
      MinimizeAmountTextures = MinimizeAmountTextures,
      OutputPath = OutputPath,
      OverwriteExistingTextures = OverwriteExistingTextures,
      PrefixWithModelName = PrefixWithModelName,
      OverwritePrefixName = OverwritePrefixName,
      RequireTextureSize = RequireTextureSize,
      SkipAlpha = SkipAlpha,
      TextureFormat = TextureFormat,
      TextureOrigin = TextureOrigin,
      TextureSize = TextureSize,
      WriteMsfsTextureXml = WriteMsfsTextureXml
    };
    // Every subscribed handler runs on the calling thread, in subscription order, before Perform
    // returns.
    ConvertTextures?.Invoke(param);
  }
}
