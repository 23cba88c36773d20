/*
 * Breaks a multi-channel tile, such as a four-band image, into single-band outputs. The
 * constructor gives each of the four output connectors its own index. GetImage splits the upstream
 * image and returns the channel matching the requested index.
 */
using EvviRex.Geometry;
using Emgu.CV;
using Emgu.CV.CvEnum;
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;

namespace EvviRex.scenProc.DataModel.TextureFilter
{
    [DataContract]
    public class CVSplit4 : CVStep
    {
        public CVSplit4() : base(1, 4)
        {
            InputConnectors[0] = new InputConnector(ConnectorBands.Any);
            OutputConnectors[0] = new OutputConnector(this, 0, ConnectorBands.One);
            OutputConnectors[1] = new OutputConnector(this, 1, ConnectorBands.One);
            OutputConnectors[2] = new OutputConnector(this, 2, ConnectorBands.One);
            OutputConnectors[3] = new OutputConnector(this, 3, ConnectorBands.One);
        }
        public override Mat GetImage(int outputIndex, GridCell cell, BoundingBox bbox, Mat mask = null)
        {
            Mat inImage = InputConnectors[0].ConnectedOutputConnector.GetImage(cell, bbox, mask);
            // The whole image is split again for every output read. An input with fewer channels
            // than outputIndex+1 throws here, so a three-band source cannot feed output 3.
            return inImage.Split()[outputIndex];
        }
        public override string StepName()
        {
            return "Split into 4 images";
        }

        public override Bitmap Icon()
        {
            return Properties.CVDetectStepIcons._4layer;
        }
    }
}
