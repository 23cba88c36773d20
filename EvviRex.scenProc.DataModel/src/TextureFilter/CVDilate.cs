/*
 * Grows bright areas of an image tile. GetImage asks the step wired to input 0 for the tile,
 * passing on the same cell, bounding box and mask. It then replaces each pixel with the maximum of
 * its 3x3 neighbourhood, repeated Iterations times.
 */
using EvviRex.Geometry;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;

namespace EvviRex.scenProc.DataModel.TextureFilter
{
    [DataContract]
    public class CVDilate : CVStep
    {
        /// <summary>
        /// number of iterations. dilate is FIXED to 3x3
        /// </summary>
        [DataMember]
        public int Iterations { get; set; }
        public CVDilate() : base(1, 1)
        {
            // Each pass adds one pixel on every side, so with the default 3 passes a single bright
            // pixel spreads into a 7x7 square.
            Iterations = 3;
            InputConnectors[0] = new InputConnector(ConnectorBands.Any);
            OutputConnectors[0] = new OutputConnector(this, 0, ConnectorBands.Any);
        }
        public override Mat GetImage(int outputIndex, GridCell cell, BoundingBox bbox, Mat mask = null)
        {
            Mat inImage = InputConnectors[0].ConnectedOutputConnector.GetImage(cell, bbox, mask);
            Mat outImage = new Mat(inImage.Size, DepthType.Cv8U, inImage.NumberOfChannels);
            // A null kernel makes OpenCV use its default 3x3 rectangle, and the (-1,-1) anchor
            // centres it on each pixel.
            CvInvoke.Dilate(inImage, outImage, null, new Point(-1, -1), Iterations, BorderType.Default, new MCvScalar(0));
            return outImage;
        }
        public override string StepName()
        {
            return "Dilate";
        }
        public override Bitmap Icon()
        {
            return Properties.CVDetectStepIcons.scalable_128;
        }

    }
}
