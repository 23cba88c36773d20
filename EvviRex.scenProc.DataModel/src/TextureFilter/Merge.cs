/*
 * Stacks the bands of up to six images into one image, in connector order A to F. Inputs A and B
 * are required, while C to F are optional and skipped when nothing is connected. The output band
 * count is the sum of the inputs' band counts.
 */
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Util;
using System.Drawing;
using EvviRex.Geometry;

namespace EvviRex.scenProc.DataModel.TextureFilter
{
    public class Merge : Step
    {
        public Merge()
            : base(6, 1)
        {
            InputConnectors[0] = new InputConnector(this, ConnectorType.AnyNumberBand, "Input image A", true);
            InputConnectors[1] = new InputConnector(this, ConnectorType.AnyNumberBand, "Input image B", true);
            InputConnectors[2] = new InputConnector(this, ConnectorType.AnyNumberBand, "Input image C", false);
            InputConnectors[3] = new InputConnector(this, ConnectorType.AnyNumberBand, "Input image D", false);
            InputConnectors[4] = new InputConnector(this, ConnectorType.AnyNumberBand, "Input image E", false);
            InputConnectors[5] = new InputConnector(this, ConnectorType.AnyNumberBand, "Input image F", false);
            OutputConnectors[0] = new OutputConnector(this, 0, ConnectorType.AnyNumberBand, "Resulting merged image", true);
        }

        public override Mat GetImage(int outputConnectorIndex, GridCell cell, BoundingBox bbox, Mat overwriteInput = null, Mat mask = null)
        {
            VectorOfMat imageVector = new VectorOfMat();
            for (int C = 0; C < 6; C++)
            {
                // An unconnected optional input leaves no gap: connecting A, B and D makes D's
                // bands follow B's directly.
                if (InputConnectors[C].ConnectedOutputConnector != null)
                {
                    imageVector.Push(InputConnectors[C].ConnectedOutputConnector.GetImage(cell, bbox, overwriteInput, mask));
                }
            }

            // The size comes from the first collected image; a three-band A and a one-band B give
            // a four-band output.
            Mat outputImage = new Mat(imageVector[0].Size, DepthType.Cv8U, TotalNumberOfChannels(imageVector));


            CvInvoke.Merge(imageVector, outputImage);

            return outputImage;
        }

        private static int TotalNumberOfChannels(VectorOfMat vmat)
        {
            // The sum sizes the output before merging, and an empty vector yields 0.
            int numChannels = 0; for (int M = 0; M < vmat.Size; M++) { numChannels += vmat[M].NumberOfChannels; } return numChannels;
        }

        public override string StepName()
        {
            return "Merge images";
        }

        public override Bitmap Icon()
        {
            return Properties.CVDetectStepIcons._3layer;
        }
    }
}
