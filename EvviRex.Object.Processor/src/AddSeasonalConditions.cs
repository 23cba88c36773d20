/*
 * Splits each model part whose material has seasonal textures into per-season variants, either
 * through a generated Lua material script or through cloned parts with visibility conditions.
 * Perform copies the model's season settings into a field that every helper reads, so that field
 * is only valid once Perform has started. Seasons are walked in enum order. Heavy winter is folded
 * into the winter range when winter is active.
 */
using System;
using System.IO;
using EvviRex.Object.DataModel;
using EvviRex.Utils;
using EvviRex.Utils.FS;

namespace EvviRex.Object.Processor;

public class AddSeasonalConditions
{
    /// <summary>
    /// Season settings of the model being processed, read by every helper below.
    /// </summary>
    private SeasonSettings _seasonSettings = null!;

    public void Perform(ObjectModel obj, bool useMaterialScript, string outputFolder)
    {
        _seasonSettings = obj.SeasonSettings;

        foreach (var part in obj.ModelPartList)
        {
            // Parts without textures, or whose material is not flagged seasonal, are left
            // untouched.
            if (!part.Material.HasTextures() || !part.Material.HasSeasonalTextures)
            {
                continue;
            }

            if (useMaterialScript)
            {
                // A script is generated only when the current script is an empty string. A null
                // script makes this test false, so such parts go on to the visibility-condition
                // path, as do parts that already have a script.
                if (part.Material.Script?.Length == 0)
                {
                    part.Material.Script = CreateSeasonScript(part.Material,
                        outputFolder);
                    continue;
                }
            }


            // Parts that already carry a visibility condition are not split again.
            if (part.VisibilityCondition == null)
            {
                CreateSeasonalParts(part);
            }
        }
    }

    private string CreateSeasonScript(Material material, string outputFolder)
    {
        // The name comes from the diffuse texture, e.g. "roof.dds" gives "season_roof.lua" in
        // outputFolder. Only the bare file name is returned to be stored in the material.
        string fileName =
            $"season_{Path.GetFileNameWithoutExtension(material.DiffuseTexture)}.lua";
        string filenameFull = Path.Combine(outputFolder, fileName);
        WriteSeasonScript(filenameFull, material);
        return Path.GetFileName(filenameFull);
    }

    private void WriteSeasonScript(string filename, Material material)
    {
        var writer = new StreamWriter(filename);

        // The script reads the local day of year once, then an if/elseif chain sets the diffuse
        // texture, with one branch per included season.
        writer.WriteLine("!lua");
        writer.WriteLine();
        writer.WriteLine("local day = varget(\"E:LOCAL DAY OF YEAR\", \"Number\")");
        writer.WriteLine();

        var pattern = "if";
        foreach (Season season in Enum.GetValues(typeof(Season)))
        {
            if (!IncludeSeason(season))
            {
                continue;
            }

            int startDay = _seasonSettings.GetStartDay(season);
            int endDay = _seasonSettings.GetEndDay(season);
            // IncludeSeason gives heavy winter no branch of its own while winter is active, so the
            // winter branch also has to match the heavy winter range.
            if (season == Season.Winter && _seasonSettings.IsActive(Season.HeavyWinter))
            {
                int hardWinterStart = _seasonSettings.GetStartDay(Season.HeavyWinter);
                int hardWinterEnd = _seasonSettings.GetEndDay(Season.HeavyWinter);
                // The case depends on which range wraps past year end: winter is tested first,
                // then heavy winter. E.g. winter 335..60 with heavy winter 1..30 takes the first
                // case.
                if (startDay > endDay)
                {
                    // first case
                    writer.WriteLine("{0} day >= {1} or day <= {2} or (day >= {3} and day <= {4}) then",
                        pattern, startDay, endDay, hardWinterStart, hardWinterEnd);
                }
                else if (hardWinterStart > hardWinterEnd)
                {
                    // second case
                    writer.WriteLine("{0} (day >= {1} and day <= {2}) or day >= {3} or day <= {4} then",
                        pattern, startDay, endDay, hardWinterStart, hardWinterEnd);
                }
                else
                {
                    // third case
                    writer.WriteLine("{0} (day >= {1} and day <= {2}) or (day >= {3} and day <= {4}) then",
                        pattern, startDay, endDay, hardWinterStart, hardWinterEnd);
                }
            }
            else
            {
                // A start after the end wraps past year end, e.g. 335..60 gives "day >= 335 or day
                // <= 60", while fall 244..334 gives "day >= 244 and day <= 334".
                if (startDay > endDay)
                {
                    writer.WriteLine("{0} day >= {1} or day <= {2} then", pattern, startDay,
                        endDay);
                }
                else
                {
                    writer.WriteLine("{0} day >= {1} and day <= {2} then", pattern, startDay,
                        endDay);
                }
            }

            writer.WriteLine("  varset(\"T:DiffuseTexture\", \"string\", \"{0}\")",
                material.SuffixTexture(GetSeasonSuffix(season)));
            // Later branches are elseif, so where ranges overlap only the first matching season
            // applies.
            pattern = "elseif";
        }

        writer.WriteLine("end");
        writer.Close();
    }

