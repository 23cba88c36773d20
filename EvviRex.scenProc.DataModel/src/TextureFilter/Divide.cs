/*
 * Divides upstream image A by image B per pixel and channel, scales the quotient by Scaling, and
 * returns an 8-bit image with A's size and channel count.
 */
using System.ComponentModel;
using System.Drawing;
using EvviRex.scenProc.DataModel.Properties;
using Emgu.CV;
using Emgu.CV.CvEnum;

namespace EvviRex.scenProc.DataModel.TextureFilter
{
    public class Divide : Step
    {

        [Description("The scaling to apply to the image after division.")]
        public double Scaling { get; set; }
        public Divide() : base(2,1) 
        {
            Scaling = 32;
            InputConnectors[0] = new InputConnector(this, ConnectorType.AnyNumberBand, "Input image A");
            InputConnectors[1] = new InputConnector(this, ConnectorType.AnyNumberBand, "Input image B");
            OutputConnectors[0] = new OutputConnector(this, 0, ConnectorType.AnyNumberBand, "Result A*Scaling/B", true);
        }

        public override Mat GetImage(int outputConnectorIndex, GridCell cell, Geometry.BoundingBox bbox, Mat overwriteInput = null, Mat mask = null)
        {
            Mat inputA = InputConnectors[0].ConnectedOutputConnector.GetImage(cell, bbox, overwriteInput, mask);
            Mat inputB = InputConnectors[1].ConnectedOutputConnector.GetImage(cell, bbox, overwriteInput, mask);

            var result = new Mat(inputA.Size, DepthType.Cv8U, inputA.NumberOfChannels);
            // OpenCV computes A*Scaling/B, rounds and saturates it to 8 bits, and writes 0 where B
            // is 0. A=100 and B=200 with the default Scaling of 32 gives 16.
            CvInvoke.Divide(inputA, inputB, result, Scaling);

            // if there is a mask, then we need to apply it to the result
            if (mask != null)
            {
                // Per-pixel multiply: a mask value of 0 zeroes the result and 1 keeps it. The same
                // mask is also passed to both upstream steps.
                CvInvoke.Multiply(result, mask, result);
            }
            return result;
        }

        public override string StepName()
        {
            return "Divide";
        }

        public override Bitmap Icon()
        {
            return CVDetectStepIcons.divide;
        }
    }
}
