/*
 * Acts as the source step of the filter graph, with no inputs and one output. GetImage hands back
 * whatever Mat was last given to SetInputImage and ignores the output index, cell, bounding box
 * and mask.
 */
using EvviRex.Geometry;
using Emgu.CV;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;

namespace EvviRex.scenProc.DataModel.TextureFilter
{
    [DataContract]
    public class CVInputImage : CVStep
    {
        /// <summary>
        /// This field is not a DataMember, so it is not serialized with the step. It stays null
        /// until SetInputImage runs, and until then GetImage returns null.
        /// </summary>
        private Mat inputImage;

        public CVInputImage() : base(0, 1)
        {
            OutputConnectors[0] = new OutputConnector(this, 0, ConnectorBands.Any);
        }
        public override Mat GetImage(int outputIndex, GridCell cell, BoundingBox bbox, Mat mask = null)
        {
            return inputImage;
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
