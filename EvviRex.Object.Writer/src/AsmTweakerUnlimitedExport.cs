/*
 * Rewrites a main ASM file for an export scale: it rescales the SUPER_SCALE, IFSIZEV and
 * header-size values, then restructures the LOD sections. In the outside, inside and shadow
 * sections, jumps become calls grouped by the given LOD counts with a BGL_RETURN after each group,
 * and surplus IFSIZEV and IFIN1 INSIDE tests are commented out. A last pass over the shadow
 * section points each call at the matching model of the next lower group or comments it out. Both
 * count lists are kept in fields that these passes read.
 */
using EvviRex.Object.Processor;

namespace EvviRex.Object.Writer;

public class AsmTweakerUnlimitedExport
{
    private AsmFile _asmFile;

    private List<int> _externalLodCount;
    private List<int> _internalLodCount;

    public AsmTweakerUnlimitedExport(AsmFile mainAsm)
    {
        _asmFile = mainAsm;
    }

    public void Apply(List<int> externalLodCount, List<int> internalLodCount)
    {
        _externalLodCount = externalLodCount;
        _internalLodCount = internalLodCount;
        ApplyWeldScaling();
        Apply65KLodAdjustments();
    }

    private void Apply65KLodAdjustments()
    {
        FixCockpitDetailDict();
        Apply65KLodAdjustments("model_outside", "model_inside", _externalLodCount);
        Apply65KLodAdjustments("model_inside", "model_shadow", _internalLodCount);
        // The shadow section ends at LOD_0L, or at crash_model or Landing_Lights when either label
        // appears earlier.
        Apply65KLodAdjustments("model_shadow", "LOD_0L", _externalLodCount, "crash_model", "Landing_Lights");
        // Must follow the section passes, because it counts the BGL_CALL_32 lines produced from
        // the shadow section's jumps.
        CorrectShadowLabels();
    }

    private void CorrectShadowLabels()
    {
        int fromIndex = _asmFile.FindFirstLineContaining("model_shadow label BGLCODE", true);
        int toIndex = _asmFile.FindFirstLineContaining("LOD_0L label BGLCODE", true);
        foreach (var endLabel in new[] { "crash_model", "Landing_Lights" })
        {
            int otherIndex = _asmFile.FindFirstLineContaining($"{endLabel} label BGLCODE", true);
            if (otherIndex != -1)
            {
                toIndex = Math.Min(toIndex, otherIndex);
            }
        }

        int callCount = 0;
        for (int i = fromIndex; i < toIndex; i++)
        {
            var line = _asmFile.Lines[i];
            if (line.Contains("BGL_CALL_32"))
            {
                if (IsActiveShadowModel(callCount))
                {
                    var target = ShadowModelTarget(callCount);
                    // Either label form is pointed at the target. With counts [3, 2, 1], call 3
                    // (group 1, first model) becomes LOD_5L, the first model of group 2.
                    line = line.Replace($"LOD_{callCount}L", $"LOD_{target}L");
                    line = line.Replace($"LOD_{callCount + 1}L", $"LOD_{target}L");
                }
                else
                {
                    // Commented out rather than removed, so line positions stay unchanged.
                    line = ";" + line;
                }

                _asmFile.Lines[i] = line;
                callCount++;
            }
        }
    }

    private bool IsActiveShadowModel(int callCount)
    {
        if (ObjectWriterSettings.Default.HighQualityShadow) return true;
        var lodIndex = GetLodIndex(callCount);
        var lodSubIndex = GetLodSubIndex(callCount);
        // The last group has no lower group to borrow from, so it keeps every shadow call.
        if (lodIndex == _externalLodCount.Count - 1) return true;
        var lodNextCount = _externalLodCount[lodIndex + 1];
        // A call stays only if the next group has a model at the same position; with [3, 2, 1],
        // call 4 is group 1, position 1, and the next group holds one model, so it is dropped.
        return lodSubIndex < lodNextCount;
    }

    private int GetLodIndex(int callCount)
    {
        var lodCount = 0;
        for (int i = 0; i < _externalLodCount.Count; i++)
        {
            lodCount += _externalLodCount[i];
            if (callCount < lodCount)
            {
                return i;
            }
        }

        // Calls beyond the total of all groups fall back to group 0, position 0.
        return 0;
    }

    private int GetLodSubIndex(int callCount)
    {
        var lodCount = 0;
        foreach (var c in _externalLodCount)
        {
            lodCount += c;
            if (callCount < lodCount)
            {
                return callCount - (lodCount - c);
            }
        }

        return 0;
    }

    private int GetLodStartCount(int lodIndex)
    {
        var lodCount = 0;
        // Clamping to the last group makes the final group target its own start; with [3, 2, 1],
        // both GetLodStartCount(2) and GetLodStartCount(3) give 5.
        for (int i = 0; i < Math.Min(lodIndex, _externalLodCount.Count - 1); i++)
        {
            lodCount += _externalLodCount[i];
        }

        return lodCount;
    }

