/*
 * Reads model names from the models group of a model config file, lowercased and without a
 * trailing .mdl.
 */
using System;

namespace EvviRex.Utils.FS
{ 
    public class ModelCfg : CfgParser
    {
        public ModelCfg(string filename):base(filename) { }

        public string GetNormalModel()
        {
            string model = GetModel("normal");
            // Falls back to the exterior entry when normal is empty.
            if (model == String.Empty)
                model = GetModel("exterior");
            return model;
        }

        public string GetInteriorModel()
        {
            return GetModel("interior");
        }

        private string GetModel(string modelType)
        {
            var value = GetItemFromGroupAsString("models", modelType).ToLower();

            // For example, Plane.MDL becomes plane.
            if (value.EndsWith(".mdl"))
                value = value.Substring(0, value.Length - 4);

            return value;
        }
    }
}
