/*
 * Breaks a multi-channel tile into single-band outputs. The constructor gives each of the three
 * output connectors its own index. GetImage splits the upstream image and returns the channel at
 * the requested index.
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
    public class CVSplit3 : CVStep
    {
        public CVSplit3() : base(1, 3)
        {
            InputConnectors[0] = new InputConnector(ConnectorBands.Any);
            OutputConnectors[0] = new OutputConnector(this, 0, ConnectorBands.One);
            OutputConnectors[1] = new OutputConnector(this, 1, ConnectorBands.One);
            OutputConnectors[2] = new OutputConnector(this, 2, ConnectorBands.One);
        }
        public override Mat GetImage(int outputIndex, GridCell cell, BoundingBox bbox, Mat mask = null)
        {
            Mat inImage = InputConnectors[0].ConnectedOutputConnector.GetImage(cell, bbox, mask);
            // All channels are split on every call, so reading the three outputs fetches and
            // splits the input three times. An input with fewer channels than outputIndex+1
            // throws, and any channels beyond the third are never returned.
            return inImage.Split()[outputIndex];
        }
        public override string StepName()
        {
            return "Split into 3 images";
        }

        public override Bitmap Icon()
        {
            return Properties.CVDetectStepIcons._3layer;
        }
    }
}
