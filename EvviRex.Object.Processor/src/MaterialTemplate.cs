using System.Windows.Forms;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;

namespace EvviRex.Object.Processor;

/// <summary>
/// The material template.
/// Each material template is a kind of material post-process to apply to a material. 
/// </summary>
public abstract class MaterialTemplate
{
    /// <summary>
    /// Applies the material template.
    /// This method needs to be overwritten.
    /// </summary>
    /// <param name="obj">The model where the material is.</param>
    /// <param name="mat">The material to post-process.</param>
    public abstract void Apply(ObjectModel obj, Material mat);

    /// <summary>
    /// Protected constructor that sets the name of the template.
    /// </summary>
    /// <param name="name">The name of the template.</param>
    protected MaterialTemplate(string name)
    {
        Name = name;
    }

    /// <summary>
    /// The name of the template.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Overrides the ToString method.
    /// </summary>
    /// <returns> The label of the entity. </returns>
    public override string ToString()
    {
        return Name;
    }

    /// <summary>
    /// Gets the list of templates.
    /// </summary>
    /// <param name="textureCache">The texture cache to provide with the templates.</param>
    /// <param name="templateFolder">The path to the template folder.</param>
    /// <returns>The list of templates.</returns>
    public static List<MaterialTemplate> GetTemplates(ITextureCache textureCache, string templateFolder = "")
    {
        // The two built-in templates always come first, before any user templates read from files.
        var templates = new List<MaterialTemplate>();
        templates.Add(new MaterialTemplateTransparent(textureCache));
        templates.Add(new MaterialTemplateSkinnedMesh());
        // Only an empty string picks the default folder; a null value is passed on to
        // Directory.Exists, which returns false.
        if (templateFolder == "")
        {
            var path = Application.ExecutablePath;
            var directory = Path.GetDirectoryName(path);
            templateFolder = Path.Combine(directory, "templates");
        }

        if (!Directory.Exists(templateFolder))
        {
            return templates;
        }

        var files = Directory.GetFiles(templateFolder, "*.mcxmat");
        foreach (var file in files)
        {
            // A file that fails to load gives null and is skipped, so one bad template never stops
            // the list.
            var template = MaterialTemplateUser.Read(file);
            if (template != null)
            {
                templates.Add(template);
            }
        }

        return templates;
    }
}
