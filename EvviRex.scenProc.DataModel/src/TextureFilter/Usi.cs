using EvviRex.Geometry;
using Emgu.CV;
using Emgu.CV.CvEnum;
using System.ComponentModel;

namespace EvviRex.scenProc.DataModel.TextureFilter
{
    /// <summary>
    /// A step that calculates a USI (urban shadow) from a BGRN image
    /// </summary>
    public class Usi : Step
    {
        /// <summary>
        /// The index of the red band
        /// </summary>
        [Description("The channel of the image that contains the red data.")]
        public int RedChannel { get; set; }
        /// <summary>
        /// The index of the green band
        /// </summary>
        [Description("The channel of the image that contains the green data.")]
        public int GreenChannel { get; set; }
        /// <summary>
        /// The index of the blue band
        /// </summary>
        [Description("The channel of the image that contains the blue data.")]
        public int BlueChannel { get; set; }
        /// <summary>
        /// The index of the NIR band
        /// </summary>
        [Description("The channel of the image that contains the near infrared data.")]
        public int NirChannel { get; set; }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="Usi"/> class.
        /// </summary>
        public Usi() : base(1, 1)
        {
            RedChannel = 0;
            GreenChannel = 1;
            BlueChannel = 2;
            NirChannel = 3;
            InputConnectors[0] = new InputConnector(this,
                            ConnectorType.AnyNumberBand, "Input image", true);
            OutputConnectors[0] = new OutputConnector(this, 0,
                                            ConnectorType.OneBand,
                                            "Resulting USI image", true);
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

            // The result is always one channel, whatever the channel count of the input.
            Mat outRas = new Mat(once_random.Size,
                DepthType.Cv8U, 1);

            Mat red = new Mat(once_random.Size, DepthType.Cv32F, 1);
            Mat green = new Mat(once_random.Size, DepthType.Cv32F, 1);
            Mat blue = new Mat(once_random.Size, DepthType.Cv32F, 1);
            Mat nir = new Mat(once_random.Size, DepthType.Cv32F, 1);

            Mat a = new Mat(once_random.Size, DepthType.Cv32F, 1);
            Mat b = new Mat(once_random.Size, DepthType.Cv32F, 1);

            // The four channel indices must be valid for the input. With the defaults, the input
            // needs at least four channels or the indexing below fails.
            Mat[] allBands = once_random.Split();
            // Scaling by 1/255 maps 8-bit values onto 0..1, with 255 becoming 1.0, so the constant
            // 1 added later is on the same scale as the ratios.
            allBands[RedChannel].ConvertTo(red, DepthType.Cv32F, 1.0f / 255);
            allBands[GreenChannel].ConvertTo(green, DepthType.Cv32F, 1.0f / 255);
            allBands[BlueChannel].ConvertTo(blue, DepthType.Cv32F, 1.0f / 255);
            allBands[NirChannel].ConvertTo(nir, DepthType.Cv32F, 1.0f / 255);


            // Builds a = 0.25·G/R − 0.57·N/G − 0.83·B/G + 1 in place.
            CvInvoke.Divide(green, red, a, 0.25);
            CvInvoke.Divide(nir, green, b, 0.57);

            CvInvoke.Subtract(a, b, a);


            // b can be overwritten here only because the subtraction above has already consumed
            // its N/G term.
            CvInvoke.Divide(blue, green, b, 0.83);

            CvInvoke.Subtract(a, b, a);


            CvInvoke.Add(a, new ScalarArray(1), a);

            // Stores 128·a + 128 with saturation, mapping -1..1 onto 0..255. For example, all four
            // bands at 0.5 give a = -0.15, which is stored as 109.
            a.ConvertTo(outRas, DepthType.Cv8U, 128, 128);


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
            return Properties.CVDetectStepIcons.usi;
        }
        /// <summary>
        /// The name to show in the tree view.
        /// </summary>
        /// <returns>
        /// The step name.
        /// </returns>
        public override string StepName()
        {
            return "USI (Urban Shadow)";
        }
    }
}
