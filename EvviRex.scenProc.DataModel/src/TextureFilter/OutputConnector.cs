using Emgu.CV;
using EvviRex.Geometry;

namespace EvviRex.scenProc.DataModel.TextureFilter
{
    /// <summary>
    /// This class represents an output connector within a step; asking it for an image asks its
    /// step for the image of this output.
    /// </summary>
    public class OutputConnector : Connector
    {
        /// <summary>
        /// Index of this connector in the OutputConnectors of its step
        /// </summary>
        public int Index { get; }

        public OutputConnector(Step step, int index, ConnectorType bands, string description, bool required = true) : base(step, bands, description, required)
        {
            Index = index;
        }

        public Mat GetImage(GridCell cell, BoundingBox bbox, Mat overwriteInput = null, Mat mask = null)
        {
            return DetectionStep.GetImage(Index, cell, bbox, overwriteInput, mask);
        }
    }
}
