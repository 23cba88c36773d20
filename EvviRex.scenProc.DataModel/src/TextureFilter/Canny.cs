/*
 * Runs OpenCV's Canny edge detector on the upstream image and returns a single-band 8-bit edge map
 * the same size as the input.
 */
using Emgu.CV;
using Emgu.CV.CvEnum;
using System.ComponentModel;
using System.Drawing;
using EvviRex.scenProc.DataModel.Properties;

namespace EvviRex.scenProc.DataModel.TextureFilter
{
    public class Canny : Step
    {
        [Description("The minimum threshold value, any value below this is not considered an edge.")]
        public double Threshold1 { get; set; }

        [Description("The maximum threshold value, any value above this is always considered an edge.")]
        public double Threshold2 { get; set; }

        [Description("The aperture size of the kernel used for the edge detection.")]
        public int ApertureSize { get; set; }

        [Description("Flag to indicate if the more accurate L2 gradient is used.")]
        public bool L2Gradient { get; set; }


        public Canny() : base(1,1) 
        {
            // With both thresholds at 0, any local gradient maximum with a nonzero magnitude
            // counts as an edge; raise them to drop weak edges.
            Threshold1 = 0;
            Threshold2 = 0;
            // OpenCV accepts 3, 5 or 7 as the Sobel aperture size.
            ApertureSize = 3;
            L2Gradient = true;
            InputConnectors[0] = new InputConnector(this, ConnectorType.AnyNumberBand, "Input image");
            OutputConnectors[0] = new OutputConnector(this, 0, ConnectorType.OneBand, "Resulting edge image", true);
        }

        public override Mat GetImage(int outputConnectorIndex, GridCell cell, Geometry.BoundingBox bbox, Mat overwriteInput = null, Mat mask = null)
        {
            var image = InputConnectors[0].ConnectedOutputConnector.GetImage(cell, bbox, overwriteInput, mask);
            var result = new Mat(image.Size, Emgu.CV.CvEnum.DepthType.Cv8U, 1);

            // Edge pixels are written as 255 and all others as 0. OpenCV's Canny expects 8-bit
            // input.
            CvInvoke.Canny(image, result, Threshold1, Threshold2, ApertureSize, L2Gradient);

            return result;
        }

        public override string StepName()
        {
            return "Canny Edge Detection";
        }

        public override Bitmap Icon()
        {
            return CVDetectStepIcons.edge;
        }
    }
}
