/*
 * Cuts an image down to its first three bands, keeping bands 0 to 2 of a four-band image and
 * dropping the fourth, so later steps can treat it as three-band.
 */
using System;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Util;
using System.Drawing;
using EvviRex.Geometry;

namespace EvviRex.scenProc.DataModel.TextureFilter
{
    public class Limit3 : Step
    {
        public Limit3()
            : base(1, 1)
        {
            InputConnectors[0] = new InputConnector(this, ConnectorType.FourBand, "4-band input image", true);
            OutputConnectors[0] = new OutputConnector(this, 0, ConnectorType.ThreeBand, "3-band output image", true);
        }

        public override Mat GetImage(int outputConnectorIndex, GridCell cell, BoundingBox bbox, Mat overwriteInput = null, Mat mask = null)
        {
            Mat inputImage = InputConnectors[0].ConnectedOutputConnector.GetImage(cell, bbox, overwriteInput, mask);

            // An image with three bands or fewer is passed on as the same Mat object, so no new
            // image is allocated.
            if (inputImage.NumberOfChannels > 3)
            {
                Mat[] inputChannels = inputImage.Split();
                Mat outputImage = new Mat(inputImage.Size, DepthType.Cv8U, 3);
                // The kept bands stay in their original order, and any band past index 2 is
                // discarded.
                CvInvoke.Merge(new VectorOfMat(inputChannels[0], inputChannels[1], inputChannels[2]), outputImage);
                return outputImage;
            }
            else
            {
                return inputImage;
            }
        }

        public override string StepName()
        {
            return "Limit to 3 bands";
        }

        public override Bitmap Icon()
        {
            return Properties.CVDetectStepIcons.limit3;
        }
    }
}
