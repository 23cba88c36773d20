/*
 * Batch operator that freezes animations. For every node with animation, each active Animation in
 * its transform list is replaced by the fixed transformation it gives at AnimationFrame, and the
 * scene graph is then optimized. Inactive animations stay as they are.
 */
using System;
using System.ComponentModel;
using EvviRex.ObjectModel3D;

namespace EvviRex.ObjectEditor
{
    /// <summary>
    /// Summary description for AnimationFixer.
    /// </summary>
    [Serializable]
    public class AnimationFixer : BatchOperator
    {
        #region Public properties
        [Description("Animation frame number to fix the animation at")]
        [Browsable(true)]
        public double AnimationFrame { get; set; }
        #endregion

        #region Public methods
        public override string ToString()
        {
            return "Fix animations";
        }

        public void Register()
        {
            // Nothing to register
        }

        public void Perform(ObjectModel obj, Scenery scen)
        {
            foreach (var node in obj.NodeList)
            {
                if (node.HasAnimation())
                {
                    // An index loop is used because list slots are assigned during the walk, which
                    // a foreach over the same list would not allow.
                    for (var i = 0; i < node.TransformItems.Count; i++)
                    {
                        var item = node.TransformItems[i];
                        if (item is Animation && (item as Animation).Active)
                        {
                            node.TransformItems[i] = (TransformItem)item.GetTransformation(AnimationFrame);
                        }
                    }
                }
            }
            // Runs once, after every node has been converted.
            obj.OptimizeSceneGraph();
        }

        public bool AllowMultipleInstances()
        {
            return false;
        }
        #endregion
    }
}
