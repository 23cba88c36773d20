/*
 * Names which axis or convention a model treats as up.
 */
namespace EvviRex.ObjectModel3D
{
	public enum UpAxis
	{
		YAxis = 0,
		ZAxis,
		FS,
		ENU,
		WUN
	}
}
