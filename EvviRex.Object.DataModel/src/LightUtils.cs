/*
 * Reads light_mapping.ini from the application base directory to rescale light intensity per
 * simulator version and to set light categories from the visibility condition on a light or on up
 * to two of its ancestors.
 */
using System.Globalization;
using EvviRex.Utils;
using EvviRex.Utils.FS;

namespace EvviRex.Object.DataModel;

public static class LightUtils
{
    public static string LightMappingFile => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "light_mapping.ini");

    /// <summary>
    /// Forward multiplies by the version's factor and the reverse divides, so a factor of 2 turns
    /// 10 into 20 and back to 10; a version missing from the section returns the value unchanged.
    /// </summary>
    public static double CheckIntensityScaling(double intensity, FsVersion version, bool forward)
    {
        Dictionary<string, string> dic = IniReader.ReadSectionDictionary(LightMappingFile, "INTENSITY_SCALE", false);
        if (dic.ContainsKey(version.ToString()))
        {
            if (forward)
                intensity *= Convert.ToDouble(dic[version.ToString()], CultureInfo.InvariantCulture);
            else
                intensity /= Convert.ToDouble(dic[version.ToString()], CultureInfo.InvariantCulture);
        }
        return intensity;
    }

    public static void AssignLightCategories(ObjectModel obj, bool removeVisCond)
    {
        Dictionary<string, string> dic = IniReader.ReadSectionDictionary(LightMappingFile, "VISCOND_CAT", false);
        // Ancestor conditions are cleared only after every light is checked, so a sibling sharing
        // the same parent still finds its condition.
        List<Action> ancestorClears = new List<Action>();
        foreach (AttachedLight light in obj.AttachedObjectList.OfType<AttachedLight>())
        {
            if (light.VisibilityCondition != null && dic.TryGetValue(light.VisibilityCondition, out string cat))
            {
                // Enum.Parse throws if the mapped value is not a LightCategory name.
                light.Category = Enum.Parse<LightCategory>(cat);
            }
            else if (light.Parent?.VisibilityCondition != null && dic.TryGetValue(light.Parent.VisibilityCondition, out string cat2))
            {
                light.Category = Enum.Parse<LightCategory>(cat2);
                if (removeVisCond)
                    ancestorClears.Add(() => light.Parent.VisibilityCondition = string.Empty);
            }
            else if (light.Parent?.Parent?.VisibilityCondition != null && dic.TryGetValue(light.Parent.Parent.VisibilityCondition, out string cat3))
            {
                light.Category = Enum.Parse<LightCategory>(cat3);
                if (removeVisCond)
                    ancestorClears.Add(() => light.Parent.Parent.VisibilityCondition = string.Empty);
            }

            // Clears the light's own condition whenever its category is not None, even one set
            // before this call.
            if (light.Category != LightCategory.None && removeVisCond)
                light.VisibilityCondition = string.Empty;
        }
        foreach (Action clear in ancestorClears)
            clear();
    }
}
