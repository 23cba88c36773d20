/*
 * Batch step that gives a model one empty LOD node at the LOD number held in LOD, unless the model
 * already has an empty LOD, so repeated runs add at most one.
 */
using EvviRex.ObjectModel3D;
using System;
using System.ComponentModel;

namespace EvviRex.ObjectEditor
{
    [Serializable]
    public class AddEmptyLod : BatchOperator
    {
        [Description("LOD value of empty LOD that is created"), Browsable(true)]
        public int LOD { get; set; }

        public AddEmptyLod()
            : base()
        {
            LOD = 5;
        }

        public override string ToString()
        {
            return "Add empty LOD";
        }

        public void Register() { }

        public bool AllowMultipleInstances()
        {
            return false;
        }

        public void Perform(ObjectModel obj, Scenery scen)
        {
            // The guard makes the step idempotent: a second run on the same model adds nothing.
            if (!obj.ContainsEmptyLOD())
            {
                ModelPart part = new ModelPart();
                part.LOD = LOD;
                part.EmptyLOD = true;

                obj.RootNode.AddChild(part);
            }
        }
    }
}
