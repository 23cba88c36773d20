/*
 * Applies one material template, picked by its display text, to every material of an object when
 * run as a batch operator. Perform finds the template whose ToString equals SelectedTemplate in
 * the list from MaterialTemplate.GetTemplates, then calls its Apply once for each material in the
 * object's material list.
 */
using EvviRex.ObjectModel3D;
using System.Collections.Generic;

namespace EvviRex.ObjectEditor
{
    [System.Serializable]
    public class ApplyMaterialTemplate : BatchOperator
    {
        public override string ToString()
        {
            return "Assign material template";
        }

        /// <summary>
        /// Loaded once per instance at construction; Perform searches only this list.
        /// </summary>
        private List<MaterialTemplate> templates = MaterialTemplate.GetTemplates();

        public ApplyMaterialTemplate()
        {
            this.SelectedTemplate = "Set Default Transparent";
        }

        public void Register()
        {
        }

        public bool AllowMultipleInstances()
        {
            return true;
        }

        public void Perform(ObjectModel obj, Scenery scen)
        {
            MaterialTemplate selectedTemplate = null;
            // The whole list is scanned without stopping, so if two templates share the same text
            // the later one is used.
            foreach (MaterialTemplate template in templates)
            {
                if (template.ToString() == SelectedTemplate)
                {
                    selectedTemplate = template;
                }
            }

            foreach (Material mat in obj.MaterialList)
            {
                selectedTemplate.Apply(obj, mat);
            }
        }

        [System.ComponentModel.TypeConverter(typeof(MaterialTemplateConverter))]
        public string SelectedTemplate { get; set; }
    }
}
