/*
 * Holds the settings and helpers shared by the burn steps: the feature filter with its @USERVAR@
 * substitution, the burn colour, and the noise and blur applied to each burned band. A derived
 * step maps feature vertices to pixels with VertexToPoint or VertexToPointF and picks a channel's
 * byte with GetColor. It draws with these, then calls NoiseAndSmoothImage on each band before
 * combining it with the input. CheckProperties normalises the blur settings.
 */
using System;
using System.ComponentModel;
using EvviRex.Geometry;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;

namespace EvviRex.scenProc.DataModel.TextureFilter
{
    public abstract class BurnStep : Step
    {

        [Description("The number of blurring iterations that are applied to the burned features."), Category("Smoothing")]
        public int BlurIterations {get;set;}

        [Description("The amount of blur to apply."),Category("Smoothing")]
        public int BlurSize { get; set; }

        [Description("The sigma value to use for Gaussian blur."),Category("Smoothing")]
        public double GaussianSigma { get; set; }

        [Category("Smoothing"), Description("Blur type, either normal blur or gaussian blur.")]
        public BlurType BlurType {get;set;}

        [Browsable(false),Obsolete("Replaced by BlurType, kept for backwards compatibility of previously saved TF2 files.")]
        public BlurType SmoothType
        {
            get { return BlurType; }
            set { BlurType = value; }
        }


        [Category("Noise"), Description("Flag to indicate if noise should be applied to the feature that is burned to the image.")]
        public bool AddNoise { get; set; }

        [Description("The minimum value of the noise that is applied to the burned features (range 0.0 to 1.0)."),Category("Noise")]
        public double NoiseMin { get; set; }

        [Description("The maximum value of the noise that is applied to the burned features (range 0.0 to 1.0)."), Category("Noise")]
        public double NoiseMax { get; set; }

        [Description("The filter to select the features that should be burned into the image.")]
        public string Filter { get; set; }

        [Description("The color to apply to the feature that is burned into the image.")]
        public System.Drawing.Color Color { get; set; }

        [Description("The value of the user variable, this is substituted for @USERVAR@ in the fitler.")]
        public string UserVariable { get; set; }

        /// <summary>
        /// This function returns the filter but replaces @USERVAR@ with the user variable
        /// </summary>
        /// <returns></returns>
        public string GetFilter()
        {
            // Filter must not be null here; both derived constructors set it to an empty string.
            return Filter.Replace("@USERVAR@", UserVariable);
        }

        protected BurnStep(int numInput, int numOutput): base(numInput, numOutput) 
        {
            BlurIterations = 1;
            // A BlurSize of 0 turns smoothing off, since NoiseAndSmoothImage only blurs when it is
            // positive.
            BlurSize = 0;
            BlurType = BlurType.Blur;
            GaussianSigma = 0;
        }

        public Image<Gray,byte> NoiseAndSmoothImage(Image<Gray,byte> inputImage)
        {
            if (AddNoise)
            {
                // Each pixel is multiplied by its own uniform random factor between NoiseMin and
                // NoiseMax, so 200 times 0.5 gives 100. The product is then converted back to
                // bytes.
                Image<Gray, double> noiseImage = new Image<Gray, double>(inputImage.Width, inputImage.Height);
                noiseImage.SetRandUniform(new MCvScalar(NoiseMin), new MCvScalar(NoiseMax));
                inputImage = noiseImage.Mul(inputImage.Convert<Gray, double>()).Convert<Gray, byte>();
            }

            if (BlurSize > 0)
            {
                for (int i = 0; i < BlurIterations; i++)
                {
                    // Any BlurType other than Gaussian or Blur leaves the image unblurred.
                    if (BlurType == BlurType.Gaussian)
                        inputImage = inputImage.SmoothGaussian(BlurSize, BlurSize, GaussianSigma, GaussianSigma);
                    else if (BlurType == BlurType.Blur)
                        inputImage = inputImage.SmoothBlur(BlurSize, BlurSize, true);
                }
            }
            return inputImage;
        }

        /// <summary>
        /// Maps world X linearly so that bbox.Min.X is pixel 0, and flips Y so that bbox.Max.Y is
        /// row 0. With bbox (0,0)-(100,50) and a 200x100 image, vertex (25,40) gives X = 25*200/100
        /// = 50 and Y = (40-50)*100/-50 = 20.
        /// </summary>
        public static System.Drawing.Point VertexToPoint(Vector3D v, int width, int height, BoundingBox bbox)
        {
            return new System.Drawing.Point()
            {
                X = Convert.ToInt32((v.X - bbox.Min.X) * width / bbox.Size.X),
                Y = Convert.ToInt32((v.Y - bbox.Max.Y) * height / (-bbox.Size.Y))
            };
        }

        /// <summary>
        /// Uses the same mapping as VertexToPoint but without rounding, for shapes that take float
        /// coordinates.
        /// </summary>
        public static System.Drawing.PointF VertexToPointF(Vector3D v, int width, int height, BoundingBox bbox)
        {
            return new System.Drawing.PointF()
            {
                X = Convert.ToSingle((v.X - bbox.Min.X) * width / bbox.Size.X),
                Y = Convert.ToSingle((v.Y - bbox.Max.Y) * height / (-bbox.Size.Y))
            };
        }


        /// <summary>
        /// Channel 0 takes R, 1 takes G, 2 takes B, and every higher channel takes A.
        /// </summary>
        public static byte GetColor(int channel, System.Drawing.Color color)
        {
            if (channel == 0)
                return color.R;
            if (channel == 1)
                return color.G;
            if (channel == 2)
                return color.B;
            return color.A;
        }

        public override void CheckProperties()
        {
            // Clamps the iteration count so that 0 or a negative value becomes 1.
            BlurIterations = Math.Max(1, BlurIterations);

            if (BlurType == BlurType.Gaussian)
            {
                // Gaussian kernels need an odd size, so an even BlurSize is raised by one: 4
                // becomes 5 and 0 becomes 1.
                if (BlurSize % 2 != 1)
                    BlurSize += 1;
            }
        }

    }
}
