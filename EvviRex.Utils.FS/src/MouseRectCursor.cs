/*
 * Lists cursor shapes for a mouse rectangle, where None is -1 and Normal is 0.
 */
namespace EvviRex.Utils.FS
{
	public enum MouseRectCursor
	{
		None = -1,
		Normal,
		UpArrow,
		DownArrow,
		LeftArrow,
		RightArrow,
		Hand,
		Crosshair,
		Grab
	}
}
