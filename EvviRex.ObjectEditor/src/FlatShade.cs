/*
 * Batch operator that flat shades an object by calling FlatShade on each of its model parts; the
 * scenery argument is not read.
 */
using EvviRex.ObjectModel3D;

namespace EvviRex.ObjectEditor
{
    [System.Serializable]
    public class FlatShade : BatchOperator
    {
        public override string ToString()
        {
            return "Flat shade";
        }

        public void Register()
        {
        }

        public bool AllowMultipleInstances()
        {
            return false;
        }

        public void Perform(ObjectModel obj, Scenery scen)
        {
            foreach (ModelPart mp in obj.ModelPartList)
            {
                mp.FlatShade();
            }
        }
    }
}
