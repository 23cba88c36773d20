/*
 * Turns parts with seasonal textures into season-specific rendering. It either writes a Lua
 * material script that picks the diffuse texture by day of year, or replaces the part with one
 * clone per season, each under a visibility condition. Perform stores the model and its season
 * settings in fields that CreateSeasonalParts, IncludeSeason and GetCondition read, so Perform
 * must run before them. Seasons are visited in Season enum order, and hard winter is folded into
 * winter when both are active.
 */
using System;
using System.Collections.Generic;
using System.IO;
using EvviRex.FSUtils;
using EvviRex.ObjectModel3D;

namespace EvviRex.ObjectEditor
{
    /// <summary>
    /// Summary description for AddSeasonalConditions.
    /// </summary>
    public class AddSeasonalConditions
    {
        #region Private data
        /// <summary>
        /// Set by Perform; supplies the day ranges and active flags for every season.
        /// </summary>
        private SeasonSettings seasonSettings;
        private ObjectModel objectModel;
        #endregion

        #region Public methods
        public void Perform(ObjectModel obj, bool useMaterialScript, string outputFolder)
        {
            objectModel = obj;
            seasonSettings = obj.SeasonSettings;
            // Traverse all model parts.
            // For seasonal parts either create seasonal visibility conditions
            // or create seasonal material scripts
            foreach (var part in obj.ModelPartList)
                if (part.Material.HasSeasonalTextures)
                {
                    // When useMaterialScript is set, a part whose material already has a script
                    // falls through to the clone branch; parts that already carry a visibility
                    // condition are left alone.
                    if (useMaterialScript && part.Material.Script==string.Empty)
                        part.Material.Script = CreateSeasonScript(part.Material, outputFolder);
                    else if(part.VisibilityCondition == null)
                        CreateSeasonalParts(part);
                }
        }

        private string CreateSeasonScript(Material material, string outputFolder)
        {
            // Named after the diffuse texture without its extension, so "wall.dds" gives
            // season_wall.lua in outputFolder; only the file name is returned and stored as the
            // material script.
            var filename = Path.Combine(outputFolder,  string.Format("season_{0}.lua", Path.GetFileNameWithoutExtension(material.DiffuseTexture)));
            WriteSeasonScript(filename, material);
            return Path.GetFileName(filename);
        }

        private void WriteSeasonScript(string filename, Material material)
        {
            var writer = new StreamWriter(filename);
            writer.WriteLine("!lua");
            writer.WriteLine("");
            writer.WriteLine("local day = varget(\"E:LOCAL DAY OF YEAR\", \"Number\")");
            writer.WriteLine("");
            var first = "if";
            // Each included season adds one branch that sets T:DiffuseTexture to that season's
            // suffixed texture; the first branch opens with "if" and the rest with "elseif".
            foreach (Season s in Enum.GetValues(typeof(Season)))
            {
                // Skip hard winter to avoid a bad condiiton
                if (IncludeSeason(s))
                {
                    var startDay = seasonSettings.StartDay(s);
                    var endDay = seasonSettings.EndDay(s);
                    if(s==Season.WINTER && seasonSettings.IsActive(Season.HARD_WINTER))
                    {
                        var startHard = seasonSettings.StartDay(Season.HARD_WINTER);
                        var endHard = seasonSettings.EndDay(Season.HARD_WINTER);
                        // A start day after the end day means the range wraps past the end of the
                        // year and is tested with "or"; for example, winter 335–59 with hard
                        // winter 1–31 writes "if day >= 335 or day <= 59 or (day >= 1 and day <=
                        // 31) then".
                        if (startDay > endDay)
                            writer.WriteLine("{0} day >= {1} or day <= {2} or (day >= {3} and day <= {4}) then", first, startDay, endDay, startHard, endHard);
                        else if(startHard > endHard)
                            writer.WriteLine("{0} (day >= {1} and day <= {2}) or day >= {3} or day <= {4} then", first, startDay, endDay, startHard, endHard);
                        else
                            writer.WriteLine("{0} (day >= {1} and day <= {2}) or (day >= {3} and day <= {4}) then", first, startDay, endDay, startHard, endHard);
                    }
                    else if (startDay > endDay)
                        writer.WriteLine("{0} day >= {1} or day <= {2} then", first, startDay, endDay);
                    else
                        writer.WriteLine("{0} day >= {1} and day <= {2} then", first, startDay, endDay);
                    writer.WriteLine("  varset(\"T:DiffuseTexture\", \"string\", \"{0}\")", material.SuffixTexture(GetSeasonSuffix(s)));
                    first = "elseif";
                }
            }
            writer.WriteLine("end");
            writer.Close();
        }

