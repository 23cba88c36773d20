/*
 * A material template that holds a name-to-value table of material property settings, saved and
 * loaded as XML. Apply matches the table against the material's public properties by reflection.
 * String values go through CheckRename, which keeps or builds a texture path; other values are
 * converted to the property's type before being set.
 */
using System.Reflection;
using EvviRex.Object.DataModel;

namespace EvviRex.Object.Processor;

public class MaterialTemplateUser : MaterialTemplate
{
    public MaterialTemplateUser() : base("User template")
    {
        Properties = new Dictionary<string, object>();
    }

    public Dictionary<string, object> Properties { get; }

    public bool OverwriteExistingTextureName { get; set; }

    public void Save(string filename)
    {
        var xmlSerializer = new MaterialTemplateUserXmlSerializer();
        xmlSerializer.Save(this, filename);
    }

    public static MaterialTemplateUser Read(string filename)
    {
        try
        {
            var xmlSerializer = new MaterialTemplateUserXmlSerializer();
            return xmlSerializer.Load(filename);
        }
        catch
        {
            // Any exception while loading, such as an element the serializer rejects, yields null
            // so the template is skipped.
            return null;
        }
    }

    public void AddProperty(string name, object value)
    {
        Properties[name] = value;
    }

    public void RemoveProperty(string name)
    {
        Properties.Remove(name);
    }

    public override void Apply(ObjectModel obj, Material mat)
    {
        foreach (var info in mat.GetType().GetProperties())
        {
            if (Properties.TryGetValue(info.Name, out var value))
            {
                object newValue;
                if (value is string)
                {
                    // DiffuseTexture is read afresh on each pass, so if the loop has already set
                    // it, later renames see the new path.
                    newValue = CheckRename(info.GetValue(mat) as string, value as string, mat.DiffuseTexture);
                }
                else
                {
                    newValue = Convert.ChangeType(value, info.PropertyType);
                }

                info.SetValue(mat, newValue);
            }
        }
    }

    /// <summary>
    /// Rename the current path of the texture base on a predefined string.
    /// </summary>
    /// <param name="current">The current texture path.</param>
    /// <param name="value">The new texture name.</param>
    /// <param name="diffuseTexture">The path of the diffuse texture.</param>
    /// <returns>The new texture path.</returns>
    private string CheckRename(string current, string value, string diffuseTexture)
    {
        // The current path is kept only when it is non-empty, the template value is non-empty and
        // overwriting is off; otherwise the value is expanded below.
        if (!string.IsNullOrEmpty(current) && value != string.Empty && !OverwriteExistingTextureName)
        {
            // Do nothing
            value = current;
        }
        else
        {
            var currentName = Path.GetFileNameWithoutExtension(current);
            var diffuseTextureName = Path.GetFileNameWithoutExtension(diffuseTexture);

            var ext = (Path.GetExtension(current) ?? string.Empty).Trim('.');
            var diffuseExt = (Path.GetExtension(diffuseTexture) ?? string.Empty).Trim('.');

            var dirName = GetDirectoryName(current);
            var diffuseDirName = GetDirectoryName(diffuseTexture);

            // Lower-casing lets tokens match in any case, and literal text is lower-cased too,
            // while names substituted afterwards keep their case.
            value = value.ToLower();
            // For example, diffuse c:\t\wall.png with value "[diffusetexture]_n.[ext]" gives
            // c:\t\wall_n.png.
            if (value.Contains("[diffusetexture]"))
            {
                value = value.Replace("[diffusetexture]", diffuseTextureName);
                value = value.Replace("[ext]", diffuseExt);
                value = Path.Combine(diffuseDirName, value);
            }

            // Here [ext] takes the current path's extension, unless the [diffusetexture] step
            // above already replaced it.
            if (value.Contains("[filename]"))
            {
                value = value.Replace("[filename]", currentName);
                value = value.Replace("[ext]", ext);
                value = Path.Combine(dirName, value);
            }

            // Suffix tokens come from the processor settings and are replaced last, after any
            // directory has been prepended.
            var replacements = new Dictionary<string, string>();
            replacements.Add("[bump_suffix]", ObjectProcessorSettings.Default.BumpTextureSuffix);
            replacements.Add("[detail_suffix]", ObjectProcessorSettings.Default.DetailTextureSuffix);
            replacements.Add("[fresnel_suffix]", ObjectProcessorSettings.Default.FresnelTextureSuffix);
            replacements.Add("[specular_suffix]", ObjectProcessorSettings.Default.SpecularTextureSuffix);
            replacements.Add("[emissive_suffix]", ObjectProcessorSettings.Default.NightTextureSuffix);
            replacements.Add("[pbr_suffix]", ObjectProcessorSettings.Default.MetallicTextureSuffix);

            foreach (var replacement in replacements)
            {
                value = value.Replace(replacement.Key, replacement.Value);
            }
        }

        return value;
    }

    private static string GetDirectoryName(string path)
    {
        // Null or empty paths give an empty directory, so Path.Combine above returns just the
        // name.
        return string.IsNullOrEmpty(path) ? string.Empty : Path.GetDirectoryName(path);
    }
}
