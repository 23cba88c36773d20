namespace EvviRex.Object.DataModel;

/// <summary>
/// The screen resolutions LOD calculations can assume. Each value is named NAME_WIDTHxHEIGHT, and
/// the pixel counts are read from that name.
/// </summary>
public class ScreenResolution
{
    public enum ScreenResolutionValues
    {
        XGA_1024x768,
        HD_1280x720,
        SXGA_1280x1024,
        WXGA_1366x768,
        HDPlus_1600x900,
        WSXGAPlus_1680x1050,
        FHD_1920x1080,
        WUXGA_1920x1200,
        QHD_2560x1440,
        UWQHD_3440x1440,
        UHD_3840x2160
    }

    public static int GetHorizontalResolution(ScreenResolutionValues resolution) => GetSize(resolution)[0];

    public static int GetVerticalResolution(ScreenResolutionValues resolution) => GetSize(resolution)[1];

    private static int[] GetSize(ScreenResolutionValues resolution)
    {
        string name = resolution.ToString();
        return name.Substring(name.IndexOf('_') + 1).Split('x').Select(int.Parse).ToArray();
    }
}
