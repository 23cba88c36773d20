/*
 * Computes a vegetation index from two bands of a multi-band tile. The red and near-infrared
 * channels are picked by index and widened to signed 16-bit. They are combined as (NIR - red) /
 * (NIR + red) and mapped onto one 8-bit band, where 128 stands for zero. When a mask is given,
 * pixels outside it are then zeroed.
 */
using EvviRex.Geometry;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;

namespace EvviRex.scenProc.DataModel.TextureFilter
{
    [DataContract]
    public class CVNDVI : CVStep
    {
        /// <summary>
        /// index of channel with red information
        /// </summary>
        [DataMember]
        public int RedChannel { get; set; }
        /// <summary>
        /// index of channel with near-infrared information
        /// </summary>
        [DataMember]
        public int NirChannel { get; set; }
        public CVNDVI() : base(1, 1)
        {
            RedChannel = 0;
            // These defaults assume a four-band input with red first and NIR last. An image with
            // fewer channels than either index throws on the channel lookup.
            NirChannel = 3;
            InputConnectors[0] = new InputConnector(ConnectorBands.Any);
            OutputConnectors[0] = new OutputConnector(this, 0, ConnectorBands.One);
        }
        public override Mat GetImage(int outputIndex, GridCell cell, BoundingBox bbox, Mat mask = null)
        {
            Mat inImage = InputConnectors[0].ConnectedOutputConnector.GetImage(cell, bbox, mask);
            Mat outImage = new Mat(inImage.Size, DepthType.Cv8U, 1);
            Mat rImage = new Mat(inImage.Size, DepthType.Cv16S, 1);
            Mat nImage = new Mat(inImage.Size, DepthType.Cv16S, 1);
            Mat nrImage = new Mat(inImage.Size, DepthType.Cv16S, 1);
            Mat naImage = new Mat(inImage.Size, DepthType.Cv16S, 1);
            Mat[] cImage = inImage.Split();
            // Signed 16-bit holds the negative differences that 8-bit arithmetic would clip to
            // zero.
            cImage[RedChannel].ConvertTo(rImage, DepthType.Cv16S, 1, 0);
            cImage[NirChannel].ConvertTo(nImage, DepthType.Cv16S, 1, 0);
            CvInvoke.Subtract(nImage, rImage, nrImage, null, DepthType.Default);
            CvInvoke.Add(nImage, rImage, naImage, null, DepthType.Default);
            // The scale of 128 stretches the ratio from -1..1 to -128..128. NIR 150 with red 50
            // gives 100*128/200 = 64, and the +128 offset below makes that 192. Swapped bands give
            // 64, and equal bands give 128. OpenCV returns 0 for a zero denominator, so an
            // all-zero pixel also ends at 128.
            CvInvoke.Divide(nrImage,naImage, nrImage, 128, DepthType.Default);
            // The top of the range saturates: NIR 200 with red 0 reaches 128+128 = 256, which is
            // stored as 255.
            nrImage.ConvertTo(outImage, DepthType.Cv8U, 1, 128);
            if (mask != null)
            {
                // A mask value of 0 forces the output pixel to 0, and a value of 1 leaves it
                // unchanged.
                CvInvoke.Multiply(outImage, mask, outImage, 1, DepthType.Default);
            }
            return outImage;
        }
        public override string StepName()
        {
            return "Convert to NDVI";
        }

        public override Bitmap Icon()
        {
            return Properties.CVDetectStepIcons._27725;
        }
    }
}
