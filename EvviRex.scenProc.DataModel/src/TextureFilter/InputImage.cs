/*
 * Supplies the starting image of a filter chain. It has no inputs, and its single output hands
 * back either an image passed down by the caller or the one stored by SetInputImage.
 */
using Emgu.CV;
using System.Drawing;
using EvviRex.Geometry;

namespace EvviRex.scenProc.DataModel.TextureFilter
{
    public class InputImage : Step
    {
        private Mat inputImage;

        public InputImage()
            : base(0, 1)
        {
            OutputConnectors[0] = new OutputConnector(this, 0, ConnectorType.AnyNumberBand, "Filter input image", true);
        }

        public override Mat GetImage(int outputConnectorIndex, GridCell cell, BoundingBox bbox, Mat overwriteInput = null, Mat mask = null)
        {
            // An override passed down the chain wins over the stored image, so the same graph can
            // be rerun on another image without calling SetInputImage.
            if (overwriteInput != null)
            {
                return overwriteInput;
            }
            else
            {
                return inputImage;
            }
        }

        public override string StepName()
        {
            return "Input image";
        }

        public void SetInputImage(Mat input)
        {
            inputImage = input;
        }

        public override Bitmap Icon()
        {
            return Properties.CVDetectStepIcons.input;
        }
    }
}
