/*
 * Measures how far apart the bands of one image are at each pixel. It splits the input into bands
 * and folds them into a per-pixel minimum and maximum. It then returns max minus min as a one-band
 * 8-bit image.
 */
using System;
using Emgu.CV;
using Emgu.CV.CvEnum;
using System.Drawing;
using EvviRex.Geometry;

namespace EvviRex.scenProc.DataModel.TextureFilter
{
    public class IntensityDifference : Step
    {
        public IntensityDifference()
            : base(1, 1)
        {
            InputConnectors[0] = new InputConnector(this, ConnectorType.AnyNumberBand, "Input image A", true);
            OutputConnectors[0] = new OutputConnector(this, 0, ConnectorType.OneBand, "Result max(A)-min(A)", true);
        }

        public override Mat GetImage(int outputConnectorIndex, GridCell cell, BoundingBox bbox, Mat overwriteInput = null, Mat mask = null)
        {
            Mat inputImageA = InputConnectors[0].ConnectedOutputConnector.GetImage(cell, bbox, overwriteInput, mask);

            Mat[] inputChannels = inputImageA.Split();
            Mat minmatrix = new Mat(inputImageA.Size, DepthType.Cv8U, 1); Mat maxmatrix = new Mat(inputImageA.Size, DepthType.Cv8U, 1);

            // Seeding from bands 0 and 1, or from band 0 alone for a single-band image. The loop
            // below folds in any further bands.
            int secondBand = Math.Min(1, inputChannels.Length - 1);
            CvInvoke.Min(inputChannels[0], inputChannels[secondBand], minmatrix); CvInvoke.Max(inputChannels[0], inputChannels[secondBand], maxmatrix);

            // Bands from index 2 onward are folded in one at a time; for pixel bands (10, 200, 50)
            // min ends at 10 and max at 200.
            for (int B = 2; B < inputImageA.NumberOfChannels; B++)
            {
                CvInvoke.Min(minmatrix, inputChannels[B], minmatrix);
                CvInvoke.Max(maxmatrix, inputChannels[B], maxmatrix);
            }

            Mat result = new Mat(inputImageA.Size, DepthType.Cv8U, 1);

            // Max is never below min at a pixel, so the 8-bit subtraction never saturates; the
            // example gives 190, and a single-band input gives 0 everywhere because both seeds are
            // band 0.
            CvInvoke.Subtract(maxmatrix, minmatrix, result, null, DepthType.Default);

            return result;
        }

        public override string StepName()
        {
            return "Intensity difference";
        }

        public override Bitmap Icon()
        {
            return Properties.CVDetectStepIcons.intensity;
        }
    }
}