    private int ShadowModelTarget(int callCount)
    {
        if (ObjectWriterSettings.Default.HighQualityShadow) return callCount;
        var lodIndex = GetLodIndex(callCount);
        var lodSubIndex = GetLodSubIndex(callCount);
        var lodStartCount = GetLodStartCount(lodIndex + 1);
        return lodStartCount + lodSubIndex;
    }

    private void FixCockpitDetailDict()
    {
        int index = _asmFile.FindFirstLineContaining("dict_0_cockpit_detail equ", false);
        if (index != -1)
        {
            _asmFile.Lines[index] = _asmFile.Lines[index].Replace("dict_0_cockpit_detail", "dict_cockpit_detail");
        }
    }

    private void Apply65KLodAdjustments(string startLabel, string endLabel,
        List<int> combineLodCount,
        string endLabel2 = "", string endLabel3 = "")
    {
        int fromIndex = _asmFile.FindFirstLineContaining($"{startLabel} label BGLCODE", true);
        int toIndex = _asmFile.FindFirstLineContaining($"{endLabel} label BGLCODE", true);
        if (string.IsNullOrEmpty(endLabel2) == false)
        {
            int toIndex2 = _asmFile.FindFirstLineContaining($"{endLabel2} label BGLCODE", true);
            if (toIndex2 != -1)
            {
                toIndex = Math.Min(toIndex, toIndex2);
            }
        }

        if (string.IsNullOrEmpty(endLabel3) == false)
        {
            int toIndex3 = _asmFile.FindFirstLineContaining($"{endLabel3} label BGLCODE", true);
            if (toIndex3 != -1)
            {
                toIndex = Math.Min(toIndex, toIndex3);
            }
        }

        int callCount = 0;
        int ifInsideCount = 0;
        int lodIndex = 0;
        // IFSIZEV tests use the counts from the last entry backwards, while calls use them from
        // the first.
        int insideCountIndex = combineLodCount.Count - 1;
        for (int i = fromIndex + 1; i < toIndex; i++)
        {
            string line = _asmFile.Lines[i];
            if (line.Contains("BGL_JUMP_32"))
            {
                line = line.Replace("BGL_JUMP_32", "BGL_CALL_32");
                callCount++;
                // With counts [2, 3], a BGL_RETURN follows the second and the fifth call; toIndex
                // grows so that the end label stays ahead of the inserted line.
                if (combineLodCount[lodIndex] == callCount)
                {
                    _asmFile.Lines.Insert(i + 1, "BGL_RETURN");
                    toIndex++;
                    lodIndex++;
                    callCount = 0;
                }
            }
            else if (line.Contains("IFSIZEV"))
            {
                ifInsideCount++;
                // Only every Nth IFSIZEV is kept, with N read backwards from the list: with [2,
                // 3], the third and fifth tests stay and the rest are commented out.
                if (combineLodCount[insideCountIndex] != ifInsideCount)
                {
                    line = ";" + line;
                }
                else
                {
                    ifInsideCount = 0;
                    insideCountIndex--;
                }
            }
            else if (line.Contains("IFIN1 INSIDE"))
            {
                line = ";" + line;
            }

            _asmFile.Lines[i] = line;
        }
    }

    private void ApplyWeldScaling()
    {
        CorrectSuperScale();
        CorrectLodValues();
        CorrectHeaderSize();
    }

    private void CorrectHeaderSize()
    {
        var index = _asmFile.FindFirstLineContaining("dd  visual_model_header_end - $ - 4", false);
        var headerSize =
            Convert.ToInt32(_asmFile.Lines[index + 3].Split(' ', StringSplitOptions.RemoveEmptyEntries)[1]) /
            ObjectWriterSettings.Default.UnlimitedExportScale.Scale() + 1;
        _asmFile.Lines[index + 3] = $"dd  {headerSize}";
    }

    private void CorrectLodValues()
    {
        var lineIds = _asmFile.FindLinesContaining("IFSIZEV");
        foreach (var lineId in lineIds)
        {
            _asmFile.ScaleLastAttribute(lineId, ObjectWriterSettings.Default.UnlimitedExportScale.Scale());
        }
    }

    private void CorrectSuperScale()
    {
        // SUPER_SCALE lines ending in ,6 are lowered by the scale power; a power of 2 writes ,4.
        var superScale = 6 - ObjectWriterSettings.Default.UnlimitedExportScale.ScalePower();
        var lineIds = _asmFile.FindLinesContaining("SUPER_SCALE");
        foreach (var lineId in lineIds)
        {
            _asmFile.ReplaceEndLine(lineId, ",6", $",{superScale}");
        }
    }
}
