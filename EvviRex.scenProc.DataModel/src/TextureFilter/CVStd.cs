/*
 * Measures local texture as the standard deviation of pixel values in a SampleSize-by-SampleSize
 * window around each pixel. The work is done per channel in 32-bit float as sqrt(mean of squares
 * minus square of mean). The result is then scaled and saturated into 8-bit. The input comes from
 * the step wired to input 0 with the same cell, bounding box and mask.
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
    public class CVStd : CVStep
    {
        public CVStd() : base(1, 1)
        {
            // The defaults use a 5x5 window, and a Scale of 1 keeps the raw deviation.
            SampleSize = 5;
            Scale = 1;
            InputConnectors[0] = new InputConnector(ConnectorBands.Any);
            OutputConnectors[0] = new OutputConnector(this, 0, ConnectorBands.Any);
        }
        /// <summary>
        /// number of range for averaging
        /// </summary>
        [DataMember]
        public int SampleSize { get; set; }
        /// <summary>
        /// scale of the std - should be adjusted with sample size
        /// </summary>
        [DataMember]
        public float Scale { get; set; }
        public override Mat GetImage(int outputIndex, GridCell cell, BoundingBox bbox, Mat mask = null)
        {
            Mat inImage = InputConnectors[0].ConnectedOutputConnector.GetImage(cell, bbox, mask);
            Mat outImage = new Mat(inImage.Size, DepthType.Cv8U, inImage.NumberOfChannels);
            Mat ex = new Mat(inImage.Size, DepthType.Cv32F, inImage.NumberOfChannels);
            Mat ex2 = new Mat(inImage.Size, DepthType.Cv32F, inImage.NumberOfChannels);
            // E(X)
            inImage.ConvertTo(ex, DepthType.Cv32F);
            // The squares must be taken before ex is blurred in place. That way ex2 ends up as the
            // mean of X squared while ex becomes the mean of X.
            CvInvoke.Multiply(ex, ex, ex2, 1, DepthType.Default);
            CvInvoke.Blur(ex, ex, new Size(SampleSize, SampleSize), new Point(-1, -1), BorderType.Default);
            CvInvoke.Multiply(ex, ex, ex, 1, DepthType.Default);
            CvInvoke.Blur(ex2, ex2, new Size(SampleSize, SampleSize), new Point(-1, -1), BorderType.Default);
            // For example, a window of alternating 0 and 10 has a mean of 5 and a mean square of
            // 50. The variance is then 50-25 = 25, and the deviation is 5.
            CvInvoke.Subtract(ex2,ex, ex, null, DepthType.Default);
            CvInvoke.Sqrt(ex, ex);
            CvInvoke.Multiply(ex, new ScalarArray(Scale), ex, 1, DepthType.Default);
            // The conversion rounds and saturates to 0..255. For 8-bit input the deviation is at
            // most 127.5, so any Scale up to 2 never clips.
            ex.ConvertTo(outImage, DepthType.Cv8U);            
            return outImage;
        }
        public override string StepName()
        {
            return "Standard Deviation";
        }

        public override Bitmap Icon()
        {
            return Properties.CVDetectStepIcons.std;
        }
    }
}
