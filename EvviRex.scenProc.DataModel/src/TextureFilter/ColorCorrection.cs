/*
 * Applies a per-channel tone curve to the upstream image. Each channel is mapped through f(x) =
 * A*Scale*x^2 + B*x, computed in 32-bit float and converted back to 8 bits with saturation. With
 * Scale at 1 the curve passes through (0,0), (XStretch,YStretch) and (255,255).
 */
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Util;
using System.ComponentModel;
using System.Drawing;
using EvviRex.scenProc.DataModel.Properties;

namespace EvviRex.scenProc.DataModel.TextureFilter
{
    public class ColorCorrection : Step
    {

        [Description("The X stretch point  for each channel of the image")]
        public float[] XStretch { get; set; }

        [Description("The Y stretch point  for each channel of the image")]
        public float[] YStretch { get; set; }

        [Description("The scale value for each channel of the image.")]
        public float[] Scale { get; set; }

        public ColorCorrection() : base(1,1) 
        {
            XStretch = new float[4];
            YStretch = new float[4];
            Scale = new float[4];

            for (int i=0; i < 4; i++)
            {
                XStretch[i] = 128;
                YStretch[i] = 128;
                Scale[i] = 1;
            }

            InputConnectors[0] = new InputConnector(this, ConnectorType.AnyNumberBand, "Input image");
            OutputConnectors[0] = new OutputConnector(this, 0, ConnectorType.AnyNumberBand, "Resulting color corrected image", true);
        }

        public override Mat GetImage(int outputConnectorIndex, GridCell cell, Geometry.BoundingBox bbox, Mat overwriteInput = null, Mat mask = null)
        {
            var image = InputConnectors[0].ConnectedOutputConnector.GetImage(cell, bbox, overwriteInput, mask);
            var split = image.Split();
            var scaledSplit = new Mat[split.Length];
            var result = new Mat(image.Size, Emgu.CV.CvEnum.DepthType.Cv8U, image.NumberOfChannels);

            for (int i=0; i < split.Length; i++)
            {
                Mat scaledBand = new Mat(image.Size, Emgu.CV.CvEnum.DepthType.Cv8U, 1);
                scaledSplit[i] = scaledBand;
                Mat floatBand = new Mat(image.Size, Emgu.CV.CvEnum.DepthType.Cv32F, 1);
                Mat linearBand = new Mat(image.Size, Emgu.CV.CvEnum.DepthType.Cv32F, 1);
                // Solves for the quadratic through the stretch point. X=128, Y=160 gives A =
                // 32/(16384-32640) ≈ -0.00197 and B ≈ 1.502, so 128 maps to 160 and 255 maps to
                // 255. When X equals Y, A = 0 and B = 1, which is the identity used by the
                // defaults.
                float A = (YStretch[i] - XStretch[i]) / (XStretch[i] * XStretch[i] - 255 * XStretch[i]);
                float B = 1 - 255 * A;
                // Scale applies only to the squared term, so any value other than 1 moves the
                // curve off both the stretch point and the 255 endpoint.
                A *= Scale[i];
                split[i].ConvertTo(floatBand, Emgu.CV.CvEnum.DepthType.Cv32F);

                // The linear term is computed before Pow, because Pow overwrites floatBand in
                // place.
                CvInvoke.Multiply(new ScalarArray(B), floatBand, linearBand);
                CvInvoke.Pow(floatBand, 2, floatBand);
                CvInvoke.Multiply(new ScalarArray(A), floatBand, floatBand);
                CvInvoke.Add(floatBand, linearBand, floatBand);
                floatBand.ConvertTo(scaledBand, Emgu.CV.CvEnum.DepthType.Cv8U);
            }

            CvInvoke.Merge(new VectorOfMat(scaledSplit), result);
            return result;
        }

        public override string StepName()
        {
            return "Color correction";
        }

        public override Bitmap Icon()
        {
            return CVDetectStepIcons.color_correction;
        }
    }
}
