/*
 * Freezes animations: each animation transform on an animated node is replaced by the static
 * transformation it gives at AnimationFrame, and the scene graph is optimized afterwards.
 */
using System.ComponentModel;
using EvviRex.Geometry;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;

namespace EvviRex.Object.Processor
{
    public class AnimationFixer : BatchOperator
    {
        /// <summary>
        /// Optional; when null, every animation is fixed.
        /// </summary>
        private readonly IRendererState? _rendererState;

        public AnimationFixer(IRendererState? rendererState)
            : base("Fix animations", false)
        {
            _rendererState = rendererState;
        }

        /// <summary>
        /// Gets or sets the animation frame number to which the animation is fixed.
        /// </summary>
        [Description("Animation frame number to fix the animation at")]
        [Browsable(true)]
        public double AnimationFrame { get; set; }

        public override void Perform(ObjectModel objectModel, Scenery scenery)
        {
            foreach (SceneGraphNode node in objectModel.NodeList)
            {
                if (node.HasAnimation(AnimationType.Any))
                {
                    for (int ix = 0; ix < node.TransformItems.Count; ix++)
                    {
                        ITransformItem tr = node.TransformItems[ix];
                        // With a renderer state, only animations for which it returns true are
                        // replaced. Writing back by index keeps each transform's position in the
                        // node's stack, and therefore the order in which transforms combine.
                        if (tr is Animation && (_rendererState?.GetAnimationState(tr as IAnimation) ?? true))
                        {
                            node.TransformItems[ix] = tr.GetTransformation(AnimationFrame);
                        }
                    }
                }
            }
            objectModel.OptimizeSceneGraph();
        }
    }
}
