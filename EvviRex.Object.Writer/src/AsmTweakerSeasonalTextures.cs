/*
 * Duplicates each requested texture in an ASM texture list once per extra active season and
 * rewrites the MATERIAL statements that used it into day-range conditionals. Apply first gathers
 * the active seasons and the one whose day range wraps past year end, then picks which seasons
 * need their own copy. It then walks the entries between TEXTURE_LIST_BEGIN and TEXTURE_LIST_END;
 * for each match it copies the entry, shifts the higher MATERIAL indices and expands the MATERIAL
 * lines that point at it.
 */
using EvviRex.Object.DataModel;
using EvviRex.Object.Processor;

namespace EvviRex.Object.Writer;

public class AsmTweakerSeasonalTextures
{
    private static readonly char[] SeperatorMaterial = [' ', ','];
    private static readonly char[] SeperatorTexture = [' ', '\t'];

    private AsmFile _asmFile;
    private List<Season> _seasons;
    private List<Season> _seasonalTextures;
    private Season _crossOverSeason;
    private SeasonSettings _seasonSettings;
    /// <summary>
    /// Maps each season to the list-relative index of the texture it uses: Summer points at the
    /// original entry, and Spring shares Winter's copy when Winter is active.
    /// </summary>
    private Dictionary<Season, int> _textureIndices;

    public AsmTweakerSeasonalTextures(AsmFile subAsm)
    {
        _asmFile = subAsm;
        // -1 marks that no active season wraps past year end; the fallthrough MATERIAL line is
        // written only when this marker has been replaced.
        _crossOverSeason = (Season) (-1);
    }

    public void Apply(List<string> seasonalTextures, SeasonSettings seasonSettings)
    {
        _seasonSettings = seasonSettings;
        CheckSeasons(seasonSettings);
        GetSeasonalTextures();

        var textureStartSection = _asmFile.FindFirstLineContaining("TEXTURE_LIST_BEGIN", false) + 1;

        var textureRelativeIndex = 0;
        // Texture indices are line offsets from the line after TEXTURE_LIST_BEGIN and count
        // sub-texture lines, which is why the index advances by 1 + countSubTextures per entry.
        while (_asmFile.Lines[textureStartSection + textureRelativeIndex].Contains("TEXTURE_LIST_END") == false)
        {
            var splitTexture = SplitTexture(textureStartSection + textureRelativeIndex);
            var countSubTextures = CountSubTextures(textureStartSection + textureRelativeIndex + 1);
            // Token 5 of the tab- or space-split line is the quoted texture name that is matched
            // against the requested list.
            var textureName = splitTexture[5].Trim('"');
            if (seasonalTextures.Contains(textureName))
            {
                _textureIndices = new();
                _textureIndices.Add(Season.Summer, textureRelativeIndex);
                for (int i = 0; i < _seasonalTextures.Count; i++)
                {
                    var newTextureName = Material.SuffixTexture(textureName,
                        AddSeasonalConditions.GetSeasonSuffix(_seasonalTextures[i]));
                    // Copy i lands (i + 1) whole entries after the original; an entry at relative
                    // 4 with one sub-line and two copies puts them at 6 and 8.
                    var newTextureLineIndex = textureRelativeIndex + (1 + countSubTextures) * (i + 1);
                    var absoluteNewTextureLineIndex = textureStartSection + newTextureLineIndex;
                    _textureIndices.Add(_seasonalTextures[i], newTextureLineIndex);
                    if (_seasonalTextures[i] == Season.Winter)
                    {
                        _textureIndices.Add(Season.Spring, newTextureLineIndex);
                    }

                    _asmFile.CopyLine(textureStartSection + textureRelativeIndex, absoluteNewTextureLineIndex);
                    _asmFile.ReplaceInLine(absoluteNewTextureLineIndex, textureName, newTextureName);
                    for (int j = 0; j < countSubTextures; j++)
                    {
                        _asmFile.CopyLine(textureStartSection + textureRelativeIndex + 1 + j,
                            absoluteNewTextureLineIndex + 1 + j);
                    }
                }

                // Offsets run before the conditions so that the new MATERIAL lines, which already
                // point at the copies, are not shifted again. Indices equal to the original stay
                // put and are expanded next; in the example above, indices above 4 grow by 4.
                AddSetMaterialTextureOffset(textureRelativeIndex, _seasonalTextures.Count * (1 + countSubTextures));
                AddSetMaterialConditions(textureRelativeIndex);
            }

            textureRelativeIndex += 1 + countSubTextures;
        }
    }


