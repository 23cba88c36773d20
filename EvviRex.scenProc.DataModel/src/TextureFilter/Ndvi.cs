using System.Drawing;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Util;
using EvviRex.scenProc.DataModel.Properties;
using EvviRex.Geometry;

namespace EvviRex.scenProc.DataModel.TextureFilter
{
    /// <summary>
    /// Calculates the NDVI vegetation index from an image using the red and near-infrared channels.
    /// </summary>
    public class Ndvi : Step
    {
        /// <summary>
        /// Number of the channel in the image that holds the red data.
        /// </summary>
        [System.ComponentModel.Description("The channel of the image that contains the red data.")]
        public int RedChannel { get; set; }

        /// <summary>
        /// Number of the channel in the image that holds the near infrared data.
        /// </summary>
        [System.ComponentModel.Description("The channel of the image that contains the near infrared data.")]
        public int NirChannel { get; set; }

        /// <summary>
        /// Default constructor, initialized some fields.
        /// </summary>
        public Ndvi()
            : base(1, 1)
        {
            RedChannel = 0;
            NirChannel = 3;
            InputConnectors[0] = new InputConnector(this, ConnectorType.AnyNumberBand, "Input image", true);
            OutputConnectors[0] = new OutputConnector(this, 0, ConnectorType.OneBand, "Resulting NDVI image", true);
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
            var inputMat = InputConnectors[0].ConnectedOutputConnector.GetImage(cell, bbox, overwriteInput, mask);

            var outputMat = new Mat(inputMat.Size, DepthType.Cv8U, 1);

            var scaledRedMat = new Mat(inputMat.Size, DepthType.Cv32F, 1);
            var scaledNirMat = new Mat(inputMat.Size, DepthType.Cv32F, 1);
            var differenceMat = new Mat(inputMat.Size, DepthType.Cv32F, 1);
            var sumMat = new Mat(inputMat.Size, DepthType.Cv32F, 1);

            // Both channel numbers must be below the input's channel count; the defaults 0 and 3
            // need a four-band image.
            var channelSeparatedInputMat = inputMat.Split();

            // Converting to float lets the difference go negative and keeps the sum from
            // saturating at 255.
            channelSeparatedInputMat[RedChannel].ConvertTo(scaledRedMat, DepthType.Cv32F, 1.0, 0.0);
            channelSeparatedInputMat[NirChannel].ConvertTo(scaledNirMat, DepthType.Cv32F, 1.0, 0.0);

            CvInvoke.Subtract(scaledNirMat, scaledRedMat, differenceMat);
            CvInvoke.Add(scaledNirMat, scaledRedMat, sumMat);
            // This gives (NIR - red) / (NIR + red) * 128, which lies between -128 and 128.
            CvInvoke.Divide(differenceMat, sumMat, differenceMat, 128.0);

            // Adding 128 maps a zero index to 128, and higher values mean more NIR than red. NIR
            // 200 and red 50 give 150 / 250 * 128 + 128 = 204.8, stored as 205. The top value 256
            // saturates to 255.
            differenceMat.ConvertTo(outputMat, DepthType.Cv8U, 1.0, 128.0);

            // Pixels where the mask is 0 become 0, the same as the lowest index value.
            if (mask != null)
                CvInvoke.Multiply(outputMat, mask, outputMat);

            return outputMat;
        }

        /// <summary>
        /// Returns the name of the step for internal and external display purposes.
        /// </summary>
        /// <returns>The name of this step</returns>
        public override string StepName()
        {
            return "NDVI (Vegetation)";
        }

        /// <summary>
        /// Gets the icon associated with this step.
        /// </summary>
        /// <returns>An icon to use in display-worthy applications.</returns>
        public override Bitmap Icon()
        {
            return CVDetectStepIcons.ndvi;
        }
    }
}
