/*
 * Combines two image tiles by keeping the smaller of the two values for each pixel and channel.
 * For example, 30 and 70 give 30. Both inputs are requested with the same cell, bounding box and
 * mask.
 */
using EvviRex.Geometry;
using Emgu.CV;
using System.Drawing;
using System.Linq;

namespace EvviRex.scenProc.DataModel.TextureFilter
{
    public class CVMin : CVStep
    {
        public CVMin() : base(2, 1)
        {
            InputConnectors[0] = new InputConnector(ConnectorBands.Any);
            InputConnectors[1] = new InputConnector(ConnectorBands.Any);
            OutputConnectors[0] = new OutputConnector(this, 0, ConnectorBands.One);
        }
        public override Mat GetImage(int outputIndex, GridCell cell, BoundingBox bbox, Mat mask = null)
        {
            Mat inImage1 = InputConnectors[0].ConnectedOutputConnector.GetImage(cell, bbox, mask);
            Mat inImage2 = InputConnectors[1].ConnectedOutputConnector.GetImage(cell, bbox, mask);
            Mat outImage = new Mat(inImage1.Size, Emgu.CV.CvEnum.DepthType.Cv8U, inImage1.NumberOfChannels);
            // OpenCV requires both inputs to have the same size, depth and channel count. A tile
            // arriving with a different layout on either connector makes this call fail.
            CvInvoke.Min(inImage1, inImage2, outImage);
            return outImage;
        }
        public override string StepName()
        {
            return "Min value";
        }
        public override Bitmap Icon()
        {
            return Properties.CVDetectStepIcons.min;
        }

    }
}
