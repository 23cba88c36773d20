/*
 * Subtracts the second input tile from the first for each pixel and channel. When a mask is
 * passed, the result is then multiplied by it. Both inputs are requested with the same cell,
 * bounding box and mask.
 */
using EvviRex.Geometry;
using Emgu.CV;
using Emgu.CV.CvEnum;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;

namespace EvviRex.scenProc.DataModel.TextureFilter
{
    [DataContract]
    public class CVSubtract : CVStep
    {
        public CVSubtract() : base(2, 1)
        {
            InputConnectors[0] = new InputConnector(ConnectorBands.Any);
            InputConnectors[1] = new InputConnector(ConnectorBands.Any);
            OutputConnectors[0] = new OutputConnector(this, 0, ConnectorBands.One);
        }
        public override Mat GetImage(int outputIndex, GridCell cell, BoundingBox bbox, Mat mask = null)
        {
            Mat inImage1 = InputConnectors[0].ConnectedOutputConnector.GetImage(cell, bbox, mask);
            Mat inImage2 = InputConnectors[1].ConnectedOutputConnector.GetImage(cell, bbox, mask);
            Mat outImage = new Mat(inImage1.Size, DepthType.Cv8U, inImage1.NumberOfChannels);
            // With Default depth the result follows the inputs, so 8-bit differences saturate: 50
            // minus 80 gives 0 rather than a negative value. Both inputs must match in size and
            // channel count.
            CvInvoke.Subtract(inImage1, inImage2, outImage, null, DepthType.Default);
            if(mask != null)
            {
                // A mask value of 0 zeroes the result and 1 keeps it. Larger mask values scale the
                // result, which saturates at 255 for 8-bit data.
                CvInvoke.Multiply(outImage, mask, outImage, 1, DepthType.Default);
            }
            return outImage;
        }
        public override string StepName()
        {
            return "Subtract";
        }

        public override Bitmap Icon()
        {
            return Properties.CVDetectStepIcons.subtract;
        }

    }
}
