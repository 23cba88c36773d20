/*
 * Lists the footprint changes a building can be given.
 */
namespace EvviRex.Object.Processor.Building
{
	public enum FootprintModification
	{
		None,
		Extra_Gable_Rectangle,
		Extra_Gable_Lshape
	}
}
