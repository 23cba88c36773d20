using EvviRex.Geometry;
using Emgu.CV;
using Emgu.CV.CvEnum;
using System.ComponentModel;

namespace EvviRex.scenProc.DataModel.TextureFilter
{
    /// <summary>
    /// A step that calculates a UWI (urban water) from a BGRN image
    /// </summary>
    public class Uwi : Step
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
        /// The index of the NIR band
        /// </summary>
        [Description("The channel of the image that contains the near infrared data.")]
        public int NirChannel { get; set; }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="Uwi"/> class.
        /// </summary>
        public Uwi() : base(1, 1)
        {
            RedChannel = 0;
            GreenChannel = 1;

            NirChannel = 3;
            InputConnectors[0] = new InputConnector(this,
                            ConnectorType.AnyNumberBand, "Input image", true);
            OutputConnectors[0] = new OutputConnector(this, 0,
                                            ConnectorType.OneBand,
                                            "Resulting UWI image", true);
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

            Mat outRas = new Mat(once_random.Size,
                DepthType.Cv8U, 1);

            // There is no blue property, so only red, green and NIR are read. With the default NIR
            // index of 3, the input needs at least four channels.
            Mat red = new Mat(once_random.Size, DepthType.Cv32F, 1);
            Mat green = new Mat(once_random.Size, DepthType.Cv32F, 1);
            Mat nir = new Mat(once_random.Size, DepthType.Cv32F, 1);

            Mat a = new Mat(once_random.Size, DepthType.Cv32F, 1);
            Mat b = new Mat(once_random.Size, DepthType.Cv32F, 1);

            Mat[] allBands = once_random.Split();
            // Scaling by 1/255 maps 8-bit values onto 0..1, which keeps the 0.4 offset below on
            // the same scale as the weighted bands.
            allBands[RedChannel].ConvertTo(red, DepthType.Cv32F, 1.0f / 255);
            allBands[GreenChannel].ConvertTo(green, DepthType.Cv32F, 1.0f / 255);
            allBands[NirChannel].ConvertTo(nir, DepthType.Cv32F, 1.0f / 255);


            // With x = G − 1.1·R − 5.2·N, these steps leave a = (x + 0.4) / |x|.
            CvInvoke.Multiply(new ScalarArray(1.1), red, a);
            CvInvoke.Multiply(new ScalarArray(5.2), nir, b);
            CvInvoke.Subtract(green, a, a);
            CvInvoke.Subtract(a, b, a);
            CvInvoke.Multiply(a, a, b);
            // Squaring and then taking the root gives |x|. This must happen before 0.4 is added to
            // a, or the divisor would include the offset.
            CvInvoke.Sqrt(b, b);
            CvInvoke.Add(a, new ScalarArray(0.4), a);
            CvInvoke.Divide(a, b, a);

            // Any x > 0 gives a > 1 and saturates to 255. For x < 0 the stored value is about 51.2
            // / |x|; for example, G=0.2, R=0.3, N=0.3 gives x = -1.69 and a stored value of 30.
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
            return Properties.CVDetectStepIcons.uwi;
        }
        /// <summary>
        /// The name to show in the tree view.
        /// </summary>
        /// <returns>
        /// The step name.
        /// </returns>
        public override string StepName()
        {
            return "UWI (Urban Water)";
        }
    }
}
