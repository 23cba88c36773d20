/*
 * Lists mouse rectangle functions, numbered from 1: Language, Drag and DragSteps.
 */
namespace EvviRex.Utils.FS
{
	public enum MouseRectFunction
	{
		Language = 1,
		Drag,
		DragSteps
	}
}
