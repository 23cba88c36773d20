/*
 * Defines a deprecated step named Pass through with one input and one output, both of which accept
 * any number of bands. GetImage does not read the input and returns an empty 0×0 single-channel
 * 8-bit Mat.
 */
using EvviRex.Geometry;
using Emgu.CV;
using Emgu.CV.CvEnum;
using System.Drawing;

namespace EvviRex.scenProc.DataModel.TextureFilter
{
    public class PassThrough : Step
    {
        public PassThrough()
            : base(1, 1)
        {
            InputConnectors[0] = new InputConnector(this, ConnectorType.AnyNumberBand, "", true);
            OutputConnectors[0] = new OutputConnector(this, 0, ConnectorType.AnyNumberBand, "", true);
        }

        public override Mat GetImage(int outputConnectorIndex, GridCell cell, BoundingBox bbox, Mat overwriteInput = null, Mat mask = null)
        {
            // All arguments, including overwriteInput and mask, are ignored, so the result never
            // depends on the cell or bounding box.
            return new Mat(0, 0, DepthType.Cv8U, 1);
        }

        public override string StepName()
        {
            return "Pass through";
        }
        public override Bitmap Icon()
        {
            return Properties.CVDetectStepIcons.pass_through;
        }
        public override bool Deprecated()
        {
            return true;
        }
    }
}