    /// <summary>
    /// Create seasonal model parts from the current model parts
    /// </summary>
    private void CreateSeasonalParts(ModelPart part)
    {
        foreach (Season season in Enum.GetValues(typeof(Season)))
        {
            if (!IncludeSeason(season))
            {
                continue;
            }
            // Each included season gets a clone with its own visibility code registered in
            // ModelDef, plus a cloned material that points at the suffixed texture and has its
            // seasonal flag cleared.
            var newPart = part.Clone() as ModelPart;
            var condition = GetCondition(season);
            var ident = ModelDef.Instance.AddNewVisibilityCode(condition);
            newPart!.VisibilityCondition = ident;
            var newMaterial = part.Material.Clone();
            newMaterial.DiffuseTexture = newMaterial.SuffixTexture(GetSeasonSuffix(season));
            newMaterial.HasSeasonalTextures = false;
            newPart.Material = newMaterial;
            part.Parent!.AddChild(newPart);
        }
        // The original part is removed once its clones sit under the same parent; if no season is
        // included, it is removed with nothing in its place.
        part.Parent!.RemoveChild(part);
    }

    /// <summary>
    /// A season counts when it is active, except heavy winter while winter is active, because the
    /// winter range then covers it.
    /// </summary>
    private bool IncludeSeason(Season seas)
    {
        return _seasonSettings.IsActive(seas) &&
               (seas != Season.HeavyWinter || !_seasonSettings.IsActive(Season.Winter));
    }

    /// <summary>
    /// Builds a postfix condition on local day of year in which two comparisons are joined by "and"
    /// when the end is after the start, and by "or" otherwise, equal days included. E.g. 60..151
    /// gives "... 60 &gt;= ... 151 &lt;= and". With heavy winter active, the winter test and the
    /// heavy winter test are joined by "or".
    /// </summary>
    private string GetCondition(Season season)
    {
        int startDay = _seasonSettings.GetStartDay(season);
        int endDay = _seasonSettings.GetEndDay(season);
        if (season == Season.Winter && _seasonSettings.IsActive(Season.HeavyWinter))
        {
            int hardWinterStart = _seasonSettings.GetStartDay(Season.HeavyWinter);
            int hardWinterEnd = _seasonSettings.GetEndDay(Season.HeavyWinter);
            return string.Format(
                "(E:LOCAL DAY OF YEAR, number) {0} >= (E:LOCAL DAY OF YEAR, number) {1} <= {2} (E:LOCAL DAY OF YEAR, number) {3} >= (E:LOCAL DAY OF YEAR, number) {4} <= {5} or if{{ 1 }} els{{ 0 }}", startDay, endDay, (endDay > startDay) ? "and" : "or", hardWinterStart, hardWinterEnd, (hardWinterEnd > hardWinterStart) ? "and" : "or");
        }

        return string.Format(
            "(E:LOCAL DAY OF YEAR, number) {0} >= (E:LOCAL DAY OF YEAR, number) {1} <= {2} if{{ 1 }} els{{ 0 }}",
            startDay, endDay,
            (endDay > startDay) ? "and" : "or");
    }

    /// <summary>
    /// The suffix comes from the 3D settings wrapper; a value outside the five handled seasons
    /// throws InvalidDataException.
    /// </summary>
    public static string GetSeasonSuffix(Season season)
    {
        return season switch
        {
            Season.Spring => ObjectModel3DSettingsWrapper.SpringTextureSuffix,
            Season.Summer => ObjectModel3DSettingsWrapper.SummerTextureSuffix,
            Season.Fall => ObjectModel3DSettingsWrapper.AutumnTextureSuffix,
            Season.Winter =>
                ObjectModel3DSettingsWrapper.WinterTextureSuffix,
            Season.HeavyWinter => ObjectModel3DSettingsWrapper.HardWinterTextureSuffix,
            _ => throw new InvalidDataException("unsupported season")
        };
    }
}
