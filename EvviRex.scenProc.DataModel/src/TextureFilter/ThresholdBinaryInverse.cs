using EvviRex.Geometry;
using Emgu.CV;
using Emgu.CV.CvEnum;
using System.ComponentModel;

namespace EvviRex.scenProc.DataModel.TextureFilter
{
    /// <summary>
    /// A step that does a inverse binary thresholding operation
    /// </summary>
    public class ThresholdBinaryInverse : Step
    {
        /// <summary>
        /// The threshold value to use
        /// </summary>
        [Description("The threshold value to use.")]
        public byte Threshold { get; set; }
        /// <summary>
        /// The maximum value to use
        /// </summary>
        [Description("The maximum value to use.")]
        public byte MaxValue { get; set; }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="ThresholdBinaryInverse"/> class.
        /// </summary>
        public ThresholdBinaryInverse() : base(1, 1)
        {
            // Defaults split the 8-bit range in the middle: with Threshold 128 and MaxValue 255, a
            // pixel of 128 becomes 255 and 129 becomes 0.
            Threshold = 128;
            MaxValue = 255;
            InputConnectors[0] = new InputConnector(this,
                            ConnectorType.AnyNumberBand, "Input image A",
                            true);
            OutputConnectors[0] = new OutputConnector(this, 0,
                ConnectorType.AnyNumberBand, "Result A<threshold", true);
        }

        /// <summary>
        /// Gets the image.
        /// </summary>
        /// <param name="outputConnectorIndex">
        /// Index of the output connector.
        /// </param>
        /// <param name="cell">The cell.</param>
        /// <param name="bbox">The bounding box.</param>
        /// <param name="overwriteInput">The input map.</param>
        /// <param name="mask">The mask.</param>
        /// <returns>
        /// The resulting map
        /// </returns>
        public override Mat GetImage(int outputConnectorIndex,
                                    GridCell cell,
                                    BoundingBox bbox,
                                    Mat? overwriteInput = null,
                                    Mat? mask = null)
        {
            Mat once_random = InputConnectors[0].
                ConnectedOutputConnector.
                GetImage(cell, bbox, overwriteInput, mask);
            // Takes the input's size and channel count, and each channel is thresholded on its
            // own, so a three-channel input gives three black-and-white channels.
            Mat outRas = new Mat(once_random.Size,
                DepthType.Cv8U, once_random.NumberOfChannels);

            // BinaryInv gives MaxValue where a value is at or below Threshold and 0 where it is
            // above, so a value equal to Threshold also gets MaxValue.
            CvInvoke.Threshold(once_random, outRas, Threshold,
                MaxValue, ThresholdType.BinaryInv);

            // Runs after thresholding, so pixels where the mask is 0 end up 0. The mask must match
            // the result in size and channel count.
            if (mask != null)
                CvInvoke.Multiply(outRas, mask, outRas, 1, DepthType.Default);
            return outRas;
        }
        /// <summary>
        /// Icons the specified e.
        /// </summary>
        /// <returns>
        /// A bitmap
        /// </returns>
        /// <returns>
        /// 	The icon.
        /// </returns>
        public override System.Drawing.Bitmap Icon()
        {
            return Properties.CVDetectStepIcons.electrical_threshold_128_invert;
        }
        /// <summary>
        /// The name to show in the tree view.
        /// </summary>
        /// <returns>
        /// The step name.
        /// </returns>
        public override string StepName()
        {
            return "Threshold Binary Inverse";
        }
    }
}
