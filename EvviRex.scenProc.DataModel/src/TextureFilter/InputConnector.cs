namespace EvviRex.scenProc.DataModel.TextureFilter
{
    /// <summary>
    /// This class represents an input connector within a step
    /// </summary>
    public class InputConnector : Connector
    {

        /// <summary>
        /// This is a reference to the output connector that this input connector is connected to
        /// </summary>
        public OutputConnector ConnectedOutputConnector { get; set; }

        /// <summary>
        /// Connectors are required unless stated otherwise.
        /// </summary>
        public InputConnector(Step step, ConnectorType bands, string description, bool required = true): base(step, bands, description, required)
        {

        }

        /// <summary>
        /// This function checks if the connectors are valid, meaning we have the correct connections and number of bands
        /// </summary>
        /// <returns></returns>
        public bool Validate()
        {
            // Optional connectors pass even when unconnected or mismatched.
            if (!Required)
                return true;
            if (ConnectedOutputConnector == null)
                return false;
            // AnyNumberBand on either side matches anything; otherwise both band types must be
            // equal.
            if (ConnectorBands != ConnectorType.AnyNumberBand &&
                ConnectedOutputConnector.ConnectorBands != ConnectorType.AnyNumberBand &&
                ConnectedOutputConnector.ConnectorBands != ConnectorBands)
                return false;
            // Passes only if the step feeding this connector also validates.
            if (!ConnectedOutputConnector.DetectionStep.Validate())
                return false;
            return true;
        }
    }
}
