using EvviRex.Utils;
using EvviRex.FSUtils;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.IO;

namespace EvviRex.TextureObject
{
  /// <summary>
  /// A wrapper class around <see cref="TextureSettings"/> class.
  /// </summary>
  /// <remarks>This class is a wrapper around <see cref="TextureSettings"/> class for using in a graphical user interface.
  /// It exposes the settings so they can be edited in a property grid.</remarks>
  public class TextureSettingsWrapper
  {
    /// <summary>
    /// Reset the settings to the default ones.
    /// </summary>
    /// <remarks>This method resets the settings to the default ones. There is no need to save the settings,
    /// the settings a reset in memory.
    /// The process of detecting ImageTool is kicked off after the settings have been reset.</remarks>
    public void Reset()
    {
      EvviRex.TextureObject.TextureSettings.Default.Reset();
      // Reset restores the stored defaults, which can leave ImageToolPath pointing to a missing
      // file, so detection runs right after to fill it in from an installed SDK.
      AutoDetectSettings();
    }

    /// <summary>
    /// Save the settings.
    /// </summary>
    public static void Save()
    {
      // This persists every setting, including any changes made through the instance properties,
      // since they all write to the shared TextureSettings.Default.
      EvviRex.TextureObject.TextureSettings.Default.Save();
    }

    /// <summary>
    /// Automatically sets up the location of the programs it depends on based
    /// on the detected versions of Flight simulator.
    /// </summary>
    public void AutoDetectSettings()
    {
      // An existing valid path is kept as it is; detection only overwrites a path whose file is
      // not found, including an empty one.
      if (!File.Exists(ImageToolPath))
      {
        // The SDKs are tried in a fixed order and the first one registered wins, so on a machine
        // with several installed, P3Dv2 takes priority over P3Dv4, P3Dv5 and then FSX.
        if (FSRegistry.P3Dv2SDKPath != null)
        {
          // The folder layout below the SDK root differs per SDK, which is why each branch appends
          // its own relative path to imagetool.exe.
          ImageToolPath = FSRegistry.P3Dv2SDKPath + "\\environment sdk\\imagetool.exe";
        }
        else if (FSRegistry.P3Dv4SDKPath != null)
        {
          ImageToolPath = FSRegistry.P3Dv4SDKPath + "\\imagetool.exe";
        }
        else if (FSRegistry.P3Dv5SDKPath != null)
        {
          ImageToolPath = FSRegistry.P3Dv5SDKPath + "\\imagetool.exe";
        }
        else if (FSRegistry.FSXSDKPath != null)
        {
          // If no SDK is registered the path stays unchanged, even though the file it names does
          // not exist.
          ImageToolPath = FSRegistry.FSXSDKPath + "\\environment kit\\terrain sdk\\imagetool.exe";
        }
      }
    }

    /// <summary>
    /// Get or set the path to where the texture searcher will look for textures.
    /// </summary>
    [System.ComponentModel.DescriptionAttribute("Search folder for the textures"),
    System.ComponentModel.CategoryAttribute("TextureLoader"),
    System.ComponentModel.EditorAttribute(typeof(SearchPathEditor), typeof(UITypeEditor)),
    System.ComponentModel.BrowsableAttribute(true)]
    public string TextureSearchPath
    {
      get
      {
        // All properties read and write TextureSettings.Default directly, so every wrapper
        // instance shares the same values and a change is visible at once without saving.
        return EvviRex.TextureObject.TextureSettings.Default.TextureSearchPath;
      }
      set
      {
        EvviRex.TextureObject.TextureSettings.Default.TextureSearchPath = value;
      }
    }

    /// <summary>
    /// Get or set if a debug output will be shown with the texture searcher is running.
    /// </summary>
    [System.ComponentModel.DescriptionAttribute("Show debug output of the texture searcher."),
    System.ComponentModel.CategoryAttribute("TextureLoader"),
    System.ComponentModel.BrowsableAttribute(true)]
    public bool TextureSearchDebugOutput
    {
      get
      {
        return EvviRex.TextureObject.TextureSettings.Default.TextureSearchDebugOutput;
      }
      set
      {
        EvviRex.TextureObject.TextureSettings.Default.TextureSearchDebugOutput = value;
      }
    }

