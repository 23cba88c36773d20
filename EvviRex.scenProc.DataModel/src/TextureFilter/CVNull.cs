/*
 * Defines a deprecated pipeline step named Null that takes no input and has one one-band output,
 * whose image is always an empty 0×0 single-channel 8-bit Mat.
 */
using EvviRex.Geometry;
using Emgu.CV;
using Emgu.CV.CvEnum;
using System.Drawing;

namespace EvviRex.scenProc.DataModel.TextureFilter
{
    public class CVNull : Step
    {
        public CVNull()
            : base(0, 1)
        {
            OutputConnectors[0] = new OutputConnector(this, 0, ConnectorType.OneBand, "", true);
        }

        public override Mat GetImage(int outputConnectorIndex, GridCell cell, BoundingBox bbox, Mat overwriteInput = null, Mat mask = null)
        {
            // Every argument is ignored, and the result has no rows or columns.
            return new Mat(0, 0, DepthType.Cv8U, 1);
        }

        public override string StepName()
        {
            return "Null";
        }
        public override Bitmap Icon()
        {
            return Properties.CVDetectStepIcons.nullstep;
        }
        public override bool Deprecated()
        {
            return true;
        }
    }
}
