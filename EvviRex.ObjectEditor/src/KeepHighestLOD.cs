/*
 * Batch operation that keeps one LOD of an object and removes every other one.
 */
using System;
using System.Collections.Generic;

using EvviRex.ObjectModel3D;

namespace EvviRex.ObjectEditor
{
    [Serializable]
    public class KeepHighestLOD : BatchOperator
    {
        public override string ToString()
        {
            return "Only keep highest LOD";
        }

        public void Register()
        {
        }

        public void Perform(ObjectModel obj, Scenery scen)
        {
            int numLods = obj.GetNumberOfLODs();
            if (numLods > 1)
            {
                // With three LODs the loop removes lodList[0] and lodList[1] and keeps lodList[2],
                // the last entry from GetLODs(true); the list is fetched before removal so its
                // indices stay valid.
                List<int> lodList = obj.GetLODs(true);
                for (int i = 0; i < numLods - 1; i++)
                {
                    obj.RemoveLOD(lodList[i]);
                }
            }
        }

        public bool AllowMultipleInstances()
        {
            return false;
        }
    }
}
