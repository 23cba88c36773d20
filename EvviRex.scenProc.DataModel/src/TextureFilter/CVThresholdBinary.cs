/*
 * Turns an image tile into a two-level image, channel by channel. Each pixel above Threshold
 * becomes MaxValue and every other pixel becomes 0. An optional mask then zeroes pixels outside
 * it. The input comes from the step wired to input 0 with the same cell, bounding box and mask.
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

    public class CVThresholdBinary : CVStep
    {
        /// <summary>
        /// threshold for converting to binary.
        /// </summary>
        [DataMember]
        public byte Threshold { get; set; }
        /// <summary>
        /// maximum value for true values
        /// </summary>
        [DataMember]
        public byte MaxValue { get; set; }
        public CVThresholdBinary() : base(1, 1)
        {
            // With these defaults 129 maps to 255, while 128 itself maps to 0, because the test is
            // strictly greater than.
            Threshold = 128;
            MaxValue = 255;
            InputConnectors[0] = new InputConnector(ConnectorBands.Any);
            OutputConnectors[0] = new OutputConnector(this, 0, ConnectorBands.Any);
        }

        public override Mat GetImage(int outputIndex, GridCell cell, BoundingBox bbox, Mat mask = null)
        {
            Mat inImage = InputConnectors[0].ConnectedOutputConnector.GetImage(cell, bbox, mask);
            Mat outImage = new Mat(inImage.Size, DepthType.Cv8U, inImage.NumberOfChannels);
            CvInvoke.Threshold(inImage, outImage, Threshold, MaxValue, ThresholdType.Binary);
            if (mask != null)
            {
                // A 0 in the mask forces the pixel to 0, and a 1 leaves the thresholded value as
                // it is.
                CvInvoke.Multiply(outImage, mask, outImage, 1, DepthType.Default);
            }
            return outImage;
        }
        public override string StepName()
        {
            return "Threshold Binary";
        }

        public override Bitmap Icon()
        {
            return Properties.CVDetectStepIcons.electrical_threshold_128;
        }
    }
}
