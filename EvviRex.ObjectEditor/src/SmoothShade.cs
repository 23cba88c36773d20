/*
 * Batch step that applies smooth shading to every model part of an object.
 */
using EvviRex.ObjectModel3D;
using System;
namespace EvviRex.ObjectEditor
{
    [Serializable()]
    public class SmoothShade : BatchOperator
    {
        public override string ToString()
        {
            return "Smooth shade";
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
            // Parts are enumerated as scene graph nodes and cast back to ModelPart to call
            // SmoothShade.
            foreach (SceneGraphNode mod in obj.ModelPartList)
            {
                ((ModelPart)mod).SmoothShade();
            }
        }
    }
}
