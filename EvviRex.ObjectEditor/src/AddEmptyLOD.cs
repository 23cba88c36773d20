/*
 * Batch operator that gives a model an empty level of detail: Perform appends a new ModelPart
 * flagged EmptyLOD, carrying the configured LOD value, to the root node's children.
 * AllowMultipleInstances reports false, and Register does nothing.
 */
using System;
using System.ComponentModel;

using EvviRex.ObjectModel3D;

namespace EvviRex.ObjectEditor
{
    /// <summary>
    /// Summary description for AddEmptyLOD.
    /// </summary>
    [Serializable]
    public class AddEmptyLOD : BatchOperator
    {
        #region Public properties
        [Description("LOD value of empty LOD that is created")]
        [Browsable(true)]
        public int LOD { get; set; }

        #endregion

        #region Constructor
        public AddEmptyLOD()
        {
            // Default LOD value until it is changed through the property grid.
            this.LOD = 5;
        }
        #endregion

        #region Public methods
        public override string ToString()
        {
            return "Add empty LOD";
        }

        public void Register()
        {
            // Nothing to register
        }

        public bool AllowMultipleInstances()
        {
            return false;
        }

        public void Perform(ObjectModel obj, Scenery scen)
        {
            // Nothing is added when the model already reports an empty LOD.
            if (!obj.ContainsEmptyLOD())
            {
                var lastnode = new ModelPart();
                lastnode.LOD = LOD;
                lastnode.EmptyLOD = true;
                obj.RootNode.Children.Add(lastnode);
            }
        }
        #endregion
    }
}
