/*
 * Erodes the upstream image channel by channel, shrinking bright regions, and returns an 8-bit
 * image with the same size and channel count.
 */
using Emgu.CV;
using Emgu.CV.Structure;
using System.ComponentModel;
using System.Drawing;
using EvviRex.scenProc.DataModel.Properties;

namespace EvviRex.scenProc.DataModel.TextureFilter
{
    public class Erode : Step
    {
        [Description("The number of erode iterations to apply.")]
        public int Iterations { get; set; }

        public Erode() : base(1,1) 
        {
            Iterations = 3;
            InputConnectors[0] = new InputConnector(this, ConnectorType.AnyNumberBand, "Input image");
            OutputConnectors[0] = new OutputConnector(this, 0, ConnectorType.AnyNumberBand, "Resulting eroded image", true);
        }

        public override Mat GetImage(int outputConnectorIndex, GridCell cell, Geometry.BoundingBox bbox, Mat overwriteInput = null, Mat mask = null)
        {
            var image = InputConnectors[0].ConnectedOutputConnector.GetImage(cell, bbox, overwriteInput, mask);
            var result = new Mat(image.Size, Emgu.CV.CvEnum.DepthType.Cv8U, image.NumberOfChannels);
            // A null kernel makes OpenCV use a 3x3 rectangle anchored at its centre, so each
            // iteration shrinks bright areas by one pixel per side; the default 3 iterations
            // shrink them by 3 pixels. Reflect101 mirrors the edge pixels, so the border value is
            // not used.
            CvInvoke.Erode(image, result, null, new System.Drawing.Point(-1, -1), Iterations, 
                Emgu.CV.CvEnum.BorderType.Reflect101, new MCvScalar(0));

            return result;
        }

        public override string StepName()
        {
            return "Erode";
        }

        public override Bitmap Icon()
        {
            return CVDetectStepIcons.scalable_128_invert;
        }
    }
}
