/*
 * Declares the footprint change options and the roof shapes for buildings.
 */
using EvviRex.Coordinates;
using EvviRex.ObjectModel3D;

namespace EvviRex.ObjectEditor.Building
{
	public enum FootprintModification
	{
		None,
		Extra_Gable_Rectangle,
		Extra_Gable_Lshape,
	}

	public enum RoofType
	{
		Flat,
		Hipped,
		Gabled
	}
}
