using Emgu.CV;
using EvviRex.Geometry;

namespace EvviRex.scenProc.DataModel.TextureFilter
{
    /// <summary>
    /// Sink of the graph: one input and no outputs; its image is the chain's result. The image is the connected input's, unchanged.
    /// </summary>
    public class OutputImage : Step
    {
        public OutputImage() : base(1, 0)
        {
            InputConnectors[0] = new InputConnector(this, ConnectorType.AnyNumberBand, "Filter output image", true);
        }

        public override Mat GetImage(int outputConnectorIndex, GridCell cell, BoundingBox bbox, Mat overwriteInput = null, Mat mask = null)
        {
            return InputConnectors[0].ConnectedOutputConnector.GetImage(cell, bbox, overwriteInput, mask);
        }

        public override string StepName()
        {
            return "Output image";
        }

        public override Bitmap Icon()
        {
            return Properties.CVDetectStepIcons.output;
        }
    }

    /// <summary>
    /// Sink for the blend mask layer of a photo-real export. The image is the connected input's, unchanged.
    /// </summary>
    public class OutputBlendmask : Step
    {
        public OutputBlendmask() : base(1, 0)
        {
            InputConnectors[0] = new InputConnector(this, ConnectorType.AnyNumberBand, "Blend mask", true);
        }

        public override Mat GetImage(int outputConnectorIndex, GridCell cell, BoundingBox bbox, Mat overwriteInput = null, Mat mask = null)
        {
            return InputConnectors[0].ConnectedOutputConnector.GetImage(cell, bbox, overwriteInput, mask);
        }

        public override string StepName()
        {
            return "Output blendmask";
        }

        public override Bitmap Icon()
        {
            return Properties.CVDetectStepIcons.blend;
        }
    }

    /// <summary>
    /// Sink for the water mask layer of a photo-real export. The image is the connected input's, unchanged.
    /// </summary>
    public class OutputWatermask : Step
    {
        public OutputWatermask() : base(1, 0)
        {
            InputConnectors[0] = new InputConnector(this, ConnectorType.AnyNumberBand, "Water mask", true);
        }

        public override Mat GetImage(int outputConnectorIndex, GridCell cell, BoundingBox bbox, Mat overwriteInput = null, Mat mask = null)
        {
            return InputConnectors[0].ConnectedOutputConnector.GetImage(cell, bbox, overwriteInput, mask);
        }

        public override string StepName()
        {
            return "Output watermask";
        }

        public override Bitmap Icon()
        {
            return Properties.CVDetectStepIcons.water;
        }
    }

    /// <summary>
    /// Sink for the night layer of a photo-real export. The image is the connected input's, unchanged.
    /// </summary>
    public class OutputNight : Step
    {
        public OutputNight() : base(1, 0)
        {
            InputConnectors[0] = new InputConnector(this, ConnectorType.AnyNumberBand, "Night image", true);
        }

        public override Mat GetImage(int outputConnectorIndex, GridCell cell, BoundingBox bbox, Mat overwriteInput = null, Mat mask = null)
        {
            return InputConnectors[0].ConnectedOutputConnector.GetImage(cell, bbox, overwriteInput, mask);
        }

        public override string StepName()
        {
            return "Output night";
        }

        public override Bitmap Icon()
        {
            return Properties.CVDetectStepIcons.night;
        }
    }

    /// <summary>
    /// Sink for a season layer of a photo-real export; a chain may hold several. The image is the connected input's, unchanged.
    /// </summary>
    public class OutputSeason : Step
    {
        public OutputSeason() : base(1, 0)
        {
            InputConnectors[0] = new InputConnector(this, ConnectorType.AnyNumberBand, "Season image", true);
        }

        public override Mat GetImage(int outputConnectorIndex, GridCell cell, BoundingBox bbox, Mat overwriteInput = null, Mat mask = null)
        {
            return InputConnectors[0].ConnectedOutputConnector.GetImage(cell, bbox, overwriteInput, mask);
        }

        public override string StepName()
        {
            return "Output season";
        }

        public override Bitmap Icon()
        {
            return Properties.CVDetectStepIcons.seasons;
        }
    }
}
