using System.ComponentModel;
using System.Drawing;
using Emgu.CV;
using EvviRex.Geometry;

namespace EvviRex.scenProc.DataModel.TextureFilter
{
    /// <summary>
    /// Base of the texture filter steps: a node with input and output connectors that pulls its
    /// inputs from the connected steps when asked for an image.
    /// </summary>
    public abstract class Step
    {
        /// <summary>
        /// Raised by RaiseStepChangedEvent; the chain hands it on to every step.
        /// </summary>
        public event Action<Step, StepChangeType> StepChanged;

        /// <summary>
        /// The connector arrays are created empty with the given lengths; each subclass fills
        /// every slot in its constructor.
        /// </summary>
        protected Step(int numInput, int numOutput)
        {
            NumberOfInputConnectors = numInput;
            NumberOfOutputConnectors = numOutput;
            InputConnectors = new InputConnector[numInput];
            OutputConnectors = new OutputConnector[numOutput];
            // (-1, -1) marks a step that has not yet been placed.
            Position = new Point(-1, -1);
        }

        public abstract Mat GetImage(int outputConnectorIndex, GridCell cell, BoundingBox bbox, Mat overwriteInput = null, Mat mask = null);
        public abstract string StepName();
        public abstract Bitmap Icon();

        public string Name { get; set; }

        [Browsable(false)]
        public Point Position { get; set; }

        /// <summary>
        /// The output connector whose image the editor shows for this step.
        /// </summary>
        [Browsable(false)]
        public int VisualizeOutputConnector { get; set; }

        [Browsable(false)]
        public TextureFilterChain Chain { get; set; }

        [Browsable(false)]
        public int NumberOfInputConnectors { get; }

        [Browsable(false)]
        public int NumberOfOutputConnectors { get; }

        [Browsable(false)]
        public InputConnector[] InputConnectors { get; }

        [Browsable(false)]
        public OutputConnector[] OutputConnectors { get; }

        public virtual bool Deprecated()
        {
            return false;
        }

        /// <summary>
        /// The class name of the step that replaces a deprecated one; empty when there is none.
        /// </summary>
        public virtual string ReplacedBy()
        {
            return string.Empty;
        }

        /// <summary>
        /// Called for every step of the chain when any step (this one too) changed.
        /// </summary>
        public virtual void OnStepChanged(Step step, StepChangeType changeType)
        {
        }

        public void RaiseStepChangedEvent(StepChangeType changeType)
        {
            StepChanged?.Invoke(this, changeType);
        }

        /// <summary>
        /// Brings loaded or edited properties into their valid ranges.
        /// </summary>
        public virtual void CheckProperties()
        {
        }

        /// <summary>
        /// A step is valid when it is not deprecated and every input connector validates.
        /// </summary>
        public bool Validate()
        {
            if (Deprecated())
            {
                return false;
            }

            for (int i = 0; i < NumberOfInputConnectors; i++)
            {
                if (!InputConnectors[i].Validate())
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// True when one of the inputs is fed directly by the given step.
        /// </summary>
        public bool IsInputConnectedTo(Step step)
        {
            return InputConnectors.Any(input => input.ConnectedOutputConnector != null && input.ConnectedOutputConnector.DetectionStep == step);
        }

        public override string ToString()
        {
            return StepName();
        }
    }
}
