/*
 * Works like binary thresholding with the two levels swapped: pixels above Threshold become 0 and
 * all others become MaxValue, per channel. An optional mask afterwards zeroes pixels outside it.
 * The input is fetched from the step wired to input 0 with the same cell, bounding box and mask.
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

    public class CVThresholdBinaryInverse : CVStep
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
        public CVThresholdBinaryInverse() : base(1, 1)
        {
            // With these defaults, values of 128 and below map to 255, and values of 129 and above
            // map to 0.
            Threshold = 128;
            MaxValue = 255;
            InputConnectors[0] = new InputConnector(ConnectorBands.Any);
            OutputConnectors[0] = new OutputConnector(this, 0, ConnectorBands.Any);
        }

        public override Mat GetImage(int outputIndex, GridCell cell, BoundingBox bbox, Mat mask = null)
        {
            Mat inImage = InputConnectors[0].ConnectedOutputConnector.GetImage(cell, bbox, mask);
            Mat outImage = new Mat(inImage.Size, DepthType.Cv8U, inImage.NumberOfChannels);
            CvInvoke.Threshold(inImage, outImage, Threshold, MaxValue, ThresholdType.BinaryInv);
            if (mask != null)
            {
                // Masking happens after inversion, so pixels outside the mask end up 0, the same
                // as bright pixels, rather than MaxValue.
                CvInvoke.Multiply(outImage, mask, outImage, 1, DepthType.Default);
            }
            return outImage;
        }
        public override string StepName()
        {
            return "Threshold Binary Inverse";
        }

        public override Bitmap Icon()
        {
            return Properties.CVDetectStepIcons.electrical_threshold_128_invert;
        }
    }
}