    private void AddSetMaterialConditions(int textureIndex)
    {
        for (int i = 0; i < _asmFile.Lines.Count; i++)
        {
            var line = _asmFile.Lines[i].Trim(' ');
            if (line.StartsWith("MATERIAL "))
            {
                line = AsmFile.TrimComment(line);
                var split = SplitMatrial(line);
                // Only MATERIAL lines whose third token equals the original index are expanded; a
                // non-numeric third token makes Convert.ToInt32 throw.
                if (split.Length == 3 && Convert.ToInt32(split[2]) == textureIndex)
                {
                    var written = new List<string>();
                    var conditionCount = 1;
                    foreach (var season in _seasons)
                    {
                        // The wrapping season's start day is above its end day, so it cannot form
                        // one IFIN1 range and is written as the fallthrough instead.
                        if (season != _crossOverSeason)
                        {
                            var from = _seasonSettings.GetStartDay(season);
                            var to = _seasonSettings.GetEndDay(season);
                            written.Add($"IFIN1 seasTex_{textureIndex}_{i}_{conditionCount}, 038Ah, {from}, {to}");
                            written.Add($"MATERIAL {split[1]}, {_textureIndices[season]}");
                            written.Add($"JUMP seasTex_{textureIndex}_{i}_continue");
                            written.Add($"seasTex_{textureIndex}_{i}_{conditionCount} label word");
                            conditionCount++;
                        }
                    }

                    if (_crossOverSeason != (Season) (-1))
                    {
                        // Reached only when no range matched. Without a wrapping season, nothing
                        // sits between the last label and the continue label.
                        written.Add($"MATERIAL {split[1]}, {_textureIndices[_crossOverSeason]}");
                    }

                    written.Add($"seasTex_{textureIndex}_{i}_continue label word");
                    _asmFile.Lines.RemoveAt(i);
                    _asmFile.Lines.InsertRange(i, written);
                    // Skips the inserted block, whose Summer MATERIAL line still holds
                    // textureIndex and would otherwise be expanded again.
                    i += written.Count - 1;
                }
            }
        }
    }

    private void AddSetMaterialTextureOffset(int fromIndex, int deltaIndex)
    {
        for (int i = 0; i < _asmFile.Lines.Count; i++)
        {
            var line = _asmFile.Lines[i].Trim(' ');
            if (line.StartsWith("MATERIAL "))
            {
                line = AsmFile.TrimComment(line);
                var split = SplitMatrial(line);
                if (split.Length == 3 && Convert.ToInt32(split[2]) > fromIndex)
                {
                    line = $"MATERIAL {split[1]}, {Convert.ToInt32(split[2]) + deltaIndex}";
                    _asmFile.Lines[i] = line;
                }
            }
        }
    }

    private static string[] SplitMatrial(string line)
    {
        return line.Split(SeperatorMaterial, StringSplitOptions.RemoveEmptyEntries);
    }

    private void GetSeasonalTextures()
    {
        // Summer keeps the original texture, and Spring gets no copy of its own while Winter is
        // active because it reuses Winter's.
        _seasonalTextures =
        [
            ..from season in _seasons
            where season != Season.Summer && (season != Season.Spring || !_seasons.Contains(Season.Winter))
            select season
        ];
    }

    private int CountSubTextures(int index)
    {
        var count = 0;
        var split = SplitTexture(index);
        // Sub-texture lines follow an entry until a line whose second token is TEXTURE_BUILDING,
        // or a line with at most one token, is reached.
        while (split.Length > 1 && split[1] != "TEXTURE_BUILDING")
        {
            count++;
            split = SplitTexture(index + count);
        }

        return count;
    }

    private string[] SplitTexture(int index)
    {
        return _asmFile.Lines[index].Split(SeperatorTexture, StringSplitOptions.RemoveEmptyEntries);
    }

    private void CheckSeasons(SeasonSettings seasonSettings)
    {
        _seasons = new List<Season>();
        // Seasons are collected in enum order, which fixes both the copy order and the order of
        // the generated conditions.
        foreach (Season season in Enum.GetValues<Season>())
        {
            if (seasonSettings.IsActive(season))
            {
                _seasons.Add(season);
            }

            // Checked for active seasons only; a later wrapping season overwrites an
            // earlier one.
            if (seasonSettings.IsActive(season) && seasonSettings.GetEndDay(season) < seasonSettings.GetStartDay(season))
            {
                _crossOverSeason = season;
            }
        }
    }
}
