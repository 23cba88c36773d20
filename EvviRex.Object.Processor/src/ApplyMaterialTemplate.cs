/*
 * Applies one named material template to each model material that passes an optional name or
 * texture filter. Templates are loaded from the texture cache and template folder when the
 * operator is built.
 */
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace EvviRex.Object.Processor
{
    public class ApplyMaterialTemplate : BatchOperator
    {
        private readonly List<MaterialTemplate> _templates;

        public ApplyMaterialTemplate(ITextureCache? textureCache, string templateFolder = "") 
            : base("Apply material template", true)
        {
            _templates = MaterialTemplate.GetTemplates(textureCache, templateFolder);
            // Default choice; if no loaded template has this name, Perform changes nothing.
            SelectedTemplate = "Set Default Transparent";
        }

        [TypeConverter(typeof(MaterialTemplateConverter))]
        public string SelectedTemplate { get; set; }
        public bool OverwriteExistingTextures { get; set; }

        public string Filter { get; set; }
        public MaterialFilterMode FilterMode { get; set; }
        public MaterialFilterOn FilterOn { get; set; }

        public override void Perform(ObjectModel objectModel, Scenery scenery)
        {
            MaterialTemplate? template = _templates.FirstOrDefault(t => t.Name == SelectedTemplate);
            if (template == null)
            {
                return;
            }

            // Only user templates take the overwrite option, and it is set on the shared instance
            // before each use.
            if (template is MaterialTemplateUser templateUser)
            {
                templateUser.OverwriteExistingTextureName = OverwriteExistingTextures;
            }

            foreach (Material? material in objectModel.MaterialList.Where(MatchesFilter))
            {
                template.Apply(objectModel, material);
            }
        }

        private bool MatchesFilter(Material material)
        {
            // An empty or null filter matches every material.
            if (string.IsNullOrEmpty(Filter))
            {
                return true;
            }

            // Comparison ignores case, e.g. Contains with "glass" matches display name
            // "WindowGlass". An unhandled FilterOn compares against an empty string, and an
            // unhandled FilterMode matches nothing.
            var searchValue = FilterOn switch
            {
                MaterialFilterOn.DisplayName => material.DisplayName,
                MaterialFilterOn.DiffuseTexture => material.DiffuseTexture,
                _ => string.Empty
            };

            return FilterMode switch
            {
                MaterialFilterMode.Equals => searchValue.Equals(Filter, System.StringComparison.InvariantCultureIgnoreCase),
                MaterialFilterMode.Contains => searchValue.Contains(Filter, System.StringComparison.InvariantCultureIgnoreCase),
                _ => false
            };
        }
    }
}
