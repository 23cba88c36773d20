/*
 * Shrinks bright areas of an image tile. GetImage asks the step wired to input 0 for the tile with
 * the same cell, bounding box and mask. It then replaces each pixel with the minimum of its 3x3
 * neighbourhood, Iterations times over.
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
    public class CVErode : CVStep
    {
        /// <summary>
        /// number of iterations. erode is FIXED to 3x3
        /// </summary>
        [DataMember]
        public int Iterations { get; set; }
        public CVErode() : base(1, 1)
        {
            // With 3 passes a bright region loses three pixels on each side, so a bright stripe
            // narrower than 7 pixels disappears entirely.
            Iterations = 3;
            InputConnectors[0] = new InputConnector(ConnectorBands.Any);
            OutputConnectors[0] = new OutputConnector(this, 0, ConnectorBands.Any);
        }
        public override Mat GetImage(int outputIndex, GridCell cell, BoundingBox bbox, Mat mask = null)
        {
            Mat inImage = InputConnectors[0].ConnectedOutputConnector.GetImage(cell, bbox, mask);
            Mat outImage = new Mat(inImage.Size, DepthType.Cv8U, inImage.NumberOfChannels);
            // The null kernel selects OpenCV's default 3x3 rectangle, centred by the (-1,-1)
            // anchor.
            CvInvoke.Erode(inImage, outImage, null, new Point(-1, -1), Iterations, BorderType.Default, new MCvScalar(0));
            return outImage;
        }
        public override string StepName()
        {
            return "Erode";
        }

        public override Bitmap Icon()
        {
            return Properties.CVDetectStepIcons.scalable_128_invert;
        }
    }
}
