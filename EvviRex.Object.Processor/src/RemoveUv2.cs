/*
 * Batch step that removes the second texture coordinate set from every model part of the object.
 */
using EvviRex.Object.DataModel;

namespace EvviRex.Object.Processor
{
	public class RemoveUv2:BatchOperator
	{
		public RemoveUv2():base("Remove UV2", false)
		{
		}

		public override void Perform(ObjectModel objectModel, Scenery scenery)
		{
			foreach(var part in objectModel.ModelPartList)
			{
				part.RemoveTextureCoordinates2();
			}
		}
	}
}
