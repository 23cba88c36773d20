/*
 * Forwards its single input unchanged. GetImage returns the upstream step's Mat itself rather than
 * a copy, so anything downstream that modifies it alters that same object.
 */
using EvviRex.Geometry;
using Emgu.CV;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;

namespace EvviRex.scenProc.DataModel.TextureFilter
{
    [DataContract]
    public class CVPassThrough : CVStep
    {

        public CVPassThrough() : base(1, 1)
        {
            InputConnectors[0] = new InputConnector(ConnectorBands.Any);
            OutputConnectors[0] = new OutputConnector(this, 0, ConnectorBands.Any);
        }
        public override Mat GetImage(int outputIndex, GridCell cell, BoundingBox bbox, Mat mask = null)
        {
            return InputConnectors[0].ConnectedOutputConnector.GetImage(cell, bbox, mask);
        }
        public override string StepName()
        {
            return "Pass through";
        }

        public override Bitmap Icon()
        {
            return Properties.CVDetectStepIcons.pass_through;
        }
    }

}
