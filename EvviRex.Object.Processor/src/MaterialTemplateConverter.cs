/*
 * Offers material template names as this type converter's standard values: the two built-in
 * templates first, then user templates read from the templates folder beside the executable.
 */
using System.ComponentModel;

namespace EvviRex.Object.Processor;

/// <inheritdoc />
public class MaterialTemplateConverter : TypeConverter
{
    /// <inheritdoc />
    public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
    {
        return true;
    }

    /// <inheritdoc />
    public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
    {
        // No texture cache is given, since the templates are only named here and never applied.
        var materials = MaterialTemplate.GetTemplates(null);
        var values = new List<string>();
        foreach (var material in materials)
        {
            values.Add(material.ToString());
        }

        return new StandardValuesCollection(values);
    }
}
