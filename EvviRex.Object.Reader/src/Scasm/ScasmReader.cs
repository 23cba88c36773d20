/*
 * Turns scenery source text into scene graph models. ReadScasmFile joins continuation lines and
 * follows include files to build a flat command list. ReadFormat fills in user placeholders.
 * ProcessCommandList expands inline binary data, gathers condition variables, splits the list into
 * sub-objects and assembles interior, exterior, shadow and level-of-detail models for each one.
 * Generate3DModel interprets the list with a command counter, a call stack and a stack of attach
 * nodes, building vertices, materials and polygons into the current parts. Most working state sits
 * in instance fields that Generate3DModel reinitialises on each pass, and the finished models then
 * get light effects and remapped animation names from an ini file.
 */
using System.Globalization;
using System.Windows.Forms;
using EvviRex.Geometry;
using EvviRex.Interfaces.Events;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Object.DataModel.Interfaces;
using EvviRex.Object.Reader.Mdl_Bgl;
using EvviRex.Utils;
using EvviRex.Utils.FS;

#pragma warning disable CS8600 // Converting null literal or possible null value to non-nullable type.
#pragma warning disable CS8602 // Dereference of a possibly null reference.

namespace EvviRex.Object.Reader.Scasm;

/// <summary>
/// All reading state is held in instance fields that every method shares, so a second read started
/// on the same instance while one is running would overwrite that state. CleanUp drops the larger
/// collections once a read is finished.
/// </summary>
public class ScasmReader : ObjectReader
{
    /// <summary>
    /// The extension array and the description array are matched by position, with seven entries
    /// each. A new extension needs a description at the same index. CanRead keeps its own separate
    /// copy of the extension list.
    /// </summary>
    internal ScasmReader() : base(false, ["sca", "scm", "api", "txt", "scd", "scc", "sbm"],
        ["SCASM source", "SCASM macro", "SCASM API macro", "SCASM text", "SCASM source", "SCASM source", "SCASM source"],
        [ShortFormat.SCA, ShortFormat.SCM, ShortFormat.API], [ObjectProcessorType.SetAlphaTextures], true, TextureLayoutStyle.FS_P3D)
    {
    }

    #region Fields

    /// <summary>
    /// Holds return addresses pushed by CallToLabel, each being the index just after the calling
    /// command. A return pops one entry, and a return with an empty stack ends the current pass.
    /// </summary>
    private Stack<int>? _callStack;
    /// <summary>
    /// Runs parallel to _callStack with one flag per pushed call. The flag tells the matching
    /// return whether the call also pushed an attach node that must now be popped.
    /// </summary>
    private Stack<bool>? _isTransformStack;
    /// <summary>
    /// The top entry is the parent for new geometry, lights, attach points and transform nodes. The
    /// bottom entry is the model root, which PopAttachNode never removes.
    /// </summary>
    private Stack<SceneGraphNode>? _attachNodeStack;
    /// <summary>
    /// Vertices keyed by the index given in the point commands. A later definition at the same
    /// index replaces the earlier one, and polygon builders clone entries instead of sharing them.
    /// </summary>
    private Dictionary<int, Vertex>? _vertexList;
    /// <summary>
    /// Materials from materiallist commands, keyed by consecutive indices starting at each
    /// command's first argument. They are looked up by setmaterial and drawtrilist.
    /// </summary>
    private Dictionary<int, Material>? _materialList;
    /// <summary>
    /// Texture materials from texturelist commands, keyed by texture index. Add-on entries such as
    /// night or detail maps modify the preceding material instead of getting their own key.
    /// </summary>
    private Dictionary<int, Material>? _textureList;
    /// <summary>
    /// Current numeric value of each condition variable, keyed by its hex offset text without
    /// prefix or leading zeros. Every variable starts at 0 and can be changed by the condition
    /// dialog before the if commands read it.
    /// </summary>
    private Dictionary<string, int>? _conditionValueDict;
    /// <summary>
    /// Readable range descriptions per variable, such as "0 &lt; var &lt; 100" or "var &amp; 2".
    /// They are collected only so the condition dialog can show them.
    /// </summary>
    private Dictionary<string, List<string>>? _conditionRangesListDict;
    /// <summary>
    /// Variable names declared by vardict commands, keyed by offset. The first declaration of an
    /// offset wins.
    /// </summary>
    private Dictionary<string, string>? _offsetNameDict;
    /// <summary>
    /// Byte length declared by vardict for each offset. Condition handling uses it to accept an
    /// offset two below the tested one only when that variable is 4 bytes long.
    /// </summary>
    private Dictionary<string, int>? _offsetLengthDict;

    /// <summary>
    /// Scale factor of the current pass. refpoint, libobj and the setscale commands change it, and
    /// Generate3DModel applies it to the finished model.
    /// </summary>
    private double _scale = 1.0;
    /// <summary>
    /// Product of all scale values found in comment lines while reading. Each assembled sub-object
    /// is scaled by it when ApplyDefaultScale is enabled.
    /// </summary>
    private double _defaultScale = 1.0;
    /// <summary>
    /// Depth bias that is reapplied after every part switch, so parts chosen later keep the bias
    /// set by an earlier zbias or layercall.
    /// </summary>
    private double _zBias;
    /// <summary>
    /// Largest source line number of the command list. Progress is reported as a fraction of it.
    /// </summary>
    private int _maxLineNumber;
    /// <summary>
    /// Source line at which progress was last reported. A new report is raised only after another
    /// twentieth of _maxLineNumber has passed.
    /// </summary>
    private int _lastProgressLineNumber;
    /// <summary>
    /// Model under construction. Generate3DModel replaces it on every pass, and GenerateLods
    /// replaces it again with the combined LOD container.
    /// </summary>
    private ObjectModel? _obj;
    private Scenery? _scen;
    /// <summary>
    /// Parts that receive textured and untextured polygons. Colour and material commands replace
    /// them, and transform calls fetch them again under the new attach node.
    /// </summary>
    private ModelPart? _modelPartTex;
    private ModelPart? _modelPartNoTex;

    /// <summary>
    /// Ends the interpreter loop. It is set by EndA, by a return with an empty call stack, by
    /// running past the last command and by a jump that would loop forever.
    /// </summary>
    private bool _finishedObject;
    /// <summary>
    /// Set by interpolate and cleared by varbase. When a transformcall's animation variable equals
    /// Key, Value is used in its place.
    /// </summary>
    private KeyValuePair<string, string> _variableOverwrite;
    /// <summary>
    /// Renames taken from the ini mapping section and applied to animations, variables, visibility
    /// codes and mouse rectangles.
    /// </summary>
    private Dictionary<string, string>? _animMapping;
    /// <summary>
    /// Animation names from the ini reversed section. MapAnimationsToFsx reverses matching
    /// animations before renaming them.
    /// </summary>
    private List<string>? _animReversed;
    /// <summary>
    /// Rotation axis overrides per animation name, each stored as comma-separated x,y,z text.
    /// </summary>
    private Dictionary<string, string>? _animAxisChange;

    /// <summary>
    /// Maps each label command to its index in the current list. The special key ":" stands for the
    /// end of the object.
    /// </summary>
    private Dictionary<string, int>? _labelDict;
    /// <summary>
    /// Limits from deflectionlimit commands, keyed by limit name. The first value per name is kept,
    /// and the table is rebuilt on every pass.
    /// </summary>
    private Dictionary<string, double>? _deflectionLimits;

    /// <summary>
    /// Representation given to parts created from now on. Perspective and PBH calls set it to
    /// external, and a shadow call that does not overlap them sets it to shadow.
    /// </summary>
    private NodeRepresentation _activeRepresentation;

    #endregion

    #region Methods

    /// <summary>
    /// Entry point for a file read. Scale and representation defaults are reset here because they
    /// persist in fields from any earlier read.
    /// </summary>
    internal override Scenery ReadFormat(string filename, List<string>? liveries = null)
    {
        _scale = 1;
        _defaultScale = 1;
        _zBias = 0;
        _activeRepresentation = NodeRepresentation.External;

        // Comment lines can already change _defaultScale while this read runs, which is why the
        // reset above has to come first.
        var commandList = ReadScasmFile(filename);

        // Placeholders %6 to %9 must be replaced before any numeric parsing happens, since later
        // steps convert arguments to numbers.
        if (ContainsUserVariables(commandList))
        {
            if (ObjectReaderSettings.Default.ReplaceUserVariables)
            {
                // When the user cancels this dialog, the command list is left unchanged and the
                // placeholders stay in the arguments.
                ScasmUserVariables varForm = new();
                if (varForm.ShowDialog() == DialogResult.OK)
                    commandList = ReplaceUserVariables(commandList, varForm.UserVariables);
            }
            else
            {
                // Without the dialog, all four placeholders default to "0". A uvar command in the
                // file can still set its own value, as ReplaceUserVariables shows.
                commandList = ReplaceUserVariables(commandList, ["0", "0", "0", "0"]);
            }
        }

        // The list passed on is the one returned by the replacement step. The splitList argument
        // asks for the list to be divided at each EndA/EndObj into separate objects.
        _scen = ProcessCommandList(commandList, true);
        return _scen;
    }

    /// <summary>
    /// Builds one model per LOD threshold and collects them under a single container. It first
    /// appends a threshold at double the largest one, so the coarsest band gets its own model.
    /// </summary>
    private ObjectModel GenerateLods(List<ScasmCommand> cmdList, List<double> lodList)
    {
        // For example, thresholds [0.5, 1] become [0.5, 1, 2].
        lodList.Add(lodList[lodList.Count - 1] * 2);
        Dictionary<double, ObjectModel?> lodModelDict = new();
        for (var i = 0; i < lodList.Count; i++)
        {
            // The screen resolution tested by ifvsize for each model is half the first threshold,
            // then the midpoint between neighbours. For [0.5, 1, 2] this gives 0.25, 0.75 and 1.5.
            double res;
            if (i == 0)
                res = lodList[i] / 2.0;
            else
                res = (lodList[i] + lodList[i - 1]) / 2.0;
            lodModelDict.Add(lodList[i], Generate3DModel(cmdList, res));
        }

        // LOD values are scaled by 2.5 times the largest model radius. A model of radius 8 gives
        // 20, so the thresholds 0.5, 1 and 2 become LODs 10, 20 and 40.
        var maxRadius = 0.0;
        foreach (var mod in lodModelDict.Values)
            if ((mod != null) && (maxRadius < 2.5 * mod.GetRadius()))
                maxRadius = 2.5 * mod.GetRadius();
        // The container replaces _obj. Any later use of _obj within this sub-object therefore
        // refers to the combined model, not to the last pass.
        _obj = new ObjectModel(UpAxis.RightHandedZUp, -999);
        foreach (var res in lodModelDict)
        {
            // Math.Round rounds halves to the nearest even value, and the result is never below 1.
            var resInt = Math.Max(1,
                Convert.ToInt32(Math.Round(maxRadius * res.Key)));
            if (res.Value?.ModelPartList.Count > 0)
            {
                // The pass was generated at a fixed LOD of 100, and MoveLod moves its parts to the
                // computed value.
                res.Value.MoveLod(100, resInt);
                _obj.RootNode.AddChild(res.Value.RootNode);
                if (res.Value.Name != null) _obj.Name = res.Value.Name;
                // Each non-empty level overwrites the GUID and any set name, so the last non-empty
                // level in dictionary order wins.
                _obj.Guid = res.Value.Guid;
            }
            else
            {
                // A level that produced no parts is kept as an empty placeholder part, so its LOD
                // band still exists in the output.
                ModelPart model = new() { EmptyLod = true, Lod = resInt };
                model.Representation = _activeRepresentation;
                _obj.RootNode.AddChild(model);
            }
        }

        // Merges attach points that repeat across LOD copies and then tidies the combined model.
        _obj.CollapseAttachedObjects();
        _obj.RemoveDuplicateAttachPoints();
        _obj.CleanUp();
        return _obj;
    }

    /// <summary>
    /// Finds a shadow block by looking for a StartShadowModel command. The command name is compared
    /// case-sensitively.
    /// </summary>
    private static bool HasShadowModel(List<ScasmCommand> commandList)
    {
        GetShadowModelIndices(commandList, out var startIndex, out _);
        return startIndex != -1;
    }

    /// <summary>
    /// Both indices are -1 when the marker is missing. With repeated markers the last occurrence of
    /// each wins, because the loop never stops early.
    /// </summary>
    private static void GetShadowModelIndices(List<ScasmCommand> commandList, out int startIndex, out int endIndex)
    {
        startIndex = -1;
        endIndex = -1;
        for (var i = 0; i < commandList.Count; i++)
        {
            if (commandList[i].Command == "StartShadowModel") startIndex = i;
            if (commandList[i].Command == "EndShadowModel") endIndex = i;
        }
    }

    /// <summary>
    /// Detects an interior model by an ifvarand on the offset written exactly as "68" whose mask
    /// has bit 1 or bit 2 set. For example, a mask of 3 qualifies and a mask of 4 does not.
    /// </summary>
    private static bool HasInteriorModel(List<ScasmCommand> commandList)
    {
        foreach (var sca in commandList)
            if (string.Equals(sca.Command, "ifvarand", StringComparison.OrdinalIgnoreCase) &&
                sca.Arguments[1] == "68")
            {
                // This throws when the mask argument is not a plain decimal integer.
                var val = Convert.ToInt32(sca.Arguments[2]);
                if (((val & 1) == 1) || ((val & 2) == 2)) return true;
            }

        return false;
    }

    /// <summary>
    /// Runs the whole conversion of a command list into scenery. The order matters: binary data is
    /// expanded before the offset and condition tables are filled, and each sub-object's shadow
    /// block is cut out before its labels are indexed.
    /// </summary>
    public Scenery ProcessCommandList(List<ScasmCommand> commandList, bool splitList, List<string>? liveries = null)
    {
        _scen = new Scenery();

        // The mapping file is looked up next to the application, not next to the source file, and
        // its three sections are read again on every call.
        var iniPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
            "animation_mapping.ini");
        _animMapping = IniReader.ReadSectionDictionary(iniPath, "FS2004_FSX");
        _animReversed = IniReader.ReadSectionValues(iniPath, "FS2004_FSX_REVERSED");
        _animAxisChange = IniReader.ReadSectionDictionary(iniPath, "FS2004_AXIS_CHANGE");

        // Inline binary blocks are decoded into ordinary commands here, so every later scan sees
        // the decoded commands as well.
        commandList = ReplaceBinaryCommands(commandList);

        // Max throws on an empty list, so an empty command list cannot be processed.
        _maxLineNumber = commandList.Max(sca => sca.LineNumber);
        FillOffsetDict(commandList);
        FillConditionValueDict(commandList);

        // The condition dialog is built only when at least one condition variable exists. It
        // either lets the user edit the values or copies the configured ones, depending on the
        // UseCondition setting.
        if (_conditionValueDict.Count > 0)
            using (ScasmConditionVariables conVar =
                   new(_conditionValueDict, _offsetNameDict, _conditionRangesListDict))
            {
                if (ObjectReaderSettings.Default.UseCondition == ConditionOption.UserSpecified)
                    conVar.ShowDialog();
                else
                    conVar.CopyVariables();
            }

        // With splitList false the entire list is treated as one object, even if it contains
        // several EndA commands.
        List<List<ScasmCommand>> commandLists;
        if (!splitList)
            commandLists = [commandList];
        else
            commandLists = SplitObjects(commandList);

        foreach (var list in commandLists)
        {
            RaiseLogEvent("Starting reading of sub object " + commandLists.IndexOf(list), EventLogLevel.Information);

            ObjectModel? shadowModel = null;
            // The shadow block is cut out of the list and built as its own model. SplitShadowModel
            // changes the list, so labels for the remaining commands are indexed only after this.
            if (HasShadowModel(list))
            {
                var shadowList = SplitShadowModel(list);
                ProcessLabels(shadowList);
                var lodList = GetLodValues(shadowList);
                if (lodList.Count > 0)
                    shadowModel = GenerateLods(shadowList, lodList);
                else
                    shadowModel = Generate3DModel(shadowList);
            }

            // Labels must be re-indexed for every list, because JumpToLabel and CallToLabel read
            // the shared _labelDict.
            ProcessLabels(list);
            ObjectModel? interiorModel = null;
            if (HasInteriorModel(list))
            {
                // Offset "68" is set to 1 for the interior pass and left at 2 for the exterior
                // pass that follows. The value 2 stays in the table for any later sub-objects.
                _conditionValueDict["68"] = 1;
                interiorModel = Generate3DModel(list);
                _conditionValueDict["68"] = 2;
            }

            // With ifvsize thresholds present the exterior becomes a LOD set. Otherwise it is a
            // single pass at the default resolution of 1000.
            var lodVals = GetLodValues(list);
            ObjectModel? exteriorModel;
            if (lodVals.Count > 0)
                exteriorModel = GenerateLods(list, lodVals);
            else
                exteriorModel = Generate3DModel(list);

            // The combined object is built right-handed with Z up, so it can hold the LOD
            // container, which uses the same axes.
            ObjectModel finalObject = new(UpAxis.RightHandedZUp);

            if (interiorModel != null)
            {
                interiorModel.SetRepresentation(NodeRepresentation.Internal);
                finalObject.RootNode.AddChild(interiorModel.RootNode);
                // When both an interior and an exterior model exist, the exterior's GUID is
                // assigned later and wins.
                finalObject.Guid = interiorModel.Guid;
                // The += delegates to whatever addition BoundingBox defines for combining the two
                // boxes.
                finalObject.OverrideBoundingBox += interiorModel.OverrideBoundingBox;
            }

            if (exteriorModel != null)
            {
                finalObject.RootNode.AddChild(exteriorModel.RootNode);
                finalObject.Guid = exteriorModel.Guid;
                finalObject.OverrideBoundingBox += exteriorModel.OverrideBoundingBox;
            }

            if (shadowModel != null)
            {
                shadowModel.SetRepresentation(NodeRepresentation.Shadow);
                finalObject.RootNode.AddChild(shadowModel.RootNode);
            }

            RaiseLogEvent("Finished reading of sub object " + commandLists.IndexOf(list), EventLogLevel.Information);
            // A node count of one means only the root exists, so the sub-object produced nothing
            // and is not added to the scenery.
            if (finalObject.NodeList.Count > 1)
            {
                finalObject.RemoveDuplicateAttachPoints();

                // Light categories must be assigned before MapLightsToEffects, because that step
                // chooses the effect by category.
                LightUtils.AssignLightCategories(finalObject, false);
                MapLightsToEffects(finalObject);
                MapAnimationsToFsx(finalObject);
                var highestLod = finalObject.GetHighestLod();
                // Collision parts are placed at the highest LOD found in the finished object,
                // whichever pass created them.
                foreach (var node in finalObject.NodeList.OfType<CollisionPart>()) node.Lod = highestLod;
                if (ObjectReaderSettings.Default.EmptyLODCreate)
                {
                    // An extra empty LOD can be added at a configured value, using the
                    // representation left by the last pass.
                    ModelPart lodModel = new()
                        { Lod = ObjectReaderSettings.Default.EmptyLODValue, EmptyLod = true };
                    lodModel.Representation = _activeRepresentation;
                    finalObject.RootNode.AddChild(lodModel);
                }

                if (ObjectReaderSettings.Default.ApplyDefaultScale)
                {
                    // The default scale comes from comment lines while reading. It is applied once
                    // per sub-object, after any per-pass scale applied inside Generate3DModel.
                    finalObject.Scale(_defaultScale, true);
                    if (_defaultScale != 1)
                        RaiseLogEvent("Applied default scale of " + _defaultScale, EventLogLevel.Information);
                }

                if (liveries != null)
                    finalObject.Liveries.AddRange(liveries);

                _scen.AddItem(finalObject);
            }
        }

