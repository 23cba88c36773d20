/*
 * Combines two images pixel by pixel into an 8-bit image sized and banded like input A, keeping
 * the larger value of each band.
 */
using Emgu.CV;
using Emgu.CV.CvEnum;
using System.Drawing;

namespace EvviRex.scenProc.DataModel.TextureFilter
{
    public class Max : Step
    {

        public Max()
            : base(2, 1)
        {
            InputConnectors[0] = new InputConnector(this, ConnectorType.AnyNumberBand, "Input image A", true);
            InputConnectors[1] = new InputConnector(this, ConnectorType.AnyNumberBand, "Input image B", true);
            OutputConnectors[0] = new OutputConnector(this, 0, ConnectorType.AnyNumberBand, "Result max(A,B)", true);
        }

        public override Mat GetImage(int outputConnectorIndex, GridCell cell, EvviRex.Geometry.BoundingBox bbox, Mat overwriteInput = null, Mat mask = null)
        {
            // Both upstream steps are asked for the same cell, bounding box, override and mask, so
            // the two images cover the same area.
            Mat inputImageA = InputConnectors[0].ConnectedOutputConnector.GetImage(cell, bbox, overwriteInput, mask);
            Mat inputImageB = InputConnectors[1].ConnectedOutputConnector.GetImage(cell, bbox, overwriteInput, mask);

            Mat outputImage = new Mat(inputImageA.Size, DepthType.Cv8U, inputImageA.NumberOfChannels);
            // The comparison is element by element, so both inputs need the same size and band
            // count; a band value of 30 in A and 90 in B gives 90.
            CvInvoke.Max(inputImageA, inputImageB, outputImage);

            return outputImage;
        }

        public override string StepName()
        {
            return "Max value";
        }

        public override Bitmap Icon()
        {
            return Properties.CVDetectStepIcons.max;
        }
    }
}