        private void CreateSeasonalParts(ModelPart part)
        {
            var parent = objectModel.RootNode.GetParent(part);
            foreach (Season s in Enum.GetValues(typeof(Season)))
            {
                // Skip hard winter to avoid a bad condiiton
                if (IncludeSeason(s))
                {
                    // Each clone gets a newly registered visibility code for its condition and its
                    // own cloned material, so the copies don't share the original's material.
                    var newpart = part.Clone() as ModelPart;
                    var conditionString = GetCondition(s);
                    var conditionCode = ModelDef.Instance.AddNewVisibilityCode(conditionString);
                    newpart.VisibilityCondition = conditionCode;
                    // Modify materials 
                    var newmaterial = part.Material.Clone();
                    newmaterial.DiffuseTexture = newmaterial.SuffixTexture(GetSeasonSuffix(s));
                    // Clearing the flag stops a later Perform from splitting the copy again.
                    newmaterial.HasSeasonalTextures = false;
                    newpart.Material = newmaterial;
                    parent.Children.Add(newpart);
                }
            }
            // The original is removed only after all copies are added, so with spring, summer,
            // autumn and winter active, one part becomes four siblings.
            parent.Children.Remove(part);
        }

        /// <summary>
        /// Hard winter is dropped while winter is active, because GetCondition and the script fold
        /// its days into winter's condition.
        /// </summary>
        private bool IncludeSeason(Season seas)
        {
            if (seasonSettings.IsActive(seas))
            {
                if (seas == Season.HARD_WINTER && seasonSettings.IsActive(Season.WINTER))
                    return false;
                else
                    return true;
            }
            else return false;
        }

        /// <summary>
        /// Builds a postfix condition string; for days 80–171 it gives "(E:LOCAL DAY OF YEAR,
        /// number) 80 &gt;= (E:LOCAL DAY OF YEAR, number) 171 &lt;= and if{ 1 } els{ 0 }". When the
        /// end day is not greater than the start day, "or" joins the two tests so the range wraps
        /// past year end.
        /// </summary>
        public string GetCondition(Season season)
        {
            var startDay = seasonSettings.StartDay(season);
            var endDay = seasonSettings.EndDay(season);
            // With hard winter active, the winter and hard winter range tests are each built the
            // same way and joined by a final "or".
            if(season==Season.WINTER && seasonSettings.IsActive(Season.HARD_WINTER))
            {
                var startHard = seasonSettings.StartDay(Season.HARD_WINTER);
                var endHard = seasonSettings.EndDay(Season.HARD_WINTER);
                return string.Format("(E:LOCAL DAY OF YEAR, number) {0} " +
                    ">= (E:LOCAL DAY OF YEAR, number) {1} " +
                    "<= {2} (E:LOCAL DAY OF YEAR, number) {3} >= (E:LOCAL DAY OF YEAR, number) {4} <= {5} or if{{ 1 }} els{{ 0 }}",
                    startDay, endDay, endDay > startDay ? "and" : "or",
                    startHard, endHard, endHard>startHard ? "and" : "or");

            }
            else
                return string.Format("(E:LOCAL DAY OF YEAR, number) {0} " +
                ">= (E:LOCAL DAY OF YEAR, number) {1} " +
                "<= {2} if{{ 1 }} els{{ 0 }}", startDay, endDay, endDay > startDay ? "and" : "or");

        }

        /// <summary>
        /// Suffixes come from a fresh ObjectModel3DSetting on each call; WINTER and WINTER_NO_SNOW
        /// share the winter suffix, and any other season throws.
        /// </summary>
        public string GetSeasonSuffix(Season season)
        {
            var settings = new ObjectModel3DSetting();
            switch(season)
            {
                case Season.SPRING:
                    return settings.SpringTextureSuffix;
                case Season.SUMMER:
                    return settings.SummerTextureSuffix;
                case Season.AUTUMN:
                    return settings.AutumnTextureSuffix;
                case Season.WINTER:
                case Season.WINTER_NO_SNOW:
                    return settings.WinterTextureSuffix;
                case Season.HARD_WINTER:
                    return settings.HardWinterTextureSuffix;
                default:
                    throw new Exception("unsupported season");
            }
        }
        #endregion
    }
}
