namespace EvviRex.FSUtils
{
    /// <summary>
    /// Reads the contents of a model.cfg file.
    /// </summary>
    public class ModelCfg : CfgParser
    {
        /// <summary>
        /// Create a new instance for a model.cfg file.
        /// </summary>
        /// <param name="filename">The model.cfg file.</param>
        public ModelCfg(string filename) : base(filename)
        {
        }

        /// <summary>
        /// Returns the name of the normal model.
        /// </summary>
        /// <returns>The normal model name or an empty string if there is none.</returns>
        public string GetNormalModel()
        {
            // Falls back to the "exterior" entry when there is no "normal" entry.
            string model = GetModel("normal");
            if (model == string.Empty)
            {
                model = GetModel("exterior");
            }
            return model;
        }

        /// <summary>
        /// Returns the name of the interior model.
        /// </summary>
        /// <returns>The interior model name or an empty string if there is none.</returns>

        public string GetInteriorModel()
        {
            return GetModel("interior");
        }

        private string GetModel(string modelType)
        {
            // The name is lower-cased and a ".mdl" suffix is dropped, so "Plane.MDL" becomes
            // "plane".
            string model = GetItemFromGroupAsString("models", modelType).ToLower();
            if (model.EndsWith(".mdl"))
            {
                model = model.Substring(0, model.Length - 4);
            }
            return model;
        }
    }
}