        return _scen;
    }

    /// <summary>
    /// Returns the commands after the start marker through the end of the list. It then removes the
    /// start-to-end marker block from the original list, which the caller keeps using.
    /// </summary>
    private static List<ScasmCommand> SplitShadowModel(List<ScasmCommand> cmdList)
    {
        List<ScasmCommand> shadowList = [];
        GetShadowModelIndices(cmdList, out var startIndex, out var endIndex);
        shadowList.AddRange(cmdList.GetRange(startIndex + 1, cmdList.Count - startIndex - 1));
        cmdList.RemoveRange(startIndex, endIndex - startIndex + 1);
        return shadowList;
    }

    #region LightMapping

    /// <summary>
    /// Replaces each attached light with an effect attach point that keeps its transforms, children
    /// and original colour. Only lights that get an effect name are replaced.
    /// </summary>
    private static void MapLightsToEffects(ObjectModel obj)
    {
        Dictionary<string, string> lightMapping =
            IniReader.ReadSectionDictionary(LightUtils.LightMappingFile, "FS2004_FSX");

        // The list is copied with ToList because the loop removes lights from their parents while
        // it runs.
        foreach (var attInt in obj.AttachedObjectList.OfType<AttachedLight>().ToList())
            if (attInt is AttachedLight att)
            {
                var attType = att.Category.ToString();
                var effectid = string.Empty;
                // A navigation light picks its effect from its dominant colour. For example, a red
                // share of more than half gives the red effect, a green share of more than half
                // gives the green effect, and anything else gives white.
                if (att.Category == LightCategory.Nav)
                {
                    var sum = att.Color.R + att.Color.G + att.Color.B;
                    var red = att.Color.R / sum;
                    var gre = att.Color.G / sum;

                    if (red > 0.5)
                        effectid = "fx_navred";
                    else if (gre > 0.5)
                        effectid = "fx_navgre";
                    else
                        effectid = "fx_navwhi";
                }
                else
                {
                    // Other categories look up the category name in the light mapping file. A
                    // category with no entry keeps the plain light.
                    if (lightMapping.TryGetValue(attType, out var v)) effectid = v;
                }

                if (effectid != string.Empty)
                {
                    var atteffect = new AttachedEffect
                    {
                        EffectName = effectid,
                        HasOriginalLightColor = true,
                        OriginalLightColor = att.Color
                    };
                    // Attributes, children and transforms are copied to the effect before the
                    // swap, so the effect sits exactly where the light was.
                    att.CopyAttributesChildrenTransforms(atteffect);
                    att.Parent.AddChild(atteffect);
                    att.Parent.RemoveChild(att);
                }
            }
    }

    #endregion

    /// <summary>
    /// Adjusts a nose wheel animation only when its key spacing is uneven, meaning the largest gap
    /// is more than twice the smallest. It then keeps the part from time 100 onward and stretches
    /// that part over the full range.
    /// </summary>
    private static void EnsureFsxStyleNoseGearAnimation(Animation anim)
    {
        List<double> diffVals = [];
        for (var i = 1; i < anim.Keys.Count; i++)
            diffVals.Add(anim.Keys[i].Time - anim.Keys[i - 1].Time);
        // Example: keys at 0, 25, 100 and 200 have gaps of 25, 75 and 100, and 100/25 = 4 > 2, so
        // the keys are rewritten.
        if (diffVals.Max() / diffVals.Min() > 2)
        {
            // Removes every key except the first whose time is below 100. It walks backwards so
            // the removals do not shift indices still to be visited. In the example the key at 25
            // goes, leaving 0, 100 and 200.
            for (var i = anim.Keys.Count - 1; i > 0; i--)
                if (anim.Keys[i].Time < 100)
                    anim.RemoveKeyAt(i);

            // If the next key lies beyond 100, the first key is moved to 100 so the range still
            // starts there. Otherwise the first key is dropped. In the example it is dropped,
            // leaving 100 and 200.
            if (anim.Keys[1].Time > 100)
                anim.Keys[0].UpdateTime(100);
            else
                anim.RemoveKeyAt(0);
            // Maps each time t to (t - 100) * 2, so 100 and 200 become 0 and 200.
            foreach (var key in anim.Keys)
                key.UpdateTime((key.Time - 100) * 2);
        }
    }

    /// <summary>
    /// Post-processes every animation in the model. The reversal list is checked against the
    /// original name before the rename, so both lists in the ini use the source names.
    /// </summary>
    private void MapAnimationsToFsx(ObjectModel objModel)
    {
        foreach (var anim in objModel.NodeList.SelectMany(node => node.TransformItems.OfType<Animation>()))
        {
            if (anim.Name == "c_wheel")
                EnsureFsxStyleNoseGearAnimation(anim);

            if (_animReversed.Contains(anim.Name))
                anim.Reverse();

            if (_animMapping.TryGetValue(anim.Name, out var fsxName))
                anim.Name = fsxName;
        }
    }

    /// <summary>
    /// Builds the name and length tables from vardict commands, whose arguments are offset, byte
    /// length and name. A repeated offset keeps its first entry.
    /// </summary>
    private void FillOffsetDict(List<ScasmCommand> commandList)
    {
        _offsetNameDict = new Dictionary<string, string>();
        _offsetLengthDict = new Dictionary<string, int>();
        foreach (var sca in commandList)
            if (string.Equals(sca.Command, "vardict", StringComparison.OrdinalIgnoreCase) &&
                !_offsetNameDict.ContainsKey(sca.Arguments[0]))
            {
                _offsetNameDict.Add(sca.Arguments[0], sca.Arguments[2]);
                _offsetLengthDict.Add(sca.Arguments[0], Convert.ToInt32(sca.Arguments[1]));
            }
    }

    /// <summary>
    /// Collects the distinct ifvsize ratios of argument 2 over argument 1 in ascending order. Each
    /// ratio becomes one LOD threshold.
    /// </summary>
    private static List<double> GetLodValues(List<ScasmCommand> cmdList)
    {
        List<double> lodList = [];
        foreach (var sca in cmdList)
            if (string.Equals(sca.Command, "ifvsize", StringComparison.OrdinalIgnoreCase))
            {
                // An argument that cannot be parsed counts as 1000, so one unreadable value on its
                // own gives the ratio 1.
                var referenceSize = Argument2Double(sca.Arguments[1], 1000.0);
                var pixelSize = Argument2Double(sca.Arguments[2], 1000.0) / referenceSize;
                if (!lodList.Contains(pixelSize))
                    lodList.Add(pixelSize);
            }

        lodList.Sort();
        return lodList;
    }

    /// <summary>
    /// Records a range text for a variable. It creates the variable's list on first use and ignores
    /// texts already present.
    /// </summary>
    private void AddConditionRange(string var, string range)
    {
        _conditionRangesListDict.TryAdd(var, new List<string>());
        if (!_conditionRangesListDict[var].Contains(range))
            _conditionRangesListDict[var].Add(range);
    }

    /// <summary>
    /// Builds display texts for every variable tested by an if command. ifvarrange2 and ifvarrange3
    /// carry further variables at arguments 4 and 7, each followed by its two bounds.
    /// </summary>
    private void AddConditionRanges(ScasmCommand sca)
    {
        if (string.Equals(sca.Command, "ifvarrange", StringComparison.OrdinalIgnoreCase) ||
            string.Equals(sca.Command, "ifvarrange2", StringComparison.OrdinalIgnoreCase) ||
            string.Equals(sca.Command, "ifvarrange3", StringComparison.OrdinalIgnoreCase) ||
            string.Equals(sca.Command, "ifinf", StringComparison.OrdinalIgnoreCase))
        {
            var varg = ParseVariable(sca.Arguments[1]);
            var range = sca.Arguments[2] + " < var < " + sca.Arguments[3];
            AddConditionRange(varg, range);
        }

        if (string.Equals(sca.Command, "ifvarrange2", StringComparison.OrdinalIgnoreCase) ||
            string.Equals(sca.Command, "ifvarrange3", StringComparison.OrdinalIgnoreCase))
        {
            var varg = ParseVariable(sca.Arguments[4]);
            var range = sca.Arguments[5] + " < var < " + sca.Arguments[6];
            AddConditionRange(varg, range);
        }

        if (string.Equals(sca.Command, "ifvarrange3", StringComparison.OrdinalIgnoreCase))
        {
            var varg = ParseVariable(sca.Arguments[7]);
            var range = sca.Arguments[8] + " < var < " + sca.Arguments[9];
            AddConditionRange(varg, range);
        }

        if (string.Equals(sca.Command, "ifvarand", StringComparison.OrdinalIgnoreCase))
        {
            var varg = ParseVariable(sca.Arguments[1]);
            var range = "var & " + sca.Arguments[2];
            AddConditionRange(varg, range);
        }
    }

    /// <summary>
    /// Registers every variable tested by any if command with a starting value of 0. It also
    /// collects the range texts for the dialog. Both tables are rebuilt from scratch on each call.
    /// </summary>
    private void FillConditionValueDict(List<ScasmCommand> cmdList)
    {
        _conditionValueDict = new Dictionary<string, int>();
        _conditionRangesListDict = new Dictionary<string, List<string>>();
        foreach (var sca in cmdList)
            if (string.Equals(sca.Command, "ifvarrange", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(sca.Command, "ifvarrange2", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(sca.Command, "ifvarrange3", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(sca.Command, "ifvarand", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(sca.Command, "ifinf", StringComparison.OrdinalIgnoreCase))
            {
                AddConditionRanges(sca);
                var varg = ParseVariable(sca.Arguments[1]);
                _conditionValueDict.TryAdd(varg, 0);
                if (string.Equals(sca.Command, "ifvarrange2", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(sca.Command, "ifvarrange3", StringComparison.OrdinalIgnoreCase))
                {
                    var varg2 = ParseVariable(sca.Arguments[4]);
                    _conditionValueDict.TryAdd(varg2, 0);
                }

                if (string.Equals(sca.Command, "ifvarrange3", StringComparison.OrdinalIgnoreCase))
                {
                    var varg3 = ParseVariable(sca.Arguments[7]);
                    _conditionValueDict.TryAdd(varg3, 0);
                }
            }
    }

    /// <summary>
    /// Takes the offset as hex, subtracts, and writes the result back as upper-case hex. For
    /// example, "0x6A" with 2 subtracted gives "68".
    /// </summary>
    private static string SubtractVariable(string varg, int subtract)
    {
        // int.Parse throws if the text is not a hex number.
        return (int.Parse(ParseVariable(varg), NumberStyles.HexNumber) - subtract)
            .ToString("X");
    }

    /// <summary>
    /// Normalises an offset by stripping any leading mix of '0' and 'x' characters. For example,
    /// "0x0068" becomes "68".
    /// </summary>
    private static string ParseVariable(string varg)
    {
        var output = varg.TrimStart('0', 'x');
        // An argument made only of zeros and x's, such as "0x0", strips to nothing and becomes
        // "0".
        if (output.Length == 0)
            output = "0";

        return output;
    }


    /// <summary>
    /// Collects each run of consecutive binary data commands into a byte stream. At the first
    /// command after the run, it decodes the stream and inserts the decoded commands before that
    /// command.
    /// </summary>
    private List<ScasmCommand> ReplaceBinaryCommands(List<ScasmCommand> commandList)
    {
        var hasByteArray = false;
        MemoryStream ms = new();
        for (var i = 0; i < commandList.Count; i++)
        {
            var sca = commandList[i];
            if (string.Equals(sca.Command, "dlx", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(sca.Command, "dld", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(sca.Command, "dwx", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(sca.Command, "dwd", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(sca.Command, "dbx", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(sca.Command, "dbd", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(sca.Command, "dba", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(sca.Command, "dr4", StringComparison.OrdinalIgnoreCase))
            {
                var arr = BinaryScasmToByteArray(sca);
                ms.Write(arr, 0, arr.Length);
                // The command is removed and the index stepped back, so the command that moves
                // into this slot is examined next.
                commandList.Remove(sca);
                i--;
                hasByteArray = true;
            }
            else if (hasByteArray)
            {
                BglDecoder bgdc = new();
                var scaList = bgdc.DecodeMemoryStream(ms);
                // The decoded commands are inserted at the current position. The loop then moves
                // past the first inserted command without checking it.
                commandList.InsertRange(i, scaList);
                //Create a new memory stream
                ms = new MemoryStream();
                hasByteArray = false;
            }
        }

        return commandList;
    }

    /// <summary>
    /// True if any argument contains one of the placeholders %6 to %9.
    /// </summary>
    private static bool ContainsUserVariables(List<ScasmCommand> commandList)
    {
        return commandList.SelectMany(sca => sca.Arguments).Any(arg =>
            arg.Contains("%6") ||
            arg.Contains("%7") ||
            arg.Contains("%8") ||
            arg.Contains("%9"));
    }

    /// <summary>
    /// Sets up the four placeholder values from the caller. Any uvar command then overrides one of
    /// them, or adds a new placeholder name, by its first argument.
    /// </summary>
    private static List<ScasmCommand> ReplaceUserVariables(List<ScasmCommand> commandList,
        string[] values)
    {
        Dictionary<string, string> dict = new()
        {
            { "%6", values[0] },
            { "%7", values[1] },
            { "%8", values[2] },
            { "%9", values[3] }
        };

        foreach (var sca in commandList.Where(sca => string.Equals(sca.Command, "uvar",
                     StringComparison.OrdinalIgnoreCase)))
            dict[sca.Arguments[0]] = sca.Arguments[1];

        // Every argument is rewritten in place, so the same command objects carry the substituted
        // text from here on.
        foreach (var sca in commandList)
            for (var i = 0; i < sca.Arguments.Count; i++)
                foreach (var (key, value) in dict)
                    sca.Arguments[i] = sca.Arguments[i].Replace(key, value);
        return commandList;
    }

    /// <summary>
    /// Dispatches on the lower-cased command name. An unknown name yields no bytes.
    /// </summary>
    private byte[] BinaryScasmToByteArray(ScasmCommand sca)
    {
        switch (sca.Command.ToLower())
        {
            case "dlx":
                return DlxToByteArray(sca);
            case "dld":
                return DldToByteArray(sca);
            case "dwx":
                return DwxToByteArray(sca);
            case "dwd":
                return DwdToByteArray(sca);
            case "dbx":
                return DbxToByteArray(sca);
            case "dbd":
                return DbdToByteArray(sca);
            case "dba":
                return DbaToByteArray(sca);
            case "dr4":
                return Dr4ToByteArray(sca);
        }

        return [];
    }

    /// <summary>
    /// Writes each argument as a 4-byte integer parsed from hex, in the platform's BitConverter
    /// byte order. For example, "10" becomes 16.
    /// </summary>
    private static byte[] DlxToByteArray(ScasmCommand sca)
    {
        var output = new byte[4 * sca.Arguments.Count];
        for (var i = 0; i < sca.Arguments.Count; i++)
        {
            var arr1 = BitConverter.GetBytes(Convert.ToInt32(sca.Arguments[i], 16));
            for (var j = 0; j < 4; j++) output[4 * i + j] = arr1[j];
        }

        return output;
    }

    /// <summary>
    /// Works like DlxToByteArray but parses each argument as a decimal integer.
    /// </summary>
    private static byte[] DldToByteArray(ScasmCommand sca)
    {
        var output = new byte[4 * sca.Arguments.Count];
        for (var i = 0; i < sca.Arguments.Count; i++)
        {
            var arr1 = BitConverter.GetBytes(Convert.ToInt32(sca.Arguments[i]));
            for (var j = 0; j < 4; j++) output[4 * i + j] = arr1[j];
        }

        return output;
    }

    /// <summary>
    /// Writes each argument as a 4-byte single-precision float in BitConverter byte order.
    /// </summary>
    private static byte[] Dr4ToByteArray(ScasmCommand sca)
    {
        var output = new byte[4 * sca.Arguments.Count];
        for (var i = 0; i < sca.Arguments.Count; i++)
        {
            // Convert.ToSingle parses with the invariant culture, so the decimal separator is
            // always a point.
            var arr1 = BitConverter.GetBytes(Convert.ToSingle(sca.Arguments[i], CultureInfo.InvariantCulture));
            for (var j = 0; j < 4; j++) output[4 * i + j] = arr1[j];
        }

        return output;
    }

    /// <summary>
    /// Converts each character of the first argument to one byte. Convert.ToByte throws for
    /// characters above 255.
    /// </summary>
    private static byte[] DbaToByteArray(ScasmCommand sca)
    {
        var output = new byte[sca.Arguments[0].Length];
        for (var i = 0; i < sca.Arguments[0].Length; i++) output[i] = Convert.ToByte(sca.Arguments[0][i]);

        return output;
    }

    /// <summary>
    /// One byte per decimal argument. Values outside 0 to 255 throw.
    /// </summary>
    private static byte[] DbdToByteArray(ScasmCommand sca)
    {
        var output = new byte[sca.Arguments.Count];
        for (var i = 0; i < sca.Arguments.Count; i++) output[i] = Convert.ToByte(sca.Arguments[i]);

        return output;
    }

    /// <summary>
    /// One byte per hex argument. A value that cannot be converted is logged and written as 0, so
    /// the byte count stays the same.
    /// </summary>
    private byte[] DbxToByteArray(ScasmCommand sca)
    {
        var output = new byte[sca.Arguments.Count];
        for (var i = 0; i < sca.Arguments.Count; i++)
            try
            {
                output[i] = Convert.ToByte(sca.Arguments[i], 16);
            }
            catch
            {
                RaiseLogEvent("Failed to convert binary code", EventLogLevel.Warning);
                output[i] = 0;
            }

        return output;
    }

    /// <summary>
    /// Writes each decimal argument as two bytes. Values above 32767 are folded into the signed
    /// range first, so 65535 becomes -1 and is stored as FF FF.
    /// </summary>
    private static byte[] DwdToByteArray(ScasmCommand sca)
    {
        var output = new byte[2 * sca.Arguments.Count];
        for (var i = 0; i < sca.Arguments.Count; i++)
        {
            var input = Convert.ToInt32(sca.Arguments[i]);
            if (input > 32767)
                input -= 65536;
            var arr1 = BitConverter.GetBytes(Convert.ToInt16(input));
            for (var j = 0; j < 2; j++) output[2 * i + j] = arr1[j];
        }

        return output;
    }

    /// <summary>
    /// Writes each hex argument as two bytes, using only its last four characters. For example,
    /// "0x1234" is cut to "1234".
    /// </summary>
    private static byte[] DwxToByteArray(ScasmCommand sca)
    {
        var output = new byte[2 * sca.Arguments.Count];
        for (var i = 0; i < sca.Arguments.Count; i++)
        {
            var input = sca.Arguments[i];
            if (input.Length > 4) input = input.Substring(input.Length - 4);
            var arr1 = BitConverter.GetBytes(Convert.ToInt16(input, 16));
            for (var j = 0; j < 2; j++) output[2 * i + j] = arr1[j];
        }

        return output;
    }

    /// <summary>
    /// Reads a source file into commands. Physical lines are joined until the accumulated text
    /// forms a valid command or the file ends, and comments are stripped from each line before
    /// joining.
    /// </summary>
    public List<ScasmCommand> ReadScasmFile(string filename)
    {
        List<ScasmCommand> commandList = [];
        // The file is opened with read-write sharing, so it can be read while another program
        // holds it open.
        var sr = new StreamReader(new FileStream(filename, FileMode.Open, FileAccess.Read,
            FileShare.ReadWrite));
        var lineNum = 0;

        while (!sr.EndOfStream)
        {
            StringWriter sw = new();
            do
            {
                var line = sr.ReadLine();
                lineNum++;
                if (line != null)
                {
                    // Comment defaults are read from the raw line, before StripComment removes the
                    // comment text they live in.
                    ReadCommentDefaults(line);
                    line = ScasmCommand.StripComment(line);
                    line = ScasmCommand.StripAfterBracket(line);
                    // A space is appended between joined lines so tokens split across lines stay
                    // separate.
                    sw.Write(line + " ");
                }
            } while (!ScasmCommand.ValidCommand(sw.ToString()) && !sr.EndOfStream);

            if (sw.ToString().Trim().Length > 0)
            {
                // The stored line number is the last physical line of a joined command. Trailing
                // and leading NUL characters and spaces are trimmed.
                ScasmCommand sca = new(sw.ToString().Trim('\0', ' '))
                    { LineNumber = lineNum };
                // An include is resolved relative to the including file's directory and read
                // recursively. Its commands take the include command's line number.
                if (sca.Command != null && string.Equals(sca.Command, "include", StringComparison.OrdinalIgnoreCase))
                {
                    var subFile = Path.Combine(Path.GetDirectoryName(filename) ?? string.Empty,
                        sca.Arguments[0]);
                    if (File.Exists(subFile))
                    {
                        var sublist = ReadScasmFile(subFile);
                        foreach (var sc in sublist)
                        {
                            sc.LineNumber = sca.LineNumber;
                            commandList.Add(sc);
                        }
                    }
                    else
                    {
                        // A missing include file is logged and skipped, and reading continues with
                        // the rest of the file.
                        RaiseLogEvent("Could not find include file " + subFile, EventLogLevel.Error);
                    }
                }
                else if (sca.Command != null)
                {
                    commandList.Add(sca);
                }
            }
        }

        sr.Close();
        return commandList;
    }

    /// <summary>
    /// Reads default scale hints from comment lines starting with ';'. Each value found is
    /// multiplied into _defaultScale, so two hints compound.
    /// </summary>
    private void ReadCommentDefaults(string s)
    {
        s = s.ToLower();
        //if line starts wiht ;
        if (s.StartsWith(';'))
        {
            char[] ch = { ' ', '=' };
            if (s.Contains("using scale"))
            {
                // For "; using scale = 0.5" the text from "using scale" splits into ["using",
                // "scale", "0.5"], and the third token is used.
                var splitLine = s[s.IndexOf("using scale", StringComparison.Ordinal)..]
                    .Split(ch, StringSplitOptions.RemoveEmptyEntries);
                _defaultScale *= splitLine[2].ToDouble(0, true);
            }
            else if (s.Contains("defaultscale"))
            {
                // For "; defaultscale=2" the split gives ["defaultscale", "2"], and the second
                // token is used.
                _defaultScale *= s[s.IndexOf("defaultscale", StringComparison.Ordinal)..]
                    .Split(ch, StringSplitOptions.RemoveEmptyEntries)[1].ToDouble(0, true);
            }
        }
    }

    /// <summary>
    /// Splits the list after each EndA or EndObj, with the terminator kept at the end of its piece.
    /// Commands after the last terminator form one more piece.
    /// </summary>
    private static List<List<ScasmCommand>> SplitObjects(List<ScasmCommand> commandList)
    {
        List<List<ScasmCommand>> splitList = [];
        List<ScasmCommand> cmdList = [];
        foreach (var sca in commandList)
        {
            cmdList.Add(sca);
            if (string.Equals(sca.Command, "enda", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(sca.Command, "endobj", StringComparison.OrdinalIgnoreCase))
            {
                if (cmdList.Count > 0)
                {
                    splitList.Add(cmdList);
                    cmdList = new List<ScasmCommand>();
                }
            }
        }

        if (cmdList.Count > 0) splitList.Add(cmdList);

        return splitList;
    }

    /// <summary>
    /// Indexes labels, which are commands starting with ':' and having no arguments. The first
    /// occurrence of a label wins.
    /// </summary>
    private void ProcessLabels(List<ScasmCommand> cmdList)
    {
        _labelDict = new Dictionary<string, int>();
        for (var i = 0; i < cmdList.Count; i++)
            if (cmdList[i].Arguments.Count == 0 && cmdList[i].Command.StartsWith(':'))
                _labelDict.TryAdd(cmdList[i].Command, i);
            else if (string.Equals(cmdList[i].Command, "enda", StringComparison.OrdinalIgnoreCase) &&
                     !_labelDict.ContainsKey(":"))
                _labelDict.Add(":", i - 1);

        if (!_labelDict.ContainsKey(":"))
            _labelDict.Add(":", cmdList.Count);
    }

    /// <summary>
    /// Pops the current attach node unless only the root is left, so unbalanced transform ends
    /// cannot remove the model root.
    /// </summary>
    private void PopAttachNode()
    {
        //Base node must not be removed
        if (_attachNodeStack.Count > 1) _attachNodeStack.Pop();
    }

    /// <summary>
    /// Variables named here are always evaluated against their numeric value, even when
    /// UseCondition asks for visibility conditions or a fixed result.
    /// </summary>
    private static bool AlwaysProcessVariableFromDict(string varName)
    {
        return varName == "gen_model";
    }

    /// <summary>
    /// These names are never turned into visibility conditions. In visibility mode they fall
    /// through to numeric evaluation instead.
    /// </summary>
    private static bool ProcessVariableAsVisibilityCondition(string varName)
    {
        return
            varName != "parts_visible" &&
            varName != "crash_check" &&
            varName != "damaged0";
    }

    /// <summary>
    /// Maps some known variables directly to visibility names. It returns null when none applies,
    /// and the caller then builds a generic condition. An empty result means no visibility node is
    /// created at all.
    /// </summary>
    private static string? CheckSpecialVisibilityConditions(string varName, int lowVal, int upVal, bool contTrue)
    {
        if (varName == "g_lightStates")
            return CheckLightStatesVisibilityCondition(lowVal);
        // The propeller number is the single character at index 4, so "prop1still" gives 1. Only
        // the three exact ranges listed are recognised.
        if (varName.StartsWith("prop") && varName.EndsWith("still"))
        {
            var propNumber = Convert.ToInt32(varName.Substring(4, 1));
            if (lowVal == 0 && upVal == 4096)
                return "prop" + propNumber + "_still";
            if (lowVal == 4097 && upVal == 8192)
                return "prop" + propNumber + "_slow";
            if (lowVal == 0 && upVal == 8192)
                return "prop" + propNumber + "_blurred";
        }
        else if (varName.EndsWith("tire_blurred_key"))
        {
            // For the full range, the name is switched to its still variant when the block is
            // entered, and kept unchanged otherwise.
            if (lowVal == 0 && upVal == 8192)
                return contTrue ? varName.Replace("blurred", "still") : varName;
        }

        return null;
    }

    /// <summary>
    /// Each single-flag value gives one light visibility name. 65535 gives the empty string, so no
    /// visibility node is made, and any other value returns null.
    /// </summary>
    private static string? CheckLightStatesVisibilityCondition(int lowVal)
    {
        return lowVal switch
        {
            1 => "light_nav_vis",
            2 => "light_beacon_vis",
            4 => "light_landing_vis",
            8 => "light_taxi_vis",
            16 => "light_strobe_vis",
            32 => "light_cabin_vis",
            64 => "light_recog_vis",
            128 => "light_wing_vis",
            256 => "light_logo_vis",
            65535 => string.Empty,
            _ => null
        };
    }

    /// <summary>
    /// Prefers a visibility condition derived from a known animation. Otherwise it builds the
    /// condition code and reuses an identical registered code, registering a new one only when none
    /// exists.
    /// </summary>
    private static string GetOrCreateVisibilityCondition(string varName, int lowVal, int upVal, bool mask)
    {
        if (ModelDef.Instance.ContainsAnimation(varName))
            return ModelDef.Instance.GetVisibilityFromAnimation(varName, lowVal, upVal, mask);
        var visibilityCode =
            ModelDef.Instance.ConstructVisibilityConditionCode(varName, lowVal, upVal, mask);
        return ModelDef.Instance.FindVisibilityCode(visibilityCode) ??
               ModelDef.Instance.AddNewVisibilityCode(visibilityCode);
    }


    /// <summary>
    /// Interprets the command list once, starting at index 0, and builds a single model. screenRes
    /// is the resolution tested by ifvsize branches, so GenerateLods calls this once per LOD band.
    /// </summary>
    private ObjectModel? Generate3DModel(List<ScasmCommand> cmdList, double screenRes = 1000)
    {
        // True while skipping the contents of a disabled mif block, until mifend or melse is
        // reached.
        var cond = false;
        _finishedObject = false;
        // True between startsurface and endsurface. In that state moveto and movetopt paths become
        // filled polygons instead of extruded lines.
        var pos_1 = false;
        var cmdLine = 0;
        // Mouse rectangle names by ID, set by mouserectlist and looked up by setmouserect.
        Dictionary<int, string> mouseRectDict = new();
        // Command indices at which visibility nodes opened by conditions must be popped. An index
        // may appear several times, once for each nested node ending there.
        List<int> endTransform = [];
        // Every pass starts with empty tables and a new model. Vertices, materials and textures
        // defined in one sub-object are not visible to the next.
        _callStack = new Stack<int>();
        _isTransformStack = new Stack<bool>();
        _attachNodeStack = new Stack<SceneGraphNode>();
        _vertexList = new Dictionary<int, Vertex>();
        _materialList = new Dictionary<int, Material>();
        _textureList = new Dictionary<int, Material>();
        _deflectionLimits = new Dictionary<string, double>();
        _obj = new ObjectModel(UpAxis.FS);
        _scale = 1;
        _zBias = 0;
        _modelPartTex = null;
        _modelPartNoTex = null;

        // Finds the first PBH call and its target, so shadow calls that overlap it can be told
        // apart.
        GetFirstPbhCallLabel(cmdList, out var firstLabel, out var pbhParentLabel);

        _attachNodeStack.Push(_obj.RootNode);
        var defaultLod = ObjectModel3DSettingsWrapper.DefaultLod;
        ScasmConditionAnalyser analyser = new(cmdList);
        while (!_finishedObject)
        {
            var sca = cmdList[cmdLine];
            if (ObjectReaderSettings.Default.DebugMode)
                RaiseLogEvent($"{cmdLine:00000} {sca}", EventLogLevel.Information);
            // Progress is reported only after the line number has advanced by a twentieth of the
            // maximum since the last report.
            if (sca.LineNumber > _lastProgressLineNumber + _maxLineNumber / 20)
            {
                _lastProgressLineNumber = sca.LineNumber;
                RaiseProgressEvent((double)sca.LineNumber / _maxLineNumber);
            }

            // Visibility nodes are closed before the command at their end index runs, so that
            // command already attaches to the outer node.
            while (endTransform.Contains(cmdLine))
            {
                PopAttachNode();
                endTransform.Remove(cmdLine);
            }

            // While skipping, only mifend and melse, compared case-sensitively, end the skip.
            // Every other command is passed over without effect.
            if (cond)
            {
                if ((sca.Command == "mifend") || (sca.Command == "melse"))
                    cond = false;
                cmdLine++;
            }
            else if (string.Equals(sca.Command, "mif", StringComparison.OrdinalIgnoreCase))
            {
                // Only a literal "0" disables the block. Any other argument enters it.
                if (sca.Arguments[0] == "0")
                {
                    cond = true;
                    RaiseLogEvent("Ignoring content of mif block", EventLogLevel.Information);
                }

                cmdLine++;
            }
            else if (string.Equals(sca.Command, "melse", StringComparison.OrdinalIgnoreCase))
            {
                cond = !cond;
                cmdLine++;
            }
            else if (sca.Command.StartsWith(':'))
            {
                cmdLine++;
            }
            else if (string.Equals(sca.Command, "perspective", StringComparison.OrdinalIgnoreCase) ||
                     string.Equals(sca.Command, "area", StringComparison.OrdinalIgnoreCase) ||
                     string.Equals(sca.Command, "header", StringComparison.OrdinalIgnoreCase) ||
                     string.Equals(sca.Command, "latrange", StringComparison.OrdinalIgnoreCase) ||
                     string.Equals(sca.Command, "shadowcall", StringComparison.OrdinalIgnoreCase) ||
                     string.Equals(sca.Command, "shadowcallvi", StringComparison.OrdinalIgnoreCase) ||
                     string.Equals(sca.Command, "set", StringComparison.OrdinalIgnoreCase) ||
                     string.Equals(sca.Command, "error", StringComparison.OrdinalIgnoreCase) ||
                     string.Equals(sca.Command, "bglversion", StringComparison.OrdinalIgnoreCase) ||
                     string.Equals(sca.Command, "endversion", StringComparison.OrdinalIgnoreCase) ||
                     string.Equals(sca.Command, "inst_7d", StringComparison.OrdinalIgnoreCase) ||
                     string.Equals(sca.Command, "i_93", StringComparison.OrdinalIgnoreCase) ||
                     string.Equals(sca.Command, "concave", StringComparison.OrdinalIgnoreCase) ||
                     string.Equals(sca.Command, "concavepoly", StringComparison.OrdinalIgnoreCase) ||
                     string.Equals(sca.Command, "bitmapmode", StringComparison.OrdinalIgnoreCase) ||
                     string.Equals(sca.Command, "poverride", StringComparison.OrdinalIgnoreCase) ||
                     string.Equals(sca.Command, "smoothing", StringComparison.OrdinalIgnoreCase) ||
                     string.Equals(sca.Command, "vardict", StringComparison.OrdinalIgnoreCase) ||
                     string.Equals(sca.Command, "uvar", StringComparison.OrdinalIgnoreCase) ||
                     string.Equals(sca.Command, "mifend", StringComparison.OrdinalIgnoreCase))
            {
                // Commands in this list carry nothing this reader turns into geometry, and they
                // are stepped over.
                cmdLine++;
            }
            else if (string.Equals(sca.Command, "deflectionlimit", StringComparison.OrdinalIgnoreCase))
            {
                if (!_deflectionLimits.ContainsKey(sca.Arguments[0]))
                    _deflectionLimits.Add(sca.Arguments[0], sca.Arguments[1].ToDouble(0, true));

                cmdLine++;
            }
            else if (string.Equals(sca.Command, "ifvarrange", StringComparison.OrdinalIgnoreCase) ||
                     string.Equals(sca.Command, "ifvarrange2", StringComparison.OrdinalIgnoreCase) ||
                     string.Equals(sca.Command, "ifvarrange3", StringComparison.OrdinalIgnoreCase) ||
                     string.Equals(sca.Command, "ifvarand", StringComparison.OrdinalIgnoreCase) ||
                     string.Equals(sca.Command, "ifinf", StringComparison.OrdinalIgnoreCase))
            {
                // Condition handling first resolves a readable variable name. It tries the vardict
                // name for the offset, then the name two bytes lower if that variable is 4 bytes
                // long, then the global variable table, and finally falls back to the raw offset.
                bool jumpIntoCondition;
                var scale = 1.0;
                var varc = ParseVariable(sca.Arguments[1]);
                var varoff = SubtractVariable(varc, 2);
                string varName;
                if (_offsetNameDict.TryGetValue(varc, out var name))
                {
                    varName = name;
                }
                else if (_offsetNameDict.TryGetValue(varoff, out var v) &&
                         _offsetLengthDict[varoff] == 4)
                {
                    varName = v;
                }
                else
                {
                    var unitOffset = FsVariableInfo.Instance.GetNameFromOffset(varc);
                    varName = unitOffset;
                }

                if (varName == null)
                {
                    varName = varc;
                }
                else if (_animMapping.TryGetValue(varName, out var newVarName))
                {
                    scale = FsVariableInfo.Instance.GetScaleFromName(varName);
                    varName = newVarName;
                }

                // In visibility mode the block is always entered, and a visibility node wrapping
                // the block's contents is created instead of choosing a branch now.
                if ((ObjectReaderSettings.Default.UseCondition == ConditionOption.VisibilityCondition) &&
                    ProcessVariableAsVisibilityCondition(varName) && !AlwaysProcessVariableFromDict(varName))
                {
                    jumpIntoCondition = true;
                    int lowerVal;
                    var upperVal = int.MaxValue;
                    if (string.Equals(sca.Command, "ifinf", StringComparison.OrdinalIgnoreCase))
                    {
                        // ifinf bounds may be decimals, so they are parsed as doubles and clamped
                        // to the int range before scaling.
                        lowerVal =
                            Convert.ToInt32(scale *
                                            DoubleArgument2Int(sca.Arguments[2], 0));
                        upperVal =
                            Convert.ToInt32(scale *
                                            DoubleArgument2Int(sca.Arguments[3], 0));
                    }
                    else
                    {
                        lowerVal =
                            Convert.ToInt32(scale *
                                            Argument2Int(sca.Arguments[2], 0));
                        // Without a fourth argument the upper bound stays at int.MaxValue.
                        if (sca.Arguments.Count > 3)
                            upperVal =
                                Convert.ToInt32(scale *
                                                Argument2Int(sca.Arguments[3], 0));
                    }

                    // The analyser gives the index where the conditional block ends, which is
                    // where the visibility node is closed.
                    var endif = analyser.GetConditionEnd(cmdLine);
                    ScasmCommand sca2 = new("Dummy");
                    if (cmdList.Count > cmdLine + 1) sca2 = cmdList[cmdLine + 1];
                    ScasmCommand sca3 = new("Dummy");
                    if (cmdList.Count > cmdLine + 2) sca3 = cmdList[cmdLine + 2];
                    ScasmCommand sca4 = new("Dummy");
                    if (cmdList.Count > cmdLine + 3) sca4 = cmdList[cmdLine + 3];
                    // Handles the pattern of a jump right after the condition. Unless it is
                    // followed by EndA or its own target label, or the command after that is
                    // Return, the block is treated as skipped: the jump's target closes the
                    // visibility node and the reader takes the false branch.
                    if (string.Equals(sca2.Command, "jump", StringComparison.OrdinalIgnoreCase) ||
                        string.Equals(sca2.Command, "jump32", StringComparison.OrdinalIgnoreCase))
                        if (sca3.Command != "EndA" && sca3.Command != sca2.Arguments[0] &&
                            sca4.Command != "Return")
                            if (_labelDict.TryGetValue(sca2.Arguments[0], out var labelIndex))
                            {
                                endif = labelIndex;
                                jumpIntoCondition = false;
                            }

                    // A condition followed directly by return also takes the false branch.
                    if (string.Equals(sca2.Command, "return", StringComparison.OrdinalIgnoreCase))
                        jumpIntoCondition = false;


                    var mask = string.Equals(sca.Command, "ifvarand", StringComparison.OrdinalIgnoreCase);
                    var newVisibilityCode =
                        CheckSpecialVisibilityConditions(varName, lowerVal, upperVal, jumpIntoCondition) ??
                        GetOrCreateVisibilityCondition(varName, lowerVal, upperVal, mask);
                    // A null or empty code leaves the block without a visibility node, and its
                    // contents attach to the current node.
                    if (!string.IsNullOrEmpty(newVisibilityCode))
                    {
                        if (_animMapping.TryGetValue(newVisibilityCode, out var mappedVar))
                            newVisibilityCode = mappedVar;

                        SceneGraphNode visibilityNode = new() { VisibilityCondition = newVisibilityCode };
                        _attachNodeStack.Peek().AddChild(visibilityNode);
                        _attachNodeStack.Push(visibilityNode);
                        endTransform.Add(endif);
                    }
                }
                else if ((ObjectReaderSettings.Default.UseCondition == ConditionOption.AlwaysTrue) &&
                         !AlwaysProcessVariableFromDict(varName))
                {
                    jumpIntoCondition = true;
                }
                else if ((ObjectReaderSettings.Default.UseCondition == ConditionOption.AlwaysFalse) &&
                         !AlwaysProcessVariableFromDict(varName))
                {
                    jumpIntoCondition = false;
                }
                else if (string.Equals(sca.Command, "ifvarand", StringComparison.OrdinalIgnoreCase))
                {
                    // A positive mask enters the block when it shares a bit with the value, so
                    // mask 6 with value 2 enters. A zero or negative mask requires exact equality.
                    var val = Argument2Int(sca.Arguments[2], 0);
                    // The value is keyed by the raw offset varc, not by the resolved name.
                    var cond_val = _conditionValueDict[varc];
                    if (val > 0)
                        jumpIntoCondition = (val & cond_val) > 0;
                    else
                        jumpIntoCondition = val == cond_val;
                }
                else if (string.Equals(sca.Command, "ifvarrange", StringComparison.OrdinalIgnoreCase))
                {
                    // Range tests include both bounds, so a value of 100 passes the range 0 to
                    // 100.
                    jumpIntoCondition = (_conditionValueDict[varc] >=
                                         Argument2Int(sca.Arguments[2], 0)) &&
                                        (_conditionValueDict[varc] <=
                                         Argument2Int(sca.Arguments[3], 0));
                }
                else if (string.Equals(sca.Command, "ifinf", StringComparison.OrdinalIgnoreCase))
                {
                    jumpIntoCondition =
                        (_conditionValueDict[varc] >= Argument2Double(sca.Arguments[2], 0)) &&
                        (_conditionValueDict[varc] <= Argument2Double(sca.Arguments[3], 0));
                }
                else if (string.Equals(sca.Command, "ifvarrange2", StringComparison.OrdinalIgnoreCase))
                {
                    var varc2 = ParseVariable(sca.Arguments[4]);
                    jumpIntoCondition = (_conditionValueDict[varc] >=
                                         Argument2Int(sca.Arguments[2], 0)) &&
                                        (_conditionValueDict[varc] <=
                                         Argument2Int(sca.Arguments[3], 0)) && (_conditionValueDict[varc2] >=
                                         Argument2Int(sca.Arguments[5], 0)) &&
                                        (_conditionValueDict[varc2] <= Argument2Int(sca.Arguments[6], 0));
                }
                else
                {
                    var varc2 = ParseVariable(sca.Arguments[4]);
                    var varc3 = ParseVariable(sca.Arguments[7]);
                    jumpIntoCondition = (_conditionValueDict[varc] >=
                                         Argument2Int(sca.Arguments[2], 0)) &&
                                        (_conditionValueDict[varc] <=
                                         Argument2Int(sca.Arguments[3], 0)) && (_conditionValueDict[varc2] >=
                                         Argument2Int(sca.Arguments[5], 0)) &&
                                        (_conditionValueDict[varc2] <=
                                         Argument2Int(sca.Arguments[6], 0)) && (_conditionValueDict[varc3] >=
                                         Argument2Int(sca.Arguments[8], 0)) &&
                                        (_conditionValueDict[varc3] <= Argument2Int(sca.Arguments[9], 0));
                }

                // Entering moves to the next command. Otherwise execution continues at the label
                // named in the first argument.
                if (jumpIntoCondition)
                    cmdLine++;
                else
                    cmdLine = JumpToLabel(sca.Arguments[0], cmdLine);
            }
            else if (string.Equals(sca.Command, "vectorjump", StringComparison.OrdinalIgnoreCase))
            {
                cmdLine++;
            }
            else if (string.Equals(sca.Command, "refpoint", StringComparison.OrdinalIgnoreCase))
            {
                // Without the "ns" marker the third argument is a scale, and the latitude and
                // longitude start one position later.
                int i = 1;
                if (sca.Arguments[0] != "ns")
                {
                    var scale = Argument2Double(sca.Arguments[2], 1);
                    // Only finite positive scales are accepted. Otherwise the previous scale is
                    // kept.
                    if ((scale > 0) && !double.IsInfinity(scale)) _scale = scale;

                    i++;
                }

                // Placement is skipped when either coordinate still holds a % placeholder.
                if (!sca.Arguments[i + 1].Contains('%') && !sca.Arguments[i + 2].Contains('%'))
                {
                    // At most one placement is added per model GUID, even if refpoint runs several
                    // times.
                    if (!_scen.ContainsPlacement(_obj.Guid))
                    {
                        var lat = Coordinate2Double(sca.Arguments[i + 1]);
                        var lon = Coordinate2Double(sca.Arguments[i + 2]);
                        ObjectPlacement objPlacement = new(lat, lon, _obj.Guid);
                        _scen.AddItem(objPlacement);
                    }

                    // A placement at 0,0 gets autogen suppression switched off unless a v1= or v2=
                    // argument carries a nonzero value.
                    if ((Coordinate2Double(sca.Arguments[i + 1]) == 0) &&
                        (Coordinate2Double(sca.Arguments[i + 2]) == 0))
                    {
                        var noAutoGenChange = true;
                        for (var j = 0; j < sca.Arguments.Count; j++)
                            if ((sca.Arguments[j] == "v1=") && !sca.Arguments[j + 1].Contains('%') &&
                                (Convert.ToInt32(sca.Arguments[j + 1]) != 0))
                                noAutoGenChange = false;
                            else if ((sca.Arguments[j] == "v2=") && !sca.Arguments[j + 1].Contains('%') &&
                                     (Convert.ToInt32(sca.Arguments[j + 1]) != 0))
                                noAutoGenChange = false;
                        if (noAutoGenChange)
                            _scen.ActiveObjectPlacement.NoAutogenSuppresion = true;
                    }
                }

                cmdLine++;
            }
            else if (string.Equals(sca.Command, "libobj", StringComparison.OrdinalIgnoreCase))
            {
                // Reads name/value pairs. The name loses its quotes, and a scale multiplies into
                // the current scale.
                for (var i = 0; i < sca.Arguments.Count - 1; i++)
                    if (string.Equals(sca.Arguments[i], "name", StringComparison.OrdinalIgnoreCase))
                        _obj.Name = sca.Arguments[i + 1].Trim('"');
                    else if (string.Equals(sca.Arguments[i], "scale", StringComparison.OrdinalIgnoreCase))
                        _scale *= Argument2Double(sca.Arguments[i + 1], 1);

                cmdLine++;
            }
            else if (string.Equals(sca.Command, "objid", StringComparison.OrdinalIgnoreCase))
            {
                // The four GUID parts are joined without separators before conversion, and a
                // failed conversion leaves the GUID as it was.
                var guidInput = sca.Arguments[0] + sca.Arguments[1] + sca.Arguments[2] + sca.Arguments[3];
                var guid = GuidConverter.FS2004toFSX(guidInput);
                if (guid != null) _obj.Guid = new Guid(guid);

                cmdLine++;
            }
            else if (string.Equals(sca.Command, "jump", StringComparison.OrdinalIgnoreCase) ||
                     string.Equals(sca.Command, "jump32", StringComparison.OrdinalIgnoreCase) ||
                     string.Equals(sca.Command, "crashstart", StringComparison.OrdinalIgnoreCase))
            {
                // crashstart is handled as an unconditional jump to its label.
                cmdLine = JumpToLabel(sca.Arguments[0], cmdLine);
            }
            else if (string.Equals(sca.Command, "call32", StringComparison.OrdinalIgnoreCase) ||
                     string.Equals(sca.Command, "call", StringComparison.OrdinalIgnoreCase))
            {
                cmdLine = CallToLabel(sca.Arguments[0], cmdLine, false);
            }
            else if (string.Equals(sca.Command, "perspectivecall", StringComparison.OrdinalIgnoreCase) ||
                     string.Equals(sca.Command, "pbhcall", StringComparison.OrdinalIgnoreCase))
            {
                _activeRepresentation = NodeRepresentation.External;
                cmdLine = CallToLabel(sca.Arguments[0], cmdLine, false);
            }
            else if (string.Equals(sca.Command, "shadowvicall", StringComparison.OrdinalIgnoreCase))
            {
                // The target is worked out first, so the call can be skipped when it overlaps the
                // first PBH call.
                var tmpCmdLine = CallToLabel(sca.Arguments[0], cmdLine, false);
                //Skip shadow transform during PBH and shadow call
                if (!analyser.DoCallsOverlap(firstLabel, tmpCmdLine, pbhParentLabel, cmdLine))
                {
                    _activeRepresentation = NodeRepresentation.Shadow;
                    cmdLine = tmpCmdLine;
                }
                else
                {
                    cmdLine++;
                }
            }
            else if (string.Equals(sca.Command, "layercall", StringComparison.OrdinalIgnoreCase) ||
                     string.Equals(sca.Command, "layercall32", StringComparison.OrdinalIgnoreCase))
            {
                // A second argument sets the depth bias and reapplies it to the current parts
                // before the call.
                if (sca.Arguments.Count > 1)
                {
                    _zBias = sca.Arguments[1].ToDouble(0, true);
                    SetZBias(_zBias);
                }

                cmdLine = CallToLabel(sca.Arguments[0], cmdLine, false);
            }
            else if (string.Equals(sca.Command, "rotatedcall", StringComparison.OrdinalIgnoreCase))
            {
                // Rotation arguments 1, 3 and 2 are passed in that order with ZYX intrinsic order.
                // The pushed node is popped again by the matching return, because the call is
                // flagged as a transform.
                SceneGraphNode node = new();
                Transformation trans = new();
                trans.SetRotation(Argument2Double(sca.Arguments[1], 0),
                    Argument2Double(sca.Arguments[3], 0),
                    Argument2Double(sca.Arguments[2], 0), AxisRotationOrder.ZYX_Intrinsic);
                node.TransformItems.Add(trans);
                _attachNodeStack.Peek().AddChild(node);
                _attachNodeStack.Push(node);
                cmdLine = CallToLabel(sca.Arguments[0], cmdLine, true);
            }
            else if (string.Equals(sca.Command, "transformcall", StringComparison.OrdinalIgnoreCase))
            {
                // Builds a node with a fixed translation, a rotation, and an animation when a
                // rotation argument names a variable. The node is pushed for the duration of the
                // call.
                var varDict = FsVariableInfo.Instance;
                SceneGraphNode node = new();
                Transformation trans = new();
                Animation anim = new();
                trans.SetTranslation(sca.Arguments[1].ToDouble(0, true),
                    sca.Arguments[2].ToDouble(0, true),
                    sca.Arguments[3].ToDouble(0, true));
                double c1Val = 0;
                double c2Val = 0;
                double c3Val = 0;
                // In these two modes the current condition values are added to the static angles,
                // each divided by 182. For example, 16380 adds 90.
                if ((ObjectReaderSettings.Default.UseCondition == ConditionOption.UserSpecified) ||
                    (ObjectReaderSettings.Default.UseCondition == ConditionOption.DefaultValues))
                {
                    if (_conditionValueDict.TryGetValue(sca.Arguments[5], out var val1))
                        c1Val = val1 / 182.0;
                    if (_conditionValueDict.TryGetValue(sca.Arguments[7], out var val2))
                        c2Val = val2 / 182.0;
                    if (_conditionValueDict.TryGetValue(sca.Arguments[9], out var val3))
                        c3Val = val3 / 182.0;
                }

                // Angles are taken from arguments 4, 8 and 6, in that order, with YZX intrinsic
                // order.
                trans.SetRotation(Argument2Double(sca.Arguments[4],
                        0) + c1Val,
                    Argument2Double(sca.Arguments[8], 0) + c2Val,
                    Argument2Double(sca.Arguments[6], 0) + c3Val, AxisRotationOrder.YZX_Intrinsic);
                // Only the first nonzero variable among arguments 5, 7 and 9 drives the animation.
                var varName = GetAnimationVariable(sca.Arguments[5], sca.Arguments[7], sca.Arguments[9]);
                // The rotation axis has x set by argument 5, y by argument 9 and z by argument 7,
                // following the same swap as the angles.
                Vector3D rotAxis = new(sca.Arguments[5] != "0" ? 1 : 0,
                    sca.Arguments[9] != "0" ? 1 : 0,
                    sca.Arguments[7] != "0" ? 1 : 0);
                double defRot = 0;
                if (varName != null)
                {
                    // An interpolate override applies only when its key equals this variable
                    // exactly.
                    if (_variableOverwrite.Key == varName) varName = _variableOverwrite.Value;

                    double endAngle;
                    double length;
                    if (_offsetNameDict.TryGetValue(varName, out var name))
                    {
                        anim.Name = name;
                        defRot = varDict.GetStartAngleFromName(anim.Name);
                        endAngle = varDict.GetEndAngleFromName(anim.Name);
                        length = varDict.GetTimeFromName(anim.Name);
                    }
                    else
                    {
                        var unitOffset = varDict.GetNameFromOffset(varName);
                        if (unitOffset != null) anim.Name = unitOffset;
                        defRot = varDict.GetStartAngleFromOffset(varName);
                        endAngle = varDict.GetEndAngleFromOffset(varName);
                        length = varDict.GetTimeFromOffset(varName);
                    }

                    // Deflection limits replace the start and end angles for the control surfaces
                    // that have one recorded.
                    defRot = CheckLowerDeflectionLimit(anim.Name, defRot);
                    endAngle = CheckUpperDeflectionLimit(anim.Name, endAngle);

                    // An axis override from the ini takes precedence over the axis derived from
                    // the arguments.
                    if (_animAxisChange.TryGetValue(anim.Name, out var axis))
                    {
                        string[] axisVals = axis.Split(',');
                        rotAxis = new Vector3D(axisVals[0].ToDouble(0, true),
                            axisVals[1].ToDouble(0, true),
                            axisVals[2].ToDouble(0, true));
                    }

                    anim.SetAnimationAroundAxes(rotAxis, defRot, endAngle, length, defRot);
                }

                // An identity transform is left out so the node carries no no-op item.
                if (!trans.Matrix.IsIdentityMatrix()) node.TransformItems.Add(trans);
                // The start angle is also added as a static rotation, so the model rests at that
                // angle.
                if (defRot != 0)
                {
                    Transformation rot = new();
                    rot.SetRotation(rotAxis, defRot);
                    node.TransformItems.Add(rot);
                }

                if (anim.GetLength() > 0) node.TransformItems.Add(anim);

                _attachNodeStack.Peek().AddChild(node);
                _attachNodeStack.Push(node);
                // Existing parts are fetched again under the new node, so polygons drawn during
                // the call land inside the transform.
                if (_modelPartNoTex != null)
                    _modelPartNoTex = _obj.GetPart(_attachNodeStack.Peek(), _modelPartNoTex.Material,
                        _activeRepresentation);
                if (_modelPartTex != null)
                    _modelPartTex = _obj.GetPart(_attachNodeStack.Peek(), _modelPartTex.Material,
                        _activeRepresentation);
                cmdLine = CallToLabel(sca.Arguments[0], cmdLine, true);
            }
            else if (string.Equals(sca.Command, "rotatetoaircraft", StringComparison.OrdinalIgnoreCase))
            {
                SceneGraphNode node = new();
                Transformation trans = new();
                // Only the translation is applied, and the node is popped on return.
                trans.SetTranslation(sca.Arguments[1].ToDouble(0, true),
                    sca.Arguments[2].ToDouble(0, true),
                    sca.Arguments[3].ToDouble(0, true));
                node.TransformItems.Add(trans);
                _attachNodeStack.Peek().AddChild(node);
                _attachNodeStack.Push(node);
                cmdLine = CallToLabel(sca.Arguments[0], cmdLine, true);
            }
            else if (string.Equals(sca.Command, "ifvsize", StringComparison.OrdinalIgnoreCase))
            {
                // Enters the detailed branch when argument 2 divided by argument 1 is below
                // screenRes. Otherwise it jumps to the label.
                var input = Argument2Double(sca.Arguments[1], 0);
                if ((Argument2Double(sca.Arguments[2], 0) / input) < screenRes)
                    cmdLine++;
                else
                    cmdLine = JumpToLabel(sca.Arguments[0], cmdLine);
            }
            else if (string.Equals(sca.Command, "shadowposind", StringComparison.OrdinalIgnoreCase))
            {
                // The command is rewritten in place and the index is not advanced, so the next
                // iteration treats it as a return. The rewrite also persists into later passes
                // over the same list.
                sca.Command = "return";
            }
            else if (string.Equals(sca.Command, "startsurface", StringComparison.OrdinalIgnoreCase))
            {
                pos_1 = true;
                cmdLine++;
            }
            else if (string.Equals(sca.Command, "endsurface", StringComparison.OrdinalIgnoreCase))
            {
                pos_1 = false;
                cmdLine++;
            }
            else if (string.Equals(sca.Command, "return", StringComparison.OrdinalIgnoreCase))
            {
                // A return with no pending call ends the pass.
                if (_callStack.Count == 0)
                {
                    _finishedObject = true;
                }
                else
                {
                    cmdLine = _callStack.Pop();
                    // The transform flag pushed with the call says whether an attach node must be
                    // popped as well.
                    if (_isTransformStack.Pop()) PopAttachNode();
                }
            }
            else if (string.Equals(sca.Command, "setscale", StringComparison.OrdinalIgnoreCase))
            {
                // Multiplies the current scale by argument 3. An unreadable value counts as 1.
                _scale *= Argument2Double(sca.Arguments[3], 1);
                cmdLine++;
            }
            else if (string.Equals(sca.Command, "setscalex", StringComparison.OrdinalIgnoreCase) ||
                     string.Equals(sca.Command, "superscale", StringComparison.OrdinalIgnoreCase))
            {
                // Sets the scale to 2 raised to argument 3, divided by 65536. The default of 16
                // gives 1, and 15 gives 0.5.
                _scale = Math.Pow(2, Argument2Double(sca.Arguments[3], 16)) / 65536.0;
                cmdLine++;
            }
            else if (string.Equals(sca.Command, "surfacecolor", StringComparison.OrdinalIgnoreCase) ||
                     string.Equals(sca.Command, "linecolor", StringComparison.OrdinalIgnoreCase) ||
                     string.Equals(sca.Command, "shadedcolor", StringComparison.OrdinalIgnoreCase))
            {
                // Diffuse and ambient share the indexed colour. Emissive uses the same colour
                // unless SurfaceColor2Color blacks it out.
                var diffuse = SurfaceColor2Color(sca.Arguments[0], sca.Arguments[1]);
                var ambient = SurfaceColor2Color(sca.Arguments[0], sca.Arguments[1]);
                var specular = new Color(0, 0, 0);
                var emissive = SurfaceColor2Color(sca.Arguments[0], sca.Arguments[1], true);
                _modelPartNoTex =
                    _obj.GetPart(_attachNodeStack.Peek(), diffuse, ambient, specular, emissive,
                        _activeRepresentation);
                // The depth bias is reapplied because GetPart may return a part whose material
                // lacks it.
                if (_zBias != 0) SetZBias(_zBias);

                cmdLine++;
            }
            else if (string.Equals(sca.Command, "rgbscolor", StringComparison.OrdinalIgnoreCase) ||
                     string.Equals(sca.Command, "rgblcolor", StringComparison.OrdinalIgnoreCase))
            {
                // RGB arguments 1 to 3 are on a 0 to 255 scale and are divided by 255.
                var diffuse = RgbColor2Color(sca);
                var ambient = RgbColor2Color(sca);
                var specular = new Color(0, 0, 0);
                var emissive = new Color(0, 0, 0);
                _modelPartNoTex =
                    _obj.GetPart(_attachNodeStack.Peek(), diffuse, ambient, specular, emissive,
                        _activeRepresentation);
                if (_zBias != 0) SetZBias(_zBias);

                cmdLine++;
            }
            else if (string.Equals(sca.Command, "materiallist", StringComparison.OrdinalIgnoreCase))
            {
                MaterialList2MaterialList(sca);
                cmdLine++;
            }
            else if (string.Equals(sca.Command, "texturelist", StringComparison.OrdinalIgnoreCase))
            {
                TextureList2TextureList(sca);
                cmdLine++;
            }
            else if (string.Equals(sca.Command, "setmaterial", StringComparison.OrdinalIgnoreCase) ||
                     string.Equals(sca.Command, "setmaterialanimate", StringComparison.OrdinalIgnoreCase))
            {
                // The part is created at the configured default LOD.
                _modelPartTex = SetMaterial2ModelPart(sca, defaultLod);
                if (_zBias != 0) SetZBias(_zBias);

                cmdLine++;
            }
            else if (string.Equals(sca.Command, "loadbitmap", StringComparison.OrdinalIgnoreCase) ||
                     string.Equals(sca.Command, "bitmap", StringComparison.OrdinalIgnoreCase))
            {
                // The new part uses a fixed white material carrying the bitmap as its texture.
                _modelPartTex = Bitmap2ModelPart(sca, _obj);
                if (_zBias != 0) SetZBias(_zBias);

                cmdLine++;
            }
            else if (string.Equals(sca.Command, "zbias", StringComparison.OrdinalIgnoreCase))
            {
                _zBias = sca.Arguments[0].ToDouble(0, true);
                SetZBias(_zBias);
                cmdLine++;
            }
            else if (string.Equals(sca.Command, "defpoint", StringComparison.OrdinalIgnoreCase))
            {
                Point2VertexList(sca);
                cmdLine++;
            }
            else if (string.Equals(sca.Command, "points", StringComparison.OrdinalIgnoreCase))
            {
                Points2VertexList(sca);
                cmdLine++;
            }
            else if (string.Equals(sca.Command, "vecpoints", StringComparison.OrdinalIgnoreCase) ||
                     string.Equals(sca.Command, "vectorpoints", StringComparison.OrdinalIgnoreCase))
            {
                VecPoints2VertexList(sca);
                cmdLine++;
            }
            else if (string.Equals(sca.Command, "vertexlist", StringComparison.OrdinalIgnoreCase))
            {
                VertexList2VertexList(sca);
                cmdLine++;
            }
            else if (string.Equals(sca.Command, "transform_mat", StringComparison.OrdinalIgnoreCase))
            {
                // An optional leading "m" shifts all argument positions by one. Arguments 0 to 2
                // are the translation and the next nine are the matrix rows.
                var fo = 0;
                if (sca.Arguments[0] == "m") fo = 1;
                SceneGraphNode node = new();
                Transformation trans = new();
                trans.SetTranslation(sca.Arguments[fo + 0].ToDouble(0, true),
                    sca.Arguments[fo + 1].ToDouble(0, true),
                    sca.Arguments[fo + 2].ToDouble(0, true));
                // The matrix values are read column-first: offsets 3, 6, 9, then 4, 7, 10, then 5,
                // 8, 11.
                trans.SetRotation(sca.Arguments[fo + 3].ToDouble(0, true), sca.Arguments[fo + 6].ToDouble(0, true),
                    sca.Arguments[fo + 9].ToDouble(0, true),
                    sca.Arguments[fo + 4].ToDouble(0, true), sca.Arguments[fo + 7].ToDouble(0, true),
                    sca.Arguments[fo + 10].ToDouble(0, true),
                    sca.Arguments[fo + 5].ToDouble(0, true), sca.Arguments[fo + 8].ToDouble(0, true),
                    sca.Arguments[fo + 11].ToDouble(0, true));
                node.TransformItems.Add(trans);
                if (_attachNodeStack.Count > 0) _attachNodeStack.Peek().AddChild(node);
                // The node stays current until a transformend, a transformendall or a return that
                // pops it.
                _attachNodeStack.Push(node);
                cmdLine++;
            }
            else if (string.Equals(sca.Command, "transformend", StringComparison.OrdinalIgnoreCase))
            {
                PopAttachNode();
                cmdLine++;
            }
            else if (string.Equals(sca.Command, "transformendall", StringComparison.OrdinalIgnoreCase))
            {
                while (_attachNodeStack.Count > 1) PopAttachNode();

                cmdLine++;
            }
            else if (string.Equals(sca.Command, "texpoly", StringComparison.OrdinalIgnoreCase))
            {
                // Textured polygons go to the textured part when there is one. Otherwise they are
                // added without texture coordinates to the untextured part.
                if (_modelPartTex != null)
                    _modelPartTex.AddTriangles(Polygon2TriList(sca, true, false, false));
                else if (_modelPartNoTex != null)
                    _modelPartNoTex.AddTriangles(Polygon2TriList(sca, false, false, false));
                cmdLine++;
            }
            else if (string.Equals(sca.Command, "poly", StringComparison.OrdinalIgnoreCase))
            {
                // Plain polygons prefer the untextured part but fall back to the textured one.
                if (_modelPartNoTex != null)
                    _modelPartNoTex.AddTriangles(Polygon2TriList(sca, false, false, false));
                else if (_modelPartTex != null)
                    _modelPartTex.AddTriangles(Polygon2TriList(sca, false, false, false));
                cmdLine++;
            }
            else if (string.Equals(sca.Command, "vecpoly", StringComparison.OrdinalIgnoreCase))
            {
                _modelPartNoTex.AddTriangles(Polygon2TriList(sca, false, false, true));
                cmdLine++;
            }
            else if (string.Equals(sca.Command, "vectexpoly", StringComparison.OrdinalIgnoreCase))
            {
                _modelPartTex.AddTriangles(Polygon2TriList(sca, true, false, true));
                cmdLine++;
            }
            else if (string.Equals(sca.Command, "shadedpoly", StringComparison.OrdinalIgnoreCase))
            {
                if (_modelPartNoTex != null)
                    _modelPartNoTex.AddTriangles(Polygon2TriList(sca, false, true, false));
                else
                    _modelPartTex.AddTriangles(Polygon2TriList(sca, false, true, false));
                cmdLine++;
            }
            else if (string.Equals(sca.Command, "shadedtexpoly", StringComparison.OrdinalIgnoreCase))
            {
                if (_modelPartTex != null)
                    _modelPartTex.AddTriangles(Polygon2TriList(sca, true, true, false));
                else if (_modelPartNoTex != null)
                    _modelPartNoTex.AddTriangles(Polygon2TriList(sca, false, true, false));
                cmdLine++;
            }
            else if (string.Equals(sca.Command, "drawtrilist", StringComparison.OrdinalIgnoreCase))
            {
                // Without a current textured part, the first texture entry is used, then the first
                // material entry, then a blank material.
                if (_modelPartTex == null)
                {
                    if (_textureList.Count > 0)
                        _modelPartTex = _obj.GetPart(_attachNodeStack.Peek(), _textureList[0],
                            _activeRepresentation);
                    else if (_materialList.Count > 0)
                        _modelPartTex = _obj.GetPart(_attachNodeStack.Peek(), _materialList[0],
                            _activeRepresentation);
                    else
                        _modelPartTex = _obj.GetPart(_attachNodeStack.Peek(), new Material(),
                            _activeRepresentation);
                }

                _modelPartTex.AddTriangles(DrawTriList2TriList(sca));
                cmdLine++;
            }
            else if (string.Equals(sca.Command, "drawlinelist", StringComparison.OrdinalIgnoreCase))
            {
                List<List<Line>> lineLists = [];
                List<Line> lineList = [];
                // Endpoint indices are relative to the base index in the first argument.
                var i = Convert.ToInt32(sca.Arguments[0]);
                var missingVertex = false;
                for (var j = 1; j < sca.Arguments.Count; j += 2)
                {
                    var v1 = i + Convert.ToInt32(sca.Arguments[j]);
                    var v2 = i + Convert.ToInt32(sca.Arguments[j + 1]);
                    // Each pair whose first endpoint is not -1 starts a new polyline.
                    if (v1 != -1)
                    {
                        lineList = [];
                        lineLists.Add(lineList);
                    }

                    if ((_vertexList.Count >= v1) && (_vertexList.Count >= v2))
                    {
                        var line1 = _vertexList[v1].Coor.Clone();
                        var line2 = _vertexList[v2].Coor.Clone();
                        Line line = new(line1, line2);
                        lineList.Add(line);
                    }
                    else
                    {
                        missingVertex = true;
                    }
                }

                // Missing vertices are reported once per command rather than once per segment.
                if (missingVertex)
                    RaiseLogEvent(
                        "Line contains missing vertices, these segments have been skipped",
                        EventLogLevel.Warning);
                foreach (var l in lineLists)
                {
                    Extruder extr = new();
                    (_modelPartTex ?? _modelPartNoTex)?.AddTriangles(extr.ExtrudeAlongLine(l, ObjectReaderSettings.Default.LineExtrudeRadius / _scale, ObjectReaderSettings.Default.LineExtrudeVertexCount));
                }

                cmdLine++;
            }
            else if (string.Equals(sca.Command, "animationdata", StringComparison.OrdinalIgnoreCase))
            {
                // The animation variable name is resolved by prefix. params_ looks up vardict and
                // global_ looks up the variable table, both after converting the decimal suffix to
                // hex, so params_104 looks up "68".
                var var = sca.Arguments[0];
                if (var.StartsWith("params_"))
                {
                    var nr = Convert.ToInt32(var.Substring(7));
                    var offset = nr.ToString("X");
                    if (_offsetNameDict.TryGetValue(offset, out var name))
                        var = name;
                    else
                    {
                        RaiseLogEvent("Failed to find animation name for: " + var, EventLogLevel.Warning);
                        var = "unknown";
                    }
                }
                else if (var.StartsWith("global_"))
                {
                    var nr = Convert.ToInt32(var.Substring(7));
                    var offset = nr.ToString("X");
                    var name = FsVariableInfo.Instance.GetNameFromOffset(offset);
                    if (name == null)
                    {
                        RaiseLogEvent("Failed to find animation name for: " + var, EventLogLevel.Warning);
                        var = "unknown";
                    }
                    else
                    {
                        var = name;
                    }
                }
                else if (var.StartsWith("local_"))
                {
                    RaiseLogEvent("Failed to find animation name for: " + var, EventLogLevel.Warning);
                    var = "unknown";
                }

                Transformation t = new();
                t.SetTranslation(sca.Arguments[3].ToDouble(0, true),
                    sca.Arguments[4].ToDouble(0, true),
                    sca.Arguments[5].ToDouble(0, true));

                // Type 1 reads four values per key and type 3 reads five, both starting at
                // argument 6. Any other type adds no keys.
                var count = Convert.ToInt32(sca.Arguments[1]);
                var type = Convert.ToInt32(sca.Arguments[2]);
                var anim = new Animation { Name = var };
                for (var i = 0; i < count; i++)
                    if (type == 1)
                    {
                        AnimationKeyTranslation k = new(sca.Arguments[4 * i + 6].ToDouble(0, true),
                            sca.Arguments[4 * i + 7].ToDouble(0, true),
                            sca.Arguments[4 * i + 8].ToDouble(0, true),
                            sca.Arguments[4 * i + 9].ToDouble(0, true));
                        anim.AddKey(k, false);
                    }
                    else if (type == 3)
                    {
                        AnimationKeyRotation k = new(sca.Arguments[5 * i + 6].ToDouble(0, true),
                            sca.Arguments[5 * i + 7].ToDouble(0, true),
                            sca.Arguments[5 * i + 8].ToDouble(0, true),
                            sca.Arguments[5 * i + 9].ToDouble(0, true),
                            sca.Arguments[5 * i + 10].ToDouble(0, true));
                        anim.AddKey(k, false);
                    }

                anim.SortKeysAndSetLength();
                // Sorting sets the length, and a key at time zero is ensured so the animation
                // starts at a defined pose.
                anim.EnsureZeroTimeKey();
                var node = new SceneGraphNode();
                node.TransformItems.Add(t);
                node.TransformItems.Add(anim);
                if (_attachNodeStack.Count > 0)
                {
                    _attachNodeStack.Peek().AddChild(node);
                    // The node stays current and is not popped by this command itself.
                    _attachNodeStack.Push(node);
                }
                else
                {
                    RaiseLogEvent("Failed to attach animation to a node, skipping!", EventLogLevel.Warning);
                }

                cmdLine++;
            }
            else if (string.Equals(sca.Command, "interpolate", StringComparison.OrdinalIgnoreCase))
            {
                // Maps argument 3 to argument 1 for a later transformcall. Only one override is
                // held at a time.
                _variableOverwrite =
                    new KeyValuePair<string, string>(sca.Arguments[3], sca.Arguments[1]);
                cmdLine++;
            }
            else if (string.Equals(sca.Command, "varbase", StringComparison.OrdinalIgnoreCase))
            {
                // A numeric base below -1 clears the override. A label argument leaves it alone.
                if (!sca.Arguments[0].StartsWith(':') && (Convert.ToInt32(sca.Arguments[0]) < -1))
                    _variableOverwrite = new KeyValuePair<string, string>();
                cmdLine++;
            }
            else if (string.Equals(sca.Command, "enda", StringComparison.OrdinalIgnoreCase))
            {
                _finishedObject = true;
            }
            else if (string.Equals(sca.Command, "gobj", StringComparison.OrdinalIgnoreCase))
            {
                // The type names are compared case-sensitively. An optional fourth argument
                // replaces the generated attach point name.
                switch (sca.Arguments[0])
                {
                    case "EFFECT":
                    {
                        AttachedEffect effect = new()
                        {
                            Name = _obj.GetUniqueAttachPointName("attpt_effect"),
                            EffectName = sca.Arguments[1].Trim('"'),
                            EffectParameters = sca.Arguments[2].Trim('"')
                        };
                        if (sca.Arguments.Count == 4) effect.Name = sca.Arguments[3];
                        _attachNodeStack.Peek().AddChild(effect);
                        break;
                    }
                    case "OBJECT":
                    {
                        AttachedLibraryObject libObj = new()
                        {
                            Name = _obj.GetUniqueAttachPointName("attpt_lib"),
                            Guid = new Guid(sca.Arguments[1]),
                            Scale = sca.Arguments[2].ToDouble(0, true)
                        };
                        if (sca.Arguments.Count == 4) libObj.Name = sca.Arguments[3];
                        _attachNodeStack.Peek().AddChild(libObj);
                        break;
                    }
                    case "EMPTY":
                    {
                        AttachedObject emptyObj = new()
                            { Name = sca.Arguments[1] };

                        _attachNodeStack.Peek().AddChild(emptyObj);
                        break;
                    }
                    default:
                        RaiseLogEvent(
                            "Unsupported GObj type " + sca.Arguments[0] + " in line " + sca.LineNumber,
                            EventLogLevel.Warning);
                        break;
                }

                cmdLine++;
            }
            else if (string.Equals(sca.Command, "light", StringComparison.OrdinalIgnoreCase))
            {
                // Light properties are read by Light2AttachedLight, and the attach point gets a
                // unique name.
                _attachNodeStack.Peek().AddChild(Light2AttachedLight(sca,
                    _obj.GetUniqueAttachPointName("attpt_light")));
                cmdLine++;
            }
            else if (string.Equals(sca.Command, "platform", StringComparison.OrdinalIgnoreCase))
            {
                // Platforms and crash trees attach to the model root, not to the current transform
                // node.
                _obj.RootNode.AddChild(DecodePlatform(sca));
                cmdLine++;
            }
            else if (string.Equals(sca.Command, "crashocttree", StringComparison.OrdinalIgnoreCase))
            {
                _obj.RootNode.AddChild(DecodeCrashOctTree(sca));
                cmdLine++;
            }
            else if (string.Equals(sca.Command, "overrideboundingbox", StringComparison.OrdinalIgnoreCase))
            {
                // Arguments are read as x, z, y, so the middle value of each triple becomes the
                // vector's Z.
                _obj.OverrideBoundingBox =
                    new BoundingBox
                    {
                        Min = new Vector3D(sca.Arguments[0].ToDouble(0, true),
                            sca.Arguments[2].ToDouble(0, true),
                            sca.Arguments[1].ToDouble(0, true)),
                        Max = new Vector3D(sca.Arguments[3].ToDouble(0, true),
                            sca.Arguments[5].ToDouble(0, true),
                            sca.Arguments[4].ToDouble(0, true))
                    };
                cmdLine++;
            }
            else if (string.Equals(sca.Command, "dot", StringComparison.OrdinalIgnoreCase))
            {
                // A dot becomes a point light at the given position, coloured from the current
                // part's diffuse colour.
                AttachedLight bead = new(LightType.Point, LightCategory.None)
                {
                    Name = _obj.GetUniqueAttachPointName("attpt_light"),
                    Position = new Vector3D(sca.Arguments[0].ToDouble(0, true),
                        sca.Arguments[1].ToDouble(0, true),
                        sca.Arguments[2].ToDouble(0, true))
                };
                if (_modelPartNoTex != null)
                    bead.Color = _modelPartNoTex.Material.DiffuseColor.Clone();
                else if (_modelPartTex != null)
                    bead.Color = _modelPartTex.Material.DiffuseColor.Clone();
                _attachNodeStack.Peek().AddChild(bead);
                cmdLine++;
            }
            else if (string.Equals(sca.Command, "bigdot", StringComparison.OrdinalIgnoreCase) ||
                     string.Equals(sca.Command, "ball", StringComparison.OrdinalIgnoreCase))
            {
                AttachedLight bigBead = new(LightType.Point, LightCategory.None)
                {
                    Name = _obj.GetUniqueAttachPointName("attpt_light"),
                    Position = new Vector3D(sca.Arguments[1].ToDouble(0, true),
                        sca.Arguments[2].ToDouble(0, true),
                        sca.Arguments[3].ToDouble(0, true))
                };
                if (_modelPartNoTex != null)
                    bigBead.Color = _modelPartNoTex.Material.DiffuseColor.Clone();
                else if (_modelPartTex != null)
                    bigBead.Color = _modelPartTex.Material.DiffuseColor.Clone();
                _attachNodeStack.Peek().AddChild(bigBead);
                cmdLine++;
            }
            else if (string.Equals(sca.Command, "dotpt", StringComparison.OrdinalIgnoreCase))
            {
                foreach (var arg in sca.Arguments)
                {
                    AttachedLight dot = new(LightType.Point, LightCategory.None)
                        { Name = _obj.GetUniqueAttachPointName("attpt_light") };
                    // Each argument is a vertex index. Indices not below the vertex count are
                    // skipped with a warning.
                    var index = Convert.ToInt32(arg);
                    if (_vertexList.Count > index)
                    {
                        dot.Position = _vertexList[index].Coor.Clone();
                        if (_modelPartNoTex != null)
                            dot.Color = _modelPartNoTex.Material.DiffuseColor.Clone();
                        else if (_modelPartTex != null)
                            dot.Color = _modelPartTex.Material.DiffuseColor.Clone();
                        _attachNodeStack.Peek().AddChild(dot);
                    }
                    else
                    {
                        RaiseLogEvent(
                            "Vertex specified for light does not exist, skipping light",
                            EventLogLevel.Warning);
                    }
                }

                cmdLine++;
            }
            else if (string.Equals(sca.Command, "movetopt", StringComparison.OrdinalIgnoreCase))
            {
                // In surface mode a movetopt followed by drawtopt commands forms one closed
                // polygon that is triangulated. Outside surface mode the same path is extruded
                // into a tube.
                if (pos_1)
                {
                    Polygon ring = new();
                    var tempPt = _vertexList[Convert.ToInt32(sca.Arguments[0])].Coor.Clone();
                    Vertex v1 = new() { Coor = tempPt.Clone() };
                    ring.AddVertex(v1);

                    // Following drawtopt commands are consumed here, and cmdLine advances past
                    // each one.
                    while (string.Equals(cmdList[cmdLine + 1].Command, "drawtopt",
                               StringComparison.OrdinalIgnoreCase))
                    {
                        foreach (var arg in cmdList[cmdLine + 1].Arguments)
                        {
                            tempPt = _vertexList[Convert.ToInt32(arg)].Coor.Clone();
                            v1 = new Vertex { Coor = tempPt.Clone() };
                            ring.AddVertex(v1);
                        }

                        cmdLine++;
                    }

                    // The polygon gets full-range texture mapping and an automatic normal.
                    ring.AutoTextureMapping(0, 1, 0, 1);
                    ring.SetNormal(AutoNormalOptions.auto, false);
                    // The polygon goes to the textured part only if that part is in the model,
                    // then to the untextured part. With neither, it is dropped with a warning.
                    if (_obj.NodeList.Contains(_modelPartTex))
                        _modelPartTex.AddTriangles(Triangulator.TriangulatePolygon(ring));
                    else if (_obj.NodeList.Contains(_modelPartNoTex))
                        _modelPartNoTex.AddTriangles(Triangulator.TriangulatePolygon(ring));
                    else
                        RaiseLogEvent("No part defined yet, ignoring polygon.", EventLogLevel.Warning);
                }
                else
                {
                    List<Line> lines = [];
                    var i = Convert.ToInt32(sca.Arguments[0]);
                    // An unknown start vertex skips the whole path. The following drawtopt
                    // commands are then run as commands in their own right.
                    if (_vertexList.TryGetValue(i, out var v1))
                    {
                        var v2 = v1.Coor.Clone();
                        while (string.Equals(cmdList[cmdLine + 1].Command, "drawtopt",
                                   StringComparison.OrdinalIgnoreCase))
                        {
                            foreach (var arg in cmdList[cmdLine + 1].Arguments)
                            {
                                var v1n = v2.Clone();
                                v2 = _vertexList[Convert.ToInt32(arg)].Coor.Clone();
                                var v2n = v2.Clone();
                                Line line = new(v1n, v2n);
                                lines.Add(line);
                            }

                            cmdLine++;
                        }

                        var extr = new Extruder();
                        _modelPartNoTex.AddTriangles(
                            extr.ExtrudeAlongLine(lines, ObjectReaderSettings.Default.LineExtrudeRadius / _scale, ObjectReaderSettings.Default.LineExtrudeVertexCount));
                    }
                }

                cmdLine++;
            }
            else if (string.Equals(sca.Command, "moveto", StringComparison.OrdinalIgnoreCase))
            {
                // Same as movetopt, but the points are literal coordinates in the moveto and
                // drawto arguments.
                if (pos_1)
                {
                    Polygon ring = new();
                    var tempPt = new Vector3D(sca.Arguments[0].ToDouble(0, true),
                        sca.Arguments[1].ToDouble(0, true),
                        sca.Arguments[2].ToDouble(0, true));
                    Vertex v1 = new(tempPt.X, tempPt.Y, tempPt.Z);
                    ring.AddVertex(v1);
                    while (string.Equals(cmdList[cmdLine + 1].Command, "drawto",
                               StringComparison.OrdinalIgnoreCase))
                    {
                        tempPt = new Vector3D(cmdList[cmdLine + 1].Arguments[0].ToDouble(0, true),
                            cmdList[cmdLine + 1].Arguments[1].ToDouble(0, true),
                            cmdList[cmdLine + 1].Arguments[2].ToDouble(0, true));
                        v1 = new Vertex(tempPt.X, tempPt.Y, tempPt.Z);
                        ring.AddVertex(v1);
                        cmdLine++;
                    }

                    ring.AutoTextureMapping(0, 1, 0, 1);
                    ring.SetNormal(AutoNormalOptions.auto, false);
                    if (_obj.NodeList.Contains(_modelPartTex))
                        _modelPartTex.AddTriangles(Triangulator.TriangulatePolygon(ring));
                    else if (_obj.NodeList.Contains(_modelPartNoTex))
                        _modelPartNoTex.AddTriangles(Triangulator.TriangulatePolygon(ring));
                    else
                        RaiseLogEvent("No part defined yet, ignoring polygon.", EventLogLevel.Warning);
                }
                else
                {
                    List<Line> lines = [];
                    var v2 = new Vector3D(sca.Arguments[0].ToDouble(0, true),
                        sca.Arguments[1].ToDouble(0, true),
                        sca.Arguments[2].ToDouble(0, true));

                    while (string.Equals(cmdList[cmdLine + 1].Command, "drawto",
                               StringComparison.OrdinalIgnoreCase))
                    {
                        var v1 = v2.Clone();
                        v2 = new Vector3D(cmdList[cmdLine + 1].Arguments[0].ToDouble(0, true),
                            cmdList[cmdLine + 1].Arguments[1].ToDouble(0, true),
                            cmdList[cmdLine + 1].Arguments[2].ToDouble(0, true));
                        var v2Clone = v2.Clone();
                        Line line = new(v1, v2Clone);
                        lines.Add(line);
                        cmdLine++;
                    }

                    // Lines are extruded only when an untextured part exists. Otherwise they are
                    // discarded.
                    if (_modelPartNoTex != null)
                    {
                        var extr = new Extruder();
                        _modelPartNoTex.AddTriangles(extr.ExtrudeAlongLine(lines, ObjectReaderSettings.Default.LineExtrudeRadius / _scale, ObjectReaderSettings.Default.LineExtrudeVertexCount));
                    }
                }

                cmdLine++;
            }
            else if (string.Equals(sca.Command, "setmouserect", StringComparison.OrdinalIgnoreCase))
            {
                var mouseRectId = Convert.ToInt32(sca.Arguments[0]);
                SceneGraphNode rectNode = new();
                // ID -1 closes the mouse rectangle node opened by the last setmouserect.
                if (mouseRectId == -1)
                {
                    PopAttachNode();
                }
                else
                {
                    // An unknown ID still pushes a node without a rectangle name, so a later -1
                    // still has something to pop.
                    if (mouseRectDict.TryGetValue(mouseRectId, out var rectName))
                    {
                        if (_animMapping.TryGetValue(rectName, out var fsxRect))
                            rectName = fsxRect;

                        rectNode.MouseRectangle = rectName;
                    }
                    else
                    {
                        RaiseLogEvent(
                            $"Unknown mouse rectangle ID {mouseRectId}, skipping this mouse rectangle.", EventLogLevel.Warning);
                    }

                    _attachNodeStack.Peek().AddChild(rectNode);
                    _attachNodeStack.Push(rectNode);
                }

                cmdLine++;
            }
            else if (string.Equals(sca.Command, "mouserectlist", StringComparison.OrdinalIgnoreCase))
            {
                mouseRectDict = new Dictionary<int, string>();

                // Arguments are read as ID/name pairs. An odd trailing argument is ignored, and a
                // duplicate ID throws.
                for (var i = 0; i < sca.Arguments.Count / 2; i++)
                {
                    var id = Convert.ToInt32(sca.Arguments[2 * i]);
                    var name = sca.Arguments[2 * i + 1].Trim('"');
                    mouseRectDict.Add(id, name);
                }

                cmdLine++;
            }
            else
            {
                RaiseLogEvent(
                    "Unsupported command " + sca.Command + " in line " + sca.LineNumber,
                    EventLogLevel.Warning);
                cmdLine++;
            }

            // Running past the last command finishes the pass in the same way as a return.
            if (cmdLine >= cmdList.Count)
            {
                _finishedObject = true;
                RaiseLogEvent("Reached end of file", EventLogLevel.Information);
            }
        }

        // Only a model with more than just its root is scaled by the pass scale and returned.
        if (_obj.NodeList.Count > 1)
        {
            _obj.RemoveDuplicateAttachPoints();
            _obj.Scale(_scale, false);
            return _obj;
        }

        //Generated object is empty, remove all autogen OBJECT_PLACEMENT items that would place the empty object.
        if (_scen.ContainsPlacement(_obj.Guid))
            foreach (var v in _scen.GetPlacementList(_obj.Guid))
                _scen.RemoveItem(v);

        RaiseLogEvent("This is an empty object!", EventLogLevel.Warning);
        return null;
    }

    /// <summary>
    /// Finds the first pbhcall. It returns its target index through CallToLabel and its own index
    /// as the parent, or -1 for both when there is none.
    /// </summary>
    private void GetFirstPbhCallLabel(List<ScasmCommand> cmdList, out int callIndex, out int parentIndex)
    {
        callIndex = -1;
        parentIndex = -1;
        for (var i = 0; i < cmdList.Count; i++)
            if (string.Equals(cmdList[i].Command, "pbhcall",
                    StringComparison.OrdinalIgnoreCase))
            {
                callIndex = CallToLabel(cmdList[i].Arguments[0], i, false);
                parentIndex = i;
                break;
            }
    }

    /// <summary>
    /// Returns the recorded upper limit for known control names, or the given angle when no limit
    /// applies. For the right aileron the down limit is negated.
    /// </summary>
    private double CheckUpperDeflectionLimit(string name, double angle)
    {
        var isLimited = false;
        double limit = 0;
        switch (name.ToLower())
        {
            case "elevator":
                isLimited = _deflectionLimits.TryGetValue("elevator_up_limit", out limit);
                break;
            case "left_ailer":
                isLimited = _deflectionLimits.TryGetValue("aileron_up_limit", out limit);
                break;
            case "right_ailer":
                isLimited = _deflectionLimits.TryGetValue("aileron_down_limit", out limit);
                limit *= -1;
                break;
            case "rudder":
                isLimited = _deflectionLimits.TryGetValue("rudder_limit", out limit);
                break;
            case "elevator_trim":
                isLimited = _deflectionLimits.TryGetValue("elevator_trim_limit", out limit);
                break;
            case "spoiler":
                isLimited = _deflectionLimits.TryGetValue("spoiler_limit", out limit);
                break;
        }

        if (!isLimited) return angle;

        return limit;
    }

    /// <summary>
    /// Returns the negated lower limit. With an elevator down limit of 15 the start angle becomes
    /// -15. The right aileron's up limit is negated twice, so an up limit of 20 gives 20. A spoiler
    /// always starts at 0.
    /// </summary>
    private double CheckLowerDeflectionLimit(string name, double angle)
    {
        var isLimited = false;
        double limit = 0;
        switch (name.ToLower())
        {
            case "elevator":
                isLimited = _deflectionLimits.TryGetValue("elevator_down_limit", out limit);
                break;
            case "left_ailer":
                isLimited = _deflectionLimits.TryGetValue("aileron_down_limit", out limit);
                break;
            case "right_ailer":
                isLimited = _deflectionLimits.TryGetValue("aileron_up_limit", out limit);
                limit *= -1;
                break;
            case "rudder":
                isLimited = _deflectionLimits.TryGetValue("rudder_limit", out limit);
                break;
            case "elevator_trim":
                isLimited = _deflectionLimits.TryGetValue("elevator_trim_limit", out limit);
                break;
            case "spoiler":
                limit = 0;
                isLimited = true;
                break;
        }

        if (!isLimited) return angle;

        return -limit;
    }

    /// <summary>
    /// Returns the first argument that is not the text "0", or null when all three are "0".
    /// </summary>
    private static string? GetAnimationVariable(string var1, string var2, string var3)
    {
        if (var1 != "0") return var1;

        if (var2 != "0") return var2;

        if (var3 != "0") return var3;

        return null;
    }

    /// <summary>
    /// Jumps to the label and records a return address only when the target is not the next
    /// command. This covers a missing label or a label placed right after the call, where no frame
    /// is pushed.
    /// </summary>
    private int CallToLabel(string label, int commandIndex, bool isTransform)
    {
        var tempcmdLine = commandIndex;
        commandIndex = JumpToLabel(label, commandIndex);
        if (commandIndex - tempcmdLine != 1)
        {
            _callStack.Push(tempcmdLine + 1);
            _isTransformStack.Push(isTransform);
        }

        return commandIndex;
    }

    /// <summary>
    /// Arguments 0 to 2 give the position and 3 to 5 the size. Arguments 6 to 13 are eight start
    /// indices, and each following group of eight is one node's children.
    /// </summary>
    private static CrashTree DecodeCrashOctTree(ScasmCommand sca)
    {
        CrashTree tree = new()
        {
            Position = new Vector3D(sca.Arguments[0].ToDouble(0, true),
                sca.Arguments[1].ToDouble(0, true),
                sca.Arguments[2].ToDouble(0, true)),
            Size = new Vector3D(sca.Arguments[3].ToDouble(0, true),
                sca.Arguments[4].ToDouble(0, true),
                sca.Arguments[5].ToDouble(0, true))
        };
        // read alle start nodes indexes
        var startNodes = new int[8];
        for (var c = 0; c < 8; c++) startNodes[c] = Convert.ToInt32(sca.Arguments[6 + c]);
        // generate all Nodes
        for (var i = 0; i < (sca.Arguments.Count - 14) / 8; i++)
        {
            // get current Node
            var curr = 0;
            // The node's own group is the highest j whose start index is at or below the node
            // index. With start indices 1, 3 and so on, node 2 belongs to group 0.
            for (var j = 7; j >= 0; j--)
                if (i >= startNodes[j])
                {
                    curr = j;
                    break;
                }

            // get Child Indexes
            var nodeArray = new int[8];
            for (var k = 0; k < 8; k++)
            {
                var dummy = Convert.ToInt32(sca.Arguments[14 + 8 * i + k]);
                if (dummy == 255) // goto bsp_empty
                    dummy = -2;
                else if (dummy == 254) // goto bsp_leaf
                    dummy = -1;
                else if (i == 0) // Jump to exact index
                    dummy += startNodes[k];
                else // Jump only using offset
                    dummy += startNodes[curr];
                // Node 0 resolves child k against start index k. Other nodes add their offsets to
                // their own group's start index.
                nodeArray[k] = dummy;
            }

            tree.AddNode(nodeArray);
        }

        tree.GenerateGeometry();
        return tree;
    }

    /// <summary>
    /// Argument 0 is the name and argument 1 the platform type number. The remaining arguments are
    /// x, y, z triples forming one polygon.
    /// </summary>
    private static AttachedPlatform DecodePlatform(ScasmCommand sca)
    {
        AttachedPlatform platform = new(true)
        {
            PlatformType = (PlatformType)Convert.ToInt32(sca.Arguments[1]),
            Name = sca.Arguments[0]
        };
        Polygon tri = new();
        // read in points
        for (var i = 2; i < sca.Arguments.Count; i += 3)
            tri.AddVertex(new Vertex(sca.Arguments[i].ToDouble(0, true),
                sca.Arguments[i + 1].ToDouble(0, true),
                sca.Arguments[i + 2].ToDouble(0, true)));
        // generate normals
        tri.SetNormal(AutoNormalOptions.auto, false);
        // populate TriangleList
        platform.TriangleList.AddRange(Triangulator.TriangulatePolygon(tri));
        return platform;
    }

    /// <summary>
    /// Returns the label's index. The main loop then steps past the label command. If the label
    /// sits directly before the jump, the pass is stopped to avoid an endless loop.
    /// </summary>
    private int JumpToLabel(string label, int commandIndex)
    {
        if (_labelDict.TryGetValue(label, out var lbl))
        {
            if (lbl + 1 != commandIndex) return lbl;
            _finishedObject = true;
            RaiseLogEvent(
                "Jump to label " + label +
                " would result in endless loop. Stopping reading of this object",
                EventLogLevel.Warning);
            return lbl;
        }

        RaiseLogEvent(
            "Label " + label + " does not exist in file, trying to continue at next command",
            EventLogLevel.Warning);
        // A missing label is logged and execution continues with the next command.
        return commandIndex + 1;
    }

    /// <summary>
    /// Clones each current material with the new bias and fetches the matching part, so parts
    /// shared with other nodes keep their own bias.
    /// </summary>
    private void SetZBias(double zBias)
    {
        if (_modelPartNoTex?.Material != null)
        {
            var noTexMaterial = _modelPartNoTex.Material.Clone();
            if (noTexMaterial != null)
            {
                noTexMaterial.ZBias = zBias;
                _modelPartNoTex = _obj.GetPart(_attachNodeStack.Peek(), noTexMaterial,
                    _activeRepresentation);
            }
        }

        if (_modelPartTex?.Material == null) return;

        var texMaterial = _modelPartTex.Material.Clone();
        if (texMaterial == null) return;

        texMaterial.ZBias = zBias;
        _modelPartTex = _obj.GetPart(_attachNodeStack.Peek(), texMaterial,
            _activeRepresentation);
    }

    /// <summary>
    /// Position comes from arguments 2 to 4. The colour comes from a hex triple in argument 8, or
    /// else from decimal arguments 9 to 11.
    /// </summary>
    private static AttachedLight Light2AttachedLight(ScasmCommand sca, string name)
    {
        AttachedLight att = new(LightType.Point, LightCategory.None)
        {
            Name = name,
            //Conversion: Lat/lon/alt => geo vectors
            Position = new Vector3D(sca.Arguments[2].ToDouble(0, true),
                sca.Arguments[3].ToDouble(0, true),
                sca.Arguments[4].ToDouble(0, true))
        };
        //Conversion: Light type => ignored (always regular)
        //Conversion: Strength ignored
        if (sca.Arguments[8].StartsWith("0x"))
        {
            // Characters 2 to 7 are read as three hex pairs, so "0xFF8000" gives 255, 128 and 0.
            var red = Convert.ToInt32(sca.Arguments[8].Substring(2, 2), 16);
            var gre = Convert.ToInt32(sca.Arguments[8].Substring(4, 2), 16);
            var blu = Convert.ToInt32(sca.Arguments[8].Substring(6, 2), 16);
            att.Color.R = red;
            att.Color.G = gre;
            att.Color.B = blu;
        }
        else
        {
            att.Color.R = Convert.ToInt32(sca.Arguments[9]);
            att.Color.G = Convert.ToInt32(sca.Arguments[10]);
            att.Color.B = Convert.ToInt32(sca.Arguments[11]);
        }

        return att;
    }

    /// <summary>
    /// Reads vertex index triples after the first argument, adding the base offset unless that
    /// argument is "q". A triangle with any missing vertex is dropped.
    /// </summary>
    private List<Triangle> DrawTriList2TriList(ScasmCommand sca)
    {
        List<Triangle> triList = [];
        var s = sca.Arguments[0];
        var offset = 0;
        if (s != "q")
            offset = Convert.ToInt32(s);
        for (var i = 0; i < sca.Arguments.Count - 1; i += 3)
        {
            Triangle tri = new();
            var missingVertex = false;
            for (var j = 0; j < 3; j++)
            {
                var pos = Convert.ToInt32(sca.Arguments[i + j + 1]) + offset;
                if (_vertexList.TryGetValue(pos, out var v))
                    tri.Vertices[j] = v.Clone();
                else
                    missingVertex = true;
            }

            if (!missingVertex) triList.Add(tri);
        }

        return triList;
    }

    /// <summary>
    /// bitmap takes the texture name from argument 0. loadbitmap takes it from argument 6,
    /// lower-cased, and adds an emissive map when argument 1 contains 'L'.
    /// </summary>
    private ModelPart Bitmap2ModelPart(ScasmCommand sca, ObjectModel obj)
    {
        Material material = new();
        if (string.Equals(sca.Command, "bitmap", StringComparison.OrdinalIgnoreCase))
        {
            material.DiffuseTexture = sca.Arguments[0].Trim('"');
        }
        else
        {
            material.DiffuseTexture = sca.Arguments[6].ToLower().Trim('"');
            if (sca.Arguments[1].Contains('L'))
            {
                // The emissive map name inserts "_lm" before the extension, so "wing.bmp" becomes
                // "wing_lm.bmp".
                var lmTexture = Path.GetFileNameWithoutExtension(material.DiffuseTexture) + "_lm" +
                                Path.GetExtension(material.DiffuseTexture);
                material.EmissiveTexture = lmTexture;
            }
        }

        material.DiffuseColor = new Color(1, 1, 1);
        material.AmbientColor = new Color(0.392156, 0.392156, 0.392156);
        material.SpecularColor = new Color(0, 0, 0);
        material.EmissiveColor = new Color(0, 0, 0);

        return obj.GetPart(_attachNodeStack.Peek(), material, _activeRepresentation);
    }

    /// <summary>
    /// A texture index of -1 means no texture. A material index of -1 means no colours. Each
    /// missing index is logged, and a blank material is used when neither resolves.
    /// </summary>
    private ModelPart SetMaterial2ModelPart(ScasmCommand sca, int defaultLod)
    {
        var materialIndex = Convert.ToInt32(sca.Arguments[0]);
        var textureIndex = Convert.ToInt32(sca.Arguments[1]);
        if (textureIndex != -1)
        {
            if (_textureList.TryGetValue(textureIndex, out var materialTexture))
            {
                //Clone original texture (since it would otherwise be modified through material change command)
                var newMaterial = materialTexture.Clone();
                // The material entry's colours and specular power replace the clone's, so the
                // texture keeps its maps but takes the material's colours.
                if (materialIndex != -1 && _materialList.TryGetValue(materialIndex, out var matMaterial))
                {
                    newMaterial.DiffuseColor = matMaterial.DiffuseColor;
                    newMaterial.AmbientColor = matMaterial.AmbientColor;
                    newMaterial.SpecularColor = matMaterial.SpecularColor;
                    newMaterial.EmissiveColor = matMaterial.EmissiveColor;
                    newMaterial.SpecularPower = matMaterial.SpecularPower;
                }

                return ObjectModel.GetPart(_attachNodeStack.Peek(), newMaterial, defaultLod,
                    _activeRepresentation);
            }

            RaiseLogEvent($"Texture index {textureIndex} not in material list",
                EventLogLevel.Warning);
        }

        if (materialIndex != -1)
        {
            if (_materialList.TryGetValue(materialIndex, out var matMaterial))
                return ObjectModel.GetPart(_attachNodeStack.Peek(), matMaterial, defaultLod,
                    _activeRepresentation);
            RaiseLogEvent($"Material index {materialIndex} not in material list",
                EventLogLevel.Warning);
        }

        return ObjectModel.GetPart(_attachNodeStack.Peek(), new Material(), defaultLod,
            _activeRepresentation);
    }

    /// <summary>
    /// Parses with the invariant culture and allows thousands separators. Any failure returns the
    /// default.
    /// </summary>
    private static double Argument2Double(string arg, double defaultValue)
    {
        return !double.TryParse(arg, NumberStyles.Float | NumberStyles.AllowThousands, NumberFormatInfo.InvariantInfo, out var value) ? defaultValue : value;
    }

    /// <summary>
    /// Reads "deg:min:sec" with an optional hemisphere letter. S and W make the value negative, so
    /// "W122:15:36" gives -(122 + 15/60 + 36/3600) = -122.26.
    /// </summary>
    private static double Coordinate2Double(string coordinate)
    {
        double multiplier = 1;
        //assume arg is lat or lon
        if (coordinate.StartsWith('S') | coordinate.StartsWith('W'))
            multiplier = -1;
        coordinate = coordinate.TrimStart('N', 'S', 'E', 'W');
        var split = coordinate.Split(':');
        double output = 0;
        for (var i = 0; i < split.Length; i++)
            output += split[i].ToDouble(0, true) / Math.Pow(60, i);

        return multiplier * output;
    }

    /// <summary>
    /// Parses plain hex digits without a prefix, so "68" gives 104. Unparsable text returns the
    /// default.
    /// </summary>
    private static int HexArgument2Int(string arg, int defaultValue)
    {
        return !int.TryParse(arg, NumberStyles.AllowHexSpecifier, null, out var value) ? defaultValue : value;
    }

    private static int Argument2Int(string arg, int defaultValue)
    {
        return !int.TryParse(arg, out var value) ? defaultValue : value;
    }

    /// <summary>
    /// Parses a double with the current culture and clamps it to the int range before rounding.
    /// </summary>
    private static int DoubleArgument2Int(string arg, int defaultValue)
    {
        if (double.TryParse(arg, out var value))
        {
            var output = value > int.MaxValue
                ? int.MaxValue
                : value < int.MinValue
                    ? int.MinValue
                    : Convert.ToInt32(value);
            return output;
        }

        return defaultValue;
    }

    /// <summary>
    /// Builds one polygon from vertex indices and triangulates it. Argument 0 is either the first
    /// number of a manual normal or a flag word whose letters choose the normal and texture
    /// options.
    /// </summary>
    private List<Triangle> Polygon2TriList(ScasmCommand sca, bool textureMapping, bool shading, bool vecPoly)
    {
        //Generate polygon from points
        var offset = 1;
        Vector3D normal = new(Vector3D.VectorType.Normal);
        var normalOption = AutoNormalOptions.manual_noarg;
        var textureOption = AutoTextureOptions.none;
        if (!double.TryParse(sca.Arguments[0], out _))
        {
            // Later checks override earlier ones. For example, "ai" sets auto and then autoinner,
            // and 'L' wins over 't' and 'b'.
            if (sca.Arguments[0].Contains('a')) normalOption = AutoNormalOptions.auto;

            if (sca.Arguments[0].Contains("ai")) normalOption = AutoNormalOptions.autoinner;

            if (sca.Arguments[0].Contains("au")) normalOption = AutoNormalOptions.autoup;

            if (sca.Arguments[0].Contains("ad")) normalOption = AutoNormalOptions.autodown;

            if (sca.Arguments[0].Contains('m')) normalOption = AutoNormalOptions.manual;

            if (sca.Arguments[0].Contains('b')) textureOption = AutoTextureOptions.fit;

            if (sca.Arguments[0].Contains('t')) textureOption = AutoTextureOptions.fit_ratio;

            if (sca.Arguments[0].Contains('L')) textureOption = AutoTextureOptions.fit_limited;
        }

        // Automatic texture mapping replaces per-vertex texture coordinates, so each vertex then
        // takes a single argument.
        if (textureOption != AutoTextureOptions.none) textureMapping = false;

        if (textureMapping)
            offset = 3;
        int startOfPoints;
        // A numeric first argument means the normal is in arguments 0 to 2 and points start at 4.
        // A manual normal or limited fit puts points at 5, or at 7 for vector polygons. Any other
        // flag word puts points at 1.
        if (normalOption == AutoNormalOptions.manual_noarg)
            startOfPoints = 4;
        else if ((normalOption == AutoNormalOptions.manual) ||
                 (textureOption == AutoTextureOptions.fit_limited))
            startOfPoints = vecPoly ? 7 : 5;
        else
            startOfPoints = 1;


        var numberOfVertices = (sca.Arguments.Count - startOfPoints) / offset;
        Polygon ring = new();
        for (var i = 0; i < numberOfVertices; i++)
        {
            var vertexIndex = Convert.ToInt32(sca.Arguments[startOfPoints + i * offset]);
            if (_vertexList.TryGetValue(vertexIndex, out var vertex))
            {
                var v1 = vertex.Clone();
                if (textureMapping)
                {
                    //Fix for texture coordinates smaller than -128 that are not corrected by FS
                    for (var j = 1; j < 3; j++)
                    {
                        int texVal = Convert.ToInt32(
                            Converter.ToDouble(sca.Arguments[startOfPoints + i * offset + j], 0, true));
                        // Values above 32768 are folded negative and written back into the
                        // arguments. A repeated pass then reads the corrected value, so 65408
                        // becomes -128 and maps to -128/255, about -0.502.
                        if (texVal > 32768) texVal -= 65536;

                        sca.Arguments[startOfPoints + i * offset + j] = texVal.ToString();
                    }

                    v1.TexCoor.X =
                        Converter.ToDouble(sca.Arguments[startOfPoints + i * offset + 1], 0, true) / 255.0;
                    v1.TexCoor.Y =
                        Converter.ToDouble(sca.Arguments[startOfPoints + i * offset + 2], 0, true) / 255.0;
                }

                ring.AddVertex(v1);
            }
            else
            {
                RaiseLogEvent("Vertex index not in VertexList, skipping this vertex",
                    EventLogLevel.Warning);
            }
        }

        if (textureOption != AutoTextureOptions.none)
            if (textureOption == AutoTextureOptions.fit_limited)
                ring.AutoTextureMapping(
                    Converter.ToDouble(sca.Arguments[1], 0, true) / 255.0,
                    Converter.ToDouble(sca.Arguments[3], 0, true) / 255.0,
                    Converter.ToDouble(sca.Arguments[4], 0, true) / 255.0,
                    Converter.ToDouble(sca.Arguments[2], 0, true) / 255.0);
            else
                ring.AutoTextureMapping(0, 1, 0, 1);

        if (normalOption == AutoNormalOptions.manual_noarg)
        {
            normal.X = Converter.ToDouble(sca.Arguments[0], 0, true);
            normal.Y = Converter.ToDouble(sca.Arguments[1], 0, true);
            normal.Z = Converter.ToDouble(sca.Arguments[2], 0, true);
            ring.SetNormalAndPerformScasmChecks(normal, shading);
        }
        else if (normalOption == AutoNormalOptions.manual)
        {
            if (vecPoly)
            {
                normal.X = Converter.ToDouble(sca.Arguments[4], 0, true);
                normal.Y = Converter.ToDouble(sca.Arguments[5], 0, true);
                normal.Z = Converter.ToDouble(sca.Arguments[6], 0, true);
            }
            else
            {
                normal.X = Converter.ToDouble(sca.Arguments[1], 0, true);
                normal.Y = Converter.ToDouble(sca.Arguments[2], 0, true);
                normal.Z = Converter.ToDouble(sca.Arguments[3], 0, true);
            }

            ring.SetNormalAndPerformScasmChecks(normal, shading);
        }
        else
        {
            ring.SetNormal(normalOption, shading);
        }

        // A failed triangulation is only logged, and the triangles produced so far are still
        // returned.
        var triList = Triangulator.TriangulatePolygon(ring, out var triangulationWorked);
        if (!triangulationWorked)
            RaiseLogEvent("The triangulation failed, some polygons might be missing!",
                EventLogLevel.Warning);
        return triList;
    }

    private static Color RgbColor2Color(ScasmCommand sca)
    {
        Color col = new(
            Converter.ToDouble(sca.Arguments[1], 0, true) / 255.0,
            Converter.ToDouble(sca.Arguments[2], 0, true) / 255.0,
            Converter.ToDouble(sca.Arguments[3], 0, true) / 255.0);
        return col;
    }

    /// <summary>
    /// Looks up a fixed colour by hex index, with unknown indices giving black. The second
    /// argument, also read as hex, may halve alpha or, for emissive colours of low indices, turn
    /// the colour black.
    /// </summary>
    private static Color SurfaceColor2Color(string colorCode, string type, bool emissive = false)
    {
        var col = HexArgument2Int(colorCode, 0);
        var rep = HexArgument2Int(type, 0);
        Color outCol = col switch
        {
            0 => new Color(0.0, 0.0, 0.0),
            1 => new Color(0.25, 0.25, 0.25),
            2 => new Color(0.5, 0.5, 0.5),
            3 => new Color(0.75, 0.75, 0.75),
            4 => new Color(1.0, 1.0, 1.0),
            5 => new Color(1.0, 0.25, 0.25),
            6 => new Color(0.25, 1.0, 0.25),
            7 => new Color(0.25, 0.25, 1.0),
            8 => new Color(1.0, 0.5, 0.0),
            9 => new Color(1.0, 1.0, 0.0),
            10 => new Color(0.5, 0.625, 0.25),
            11 => new Color(0.875, 0.75, 0.5),
            12 => new Color(0.75, 0.3, 0.2),
            13 => new Color(0.5, 0.6, 0.25),
            14 => new Color(0.0, 0.375, 0.5),
            15 => new Color(1.0, 0.0, 0.0),
            16 => new Color(0.25, 1.0, 0.25),
            17 => new Color(0.0, 0.0, 0.75),
            18 => new Color(0.5, 0.5, 1.0),
            19 => new Color(1.0, 0.5, 0.0),
            20 => new Color(1.0, 1.0, 0.0),
            21 => new Color(1.0, 1.0, 1.0),
            22 => new Color(0.75, 0.75, 0.75),
            _ => new Color(0.0, 0.0, 0.0)
        };

        if (rep == 104)
        {
            outCol.a = 0.5;
        }
        else if (rep == 240 && col < 15 && emissive)
        {
            outCol = new Color(0, 0, 0);
        }

        return outCol;
    }

    /// <summary>
    /// Stores one vertex at the given index, replacing any earlier vertex there.
    /// </summary>
    private void Point2VertexList(ScasmCommand sca)
    {
        var index = Convert.ToInt32(sca.Arguments[0]);
        Vertex v = new(Converter.ToDouble(sca.Arguments[1], 0, true),
            Converter.ToDouble(sca.Arguments[2], 0, true), Converter.ToDouble(sca.Arguments[3], 0, true));
        _vertexList[index] = v;
    }

    /// <summary>
    /// Stores consecutive x, y, z triples from the given index upward.
    /// </summary>
    private void Points2VertexList(ScasmCommand sca)
    {
        var index = Convert.ToInt32(sca.Arguments[0]);
        for (var i = 1; i < sca.Arguments.Count - 1; i += 3)
        {
            Vertex v = new(Converter.ToDouble(sca.Arguments[i], 0, true),
                Converter.ToDouble(sca.Arguments[i + 1], 0, true),
                Converter.ToDouble(sca.Arguments[i + 2], 0, true));
            _vertexList[index] = v;
            index++;
        }
    }

    private void VecPoints2VertexList(ScasmCommand sca)
    {
        int index;
        // With "a" or a plane code, each normal points from the origin to the vertex. The plane
        // code zeroes one component before normalising, so (3, 4, 5) with "xy" gives (0.6, 0.8,
        // 0).
        if (sca.Arguments[0] == "a" || sca.Arguments[0] == "xy" || sca.Arguments[0] == "yz" ||
            sca.Arguments[0] == "xz")
        {
            index = Convert.ToInt32(sca.Arguments[1]);
            for (var i = 2; i < sca.Arguments.Count - 2; i += 3)
            {
                Vertex v = new(Converter.ToDouble(sca.Arguments[i], 0, true),
                    Converter.ToDouble(sca.Arguments[i + 1], 0, true),
                    Converter.ToDouble(sca.Arguments[i + 2], 0, true));
                v.Normal = v.Coor.Clone();
                if (sca.Arguments[0] == "xy")
                    v.Normal.Z = 0;
                else if (sca.Arguments[0] == "xz")
                    v.Normal.Y = 0;
                else if (sca.Arguments[0] == "yz")
                    v.Normal.X = 0;
                v.Normal = v.Normal.Normalize();
                _vertexList[index] = v;
                index++;
            }
        }
        else if (sca.Arguments[0] == "m")
        {
            // Six values per vertex. The normal components are divided by 32768, so 16384 gives
            // 0.5.
            index = Convert.ToInt32(sca.Arguments[1]);
            for (var i = 2; i < sca.Arguments.Count - 2; i += 6)
            {
                Vertex v = new(Converter.ToDouble(sca.Arguments[i], 0, true),
                    Converter.ToDouble(sca.Arguments[i + 1], 0, true),
                    Converter.ToDouble(sca.Arguments[i + 2], 0, true))
                {
                    Normal =
                    {
                        X = Converter.ToDouble(sca.Arguments[i + 3], 0, true) / 32768.0,
                        Y = Converter.ToDouble(sca.Arguments[i + 4], 0, true) / 32768.0,
                        Z = Converter.ToDouble(sca.Arguments[i + 5], 0, true) / 32768.0
                    }
                };
                _vertexList[index] = v;
                index++;
            }
        }
        else if (sca.Arguments[0] == "p")
        {
            // Five values per vertex. The normal starts along x and is rotated by argument i+4
            // about x and argument i+3 about z.
            index = Convert.ToInt32(sca.Arguments[1]);
            for (var i = 2; i < sca.Arguments.Count - 2; i += 5)
            {
                Vertex v = new(Converter.ToDouble(sca.Arguments[i], 0, true),
                    Converter.ToDouble(sca.Arguments[i + 1], 0, true),
                    Converter.ToDouble(sca.Arguments[i + 2], 0, true))
                {
                    Normal =
                    {
                        X = 1,
                        Y = 0,
                        Z = 0
                    }
                };
                Transformation trans = new();
                trans.SetRotation(Converter.ToDouble(sca.Arguments[i + 4], 0, true), 0,
                    Converter.ToDouble(sca.Arguments[i + 3], 0, true), AxisRotationOrder.XYZ_Intrinsic);
                v.Normal = trans.Apply(v.Normal);
                _vertexList[index] = v;
                index++;
            }
        }
        else
        {
            // The first argument is the start index itself. Each vertex then has six values,
            // including a normal scaled by 32768.
            index = Convert.ToInt32(sca.Arguments[0]);
            for (var i = 1; i < sca.Arguments.Count - 1; i += 6)
            {
                Vertex v = new(Converter.ToDouble(sca.Arguments[i], 0, true),
                    Converter.ToDouble(sca.Arguments[i + 1], 0, true),
                    Converter.ToDouble(sca.Arguments[i + 2], 0, true))
                {
                    Normal =
                    {
                        X = Converter.ToDouble(sca.Arguments[i + 3], 0, true) / 32768.0,
                        Y = Converter.ToDouble(sca.Arguments[i + 4], 0, true) / 32768.0,
                        Z = Converter.ToDouble(sca.Arguments[i + 5], 0, true) / 32768.0
                    }
                };
                _vertexList[index] = v;
                index++;
            }
        }
    }

    /// <summary>
    /// Eight values per vertex: position, a normal or a "p" marker with pitch and heading, and two
    /// texture coordinates.
    /// </summary>
    private void VertexList2VertexList(ScasmCommand sca)
    {
        var index = Convert.ToInt32(sca.Arguments[0]);
        for (var i = 1; i < sca.Arguments.Count - 1; i += 8)
        {
            Vertex v = new(Converter.ToDouble(sca.Arguments[i], 0, true),
                Converter.ToDouble(sca.Arguments[i + 1], 0, true),
                Converter.ToDouble(sca.Arguments[i + 2], 0, true));
            if (sca.Arguments[i + 3] == "p")
            {
                var pitch = Converter.ToDouble(sca.Arguments[i + 4], 0, true);
                var heading = Converter.ToDouble(sca.Arguments[i + 5], 0, true);
                Transformation trans = new();
                // The normal starts along x and is rotated by minus the pitch and by 90 minus the
                // heading, so heading 90 with pitch 0 leaves it along x.
                trans.SetRotation(-pitch, 0, 90 - heading,
                    AxisRotationOrder.XYZ_Intrinsic);
                Vector3D origNormal = new(1, 0, 0);
                origNormal = trans.Apply(origNormal);
                v.Normal = origNormal;
            }
            else
            {
                v.Normal.X = Converter.ToDouble(sca.Arguments[i + 3], 0, true);
                v.Normal.Y = Converter.ToDouble(sca.Arguments[i + 4], 0, true);
                v.Normal.Z = Converter.ToDouble(sca.Arguments[i + 5], 0, true);
            }

            v.TexCoor.X = Converter.ToDouble(sca.Arguments[i + 6], 0, true);
            v.TexCoor.Y = Converter.ToDouble(sca.Arguments[i + 7], 0, true);
            _vertexList[index] = v;
            index++;
        }
    }

    /// <summary>
    /// Each entry uses seventeen values after the start index: four each for ambient, diffuse,
    /// specular and emissive, then specular power. Entries get consecutive indices.
    /// </summary>
    private void MaterialList2MaterialList(ScasmCommand sca)
    {
        var index = Convert.ToInt32(sca.Arguments[0]);
        for (var i = 0; i < sca.Arguments.Count - 1; i += 17)
        {
            Color ambient = new(
                Converter.ToDouble(sca.Arguments[i + 1], 0, true), Converter.ToDouble(sca.Arguments[i + 2], 0, true),
                Converter.ToDouble(sca.Arguments[i + 3], 0, true), Converter.ToDouble(sca.Arguments[i + 4], 0, true));
            Color diffuse = new(
                Converter.ToDouble(sca.Arguments[i + 5], 0, true), Converter.ToDouble(sca.Arguments[i + 6], 0, true),
                Converter.ToDouble(sca.Arguments[i + 7], 0, true), Converter.ToDouble(sca.Arguments[i + 8], 0, true));
            Color specular = new(
                Converter.ToDouble(sca.Arguments[i + 9], 0, true),
                Converter.ToDouble(sca.Arguments[i + 10], 0, true),
                Converter.ToDouble(sca.Arguments[i + 11], 0, true),
                Converter.ToDouble(sca.Arguments[i + 12], 0, true));
            Color emissive = new(
                Converter.ToDouble(sca.Arguments[i + 13], 0, true),
                Converter.ToDouble(sca.Arguments[i + 14], 0, true),
                Converter.ToDouble(sca.Arguments[i + 15], 0, true),
                Converter.ToDouble(sca.Arguments[i + 16], 0, true));
            Material mat = new(ambient, diffuse, specular, emissive)
            {
                SpecularPower = Converter.ToDouble(sca.Arguments[i + 17], 0,
                    true)
            };
            _materialList[index] = mat;
            index++;
        }
    }

    /// <summary>
    /// Eight arguments per entry, with the file name last. A first value above 255 marks an add-on
    /// map for the previous material. Any other value starts a new material at the current index.
    /// </summary>
    private void TextureList2TextureList(ScasmCommand sca)
    {
        var index = Convert.ToInt32(sca.Arguments[0]);
        Material? material = null;
        for (var i = 0; i < (sca.Arguments.Count - 1) / 8; i++)
        {
            var refFrameMult = Convert.ToInt32(sca.Arguments[8 * i + 1]);
            if (material != null && refFrameMult > 255)
            {
                // Add-on entries still use up an index, so the next new material is stored one
                // slot further on.
                if (refFrameMult == 256)
                {
                    material.EmissiveTexture = sca.Arguments[8 * i + 8];
                    material.EmissiveMode = EmissiveMode.AdditiveNightOnly;
                }
                else if (refFrameMult == 512)
                {
                    material.SpecularTexture = sca.Arguments[8 * i + 8];
                    material.UseGlobalEnvironmentMap = true;
                    // An environment map that is the same file as the diffuse texture is blended
                    // by inverse diffuse alpha. Otherwise it is blended by specular alpha.
                    if (material.SpecularTexture == material.DiffuseTexture)
                        material.BlendEnvironmentByInverseDiffuseAlpha = true;
                    else
                        material.BlendEnvironmentBySpecularAlpha = true;
                }
                else if (refFrameMult == 768 || refFrameMult == 1024)
                {
                    material.EmissiveTexture = sca.Arguments[8 * i + 8];
                    material.EmissiveMode = EmissiveMode.Blend;
                }
                else if (refFrameMult == 1280)
                {
                    material.DetailTexture = sca.Arguments[8 * i + 8];
                }
            }
            else
            {
                material = new Material
                {
                    DiffuseTexture = sca.Arguments[8 * i + 8],
                    DiffuseColor = new Color(1, 1, 1),
                    AmbientColor = new Color(0.392156, 0.392156, 0.392156),
                    SpecularColor = new Color(0, 0, 0),
                    EmissiveColor = new Color(0, 0, 0)
                };
                _textureList[index] = material;
            }

            index++;
        }
    }

    /// <summary>
    /// Compares the lower-cased extension with the same seven extensions listed in the constructor.
    /// </summary>
    public override bool CanRead(string filename)
    {
        return
            Path.GetExtension(filename.ToLower()) == ".api" ||
            Path.GetExtension(filename.ToLower()) == ".scm" ||
            Path.GetExtension(filename.ToLower()) == ".sca" ||
            Path.GetExtension(filename.ToLower()) == ".txt" ||
            Path.GetExtension(filename.ToLower()) == ".scd" ||
            Path.GetExtension(filename.ToLower()) == ".scc" ||
            Path.GetExtension(filename.ToLower()) == ".sbm";
    }

    /// <summary>
    /// Drops the per-read collections and resets scale, bias, parts and the interpolate override
    /// after a read.
    /// </summary>
    internal override void CleanUp()
    {
        _callStack = null;
        _isTransformStack = null;
        _vertexList = null;
        _materialList = null;
        _textureList = null;
        _attachNodeStack = null;
        _conditionValueDict = null;
        _offsetNameDict = null;
        _offsetLengthDict = null;

        _scale = 1;
        _defaultScale = 1;
        _zBias = 0;
        _modelPartTex = null;
        _modelPartNoTex = null;
        _obj = null;
        _variableOverwrite = new KeyValuePair<string, string>();
        _animMapping = null;
        _labelDict = null;
    }

    #endregion
}
