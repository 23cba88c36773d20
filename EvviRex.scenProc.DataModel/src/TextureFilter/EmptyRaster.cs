/*
 * Creates a new 8-bit image filled with Value, with NumberOfChannels channels and a size taken
 * from the upstream image times Scale. The input's pixels are never read, only its size.
 */
using Emgu.CV;
using Emgu.CV.Structure;
using System;
using System.ComponentModel;
using System.Drawing;
using EvviRex.scenProc.DataModel.Properties;

namespace EvviRex.scenProc.DataModel.TextureFilter
{
    public class EmptyRaster : Step
    {

        [Description("The number of channels in the image to create.")]
        public int NumberOfChannels { get; set; }

        [Description("The initial value that the pixels should get.")]
        public byte Value { get; set; }

        [Description("Scale factor to apply to the width and height compared to the input image. A value of 1.0 gives the same size as the input image, while 0.5 gives you half of the size.")]
        public double Scale { get; set; }

        public EmptyRaster() : base(1,1) 
        {
            InputConnectors[0] = new InputConnector(this, ConnectorType.AnyNumberBand, "Input image");
            OutputConnectors[0] = new OutputConnector(this, 0, ConnectorType.AnyNumberBand, "Empty image", true);
            Value = 0;
            NumberOfChannels = 3;
            Scale = 1.0;
        }

        public override Mat GetImage(int outputConnectorIndex, GridCell cell, Geometry.BoundingBox bbox, Mat overwriteInput = null, Mat mask = null)
        {
            var image = InputConnectors[0].ConnectedOutputConnector.GetImage(cell, bbox, overwriteInput, mask);
            // Mat takes rows before columns, so height comes first. Convert.ToInt32 rounds halves
            // to even, so a 101x101 input at Scale 0.5 gives 50.5, which becomes 50, and the
            // result is 50x50.
            var result = new Mat(Convert.ToInt32(image.Size.Height * Scale), Convert.ToInt32(image.Size.Width * Scale), Emgu.CV.CvEnum.DepthType.Cv8U, NumberOfChannels);
            result.SetTo(new ScalarArray(Value));

            return result;
        }

        public override string StepName()
        {
            return "Empty raster";
        }

        public override Bitmap Icon()
        {
            return CVDetectStepIcons.empty;
        }
    }
}
