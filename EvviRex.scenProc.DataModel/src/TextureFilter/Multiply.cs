using System.Drawing;
using System.Drawing.Imaging;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using Emgu.CV.Util;
using EvviRex.scenProc.DataModel.Properties;
using EvviRex.Geometry;

namespace EvviRex.scenProc.DataModel.TextureFilter
{
    /// <summary>
    /// Multiplication of two images, can be used as vegetation index (NDVI) or water index (NDWI).
    /// </summary>
    public class Multiply : Step
    {
        /// <summary>
        /// Gets or sets the scaledown after multiplication. The input images should be 8 bits unsigned (byte) images, typically
        /// the scale is then 255.0 to prevent overflows.
        /// </summary>
        [System.ComponentModel.Description("The scaling to apply after multiplication.")]
        public double Scale { get; set; }

        /// <summary>
        /// Standard constructor, initializes some members.
        /// </summary>
        public Multiply()
            : base(2, 1)
        {
            InputConnectors[0] = new InputConnector(this, ConnectorType.AnyNumberBand, "Input image A", true);
            InputConnectors[1] = new InputConnector(this, ConnectorType.AnyNumberBand, "Input image B", true);
            OutputConnectors[0] = new OutputConnector(this, 0, ConnectorType.AnyNumberBand, "Result A*B/Scale", true);
            Scale = 255;
        }
        
        /// <summary>
        /// Get the resulting image for the given grid cell.
        /// </summary>
        /// <param name="outputConnectorIndex">The index of the selected output connector.</param>
        /// <param name="cell">The cell of the grid requested.</param>
        /// <param name="bbox">The boundingbox that can be used to crop the data that is needed.</param>
        /// <param name="overwriteInput">If not null, this image can be used as input in stead of the connected
        /// image. This is needed when the class must select randomly from a set of samples.</param>
        /// <param name="mask">A mask used for intelligent rendering (e.g. the threshold detection result).</param>
        /// <returns>The resulting image.</returns>
        public override Mat GetImage(int outputConnectorIndex, GridCell cell, BoundingBox bbox, Mat overwriteInput = null, Mat mask = null)
        {
            var input1 = InputConnectors[0].ConnectedOutputConnector.GetImage(cell, bbox, overwriteInput, mask);
            var input2 = InputConnectors[1].ConnectedOutputConnector.GetImage(cell, bbox, overwriteInput, mask);

            // dest matches image A in size and channel count. OpenCV requires image B to match A
            // in size and type.
            var dest = new Mat(input1.Size, DepthType.Cv8U, input1.NumberOfChannels);

            // Each value becomes A * B / Scale, saturated to the output range. With Scale 255,
            // values 200 and 128 give about 100, and 255 and 255 give 255.
            CvInvoke.Multiply(input1, input2, dest, 1 / Scale);

            if (mask != null)
                CvInvoke.Multiply(dest, mask, dest);

            return dest;
        }

        /// <summary>
        /// Returns the name of the step for internal and external display purposes.
        /// </summary>
        /// <returns>The name of this step</returns>
        public override string StepName()
        {
            return "Multiply";
        }

        /// <summary>
        /// Gets the icon associated with this step.
        /// </summary>
        /// <returns>An icon to use in display-worthy applications.</returns>
        public override Bitmap Icon()
        {
            return CVDetectStepIcons.multiply;
        }
    }
}
