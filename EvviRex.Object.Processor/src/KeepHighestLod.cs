/*
 * Removes every LOD but one, keeping only the last value in the list GetLods returns; models with
 * one LOD or none are left unchanged.
 */
using EvviRex.Object.DataModel;

namespace EvviRex.Object.Processor
{
    public class KeepHighestLod : BatchOperator
    {
        public KeepHighestLod()
            :base("Only keep highest LOD")
        {
        }
        
        public override void Perform(ObjectModel objectModel, Scenery scenery)
        {
            int lods = objectModel.GetNumberOfLods();
            if (lods > 1)
            {
                List<int> lodValues = objectModel.GetLods();
                for (int l = 0; l < lods - 1; l++)
                {
                    objectModel.RemoveLod(lodValues[l]);
                }
            }
        }
    }
}
