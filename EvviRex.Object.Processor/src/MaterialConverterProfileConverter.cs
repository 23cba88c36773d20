/*
 * Offers the names of the material conversion profiles as the standard values of this type
 * converter, so an editor can show them as a list of choices.
 */
using System.ComponentModel;

namespace EvviRex.Object.Processor;

/// <inheritdoc />
public class MaterialConverterProfileConverter : TypeConverter
{
    /// <inheritdoc />
    public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
    {
        return true;
    }

    /// <inheritdoc />
    public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
    {
        // Profiles are reloaded on every call from the material_profiles folder beside the
        // executable; a missing folder gives an empty list.
        var profiles = MaterialConverterProfile.GetProfiles();
        var values = new List<string>();
        foreach (var profile in profiles)
        {
            values.Add(profile.Name);
        }

        return new StandardValuesCollection(values);
    }
}
