namespace EvviRex.scenProc.DataModel.TextureFilter
{
    /// <summary>
    /// This is the base class for connectors.  Each connector is within one Step
    /// </summary>
    public class Connector
    {
        /// <summary>
        /// This is a reference of the step that the connector is part of
        /// </summary>
        public Step DetectionStep { get; set; }

        /// <summary>
        /// This is the number of bands the connector can hold
        /// </summary>
        public ConnectorType ConnectorBands { get; }

        /// <summary>
        /// This is a free text description of the connector
        /// </summary>
        public string Description { get; }

        /// <summary>
        /// This flag indicates if the connector is required.  Only Input connectors support requried connectors tot
        /// </summary>
        public bool Required { get; }

        /// <summary>
        /// Bands, description and Required are fixed here; only DetectionStep can be changed
        /// afterwards.
        /// </summary>
        public Connector(Step step, ConnectorType bands, string description, bool required)
        {
            DetectionStep = step;
            ConnectorBands = bands;
            Description = description;
            Required = required;
        }
    }
}
