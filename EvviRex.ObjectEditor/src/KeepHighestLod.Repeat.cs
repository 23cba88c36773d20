/*
 * Batch step that strips a model down to a single LOD.
 */
using EvviRex.ObjectModel3D;
using System;
using System.Collections.Generic;

namespace EvviRex.ObjectEditor
{
    [Serializable]
    public class KeepHighestLod : BatchOperator
    {
        public override string ToString()
        {
            return "Only keep highest LOD";
        }

        public void Register() { }


        public void Perform(ObjectModel obj, Scenery scen)
        {
            int numberOfLODs = obj.GetNumberOfLODs();

            if (numberOfLODs > 1)
            {
                List<int> LODs = obj.GetLODs(true);

                // Removes every entry of GetLODs(true) except the last; for example, with three
                // LODs [a, b, c] it removes a and b and keeps c. With one LOD or none, nothing is
                // removed.
                for (int j = 0; j < numberOfLODs - 1; j++)
                {
                    obj.RemoveLOD(LODs[j]);
                }
            }
        }

        public bool AllowMultipleInstances()
        {
            return false;
        }
    }
}
