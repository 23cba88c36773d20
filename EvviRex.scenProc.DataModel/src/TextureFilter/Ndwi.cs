using System.Drawing;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Util;
using EvviRex.scenProc.DataModel.Properties;
using EvviRex.Geometry;

namespace EvviRex.scenProc.DataModel.TextureFilter
{
    /// <summary>
    /// Calculates the NDWI water index from an image using the green and near-infrared channels.
    /// </summary>
    public class Ndwi : Step
    {
        /// <summary>
        /// Number of the channel in the image that holds the green data.
        /// </summary>
        [System.ComponentModel.Description("The channel of the image that contains the green data.")]
        public int GreenChannel { get; set; }

        /// <summary>
        /// Number of the channel in the image that holds the near infrared data.
        /// </summary>
        [System.ComponentModel.Description("The channel of the image that contains the near infrared data.")]
        public int NirChannel { get; set; }

        /// <summary>
        /// Default constructor, initialized some fields.
        /// </summary>
        public Ndwi()
            : base(1, 1)
        {
            GreenChannel = 1;
            NirChannel = 3;
            InputConnectors[0] = new InputConnector(this, ConnectorType.AnyNumberBand, "Input image", true);
            OutputConnectors[0] = new OutputConnector(this, 0, ConnectorType.OneBand, "Resulting NDWI image", true);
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

            var scaledGreenMat = new Mat(inputMat.Size, DepthType.Cv32F, 1);
            var scaledNirMat = new Mat(inputMat.Size, DepthType.Cv32F, 1);
            var differenceMat = new Mat(inputMat.Size, DepthType.Cv32F, 1);
            var sumMat = new Mat(inputMat.Size, DepthType.Cv32F, 1);

            // Both channel numbers must be below the input's channel count; the defaults 1 and 3
            // need a four-band image.
            var channelSeparatedInputMat = inputMat.Split();

            // Converting to float lets the difference go negative and keeps the sum from
            // saturating at 255.
            channelSeparatedInputMat[GreenChannel].ConvertTo(scaledGreenMat, DepthType.Cv32F, 1.0, 0.0);
            channelSeparatedInputMat[NirChannel].ConvertTo(scaledNirMat, DepthType.Cv32F, 1.0, 0.0);

            CvInvoke.Subtract(scaledGreenMat, scaledNirMat, differenceMat);
            CvInvoke.Add(scaledGreenMat, scaledNirMat, sumMat);
            // This gives (green - NIR) / (green + NIR) * 128, between -128 and 128. The sign is
            // reversed compared to NDVI, so higher values mean more green than NIR.
            CvInvoke.Divide(differenceMat, sumMat, differenceMat, 128.0);

            // Adding 128 maps a zero index to 128. Green 100 and NIR 20 give 80 / 120 * 128 + 128,
            // about 213.3, stored as 213. The top value 256 saturates to 255.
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
            return "NDWI (Water)";
        }

        /// <summary>
        /// Gets the icon associated with this step.
        /// </summary>
        /// <returns>An icon to use in display-worthy applications.</returns>
        public override Bitmap Icon()
        {
            return CVDetectStepIcons.ndwi;
        }
    }
}
