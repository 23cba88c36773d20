/*
 * Batch step that makes an object use a fixed bounding box: it sets the override flag and stores
 * as the override the object's bounding box passed through Buffer with the Scale property.
 */
using System.ComponentModel;
using EvviRex.Object.DataModel;

namespace EvviRex.Object.Processor
{
    public class OverrideBoundingBox : BatchOperator
    {
        [Description("The scaling to be applied to the bounding box of the object for the overridden bounding box.")]
        [Browsable(true)]
        public double Scale { get; set; } = 1;

        public OverrideBoundingBox() : base("Override bounding box", false)
        {
        }

        public override void Perform(ObjectModel objectModel, Scenery scenery)
        {
            objectModel.DoOverrideBoundingBox = true;
            objectModel.OverrideBoundingBox = objectModel.GetBoundingBox(0, false).Buffer(Scale);
        }
    }
}
