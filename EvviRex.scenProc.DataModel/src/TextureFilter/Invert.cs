/*
 * Produces the negative of its input by subtracting it from the constant 255, keeping the input's
 * size and band count in an 8-bit result.
 */
using Emgu.CV;
using Emgu.CV.CvEnum;
using System.Drawing;
using EvviRex.Geometry;

namespace EvviRex.scenProc.DataModel.TextureFilter
{
    public class Invert : Step
    {
        public Invert()
            : base(1, 1)
        {
            InputConnectors[0] = new InputConnector(this, ConnectorType.AnyNumberBand, "Input image", true);
            OutputConnectors[0] = new OutputConnector(this, 0, ConnectorType.AnyNumberBand, "Resulting inverted image", true);
        }

        public override Mat GetImage(int outputConnectorIndex, GridCell cell, BoundingBox bbox, Mat overwriteInput = null, Mat mask = null)
        {
            Mat inputImage = InputConnectors[0].ConnectedOutputConnector.GetImage(cell, bbox, overwriteInput, mask);

            Mat outputImage = new Mat(inputImage.Size, DepthType.Cv8U, inputImage.NumberOfChannels);

            // The constant is the left operand, so for a one-band image a pixel of 40 becomes 215
            // and 0 becomes 255; the input image itself is not changed.
            CvInvoke.Subtract(new ScalarArray(255), inputImage, outputImage, null, DepthType.Default);

            return outputImage;
        }

        public override string StepName()
        {
            return "Invert";
        }

        public override Bitmap Icon()
        {
            return Properties.CVDetectStepIcons.invert;
        }
    }
}
