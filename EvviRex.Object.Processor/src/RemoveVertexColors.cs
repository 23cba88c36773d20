/*
 * Batch step that removes vertex colors from every model part of the object, across all LODs.
 */
using EvviRex.Object.DataModel;

namespace EvviRex.Object.Processor
{
	public class RemoveVertexColors:BatchOperator
	{
		public RemoveVertexColors():base("Remove vertex colors", false)
		{
		}

		public override void Perform(ObjectModel objectModel, Scenery scenery)
		{
			foreach (var part in objectModel.ModelPartList)
			{
				part.RemoveVertexColors();
			}
		}
	}
}
