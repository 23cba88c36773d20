/*
 * Sharpens an image tile with one 5x5 convolution that equals twice the image minus a
 * Gaussian-style blur of it. Edges therefore gain contrast while flat areas keep their value. The
 * input comes from the step wired to input 0 with the same cell, bounding box and mask.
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
    public class CVSharpen : CVStep
    {
        public CVSharpen() : base(1, 1)
        {
            InputConnectors[0] = new InputConnector(ConnectorBands.Any);
            OutputConnectors[0] = new OutputConnector(this, 0, ConnectorBands.Any);
        }
        public override Mat GetImage(int outputIndex, GridCell cell, BoundingBox bbox, Mat mask = null)
        {
            Mat inImage = InputConnectors[0].ConnectedOutputConnector.GetImage(cell, bbox, mask);
            Mat outImage = new Mat(inImage.Size, DepthType.Cv8U, inImage.NumberOfChannels);
            float d;
            d = -256;
            // The weights are the binomial 1,4,6,4,1 outer product, which totals 256, negated by
            // the divisor -256. The centre is 512-36 = 476, meaning 2 minus the blur's own centre
            // weight of 36/256. All entries sum to 1, so a flat area of 100 stays 100.
            Matrix<float> kernel = new Matrix<float>(new float[,] {
                { 1/d, 4/d, 6/d, 4/d, 1/d },
                { 4/d, 16/d, 24/d, 16/d, 4/d },
                { 6/d, 24/d, -476/d, 24/d, 6/d} ,
                { 4/d, 16/d, 24/d, 16/d, 4/d },
                { 1/d, 4/d, 6/d, 4/d, 1/d }
            });
            CvInvoke.Filter2D(inImage, outImage, kernel, new Point(-1, -1), 0, BorderType.Default);
            return outImage;
        }
        public override string StepName()
        {
            return "Sharpen";
        }

        public override Bitmap Icon()
        {
            return Properties.CVDetectStepIcons.sharpen;
        }
    }
}
