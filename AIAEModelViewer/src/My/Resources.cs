/*
 * Exposes the status-strip images as properties that each call Get with their own resource name.
 * This class keeps no bitmap of its own, only the ResourceManager that looks them up.
 */
using System.Drawing;
using System.Resources;

namespace AIAEModelViewer.My.Resources;

/// <summary>
/// The button images of the status strip (Resources.resx).
/// </summary>
internal static class Resources
{
	/// <summary>
	/// The base name must match the embedded .resources name. It is the root namespace plus the
	/// resx file name. If it does not match, GetObject throws MissingManifestResourceException on
	/// first use.
	/// </summary>
	private static readonly ResourceManager ResourceManager = new ResourceManager("AIAEModelViewer.Resources", typeof(Resources).Assembly);

	/// <summary>
	/// The cast assumes the named entry is an image. If the name is absent, GetObject returns null,
	/// and so does the property.
	/// </summary>
	private static Bitmap Get(string name) => (Bitmap)ResourceManager.GetObject(name);

	internal static Bitmap btn_ico_colorpicker => Get("btn_ico_colorpicker");
	internal static Bitmap btn_ico_lodtxt => Get("btn_ico_lodtxt");
	internal static Bitmap btn_ico_texture2 => Get("btn_ico_texture2");
	internal static Bitmap btn_ico_view => Get("btn_ico_view");
	internal static Bitmap btn_ico_freerotate => Get("btn_ico_freerotate");
	internal static Bitmap btn_ico_front => Get("btn_ico_front");
	internal static Bitmap btn_ico_back => Get("btn_ico_back");
	internal static Bitmap btn_ico_top => Get("btn_ico_top");
	internal static Bitmap btn_ico_bottom => Get("btn_ico_bottom");
	internal static Bitmap btn_ico_left => Get("btn_ico_left");
	internal static Bitmap btn_ico_right => Get("btn_ico_right");
	internal static Bitmap btn_ico_about => Get("btn_ico_about");
}
