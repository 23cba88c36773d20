/*
 * Acts as the sink step of the filter graph, with one input and no outputs. GetImage returns the
 * tile produced by the step wired to its input for the given cell, bounding box and mask, so the
 * graph's result can be read from this step.
 */
using EvviRex.Geometry;
using Emgu.CV;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;

namespace EvviRex.scenProc.DataModel.TextureFilter
{
    [DataContract]
    public class CVOutputImage : CVStep
    {
        public CVOutputImage() : base(1,0)
        {
            InputConnectors[0] = new InputConnector(ConnectorBands.Any);
        }
        public override Mat GetImage(int outputIndex, GridCell cell, BoundingBox bbox, Mat mask = null)
        {
            return InputConnectors[0].ConnectedOutputConnector.GetImage( cell, bbox, mask);
        }
        public override string StepName()
        {
            return "Output image";
        }
        public override Bitmap Icon()
        {
            return Properties.CVDetectStepIcons.output;
        }

    }
}