    /// <summary>
    /// Get or set the setting for equivalence between BMP and DDS for the texture search.
    /// </summary>
    /// <remarks>For example if you search for test.bmp and BMPDDSEquivalence is enabled
    /// both files test.bmp are test.dds will be exmined.</remarks>
    [System.ComponentModel.DescriptionAttribute("Assume the BMP and DDS extensions are equivalent when searching for a texture as FSX does"),
    System.ComponentModel.CategoryAttribute("TextureLoader"),
    System.ComponentModel.BrowsableAttribute(true)]
    public bool BMPDDSEquivalence
    {
      get
      {
        return EvviRex.TextureObject.TextureSettings.Default.BMPDDSEquivalence;
      }
      set
      {
        // Read by TextureSearcher while building candidate files; toggling it changes which
        // alternate extensions are tried on the next search.
        EvviRex.TextureObject.TextureSettings.Default.BMPDDSEquivalence = value;
      }
    }

    /// <summary>
    /// Get or set the path where ImageTool executable is.
    /// </summary>
    [System.ComponentModel.DescriptionAttribute("The folder where ImageTool is installed"),
    System.ComponentModel.CategoryAttribute("TextureWriter"),
    System.ComponentModel.EditorAttribute(typeof(System.Windows.Forms.Design.FileNameEditor), typeof(UITypeEditor)),
    System.ComponentModel.BrowsableAttribute(true)]
    public string ImageToolPath
    {
      get
      {
        return EvviRex.TextureObject.TextureSettings.Default.ImageToolPath;
      }
      set
      {
        EvviRex.TextureObject.TextureSettings.Default.ImageToolPath = value;
      }
    }

    /// <summary>
    /// Get or set the file type used for generating the texture.
    /// </summary>
    [System.ComponentModel.CategoryAttribute("TextureWriter"),
    System.ComponentModel.DescriptionAttribute("The default texture type used for exporting textures")]
    public TextureFormatWrite DefaultType
    {
      get
      {
        return EvviRex.TextureObject.TextureSettings.Default.DefaultType;
      }
      set
      {
        EvviRex.TextureObject.TextureSettings.Default.DefaultType = value;
      }
    }

    /// <summary>
    /// Get or set if mipmaps will be added to the image when it is save with ImageTool.
    /// </summary>
    /// <remarks>It should always be enabled for FS</remarks>
    [System.ComponentModel.CategoryAttribute("TextureWriter"),
    System.ComponentModel.DescriptionAttribute("Add mipmaps when generating textures with Imagetool.")]
    public bool AddMipMap
    {
      get
      {
        return EvviRex.TextureObject.TextureSettings.Default.AddMipMap;
      }
      set
      {
        EvviRex.TextureObject.TextureSettings.Default.AddMipMap = value;
      }
    }

    /// <summary>
    /// Get or set if DDS files will be flipped or not.
    /// </summary>
    /// <remarks>FS doesn't required flipping of DDS files but GMAX and ESP do</remarks>
    [System.ComponentModel.CategoryAttribute("TextureLoader"),
    System.ComponentModel.DescriptionAttribute("Vertically flip DDS files")]
    public bool FlipDDS
    {
      get
      {
        return EvviRex.TextureObject.TextureSettings.Default.FlipDDS;
      }
      set
      {
        EvviRex.TextureObject.TextureSettings.Default.FlipDDS = value;
      }
    }

    /// <summary>
    /// Get or set what is the minimum alpha value for a pixel to be considered as transparent.
    /// </summary>
    [System.ComponentModel.CategoryAttribute("Transparency"),
    System.ComponentModel.DescriptionAttribute("Alpha values under this threshold are not considered as transparent. Use this setting to improve the minimum alpha value detection for compressed textures like JPG or PNG.")]
    public int AlphaDetectionThreshold
    {
      get
      {
        return EvviRex.TextureObject.TextureSettings.Default.AlphaDetectionThreshold;
      }
      set
      {
        // The value is stored as given; no range is enforced here.
        EvviRex.TextureObject.TextureSettings.Default.AlphaDetectionThreshold = value;
      }
    }
  }
}
