/*
 * Converts a line-based scenery command script into a Scenery of object models and placements.
 * Reading joins physical lines into ScasmCommand objects and inlines include files;
 * ProcessCommandList then decodes embedded byte-data commands back into commands, collects
 * condition variables for a settings dialog, splits the list into sub-objects at enda or endobj,
 * and builds one ObjectModel per sub-object, optionally one per size band plus an interior pass.
 * Generate3DModel interprets a command list with a program counter, a label table from
 * ProcessLabels, a call stack and a stack of scene-graph attach nodes, turning entries of the
 * vertex table into triangles in the current textured or untextured part. Most state lives in
 * fields that each pass resets at its start, so the label table and the condition and offset
 * dictionaries must be filled before Generate3DModel runs, and _scale is applied to the finished
 * model only at the end of a pass.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using EvviRex.FSUtils;
using EvviRex.Geometry;
using EvviRex.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Utils;

namespace EvviRex.Object.Reader
{
    public class ScasmReader : ObjectReader
    {
        /// <summary>
        /// Return positions pushed by CallToLabel and popped by the return command. It is always
        /// pushed and popped together with _isTransformStack, so both stacks stay the same depth.
        /// </summary>
        private Stack<int> _callStack;
        /// <summary>
        /// One flag per call-stack entry telling whether the call also pushed an attach node
        /// (rotatedcall, transformcall, rotatetoaircraft), so that return pops that node again.
        /// </summary>
        private Stack<bool> _isTransformStack;
        /// <summary>
        /// Vertex table keyed by the script's vertex index. Definition commands overwrite entries
        /// with the same index, and polygon and triangle commands read clones so later edits do not
        /// change emitted geometry.
        /// </summary>
        private Dictionary<int, Vertex> _vertexList;
        /// <summary>
        /// Materials from materiallist keyed by running index; setmaterial combines these colours
        /// with an entry of _textureList.
        /// </summary>
        private Dictionary<int, Material> _materialList;
        /// <summary>
        /// Textured materials from texturelist keyed by running index. Overlay, reflection,
        /// light-map and detail entries modify the preceding base entry instead of getting their
        /// own key.
        /// </summary>
        private Dictionary<int, Material> _textureList;
        /// <summary>
        /// Scene-graph nodes that new geometry, lights and child nodes attach to; the top is the
        /// current parent. Generate3DModel pushes the model root first and PopAttachNode never
        /// removes it.
        /// </summary>
        private Stack<SceneGraphNode> _attachNodeStack;

        /// <summary>
        /// Value per condition variable (hex offset text with leading 0 and x characters stripped)
        /// used when conditions are evaluated instead of turned into visibility groups.
        /// FillConditionValueDict seeds every variable with 0 before the dialog sees the
        /// dictionary.
        /// </summary>
        private Dictionary<string, int> _conditionValueDict;
        /// <summary>
        /// Human-readable ranges per variable, such as "0 &lt; var &lt; 100" or "var &amp; 4",
        /// collected only for display in the condition dialog.
        /// </summary>
        private Dictionary<string, List<string>> _conditionRangesListDict;
        /// <summary>
        /// Names declared by vardict commands keyed by their offset argument; these take priority
        /// over the global variable table when naming conditions and animations.
        /// </summary>
        private Dictionary<string, string> _offsetNameDict;
        /// <summary>
        /// Byte length declared by vardict for the same keys; a length of 4 lets a condition on an
        /// offset two above the declared one reuse its name.
        /// </summary>
        private Dictionary<string, int> _offsetLengthDict;

        /// <summary>
        /// Factor from file units to the model's output units, built up by refpoint, libobj and the
        /// setscale commands and applied once when a pass ends. Line extrusion radii are divided by
        /// it so they come out at the configured size after scaling.
        /// </summary>
        private double _scale;
        /// <summary>
        /// Product of all scale hints found in comment lines while reading; ReadFormat resets it to
        /// 1 before reading and ProcessCommandList applies it to each finished sub-object when the
        /// setting asks for it.
        /// </summary>
        private double _defaultScale;
        /// <summary>
        /// Depth bias of the current layer; once non-zero, every new colour or material command
        /// re-applies it through SetZBias so the new part carries it too.
        /// </summary>
        private double _zBias;
        /// <summary>
        /// Highest source line number in the command list, set in ProcessCommandList and used to
        /// report progress as a fraction.
        /// </summary>
        private int _maxLineNumber;
        /// <summary>
        /// Source line at which progress was last reported; the interpreter reports again only
        /// after roughly a twentieth of the file has passed.
        /// </summary>
        private int _lastProgressLineNumber;

        /// <summary>
        /// Model being built by the current pass. Generate3DModel replaces it at its start and
        /// GenerateLods overwrites it with the combined LOD model, so it is only valid within one
        /// of these calls.
        /// </summary>
        private ObjectModel _obj;
        /// <summary>
        /// Scenery returned to the caller; refpoint adds placements to it and empty objects remove
        /// theirs from it again.
        /// </summary>
        private Scenery _scen;
        /// <summary>
        /// Part receiving textured geometry. It is set by setmaterial, bitmap, loadbitmap and
        /// drawtrilist, and re-fetched whenever the attach node or z-bias changes.
        /// </summary>
        private ModelPart _modelPartTex;
        /// <summary>
        /// Part receiving untextured geometry, set by the colour commands; polygon commands fall
        /// back between the two parts when one is null.
        /// </summary>
        private ModelPart _modelPartNoTex;

        /// <summary>
        /// Stops the interpreter loop; set by enda, by return with an empty call stack, by reaching
        /// the end of the list, and by JumpToLabel when a jump would loop forever.
        /// </summary>
        private bool _finishedObject;

        /// <summary>
        /// Substitution set by interpolate: the key is the variable that transformcall looks up and
        /// the value is the variable to use instead. varbase with a value below -1 clears it back
        /// to the default pair.
        /// </summary>
        private KeyValuePair<string, string> _variableOverwrite;
        /// <summary>
        /// Maps source animation and variable names to target names; read from the animation
        /// mapping ini in ProcessCommandList and used both for condition names and for the final
        /// renaming of animations.
        /// </summary>
        private Dictionary<string, string> _animMapping;
        /// <summary>
        /// Animation names whose key order must be reversed after reading, from a separate section
        /// of the same ini file.
        /// </summary>
        private List<string> _animReversed;
        /// <summary>
        /// Replacement rotation axes for named animations, stored as comma-separated x,y,z text.
        /// </summary>
        private Dictionary<string, string> _animAxisChange;
        /// <summary>
        /// Label name to index in the current sub-object's command list, rebuilt by ProcessLabels
        /// for every sub-object.
        /// </summary>
        private Dictionary<string, int> _labelDict;
        /// <summary>
        /// Angle limits from deflectionlimit commands keyed by limit name; the first value per name
        /// wins and the table is reset at the start of every pass.
        /// </summary>
        private Dictionary<string, double> _deflectionLimits;

        #region override

        /// <summary>
        /// Entry point for a file: scales and bias are reset, the file is read with includes,
        /// placeholders %6 to %9 are replaced either with dialog values or with zeros, and the list
        /// is processed with sub-object splitting. User variables are replaced before processing so
        /// that condition collection and coordinate checks see the final argument text.
        /// </summary>
        internal override Scenery ReadFormat(string filename, List<string> liveries = null)
        {
            _scale = 1;
            _defaultScale = 1;
            _zBias = 0;
            // _defaultScale must already be 1 here, because ReadScasmFile multiplies every scale
            // hint from comment lines into it while reading.
            var commandList = ReadScasmFile(filename);

            if (ContainsUserVariables(commandList))
            {
                if (ObjectReaderSettings.Default.ReplaceUserVariables)
                {
                    var userVariableDialog = new ScasmUserVariables();
                    // When the dialog is cancelled the placeholders stay in the arguments
                    // unchanged and later parsing sees the raw %n text.
                    if (userVariableDialog.ShowDialog() == DialogResult.OK)
                    {
                        commandList = ReplaceUserVariables(commandList, userVariableDialog.UserVariables);
                    }
                }
                else
                {
                    // Each placeholder becomes "0", although uvar commands inside the file can
                    // still override these defaults in ReplaceUserVariables.
                    commandList = ReplaceUserVariables(commandList, new[] { "0", "0", "0", "0" });
                }
            }
           
            _scen = ProcessCommandList(commandList, true);
            return _scen;
        }

        /// <summary>
        /// Builds one model per size band and combines them under a single y-up root as LODs.
        /// lodList comes sorted from GetLodValues; a band twice the largest value is appended, each
        /// band is interpreted at the midpoint of itself and the previous band, and the model
        /// radius turns the band value into a LOD number. Example: values 100 and 200 give bands
        /// 100, 200, 400 interpreted at screen sizes 50, 150 and 300.
        /// </summary>
        private ObjectModel GenerateLods(List<ScasmCommand> cmdList, List<double> lodList)
        {
            // The extra band renders the object at screen sizes above every threshold in the file,
            // so the largest variant gets its own LOD.
            lodList.Add(lodList[lodList.Count - 1]*2);
            Dictionary<double, ObjectModel> objs = new Dictionary<double, ObjectModel>();

            for (int i = 0; i < lodList.Count; i++)
            {
                double lodmean;
                if (i == 0)
                {
                    // The first band starts at zero, so its midpoint is half of its value.
                    lodmean = lodList[i] / 2;
                }
                else
                {
                    lodmean = (lodList[i] + lodList[i - 1]) / 2;
                }
               
                // The band value becomes the dictionary key; Generate3DModel returns null for a
                // band that produced no geometry, which is handled below as an empty LOD.
                objs.Add(lodList[i], Generate3DModel(cmdList, lodmean));
            }

            // The LOD size basis is 2.5 times the largest radius over all non-null bands, so every
            // band is numbered on the same scale.
            var maxSize = 0.0;
            foreach (var obj in objs.Values)
            {
                if (obj != null && maxSize < 2.5*obj.GetRadius())
                {
                    maxSize = 2.5*obj.GetRadius();
                }
            }
           
            _obj = new ObjectModel(UpAxis.yUp, -999);
            foreach (KeyValuePair<double, ObjectModel> kvp in objs)
            {
                // Example: radius 4 gives maxSize 10, and band 100 gives LOD 1000; the result is
                // never below 1, even when every band was empty and maxSize stayed 0.
                int lod = Math.Max(1, Convert.ToInt32(Math.Round(maxSize * kvp.Key)));
                if (kvp.Value != null && kvp.Value.ModelPartList.Count > 0)
                {
                    // Each band's parts are moved from LOD 100 to the computed LOD before its root
                    // is attached below the combined model.
                    kvp.Value.MoveLod(100, lod);
                    _obj.RootNode.AddChild(kvp.Value.RootNode);
                    if (kvp.Value.Name != null)
                    {
                        // Name and GUID are copied from the bands in dictionary order, so the last
                        // band that has parts decides them.
                        _obj.Name = kvp.Value.Name;
                    }
                    _obj.GUID = kvp.Value.GUID;
                }
                else
                {
                    // A band without parts still takes its LOD slot as an empty part, so the
                    // object renders nothing in that range instead of showing another band.
                    ModelPart emptyLod = new ModelPart { EmptyLOD = true , LOD = lod};
                    _obj.RootNode.AddChild(emptyLod);
                }
            }
            // Merges what the band passes produced separately: attached objects are collapsed,
            // duplicate attach points removed, and the model cleaned up.
            _obj.CollapseAttachedObjects();
            _obj.RemoveDuplicateAttachPoints();
            _obj.CleanUp(false);
            return _obj;
        }

        /// <summary>
        /// True when any ifvarand command tests variable 68 with bit 1 or bit 2 in its mask.
        /// Example: a mask of 3 or 2 returns true, a mask of 4 does not; the mask is parsed as
        /// decimal and a non-numeric value throws.
        /// </summary>
        private bool HasInteriorModel(List<ScasmCommand> commandList)
        {
            foreach (ScasmCommand sca in commandList)
            {
                // check ifvarand : 68, 
                if (sca.Command.ToLower() == "ifvarand" && sca.Arguments[1] == "68")
                {
                    int val = Convert.ToInt32(sca.Arguments[2]);
                    if ((val & 1) == 1 || (val & 2) == 2)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Turns a command list into scenery: mappings are loaded, binary data expanded, vardict
        /// names and condition variables collected and resolved through the dialog, and the list
        /// optionally split into sub-objects. Each sub-object gets its own label table, an optional
        /// interior pass, one or more geometry passes, and then light, animation, LOD and scale
        /// post-processing before it is added to the result.
        /// </summary>
        public Scenery ProcessCommandList(List<ScasmCommand> commandList, bool splitList, List<string> liveries = null)
        {
            _scen = new Scenery();

            // The ini file is looked up next to the running application, not next to the script.
            var mappingsPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "animation_mapping.ini");
            _animMapping = IniReader.ReadSectionDictionary(mappingsPath, "FS2004_FSX");
            _animReversed = IniReader.ReadSectionValues(mappingsPath, "FS2004_FSX_REVERSED");
            _animAxisChange = IniReader.ReadSectionDictionary(mappingsPath, "FS2004_AXIS_CHANGE");
           
            // Runs before any scan so that LOD values, vardict names, condition variables and
            // labels also come from commands decoded out of byte data.
            commandList = ReplaceBinaryCommands(commandList);
            
            // Enumerable.Max throws on an empty sequence, so the list must contain at least one
            // command.
            _maxLineNumber = commandList.Max(sca => sca.LineNumber);
            // Fills the vardict name and length tables first so the dialog can show names for
            // condition variables.
            FillOffsetDict(commandList);
            FillConditionValueDict(commandList);
            // The dialog receives the live dictionaries. It is shown when conditions are
            // user-specified; otherwise CopyVariables is called on it without showing it.
            if (_conditionValueDict.Count > 0)
            {
                using (ScasmConditionVariables dlg = new ScasmConditionVariables(_conditionValueDict, _offsetNameDict, _conditionRangesListDict))
                {
                    if (ObjectReaderSettings.Default.UseCondition == ConditionOption.UserSpecified)
                    {
                        dlg.ShowDialog();
                    }
                    else
                    {
                        dlg.CopyVariables();
                    }
                }
            }

            List<List<ScasmCommand>> subObjectList;
            if (!splitList)
            {
                // Without splitting, the whole list is processed as one object, so labels are
                // resolved across all of it.
                subObjectList = new List<List<ScasmCommand>> { commandList };
            }
            else
            {
                subObjectList = SplitObjects(commandList);
            }

            foreach (List<ScasmCommand> subObject in subObjectList)
            {
                // IndexOf on the outer list gives the sub-object's position for the log, which is
                // the loop position as long as no two sub-lists are the same instance.
                RaiseLogEvent("Starting reading of sub object " + subObjectList.IndexOf(subObject), EventLogLevel.Verbose);

                // Labels are indices into the sub-object's own list, so the table has to be
                // rebuilt before every pass over a new sub-object.
                ProcessLabels(subObject);

                ObjectModel interiorModel = null;
                // The interior pass is run first with variable 68 set to 1; afterwards the
                // variable is set to 2 for the main passes, whatever value the dialog gave it.
                if (HasInteriorModel(subObject))
                {
                    _conditionValueDict["68"] = 1;
                    interiorModel = Generate3DModel(subObject);
                    _conditionValueDict["68"] = 2;
                }

                List<double> lodList = GetLodValues(subObject);
                // Without ifvsize commands the whole sub-object is read once at the default screen
                // size of 1000.
                ObjectModel objRead = lodList.Count > 0 ? GenerateLods(subObject, lodList) : Generate3DModel(subObject);

                ObjectModel obj = new ObjectModel(UpAxis.yUp, -999);
                // Both results are attached under a fresh y-up root; when both exist, the GUID
                // assigned from the exterior model below overwrites the interior one.
                if (interiorModel != null)
                {
                    interiorModel.SetRepresentation(NodeRepresentation.Cockpit);
                    obj.RootNode.AddChild(interiorModel.RootNode);
                    obj.GUID = interiorModel.GUID;
                    obj.OverrideBoundingBox += interiorModel.OverrideBoundingBox;
                }
                if (objRead != null)
                {
                    obj.RootNode.AddChild(objRead.RootNode);
                    obj.GUID = objRead.GUID;
                    obj.OverrideBoundingBox += objRead.OverrideBoundingBox;
                }

                RaiseLogEvent("Finished reading of sub object " + subObjectList.IndexOf(subObject), EventLogLevel.Verbose);

                // Only objects that hold more than one node get post-processing and are added to
                // the scenery; otherwise the sub-object is dropped silently.
                if (obj.NodeList.Count > 1)
                {
                    obj.RemoveDuplicateAttachPoints();

                    // Light categories are assigned first, because MapLightsToEffects chooses
                    // effect names from those categories.
                    LightUtils.AssignLightCategories(obj);
                    MapLightsToEffects(obj);
                    MapAnimationsToFsx(obj);

                    // Collision parts are given the highest LOD of the model so they sit alongside
                    // the most detailed geometry.
                    var highestLod = obj.GetHighestLOD();
                    foreach (CollisionPart cmp in obj.NodeList.OfType<CollisionPart>())
                    {
                        cmp.LOD = highestLod;
                    }
                    if (ObjectReaderSettings.Default.EmptyLODCreate)
                    {
                        // An extra empty part at the configured LOD is added when enabled,
                        // independent of any empty LODs created by GenerateLods.
                        ModelPart em = new ModelPart {LOD = ObjectReaderSettings.Default.EmptyLODValue, EmptyLOD = true};
                        obj.RootNode.AddChild(em);
                    }

                    if (ObjectReaderSettings.Default.ApplyDefaultScale)
                    {
                        // The default scale from comment lines is applied on top of the per-pass
                        // _scale already baked into the geometry.
                        obj.Scale(_defaultScale);
                        if (_defaultScale != 1) RaiseLogEvent("Applied default scale of " + _defaultScale, EventLogLevel.Verbose);
                    }
                    if (liveries != null)
                    {
                        obj.Liveries.AddRange(liveries);
                    }
                    _scen.AddItem(obj);
                }
            }
            return _scen;
        }
        /// <summary>
        /// Replaces lights with attached effects. Beacons pick red, green or white by their share
        /// of the colour sum, and other categories are looked up by name in the light mapping ini.
        /// A light with no effect name is left in place. The list is copied with ToList because
        /// replacing a light changes its parent's children while iterating.
        /// </summary>
        private void MapLightsToEffects(ObjectModel obj)
        {
            var lightMappings = IniReader.ReadSectionDictionary(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "light_mapping.ini"), "FS2004_FSX");
            foreach (AttachedLight light in obj.AttachedObjectList.OfType<AttachedLight>().ToList())
            {
                var type = light.Category.ToString();
                string name = string.Empty;
                if (light.Category == LightCategory.Beacon)
                {
                    // Example: colour (1, 0.1, 0.1) has sum 1.2 and red share 0.83, which is above
                    // 0.5 and selects the red effect; (0.5, 0.5, 0.5) has no share above 0.5 and
                    // gives white.
                    var sum = light.Color.R + light.Color.G + light.Color.B;
                    var normR = light.Color.R/sum;
                    var normG = light.Color.G/sum;
                    if (normR > 0.5)
                    {
                        name = "fx_navred";
                    }
                    else if (normG > 0.5)
                    {
                        name = "fx_navgre";
                    }
                    else
                    {
                        name = "fx_navwhi";
                    }
                }
                else if (lightMappings.ContainsKey(type))
                {
                    name = lightMappings[type];
                }
                if (name != string.Empty)
                {
                    var effect = new AttachedEffect {EffectName = name};
                    // The effect takes over the light's attributes, children and transforms before
                    // the light is swapped out of its parent.
                    light.CopyAttributesChildrenTransforms(effect, false, false);
                    light.Parent.AddChild(effect);
                    light.Parent.RemoveChild(light);
                }
            }
        }

        /// <summary>
        /// Rewrites a nose-gear animation whose key spacing is uneven (largest time gap more than
        /// twice the smallest) so that only the part from time 100 on remains, shifted to start at
        /// 0 and doubled. Example: keys 0, 90, 100, 150, 200 have gaps 90, 10, 50, 50; the key at
        /// 90 is removed, key 0 is dropped because key 100 exists, and the rest become 0, 100, 200.
        /// At least two keys are needed, since Max and Min throw on an empty gap list.
        /// </summary>
        private void EnsureFsxStyleNoseGearAnimation(Animation anim)
        {
            List<double> deltas = new List<double>();
            for (int i = 1; i < anim.Keys.Count; i++)
            {
                deltas.Add(anim.Keys[i].Time - anim.Keys[i-1].Time);
            }
            if (deltas.Max() / deltas.Min() > 2)
            {
                // This is an issue found with a number of aircraft binned by ADE (e.g. PMDG CL623), where the rotation animation of the nose gear has the wrong acceleration
                // This issue can be identified by a large difference between delta times, which is then normalized
               
                // remove keys before 100%
                for (int i = anim.Keys.Count - 1; i > 0; i--)
                {
                    if (anim.Keys[i].Time < 100)
                    {
                        anim.RemoveKeyAt(i);
                    }
                }
                // ensure a key at 100%
                if (anim.Keys[1].Time > 100)
                {
                    anim.Keys[0].UpdateTime(100);
                }
                else
                {
                    // remove the first key
                    anim.RemoveKeyAt(0);
                }
                // multiply the keys by two to get the FSX equivalent
                foreach (AnimationKey key in anim.Keys)
                {
                    key.UpdateTime((key.Time - 100) * 2);
                }
            }
        }

        /// <summary>
        /// Adjusts every animation in the model in a fixed order: the nose-gear fix and the
        /// reversal list both check the source name, so renaming through the mapping has to come
        /// last.
        /// </summary>
        private void MapAnimationsToFsx(ObjectModel objModel)
        {
            foreach (var anim in objModel.NodeList.SelectMany(node => node.TransformItems.OfType<Animation>()))
            {
                if (anim.Name == "c_wheel")
                {
                    EnsureFsxStyleNoseGearAnimation(anim);
                }
                if (_animReversed.Contains(anim.Name))
                {
                    anim.Reverse();
                }
                if (_animMapping.ContainsKey(anim.Name))
                {
                    anim.Name = _animMapping[anim.Name];
                }
            }
        }

        /// <summary>
        /// Records name and byte length per vardict offset; the arguments are offset, length and
        /// name. The first declaration of an offset wins and later duplicates are ignored.
        /// </summary>
        private void FillOffsetDict(List<ScasmCommand> commandList)
        {
            _offsetNameDict = new Dictionary<string, string>();
            _offsetLengthDict = new Dictionary<string, int>();
            foreach (ScasmCommand sca in commandList)
            {
                if (sca.Command.ToLower() == "vardict")
                {
                    if (!_offsetNameDict.ContainsKey(sca.Arguments[0]))
                    {
                        _offsetNameDict.Add(sca.Arguments[0], sca.Arguments[2]);
                        _offsetLengthDict.Add(sca.Arguments[0], Convert.ToInt32(sca.Arguments[1]));
                    }
                }
            }
        }

        /// <summary>
        /// Collects the distinct size thresholds from ifvsize commands, sorted ascending. Each
        /// threshold is the third argument divided by the second, each defaulting to 1000 when
        /// unparsable. Example: arguments 10 and 2000 give 200. The same ratio is what
        /// Generate3DModel compares against the screen size.
        /// </summary>
        private List<double> GetLodValues(List<ScasmCommand> cmdList)
        {
            List<double> values = new List<double>();
            foreach (ScasmCommand sca in cmdList)
            {
                if (sca.Command.ToLower() == "ifvsize")
                {
                    double num = Argument2Double(sca.Arguments[1], 1000);
                    double den = Argument2Double(sca.Arguments[2], 1000)/num;
                    if (!values.Contains(den))
                    {
                        values.Add(den);
                    }
                }
            }
            values.Sort();
            return values;
        }

        /// <summary>
        /// Adds a display string for a variable once; repeated identical ranges are kept only once
        /// per variable.
        /// </summary>
        private void AddConditionRange(string var, string range)
        {
            if (!_conditionRangesListDict.ContainsKey(var))
            {
                _conditionRangesListDict.Add(var, new List<string>());
            }
            if (!_conditionRangesListDict[var].Contains(range))
            {
                _conditionRangesListDict[var].Add(range);
            }
        }

        /// <summary>
        /// Records the ranges of every variable a condition command tests: ifvarrange and ifinf
        /// test one variable (arguments 1 to 3), ifvarrange2 adds one at arguments 4 to 6,
        /// ifvarrange3 adds a third at 7 to 9, and ifvarand records a bit-mask test.
        /// </summary>
        private void AddConditionRanges(ScasmCommand sca)
        {
            if (sca.Command.ToLower() == "ifvarrange" || sca.Command.ToLower() == "ifvarrange2" || sca.Command.ToLower() == "ifvarrange3" || sca.Command.ToLower() == "ifinf")
            {
                string var = ParseVariable(sca.Arguments[1]);
                string range = sca.Arguments[2] + " < var < " + sca.Arguments[3];
                AddConditionRange(var, range);
            }
            if (sca.Command.ToLower() == "ifvarrange2" || sca.Command.ToLower() == "ifvarrange3")
            {
                string var = ParseVariable(sca.Arguments[4]);
                string range = sca.Arguments[5] + " < var < " + sca.Arguments[6];
                AddConditionRange(var, range);
            }
            if (sca.Command.ToLower() == "ifvarrange3")
            {
                string var = ParseVariable(sca.Arguments[7]);
                string range = sca.Arguments[8] + " < var < " + sca.Arguments[9];
                AddConditionRange(var, range);
            }
            if (sca.Command.ToLower() == "ifvarand")
            {
                string var = ParseVariable(sca.Arguments[1]);
                string and = "var & " + sca.Arguments[2];
                AddConditionRange(var, and);
            }
        }

        /// <summary>
        /// Rebuilds both condition dictionaries from the command list and seeds every tested
        /// variable with value 0, so the interpreter can read a value for each variable these
        /// commands name. The variable names are normalised with ParseVariable so that "0x68" and
        /// "68" share one entry.
        /// </summary>
        private void FillConditionValueDict(List<ScasmCommand> cmdList)
        {
            _conditionValueDict = new Dictionary<string, int>();
            _conditionRangesListDict = new Dictionary<string, List<string>>();
            foreach (ScasmCommand sca in cmdList)
            {
                if (sca.Command.ToLower() == "ifvarrange" || sca.Command.ToLower() == "ifvarrange2" || sca.Command.ToLower() == "ifvarrange3" || sca.Command.ToLower() == "ifvarand" || sca.Command.ToLower() == "ifinf")
                {
                    AddConditionRanges(sca);
                    string v1 = ParseVariable(sca.Arguments[1]);
                    if (!_conditionValueDict.ContainsKey(v1))
                    {
                        _conditionValueDict.Add(v1, 0);
                    }
                    if (sca.Command.ToLower() == "ifvarrange2" || sca.Command.ToLower() == "ifvarrange3")
                    {
                        string v2 = ParseVariable(sca.Arguments[4]);
                        if (!_conditionValueDict.ContainsKey(v2))
                        {
                            _conditionValueDict.Add(v2, 0);
                        }
                    }
                    if (sca.Command.ToLower() == "ifvarrange3")
                    {
                        string v3 = ParseVariable(sca.Arguments[7]);
                        if (!_conditionValueDict.ContainsKey(v3))
                        {
                            _conditionValueDict.Add(v3, 0);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Treats the variable as hexadecimal, subtracts and returns uppercase hex. Example: "6A"
        /// minus 2 gives "68"; a result below zero is printed as a two's-complement value, e.g. "0"
        /// minus 2 gives "FFFFFFFE".
        /// </summary>
        private string SubtractVariable(string varg, int subtract) => (int.Parse(ParseVariable(varg), System.Globalization.NumberStyles.HexNumber) - subtract).ToString("X");
        /// <summary>
        /// TrimStart removes any leading run of '0' and 'x' characters, so "0x0068" becomes "68";
        /// when nothing is left, as for "0" or "0x00", the result is "0".
        /// </summary>
        private string ParseVariable(string varg) => varg.TrimStart('0', 'x').Length==0 ? "0" : varg.TrimStart('0', 'x');

        #endregion

        #region reading

        /// <summary>
        /// Replaces each run of consecutive data commands with the commands decoded from their
        /// bytes. Bytes of a run are appended to one stream and the data commands removed; at the
        /// first ordinary command after the run, the decoded commands are inserted in front of it
        /// and the stream starts fresh. The list is changed in place and also returned.
        /// </summary>
        private List<ScasmCommand> ReplaceBinaryCommands(List<ScasmCommand> commandList)
        {
            bool binaryStart = false;
            MemoryStream binaryStream = new MemoryStream();
            for (int i = 0; i < commandList.Count; i++)
            {
                ScasmCommand sca = commandList[i];
                if (sca.Command.ToLower() == "dlx" || sca.Command.ToLower() == "dld" || sca.Command.ToLower() == "dwx" || sca.Command.ToLower() == "dwd" || sca.Command.ToLower() == "dbx" || sca.Command.ToLower() == "dbd" || sca.Command.ToLower() == "dba" || sca.Command.ToLower() == "dr4")
                {
                    byte[] binary = BinaryScasmToByteArray(sca);
                    binaryStream.Write(binary, 0, binary.Length);
                    commandList.Remove(sca);
                    // Stepping back after Remove keeps the index on the element that slid into the
                    // removed slot.
                    i--;
                    binaryStart = true;
                }
                else if (binaryStart)
                {
                    BglDecoder bd = new BglDecoder();
                    List<ScasmCommand> newCmds = bd.DecodeMemoryStream(binaryStream);
                    // Inserting at the current index means the loop's next visit is the first
                    // decoded command, so decoded commands are themselves checked by this loop.
                    commandList.InsertRange(i, newCmds);
                    binaryStream = new MemoryStream();
                    binaryStart = false;
                }
            }
            return commandList;
        }

        /// <summary>
        /// True when any argument contains one of the placeholders %6, %7, %8 or %9.
        /// </summary>
        private bool ContainsUserVariables (List<ScasmCommand> commandList)
        {
            return commandList.SelectMany(sca => sca.Arguments).Any(arg => arg.Contains("%6") || arg.Contains("%7") || arg.Contains("%8") || arg.Contains("%9"));
        }

        /// <summary>
        /// Replaces placeholders in every argument in place. The four passed values seed %6 to %9,
        /// uvar commands (name, value) override these or add further placeholders, and then every
        /// key is substituted in every argument with plain string replacement. The values array
        /// needs at least four entries. Example: with %6 set to "2", an argument "x%6" becomes
        /// "x2".
        /// </summary>
        private List<ScasmCommand> ReplaceUserVariables(List<ScasmCommand> commandList, string[] values)
        {
            var userVar = new Dictionary<string, string>
            {
                {"%6", values[0]},
                {"%7", values[1]},
                {"%8", values[2]},
                {"%9", values[3]}
            };

            foreach (ScasmCommand userParameters in commandList.Where(sca => sca.Command.ToLower() == "uvar"))
            {
                if (userVar.ContainsKey(userParameters.Arguments[0]))
                {
                    userVar[userParameters.Arguments[0]] = userParameters.Arguments[1];
                }
                else
                {
                    userVar.Add(userParameters.Arguments[0], userParameters.Arguments[1]);
                }
            }
            
            //replace placeholder variables with user variables
            foreach (ScasmCommand sca in commandList)
            {
                for (int i = 0; i < sca.Arguments.Count; i++)
                {
                    foreach (var varKeyValue in userVar)
                    {
                        sca.Arguments[i] = sca.Arguments[i].Replace(varKeyValue.Key, varKeyValue.Value);
                    }
                }
            }
            return commandList;
        }

        /// <summary>
        /// Dispatches by data command to the matching encoder; an unknown command contributes no
        /// bytes.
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
                default:
                    return new byte[] { };
            }
        }

        /// <summary>
        /// Each argument is parsed as hexadecimal into a 32-bit integer and written as four bytes
        /// in the machine's byte order (BitConverter). Example: "1A" gives 1A 00 00 00 on a
        /// little-endian machine, and "FFFFFFFF" parses as -1.
        /// </summary>
        private byte[] DlxToByteArray(ScasmCommand sca)
        {
            byte[] cmd = new byte[4 * sca.Arguments.Count];

            for (int i = 0; i < sca.Arguments.Count; i++)
            {
                byte[] bytes = BitConverter.GetBytes(Convert.ToInt32(sca.Arguments[i], 16));
                for (int j = 0; j < 4; j++)
                {
                    cmd[4 * i + j] = bytes[j];
                }
            }
            return cmd;
        }

        /// <summary>
        /// Same layout as the hex variant, with each argument parsed as a decimal 32-bit integer.
        /// </summary>
        private byte[] DldToByteArray(ScasmCommand sca)
        {
            byte[] cmd = new byte[4 * sca.Arguments.Count];

            for (int i = 0; i < sca.Arguments.Count; i++)
            {
                byte[] bytes = BitConverter.GetBytes(Convert.ToInt32(sca.Arguments[i]));
                for (int j = 0; j < 4; j++)
                {
                    cmd[4 * i + j] = bytes[j];
                }
            }
            return cmd;
        }

        /// <summary>
        /// Each argument becomes a 4-byte single-precision float parsed with the invariant culture,
        /// so the decimal separator must be a dot.
        /// </summary>
        private byte[] Dr4ToByteArray(ScasmCommand sca)
        {
            byte[] cmd = new byte[4 * sca.Arguments.Count];

            for (int i = 0; i < sca.Arguments.Count; i++)
            {
                byte[] bytes = BitConverter.GetBytes(Convert.ToSingle(sca.Arguments[i], System.Globalization.CultureInfo.InvariantCulture));
                for (int j = 0; j < 4; j++)
                {
                    cmd[4 * i + j] = bytes[j];
                }
            }

            return cmd;
        }

        /// <summary>
        /// Uses only the first argument and emits one byte per character code; a character above
        /// 255 makes Convert.ToByte throw.
        /// </summary>
        private byte[] DbaToByteArray(ScasmCommand sca)
        {
            byte[] cmd = new byte[sca.Arguments[0].Length];

            for (int i = 0; i < sca.Arguments[0].Length; i++)
            {
                cmd[i] = Convert.ToByte(sca.Arguments[0][i]);
            }

            return cmd;
        }

        /// <summary>
        /// One byte per argument parsed as decimal; values outside 0 to 255 throw.
        /// </summary>
        private byte[] DbdToByteArray(ScasmCommand sca)
        {
            byte[] cmd = new byte[sca.Arguments.Count];

            for (int i = 0; i < sca.Arguments.Count; i++)
            {
                cmd[i] = Convert.ToByte(sca.Arguments[i]);
            }

            return cmd;
        }

        /// <summary>
        /// One byte per argument parsed as hex; an invalid argument is logged and written as 0 so
        /// the byte count of the block stays correct.
        /// </summary>
        private byte[] DbxToByteArray(ScasmCommand sca)
        {
            byte[] cmd = new byte[sca.Arguments.Count];

            for (int i = 0; i < sca.Arguments.Count; i++)
            {
                try
                {
                    cmd[i] = Convert.ToByte(sca.Arguments[i], 16);
                }
                catch
                {
                    RaiseLogEvent("Failed to convert binary code", EventLogLevel.Warning);
                    cmd[i] = 0;
                }
            }

            return cmd;
        }

        /// <summary>
        /// Two bytes per decimal argument. Values from 32768 to 65535 are shifted down by 65536 so
        /// they fit a signed 16-bit value with the same bit pattern; example: 65535 becomes -1 and
        /// is written FF FF.
        /// </summary>
        private byte[] DwdToByteArray(ScasmCommand sca)
        {
            byte[] cmd = new byte[2 * sca.Arguments.Count];

            for (int i = 0; i < sca.Arguments.Count; i++)
            {
                int value = Convert.ToInt32(sca.Arguments[i]);
                if (value > 32767)
                {
                    value = value - 65536;
                }
                byte[] bytes = BitConverter.GetBytes(Convert.ToInt16(value));
                for (int j = 0; j < 2; j++)
                {
                    cmd[2 * i + j] = bytes[j];
                }
            }

            return cmd;
        }

        /// <summary>
        /// Two bytes per hex argument; only the last four hex digits are kept, so "12345" is
        /// written as 0x2345, and "FFFF" parses as -1.
        /// </summary>
        private byte[] DwxToByteArray(ScasmCommand sca)
        {
            byte[] cmd = new byte[2 * sca.Arguments.Count];

            for (int i = 0; i < sca.Arguments.Count; i++)
            {
                string hexValue = sca.Arguments[i];
                if (hexValue.Length > 4)
                {
                    hexValue = hexValue.Substring(hexValue.Length - 4);
                }
                byte[] bytes = BitConverter.GetBytes(Convert.ToInt16(hexValue, 16));
                for (int j = 0; j < 2; j++)
                {
                    cmd[2 * i + j] = bytes[j];
                }
            }

            return cmd;
        }

        /// <summary>
        /// Reads the file into commands, joining physical lines until ScasmCommand.ValidCommand
        /// accepts the text or the file ends. Comment defaults are read from each raw line before
        /// the comment is stripped. A command's line number is that of its last physical line.
        /// Include commands are resolved relative to the including file's directory and read
        /// recursively in place. Commands whose name could not be parsed are dropped.
        /// FileShare.ReadWrite lets the file be read while another program has it open for writing.
        /// </summary>
        public List<ScasmCommand> ReadScasmFile(string filename)
        {
            List<ScasmCommand> cmdList = new List<ScasmCommand>();
            StreamReader reader = new StreamReader(new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));

            int lineNumber = 0;

            while (!reader.EndOfStream)
            {
                StringWriter writer = new StringWriter();

                do
                {
                    string s = reader.ReadLine();
                    lineNumber++;
                    if (s != null)
                    {
                        ReadCommentDefaults(s);
                        s = ScasmCommand.StripComment(s);
                        s = ScasmCommand.StripAfterBracket(s);
                        // The trailing space keeps the last token of one line apart from the first
                        // token of the next when a command spans lines.
                        writer.Write(s + " ");
                    }
                } while (!ScasmCommand.ValidCommand(writer.ToString()) && !reader.EndOfStream);

                if (writer.ToString().Trim().Length > 0)
                {
                    // Leading and trailing spaces and NUL characters are removed before the
                    // command text is parsed.
                    ScasmCommand sca = new ScasmCommand(writer.ToString().Trim('\0', ' '));
                    sca.LineNumber = lineNumber;
                    if (sca.Command != null && sca.Command.ToLower() == "include")
                    {
                        string includeFile = Path.Combine(Path.GetDirectoryName(filename) ?? string.Empty, sca.Arguments[0]);
                        if (File.Exists(includeFile))
                        {
                            List<ScasmCommand> includeCmdList = ReadScasmFile(includeFile);
                            foreach (ScasmCommand c in includeCmdList)
                            {
                                //to keep error messages during processing to the right line number, the line number of the include command is used
                                c.LineNumber = sca.LineNumber;
                                cmdList.Add(c);
                            }
                        }
                        else
                        {
                            RaiseLogEvent("Could not find include file " + includeFile, EventLogLevel.Error);
                        }
                    }
                    else if (sca.Command != null)
                    {
                        cmdList.Add(sca);
                    }
                }
            }
            reader.Close();
            return cmdList;
        }

        /// <summary>
        /// Multiplies scale hints from comment lines into _defaultScale. After lowercasing and
        /// splitting on spaces and '=', "; using scale = 0.5" yields tokens using, scale, 0.5 and
        /// takes the third, while "; defaultscale=2" yields defaultscale, 2 and takes the second.
        /// Several hints in one file multiply, so 0.5 and 2 leave the scale at 1.
        /// </summary>
        private void ReadCommentDefaults(string s)
        {
            s = s.ToLower();
            if (s.StartsWith(";"))
            {
                if (s.Contains("using scale"))
                {
                    string[] st = s.Substring(s.IndexOf("using scale", StringComparison.Ordinal)).Split(new[] { ' ', '=' }, StringSplitOptions.RemoveEmptyEntries);
                    _defaultScale *= ToDouble(st[2]);
                }
                else if (s.Contains("defaultscale"))
                {
                    string[] st = s.Substring(s.IndexOf("defaultscale", StringComparison.Ordinal)).Split(new[] { ' ', '=' }, StringSplitOptions.RemoveEmptyEntries);
                    _defaultScale *= ToDouble(st[1]);
                }
            }
        }

        /// <summary>
        /// Cuts the list after each enda or endobj, keeping the ending command in its chunk;
        /// trailing commands after the last end form a final chunk. Example: a, enda, b, c becomes
        /// [a, enda] and [b, c].
        /// </summary>
        private List<List<ScasmCommand>> SplitObjects(List<ScasmCommand> commandList)
        {
            List<List<ScasmCommand>> split = new List<List<ScasmCommand>>();
            List<ScasmCommand> buildList = new List<ScasmCommand>();
            foreach (ScasmCommand cmd in commandList)
            {
                buildList.Add(cmd);
                if (cmd.Command.ToLower() == "enda" || cmd.Command.ToLower() == "endobj")
                {
                    if (buildList.Count > 0)
                    {
                        split.Add(buildList);
                        buildList = new List<ScasmCommand>();
                    }
                }
            }
            if (buildList.Count > 0)
            {
                split.Add(buildList);
            }
            return split;
        }

        /// <summary>
        /// Maps label commands (name starting with ':' and no arguments) to their index; the first
        /// occurrence of a name wins. The bare ":" label points at the command before the first
        /// enda, or one past the end of the list when there is neither an enda nor an explicit ":",
        /// so a jump there ends the pass at the end-of-list check.
        /// </summary>
        private void ProcessLabels(List<ScasmCommand> cmdList)
        {
            _labelDict = new Dictionary<string, int>();
            for (var i = 0; i < cmdList.Count; i++)
            {
                if (cmdList[i].Arguments.Count == 0 && cmdList[i].Command.StartsWith(":"))
                {
                    if (!_labelDict.ContainsKey(cmdList[i].Command))
                    {
                        _labelDict.Add(cmdList[i].Command, i);
                    }
                }
                else if (cmdList[i].Command.ToLower() == "enda")
                {
                    if (!_labelDict.ContainsKey(":"))
                    {
                        _labelDict.Add(":", i - 1);
                    }
                }
            }
            if (!_labelDict.ContainsKey(":"))
            {
                _labelDict.Add(":", cmdList.Count);
            }
        }

        /// <summary>
        /// Leaves the bottom entry in place, so geometry always has a parent even when pops
        /// outnumber pushes.
        /// </summary>
        private void PopAttachNode()
        {
            if (_attachNodeStack.Count > 1)
            {
                _attachNodeStack.Pop();
            }
        }

        /// <summary>
        /// gen_model is always evaluated against the condition values, whatever condition mode is
        /// selected.
        /// </summary>
        private bool AlwaysProcessVariableFromDict(string varName)
        {
            return varName == "gen_model";
        }

        /// <summary>
        /// These variables are never turned into visibility groups; in visibility mode they fall
        /// through to evaluation against the condition values.
        /// </summary>
        private bool ProcessVariableAsVisibilityCondition(string varName)
        {
            return varName != "parts_visible" && varName != "crash_check" && varName != "damaged0";
        }

        /// <summary>
        /// Resolves variables with fixed target names before the generic path. The light-state
        /// variable maps single bits to named conditions; a propeller variable named
        /// prop&lt;digit&gt;...still maps ranges 0 to 4096, 4097 to 8192 and 0 to 8192 to still,
        /// slow and blurred variants of that propeller; a tire-blur variable over 0 to 8192 gives
        /// the still name when execution continues and the blurred name otherwise. Null means no
        /// special case applies.
        /// </summary>
        private string CheckSpecialVisibilityConditions(string varName, int lowVal, int upVal, bool contTrue)
        {
            if (varName == "g_lightStates")
            {
                // special variable which changes behaviour between FS2004 and FSX, see https://www.fsdeveloper.com/forum/threads/light-bulb-control-position-has-changed.441540/
                return CheckLightStatesVisibilityCondition(lowVal);
            }

            if (varName.StartsWith("prop") && varName.EndsWith("still"))
            {
                // The fifth character is taken as the propeller digit, so "prop2still" gives 2; a
                // non-digit there makes Convert.ToInt32 throw.
                int prop = Convert.ToInt32(varName.Substring(4, 1));
                if (lowVal == 0 && upVal == 4096)
                {
                    return $"prop{prop}_still";
                }
                if (lowVal == 4097 && upVal == 8192)
                {
                    return $"prop{prop}_slow";
                }
                if (lowVal == 0 && upVal == 8192)
                {
                    return $"prop{prop}_blurred";
                }
            }
            else if (varName.EndsWith("tire_blurred_key") && lowVal == 0 && upVal == 8192)
            {
                return contTrue ? varName.Replace("blurred", "still") : varName;
            }
            return null;
        }
        /// <summary>
        /// Maps a single light bit in the lower bound to a visibility name, e.g. 0x0004 to the
        /// landing name. 0xFFFF returns an empty string, which the caller treats as no condition so
        /// the content stays visible; any other value returns null and the generic condition path
        /// is used.
        /// </summary>
        private static string CheckLightStatesVisibilityCondition(int lowVal)
        {
            switch (lowVal)
            {
                case 0x0001:
                    return "light_nav_vis";
                case 0x0002:
                    return "light_beacon_vis";
                case 0x0004:
                    return "light_landing_vis";
                case 0x0008:
                    return "light_taxi_vis";
                case 0x0010:
                    return "light_strobe_vis";
                case 0x0020:
                    return "light_cabin_vis";
                case 0x0040:
                    return "light_recog_vis";
                case 0x0080:
                    return "light_wing_vis";
                case 0x0100:
                    return "light_logo_vis";
                default:
                    if (lowVal == 0xFFFF)
                    {
                        // always on
                        return string.Empty;
                    }
                    return null;
            }
        }

        /// <summary>
        /// Reuses an existing animation-based visibility when the shared model definition knows the
        /// variable; otherwise builds the condition code, reuses an identical registered code or
        /// registers a new one, so equal conditions share one name.
        /// </summary>
        private string GetOrCreateVisibilityCondition(string varName, int lowVal, int upVal, bool mask)
        {
            string condition;
            if (ModelDef.Instance.ContainsAnimation(varName))
            {
                condition = ModelDef.Instance.GetVisibilityFromAnimation(varName, lowVal, upVal, mask);
            }
            else
            {
                // animation variable is not yet available, create and add to visibility list
                string cd = ModelDef.Instance.ConstructVisibilityConditionCode(varName, lowVal, upVal, mask);
                condition = ModelDef.Instance.FindVisibilityCode(cd) ?? ModelDef.Instance.AddNewVisibilityCode(cd);
            }

            return condition;
        }

        /// <summary>
        /// Interprets one command list into a z-up model. The loop reads the command at currentLine
        /// and every branch sets the next position itself (advance, jump, call or return) until
        /// _finishedObject is set. Conditions either become visibility group nodes or are evaluated
        /// against the condition values, and ifvsize compares against screenRes, which GenerateLods
        /// varies per band. At the end geometry is scaled by _scale; an object with no nodes beyond
        /// the root returns null and loses its placements.
        /// </summary>
        private ObjectModel Generate3DModel(List<ScasmCommand> cmdList, double screenRes = 1000)
        {
            // True while inside a mif block whose argument is "0"; the commands are skipped until
            // mifend or melse.
            bool maskContent = false;
            _finishedObject = false;
            // Set between startsurface and endsurface; moveto and movetopt then build filled
            // polygons instead of extruded lines.
            bool surface = false;

            int currentLine = 0;

            // Mouse rectangle names by id from the last mouserectlist command.
            Dictionary<int, string> mouseRects = new Dictionary<int, string>();
            // Command indices where a visibility group ends; reaching one pops the group node
            // pushed for it. The same index can appear several times when groups end together, and
            // each entry pops once.
            List<int> popPositions = new List<int>();

            _callStack = new Stack<int>();
            _isTransformStack = new Stack<bool>();
            _attachNodeStack = new Stack<SceneGraphNode>();
            _vertexList = new Dictionary<int, Vertex>();
            _materialList = new Dictionary<int, Material>();
            _textureList = new Dictionary<int, Material>();

            _deflectionLimits = new Dictionary<string, double>();

            // A fresh model per pass; the field is shared, so state from an earlier pass or band
            // is discarded here.
            _obj = new ObjectModel(UpAxis.zUp, -999);
            _scale = 1;
            _zBias = 0;
            _modelPartTex = null;
            _modelPartNoTex = null;
            _attachNodeStack.Push(_obj.RootNode);

            // LOD given to parts created by setmaterial, taken from the 3D settings.
            int defaultLod = new ObjectModel3DSettingsWrapper().DefaultLOD;

            // Built from the whole list once per pass; it supplies where each condition's block
            // ends for the pop positions.
            ScasmConditionAnalyser analyser = new ScasmConditionAnalyser(cmdList);

            while (!_finishedObject)
            {
                ScasmCommand sca = cmdList[currentLine];
                if (ObjectReaderSettings.Default.DebugMode)
                {
                    RaiseLogEvent($"{currentLine:00000} {sca}", EventLogLevel.Verbose);
                }

                // Example: with 2000 as the highest line, progress is reported each time the line
                // number passes the last reported one by more than 100.
                if (sca.LineNumber > _lastProgressLineNumber + _maxLineNumber / 20)
                {
                    _lastProgressLineNumber = sca.LineNumber;
                    RaiseProgressEvent((double) sca.LineNumber / _maxLineNumber);
                }

                // Pops run before the command at this index is interpreted, so that command
                // already attaches to the enclosing node.
                while (popPositions.Contains(currentLine))
                {
                    PopAttachNode();
                    popPositions.Remove(currentLine);
                }
                
                // While masking, every command is skipped; only the exact lowercase spellings
                // mifend and melse end it.
                if (maskContent)
                {
                    if (sca.Command == "mifend" || sca.Command == "melse")
                    {
                        maskContent = false;
                    }
                    currentLine++; 
                }
                else if (sca.Command.ToLower() == "mif")
                {
                    // this block contains code for MSFS and has to be ignored
                    if (sca.Arguments[0] == "0")
                    {
                        // A non-zero argument leaves the block to be interpreted normally.
                        maskContent = true;
                        RaiseLogEvent("Ignoring content of mif block", EventLogLevel.Verbose);
                    }
                    currentLine++; 
                }
                else if (sca.Command.ToLower() == "melse")
                {
                    // melse flips masking: the else part of a skipped block is read, and the else
                    // part of a read block is skipped.
                    maskContent = !maskContent;
                    currentLine++;
                }
                else if (sca.Command.StartsWith(":"))
                {
                    // Label commands do nothing when reached; jumps land on them and the next
                    // iteration moves past.
                    currentLine++;
                }
                else if (sca.Command.ToLower() == "perspective" || sca.Command.ToLower() == "area" || sca.Command.ToLower() == "header" || sca.Command.ToLower() == "latrange" || sca.Command.ToLower() == "shadowcall" || sca.Command.ToLower() == "shadowcallvi" || sca.Command.ToLower() == "set" || sca.Command.ToLower() == "error" || sca.Command.ToLower() == "bglversion" || sca.Command.ToLower() == "endversion" || sca.Command.ToLower() == "inst_7d" || sca.Command.ToLower() == "i_93" || sca.Command.ToLower() == "concave" || sca.Command.ToLower() == "concavepoly" || sca.Command.ToLower() == "bitmapmode" || sca.Command.ToLower() == "poverride" || sca.Command.ToLower() == "smoothing" || 
                         sca.Command.ToLower() == "vardict" || sca.Command.ToLower() == "uvar" || sca.Command.ToLower() == "mifend")
                {
                    // Commands that carry nothing this reader builds from are skipped.
                    currentLine++;
                }
                else if (sca.Command.ToLower() == "deflectionlimit")
                {
                    // The first limit per name in a pass is kept; later duplicates are ignored.
                    if (!_deflectionLimits.ContainsKey(sca.Arguments[0]))
                    {
                        _deflectionLimits.Add(sca.Arguments[0], Converter.ToDouble(sca.Arguments[1]));
                    }

                    currentLine++;
                }
                else if (sca.Command.ToLower() == "ifvarrange" || sca.Command.ToLower() == "ifvarrange2" || sca.Command.ToLower() == "ifvarrange3" || sca.Command.ToLower() == "ifvarand" || sca.Command.ToLower() == "ifinf")
                {
                    bool cont;
                    double scale = 1;
                    // Condition commands: argument 0 is the label to go to when the condition
                    // fails, argument 1 the first variable offset. A name is derived for the
                    // variable, and depending on the condition mode the block is wrapped in a
                    // visibility group, forced true or false, or evaluated against the condition
                    // values.
                    string v1 = ParseVariable(sca.Arguments[1]);
                    
                    // Example: for offset "6A", if vardict declared "68" with length 4, the name
                    // of "68" is used.
                    string v1Minus2 = SubtractVariable(v1, 2);

                    string name;
                    if (_offsetNameDict.ContainsKey(v1))
                    {
                        name = _offsetNameDict[v1];
                    }
                    else if (_offsetNameDict.ContainsKey(v1Minus2) && _offsetLengthDict[v1Minus2] == 4)
                    {
                        name = _offsetNameDict[v1Minus2];
                    }
                    else
                    {
                        // Falls back to the global table of known offsets; a still unknown offset
                        // keeps its hex text as the name.
                        name = FsVariableInfo.Instance.GetNameFromOffset(v1);
                    }
                    if (name == null)
                    {
                        name = v1;
                    }
                    else if (_animMapping.ContainsKey(name))
                    {
                        // The scale belongs to the source name, so it is read before the name is
                        // replaced by its mapped target.
                        scale = FsVariableInfo.Instance.GetScaleFromName(name);
                        name = _animMapping[name];
                    }

                    // Visibility mode: the condition is not evaluated; the bounds are converted
                    // into a visibility condition and the block below becomes a group node. cont
                    // stays true unless one of the jump patterns below applies.
                    if (ObjectReaderSettings.Default.UseCondition == ConditionOption.VisibilityCondition && ProcessVariableAsVisibilityCondition(name) && !AlwaysProcessVariableFromDict(name))
                    {
                        cont = true;
                        int vis1;
                        // The upper bound stays int.MaxValue when there is no fourth argument, as
                        // for an ifvarand mask test.
                        int vis2 = int.MaxValue;
                        if (sca.Command.ToLower() == "ifinf")
                        {
                            // ifinf bounds may be non-integer or huge, so DoubleArgument2Int
                            // clamps them to the int range before scaling.
                            vis1 = Convert.ToInt32(scale * DoubleArgument2Int(sca.Arguments[2], 0));
                            vis2 = Convert.ToInt32(scale * DoubleArgument2Int(sca.Arguments[3], 0));
                        }
                        else
                        { 
                            vis1 = Convert.ToInt32(scale * Argument2Int(sca.Arguments[2], 0));
                            if (sca.Arguments.Count > 3)
                            {
                                vis2 = Convert.ToInt32(scale * Argument2Int(sca.Arguments[3], 0));
                            }
                        }
                        // By default the group ends where the analyser says this condition's block
                        // ends.
                        int parseAheadPosition = analyser.GetConditionEnd(currentLine);
                        // These three look-ahead reads assume at least three commands follow the
                        // condition.
                        var jumpCommand = cmdList[currentLine + 1];
                        var jumpSubCommand = cmdList[currentLine + 2];
                        var returnCommand = cmdList[currentLine + 3];
                        // When the next command jumps to a known label that is not the command
                        // right after it, and the patterns with EndA and Return (exact spellings)
                        // do not apply, the group ends at the jump target instead and execution
                        // goes to the condition's own label rather than the next line.
                        if ((jumpCommand.Command.ToLower() == "jump" || jumpCommand.Command.ToLower() == "jump32") && jumpSubCommand.Command != "EndA" && jumpSubCommand.Command != jumpCommand.Arguments[0] && returnCommand.Command != "Return" && _labelDict.ContainsKey(jumpCommand.Arguments[0]))
                        {
                            parseAheadPosition = _labelDict[jumpCommand.Arguments[0]];
                            cont = false;
                        }
                        // A return right after the condition would end the call, so execution
                        // continues at the condition's label instead.
                        if (jumpCommand.Command.ToLower() == "return")
                        {
                            cont = false;
                        }
                        // Only ifvarand bounds are a bit mask rather than a range.
                        bool mask = (sca.Command.ToLower() == "ifvarand");

                        string visibility = CheckSpecialVisibilityConditions(name, vis1, vis2, cont) ??
                                            GetOrCreateVisibilityCondition(name, vis1, vis2, mask);

                        // A null or empty visibility adds no group, so the content is kept without
                        // any condition.
                        if (!string.IsNullOrEmpty(visibility))
                        {
                            // visibility condition is accepted
                            SceneGraphNode groupNode = new SceneGraphNode {VisibilityCondition = visibility};
                            _attachNodeStack.Peek().AddChild(groupNode);
                            _attachNodeStack.Push(groupNode);
                            popPositions.Add(parseAheadPosition);
                        }
                    }
                    else if (ObjectReaderSettings.Default.UseCondition == ConditionOption.AlwaysTrue && !AlwaysProcessVariableFromDict(name))
                    {
                        // AlwaysTrue and AlwaysFalse apply to every variable except gen_model,
                        // which is still evaluated below.
                        cont = true;
                    }
                    else if (ObjectReaderSettings.Default.UseCondition == ConditionOption.AlwaysFalse && !AlwaysProcessVariableFromDict(name))
                    {
                        cont = false;
                    }
                    else if (sca.Command.ToLower() == "ifvarand")
                    {
                        // Example: mask 4 with value 6 gives 4 & 6 = 4 and continues; a mask of 0
                        // or below continues only when the value equals the mask, so mask 0
                        // requires value 0.
                        int and = Argument2Int(sca.Arguments[2], 0);
                        int arg = _conditionValueDict[v1];
                        if (and > 0)
                        {
                            cont = ((and & arg) > 0);
                        }
                        else
                        {
                            cont = (and == arg);
                        }
                    }
                    else if (sca.Command.ToLower() == "ifvarrange")
                    {
                        // Bounds are inclusive: value 100 passes a range of 0 to 100.
                        cont = (_conditionValueDict[v1] >= Argument2Int(sca.Arguments[2], 0) && _conditionValueDict[v1] <= Argument2Int(sca.Arguments[3], 0));
                    }
                    else if (sca.Command.ToLower() == "ifinf")
                    {
                        cont = (_conditionValueDict[v1] >= Argument2Double(sca.Arguments[2], 0) && _conditionValueDict[v1] <= Argument2Double(sca.Arguments[3], 0));
                    }
                    else if (sca.Command.ToLower() == "ifvarrange2")
                    {
                        string v2 = ParseVariable(sca.Arguments[4]);
                        // ifvarrange2 continues only when both variables lie inside their
                        // inclusive ranges; the final branch does the same for three variables.
                        cont = (_conditionValueDict[v1] >= Argument2Int(sca.Arguments[2], 0) && _conditionValueDict[v1] <= Argument2Int(sca.Arguments[3], 0) && _conditionValueDict[v2] >= Argument2Int(sca.Arguments[5], 0) && _conditionValueDict[v2] <= Argument2Int(sca.Arguments[6], 0));
                    }
                    else
                    {
                        string v2 = ParseVariable(sca.Arguments[4]);
                        string v3 = ParseVariable(sca.Arguments[7]);
                        cont = (_conditionValueDict[v1] >= Argument2Int(sca.Arguments[2], 0) && _conditionValueDict[v1] <= Argument2Int(sca.Arguments[3], 0) && _conditionValueDict[v2] >= Argument2Int(sca.Arguments[5], 0) && _conditionValueDict[v2] <= Argument2Int(sca.Arguments[6], 0) && _conditionValueDict[v3] >= Argument2Int(sca.Arguments[8], 0) && _conditionValueDict[v3] <= Argument2Int(sca.Arguments[9], 0));
                    }

                    if (cont)
                    {
                        currentLine++;
                    }
                    else
                    {
                        // A failed condition goes to its label; a missing label falls through to
                        // the next command with a warning.
                        currentLine = JumpToLabel(sca.Arguments[0], currentLine);
                    }
                }
                else if (sca.Command.ToLower() == "vectorjump")
                {
                    currentLine++;
                }
                else if (sca.Command.ToLower() == "refpoint")
                {
                    // Argument 0 decides the layout: unless it is "ns", argument 2 is a scale and
                    // latitude and longitude sit at 3 and 4, otherwise at 2 and 3. Only positive,
                    // finite scales replace _scale, so an unparsable scale falls back to 1.
                    int trial = 1;
                    if (sca.Arguments[0] != "ns")
                    {
                        double scale = Argument2Double(sca.Arguments[2], 1);
                        if (scale > 0 && !double.IsInfinity(scale))
                        {
                            _scale = scale;
                        }
                        trial = 2;
                    }

                    // Register Scenery Object placement (only if no placeholder coordinates have been specified)
                    if (!sca.Arguments[trial + 1].Contains("%") && !sca.Arguments[trial + 2].Contains("%"))
                    {
                        // One placement per GUID; later refpoints of the same object add none.
                        if (!_scen.ContainsPlacement(_obj.GUID))
                        {
                            double lat = Coordinate2Double(sca.Arguments[trial + 1]);
                            double lon = Coordinate2Double(sca.Arguments[trial + 2]);
                            ObjectPlacement objPlace = new ObjectPlacement(lat, lon, _obj.GUID);
                            _scen.AddItem(objPlace);
                        }
                        // if no sceneery placement could be generated from the (0|0) coordinates, then auto gen is switched off
                        if (Coordinate2Double(sca.Arguments[trial + 1]) == 0 && Coordinate2Double(sca.Arguments[trial + 2]) == 0)
                        {
                            bool noAuto = true;
                            for (int i = 0; i < sca.Arguments.Count; i++)
                            {
                                if (sca.Arguments[i] == "v1=")
                                {
                                    if (!sca.Arguments[i + 1].Contains("%") && Convert.ToInt32(sca.Arguments[i + 1]) != 0)
                                    {
                                        noAuto = false;
                                    }
                                }
                                else if (sca.Arguments[i] == "v2=")
                                {
                                    if (!sca.Arguments[i + 1].Contains("%") && Convert.ToInt32(sca.Arguments[i + 1]) != 0)
                                    {
                                        noAuto = false;
                                    }
                                }
                            }
                            if (noAuto)
                            {
                                _scen.ActiveObjectPlacement.NoAutogenSuppresion = true;
                            }
                        }
                    }
                    currentLine++;
                }
                else if (sca.Command.ToLower() == "libobj")
                {
                    // Arguments come as keyword and value pairs; the loop stops one before the end
                    // so a value always follows. Name quotes are removed and scales multiply into
                    // _scale.
                    for (int i = 0; i < sca.Arguments.Count - 1; i++)
                    {
                        if (sca.Arguments[i].ToLower() == "name")
                        {
                            _obj.Name = sca.Arguments[i + 1].Trim('"');
                        }
                        else if (sca.Arguments[i].ToLower() == "scale")
                        {
                            _scale *= Argument2Double(sca.Arguments[i + 1], 1);
                        }
                    }
                    currentLine++;
                }
                else if (sca.Command.ToLower() == "objid")
                {
                    // The four arguments are joined and converted to a GUID; when the converter
                    // returns null the model keeps its current GUID.
                    string fsxString = GuidConverter.FS2004toFSX(sca.Arguments[0] + sca.Arguments[1] + sca.Arguments[2] + sca.Arguments[3]);
                    if (fsxString != null)
                    {
                        _obj.GUID = new Guid(fsxString);
                    }
                    currentLine++;
                }
                else if (sca.Command.ToLower() == "jump" || sca.Command.ToLower() == "jump32" || sca.Command.ToLower() == "crashstart")
                {
                    // Jumps and crashstart transfer control without a return entry.
                    currentLine = JumpToLabel(sca.Arguments[0], currentLine);
                }
                else if (sca.Command.ToLower() == "call32" || sca.Command.ToLower() == "call" || sca.Command.ToLower() == "perspectivecall" || sca.Command.ToLower() == "pbhcall")
                {
                    // The return position is pushed inside CallToLabel; no attach node is pushed,
                    // so return does not pop one.
                    currentLine = CallToLabel(sca.Arguments[0], currentLine, false);
                }
                else if (sca.Command.ToLower() == "layercall" || sca.Command.ToLower() == "layercall32")
                {
                    // The optional second argument sets the z-bias, which stays in effect after
                    // the called code returns.
                    if (sca.Arguments.Count > 1)
                    {
                        _zBias = ToDouble(sca.Arguments[1]);
                        SetZBias(_zBias);
                    }
                    currentLine = CallToLabel(sca.Arguments[0], currentLine, false);
                }
                else if (sca.Command.ToLower() == "rotatedcall")
                {
                    //saircraft
                    SceneGraphNode node = new SceneGraphNode();
                    // Arguments 1, 3 and 2 are passed in that order as the three angles with zyx
                    // order; the node stays pushed until the matching return pops it.
                    Transformation rotation = new Transformation();
                    rotation.SetRotation(Argument2Double(sca.Arguments[1], 0), Argument2Double(sca.Arguments[3], 0), Argument2Double(sca.Arguments[2], 0), AxisRotationOrder.zyx);
                    node.TransformItems.Add(rotation);
                    _attachNodeStack.Peek().AddChild(node);
                    _attachNodeStack.Push(node);
                    currentLine = CallToLabel(sca.Arguments[0], currentLine, true);
                }
                else if (sca.Command.ToLower() == "transformcall")
                {
                    //saircraft
                    SceneGraphNode node = new SceneGraphNode();
                    // Argument layout: 0 label, 1 to 3 translation, 4, 6 and 8 fixed angles, and
                    // 5, 7 and 9 variable offsets whose condition values, divided by 182.0, are
                    // added to the angles when condition values are in use. The first non-"0" of
                    // the three offsets drives an animation whose axis has x set from argument 5,
                    // y from 9 and z from 7; example: only argument 7 set gives axis (0, 0, 1).
                    Transformation translation = new Transformation();
                    Animation anim = new Animation();

                    translation.SetTranslation(ToDouble(sca.Arguments[1]), ToDouble(sca.Arguments[2]), ToDouble(sca.Arguments[3]));
                    
                    var animHeading = 0.0;
                    var animPitch = 0.0;
                    var animBank = 0.0;
                    if (ObjectReaderSettings.Default.UseCondition == ConditionOption.UserSpecified || ObjectReaderSettings.Default.UseCondition == ConditionOption.DefaultValues)
                    {
                        if (_conditionValueDict.ContainsKey(sca.Arguments[5]))
                        {
                            animHeading = _conditionValueDict[sca.Arguments[5]] / 182.0;
                        }
                        if (_conditionValueDict.ContainsKey(sca.Arguments[7]))
                        {
                            animPitch = _conditionValueDict[sca.Arguments[7]] / 182.0;
                        }
                        if (_conditionValueDict.ContainsKey(sca.Arguments[9]))
                        {
                            animBank = _conditionValueDict[sca.Arguments[9]] / 182.0;
                        }
                    }
                    translation.SetRotation(Argument2Double(sca.Arguments[4], 0) + animHeading, Argument2Double(sca.Arguments[8], 0) + animPitch, Argument2Double(sca.Arguments[6], 0) + animBank, AxisRotationOrder.yzx);

                    string varAnim = GetAnimationVariable(sca.Arguments[5], sca.Arguments[7], sca.Arguments[9]);
                    Vector3D axis = new Vector3D(sca.Arguments[5] != "0" ? 1 : 0, sca.Arguments[9] != "0" ? 1 : 0, sca.Arguments[7] != "0" ? 1 : 0);
                    double heading = 0;

                    // Create animation
                    if (varAnim != null)
                    {
                        // A preceding interpolate command substitutes a different variable for
                        // this one.
                        if (_variableOverwrite.Key == varAnim)
                        {
                            // the values are passed by interpolate
                            varAnim = _variableOverwrite.Value;
                        }

                        double endAngle;
                        double time;
                        // Start angle, end angle and time come from the global variable table,
                        // looked up by vardict name when declared and by offset otherwise.
                        if (_offsetNameDict.ContainsKey(varAnim))
                        {
                            anim.Name = _offsetNameDict[varAnim];
                            heading = FsVariableInfo.Instance.GetStartAngleFromName(anim.Name);
                            endAngle = FsVariableInfo.Instance.GetEndAngleFromName(anim.Name);
                            time = FsVariableInfo.Instance.GetTimeFromName(anim.Name);
                        }
                        else
                        {

                            string name = FsVariableInfo.Instance.GetNameFromOffset(varAnim);
                            if (name != null)
                            {
                                anim.Name = name;
                            }
                            heading = FsVariableInfo.Instance.GetStartAngleFromOffset(varAnim);
                            endAngle = FsVariableInfo.Instance.GetEndAngleFromOffset(varAnim);
                            time = FsVariableInfo.Instance.GetTimeFromOffset(varAnim);
                        }

                        // Deflection limits from the file replace the table angles where they
                        // apply.
                        heading = CheckLowerDeflectionLimit(anim.Name, heading);
                        endAngle = CheckUpperDeflectionLimit(anim.Name, endAngle);

                        // The axis-change ini can override the axis derived from the arguments,
                        // e.g. "0,1,0".
                        if (_animAxisChange.TryGetValue(anim.Name, out string axisString))
                        {
                            string[] axisValues = axisString.Split(',');
                            axis = new Vector3D(Converter.ToDouble(axisValues[0]), Converter.ToDouble(axisValues[1]), Converter.ToDouble(axisValues[2]));
                        }

                        // The start angle is passed both as the animation start and as the last
                        // argument of SetAnimationAroundAxes.
                        anim.SetAnimationAroundAxes(axis, heading, endAngle, time, heading);
                    }

                    // Transform items are added only when they do something: the translation when
                    // not identity, the start rotation when non-zero, and the animation when it
                    // has length.
                    if (translation.Matrix != Matrix.IdentityMatrix(4))
                    {
                        node.TransformItems.Add(translation);
                    }
                    if (heading != 0)
                    {
                       Transformation initialRotation = new Transformation();
                       initialRotation.SetRotation(axis, heading);
                       node.TransformItems.Add(initialRotation);
                    }
                    if (anim.GetLength() > 0)
                    {
                        node.TransformItems.Add(anim);
                    }

                    _attachNodeStack.Peek().AddChild(node);
                    _attachNodeStack.Push(node);

                    //update modelparts to the current attach node
                    if (_modelPartNoTex != null)
                    {
                        _modelPartNoTex = _obj.GetPart(_attachNodeStack.Peek(), _modelPartNoTex.Material);
                    }
                    if (_modelPartTex != null)
                    {
                        _modelPartTex = _obj.GetPart(_attachNodeStack.Peek(), _modelPartTex.Material);
                    }
                    currentLine = CallToLabel(sca.Arguments[0], currentLine, true);
                }
                else if (sca.Command.ToLower() == "rotatetoaircraft")
                {
                    //faircraft
                    SceneGraphNode node = new SceneGraphNode();
                    // Adds only a translation from arguments 1 to 3; the node is popped when the
                    // call returns.
                    Transformation translation = new Transformation();
                    translation.SetTranslation(ToDouble(sca.Arguments[1]), ToDouble(sca.Arguments[2]), ToDouble(sca.Arguments[3]));
                    node.TransformItems.Add(translation);
                    _attachNodeStack.Peek().AddChild(node);
                    _attachNodeStack.Push(node);
                    currentLine = CallToLabel(sca.Arguments[0], currentLine, true);
                }
                else if (sca.Command.ToLower() == "ifvsize")
                {
                    // Continues when argument 2 divided by argument 1 is below screenRes,
                    // otherwise goes to the label. Example: 2000 / 10 = 200 continues at screen
                    // size 300 and jumps at 150.
                    double den = Argument2Double(sca.Arguments[1], 0);
                    if ((Argument2Double(sca.Arguments[2], 0) / den) < screenRes)
                    {
                        currentLine++;
                    }
                    else
                    {
                        currentLine = JumpToLabel(sca.Arguments[0], currentLine);
                    }
                }
                else if (sca.Command.ToLower() == "shadowposind")
                {
                    // should only be used for shadow objects and not for regular objects
                    sca.Command = "return";
                }
                else if (sca.Command.ToLower() == "startsurface")
                {
                    // startsurface and endsurface only change how moveto and movetopt interpret
                    // their point lists.
                    surface = true;
                    currentLine++;
                }
                else if (sca.Command.ToLower() == "endsurface")
                {
                    surface = false;
                    currentLine++;
                }
                else if (sca.Command.ToLower() == "return")
                {
                    // Also reached by shadowposind, which is rewritten to return in the command
                    // object without advancing; as the object is shared, later LOD passes over the
                    // same list see return there too. With an empty call stack this ends the
                    // object; otherwise execution resumes after the call and pops the attach node
                    // if that call pushed one.
                    if (_callStack.Count == 0)
                    {
                        _finishedObject = true;
                    }
                    else
                    {
                        currentLine = _callStack.Pop();
                        if (_isTransformStack.Pop())
                        {
                            PopAttachNode();
                        }
                    }
                }
                else if (sca.Command.ToLower() == "setscale")
                {
                    // Argument 3 multiplies into the accumulated scale; unparsable text counts as
                    // 1.
                    _scale *= Argument2Double(sca.Arguments[3], 1);
                    currentLine++;
                }
                else if (sca.Command.ToLower() == "setscalex" || sca.Command.ToLower() == "superscale")
                {
                    // Replaces the scale with 2 to the power of argument 3, divided by 65536.
                    // Example: 16 gives 1 and 20 gives 16; unparsable text uses 16.
                    _scale = Math.Pow(2, Argument2Double(sca.Arguments[3], 16)) / 65536;
                    currentLine++;
                }
                else if (sca.Command.ToLower() == "surfacecolor" || sca.Command.ToLower() == "linecolor" || sca.Command.ToLower() == "shadedcolor")
                {
                    // The colour and type codes pick a table colour; the emissive copy is black
                    // for some types, see SurfaceColor2Color.
                    Color diff = SurfaceColor2Color(sca.Arguments[0], sca.Arguments[1]);
                    Color amb = SurfaceColor2Color(sca.Arguments[0], sca.Arguments[1]);
                    Color spec = new Color(0, 0, 0);
                    Color em = SurfaceColor2Color(sca.Arguments[0], sca.Arguments[1], true);
                    _modelPartNoTex = _obj.GetPart(_attachNodeStack.Peek(), diff, amb, spec, em);
                    // GetPart returns a part for the plain colours, so an active z-bias is applied
                    // again to the new part.
                    if (_zBias != 0)
                    {
                        SetZBias(_zBias);
                    }
                    currentLine++;
                }
                else if (sca.Command.ToLower() == "rgbscolor" || sca.Command.ToLower() == "rgblcolor")
                {
                    // Diffuse and ambient both use the RGB arguments; specular and emissive are
                    // black.
                    Color diff = RgbColor2Color(sca);
                    Color amb = RgbColor2Color(sca);
                    Color spec = new Color(0, 0, 0);
                    Color em = new Color(0, 0, 0);
                    _modelPartNoTex = _obj.GetPart(_attachNodeStack.Peek(), diff, amb, spec, em);
                    if (_zBias != 0)
                    {
                        SetZBias(_zBias);
                    }
                    currentLine++;
                }
                else if (sca.Command.ToLower() == "materiallist")
                {
                    MaterialList2MaterialList(sca);
                    currentLine++;
                }
                else if (sca.Command.ToLower() == "texturelist")
                {
                    TextureList2TextureList(sca);
                    currentLine++;
                }
                else if (sca.Command.ToLower() == "setmaterial" || sca.Command.ToLower() == "setmaterialanimate")
                {
                    // Selects the textured part from the texture and material lists at the default
                    // LOD.
                    _modelPartTex = SetMaterial2ModelPart(sca, _obj, defaultLod);
                    if (_zBias != 0)
                    {
                        SetZBias(_zBias);
                    }
                    currentLine++;
                }
                else if (sca.Command.ToLower() == "loadbitmap" || sca.Command.ToLower() == "bitmap")
                {
                    _modelPartTex = Bitmap2ModelPart(sca, _obj);
                    if (_zBias != 0)
                    {
                        SetZBias(_zBias);
                    }
                    currentLine++;
                }
                else if (sca.Command.ToLower() == "zbias")
                {
                    // Also rebuilds both current parts with the bias; SetZBias leaves them
                    // unchanged when their material is null.
                    _zBias = ToDouble(sca.Arguments[0]);
                    SetZBias(_zBias);
                    currentLine++;
                }
                else if (sca.Command.ToLower() == "defpoint")
                {
                    // defpoint, points, vecpoints and vertexlist only fill the vertex table;
                    // geometry is emitted later by polygon commands referring to the indices.
                    Point2VertexList(sca);
                    currentLine++;
                }
                else if (sca.Command.ToLower() == "points")
                {
                    Points2VertexList(sca);
                    currentLine++;
                }
                else if (sca.Command.ToLower() == "vecpoints" || sca.Command.ToLower() == "vectorpoints")
                {
                    VecPoints2VertexList(sca);
                    currentLine++;
                }
                else if (sca.Command.ToLower() == "vertexlist")
                {
                    VertexList2VertexList(sca);
                    currentLine++;
                }
                else if (sca.Command.ToLower() == "transform_mat")
                {
                    // add transform matrix as node
                    SceneGraphNode node = new SceneGraphNode();
                    // An optional "m" first argument shifts the layout by one. Arguments 0 to 2
                    // are the translation and the nine that follow are passed to SetRotation in
                    // the order 3, 6, 9, 4, 7, 10, 5, 8, 11. The node is not tied to the call
                    // stack and stays pushed until transformend.
                    Transformation transformation = new Transformation();

                    int arg = 0;
                    if (sca.Arguments[0] == "m")
                    {
                        arg = 1;
                    }

                    transformation.SetTranslation(ToDouble(sca.Arguments[arg]), ToDouble(sca.Arguments[arg + 1]), ToDouble(sca.Arguments[arg + 2]));
                    transformation.SetRotation(ToDouble(sca.Arguments[arg + 3]), ToDouble(sca.Arguments[arg + 6]), ToDouble(sca.Arguments[arg + 9]), ToDouble(sca.Arguments[arg + 4]), ToDouble(sca.Arguments[arg + 7]), ToDouble(sca.Arguments[arg + 10]), ToDouble(sca.Arguments[arg + 5]), ToDouble(sca.Arguments[arg + 8]), ToDouble(sca.Arguments[arg + 11]));

                    node.TransformItems.Add(transformation);
                    if (_attachNodeStack.Count > 0)
                    {
                        _attachNodeStack.Peek().AddChild(node);
                    }
                    _attachNodeStack.Push(node);
                    currentLine++;
                }
                else if (sca.Command.ToLower() == "transformend")
                {
                    // Pops one node; the root is never popped.
                    PopAttachNode();
                    currentLine++;
                }
                else if (sca.Command.ToLower() == "transformendall")
                {
                    // Pops everything back to the root.
                    while (_attachNodeStack.Count > 1)
                    {
                        PopAttachNode();
                    }
                    currentLine++;
                }
                else if (sca.Command.ToLower() == "texpoly")
                {
                    // texpoly prefers the textured part with per-vertex texture coordinates;
                    // without one it uses the untextured part and ignores the coordinates. With
                    // neither part the polygon is dropped.
                    if (_modelPartTex != null)
                    {
                        _modelPartTex.AddTriangles(Polygon2TriList(sca, true, false, false));
                    }
                    else if (_modelPartNoTex != null)
                    {
                        _modelPartNoTex.AddTriangles(Polygon2TriList(sca, false, false, false));
                    }
                    currentLine++;
                }
                else if (sca.Command.ToLower() == "poly")
                {
                    // poly prefers the untextured part and never reads texture coordinates.
                    if (_modelPartNoTex != null)
                    {
                        _modelPartNoTex.AddTriangles(Polygon2TriList(sca, false, false, false));
                    }
                    else if (_modelPartTex != null)
                    {
                        _modelPartTex.AddTriangles(Polygon2TriList(sca, false, false, false));
                    }
                    currentLine++;
                }
                else if (sca.Command.ToLower() == "vecpoly")
                {
                    // vecpoly and vectexpoly use their part without a null check, so a colour or
                    // material command must come first.
                    _modelPartNoTex.AddTriangles(Polygon2TriList(sca, false, false, true));
                    currentLine++;
                }
                else if (sca.Command.ToLower() == "vectexpoly")
                {
                    _modelPartTex.AddTriangles(Polygon2TriList(sca, true, false, true));
                    currentLine++;
                }
                else if (sca.Command.ToLower() == "shadedpoly")
                {
                    // Uses the untextured part when set, else the textured part, with smooth
                    // shading enabled.
                    if (_modelPartNoTex != null)
                    {
                        _modelPartNoTex.AddTriangles(Polygon2TriList(sca, false, true, false));
                    }
                    else
                    {
                        _modelPartTex.AddTriangles(Polygon2TriList(sca, false, true, false));
                    }
                    currentLine++;
                }
                else if (sca.Command.ToLower() == "shadedtexpoly")
                {
                    if (_modelPartTex != null)
                    {
                        _modelPartTex.AddTriangles(Polygon2TriList(sca, true, true, false));
                    }
                    else if (_modelPartNoTex != null)
                    {
                        _modelPartNoTex.AddTriangles(Polygon2TriList(sca, false, true, false));
                    }
                    currentLine++;
                }
                else if (sca.Command.ToLower() == "drawtrilist")
                {
                    // Without a textured part the first texture, then the first material, then a
                    // blank material is used.
                    if (_modelPartTex == null)
                    {
                        // backwards compatibility to Reader 1.3.0
                        if (_textureList.Count > 0)
                        {
                            _modelPartTex = _obj.GetPart(_attachNodeStack.Peek(), _textureList[0]);
                        }
                        else if (_materialList.Count > 0)
                        {
                            _modelPartTex = _obj.GetPart(_attachNodeStack.Peek(), _materialList[0]);
                        }
                        else
                        {
                            _modelPartTex = _obj.GetPart(_attachNodeStack.Peek(), new Material());
                        }
                    }

                    _modelPartTex.AddTriangles(DrawTriList2TriList(sca));
                    currentLine++;
                }
                else if (sca.Command.ToLower() == "drawlinelist")
                {
                    // Argument 0 is an offset added to every index; the rest are pairs of vertex
                    // indices. Each pair becomes one line when both vertices exist and is skipped
                    // otherwise, with one warning for the whole command. Each collected list is
                    // extruded into a tube.
                    List<List<Line>> lines = new List<List<Line>>();
                    List<Line> currentLines = new List<Line>();
                    int offset = Convert.ToInt32(sca.Arguments[0]);
                    int vertex1Previous = -1;
                    bool missingVertex = false;

                    for (int i = 1; i < sca.Arguments.Count; i += 2)
                    {
                        // we assume here that the line list is sorted
                        int vertex1 = offset + Convert.ToInt32(sca.Arguments[i]);
                        int vertex2 = offset + Convert.ToInt32(sca.Arguments[i + 1]);

                        if (vertex1 != vertex1Previous)
                        {
                            currentLines = new List<Line>();
                            lines.Add(currentLines);
                        }

                        if (_vertexList.ContainsKey(vertex1) && _vertexList.ContainsKey(vertex2))
                        {
                            var coor1 = _vertexList[vertex1].Coor.Clone();
                            var coor2 = _vertexList[vertex2].Coor.Clone();
                            Line line = new Line(coor1, coor2);
                            currentLines.Add(line);
                        }
                        else
                        {
                            missingVertex = true;

                            // Not adding the missing vertices leaves the extrusion in a bad state.
                            // Entire line list will not render. Structure holes will be created.
                        }
                    }

                    if (missingVertex)
                    {
                        RaiseLogEvent("Line contains missing vertices, these segments have been skipped", EventLogLevel.Warning);
                    }

                    foreach (List<Line> ls in lines)
                    {
                        // The radius is divided by _scale so it ends up at the configured size
                        // after the final scaling; example: radius 0.05 with scale 0.01 extrudes
                        // at 5 file units. Nothing is added when neither part exists.
                        Extruder e = new Extruder();
                        (_modelPartTex ?? _modelPartNoTex)?.AddTriangles(e.ExtrudeAlongLine(ls,
                        ObjectReaderSettings.Default.LineExtrudeRadius / _scale,
                        ObjectReaderSettings.Default.LineExtrudeVertexCount));
                    }
                    currentLine++;
                }
                else if (sca.Command.ToLower() == "animationdata")
                {
                    // Argument 0 names the animation: params_N looks up N converted to hex in
                    // vardict, global_N in the global variable table, and local_ names or failed
                    // lookups become "unknown". Arguments 1 and 2 are key count and key type, 3 to
                    // 5 a translation, and keys start at 6.
                    string anim = sca.Arguments[0];

                    if (anim.StartsWith("params_"))
                    {
                        int offset = Convert.ToInt32(anim.Substring(7));
                        string offsetHex = offset.ToString("X");
                        if (_offsetNameDict.ContainsKey(offsetHex))
                        {
                            anim = _offsetNameDict[offsetHex];
                        }
                        else
                        {
                            RaiseLogEvent("Failed to find animation name for: " + anim, EventLogLevel.Warning);
                            anim = "unknown";
                        }
                    }
                    else if (anim.StartsWith("global_"))
                    {
                        //https://flightsim.to/index.php?resources/fs2004-fsx-sim-reference.71/
                        int globalOffset = Convert.ToInt32(anim.Substring(7));
                        string offsetHex = globalOffset.ToString("X");
                        string name = FsVariableInfo.Instance.GetNameFromOffset(offsetHex);
                        if (name == null)
                        {
                            RaiseLogEvent("Failed to find animation name for: " + anim, EventLogLevel.Warning);
                            anim = "unknown";
                        }
                        else
                        {
                            anim = name;
                        }
                    }
                    else if (anim.StartsWith("local_"))
                    {
                        RaiseLogEvent("Failed to find animation name for: " + anim, EventLogLevel.Warning);
                        anim = "unknown";
                    }

                    Transformation t = new Transformation();
                    t.SetTranslation(ToDouble(sca.Arguments[3]), ToDouble(sca.Arguments[4]), ToDouble(sca.Arguments[5]));
                    int num = Convert.ToInt32(sca.Arguments[1]);
                    int type = Convert.ToInt32(sca.Arguments[2]);
                    Animation animObj = new Animation {Name = anim};
                    // Type 1 keys take four values each and type 3 keys five. Example: type 1, key
                    // 1 reads arguments 10 to 13; other types add no keys.
                    for (int i = 0; i < num; i++)
                    {
                        if (type == 1)
                        {
                            AnimationKey key = new AnimationKey(ToDouble(sca.Arguments[4*i + 6]), ToDouble(sca.Arguments[4*i + 7]), ToDouble(sca.Arguments[4*i + 8]), ToDouble(sca.Arguments[4*i + 9]));
                            animObj.AddKey(key, false);
                        }
                        else if (type == 3)
                        {
                            AnimationKey key = new AnimationKey(ToDouble(sca.Arguments[5*i + 6]), ToDouble(sca.Arguments[5*i + 7]), ToDouble(sca.Arguments[5*i + 8]), ToDouble(sca.Arguments[5*i + 9]), ToDouble(sca.Arguments[5*i + 10]));
                            animObj.AddKey(key, false);
                        }
                    }

                    // Keys may come in any order; they are sorted and a key at time zero is
                    // ensured before the node is used.
                    animObj.SortKeysAndSetLength();
                    animObj.EnsureZeroTimeKey();

                    SceneGraphNode sGNode = new SceneGraphNode();
                    sGNode.TransformItems.Add(t);
                    sGNode.TransformItems.Add(animObj);
                    // The node stays pushed and is only popped by transformend, a pop position or
                    // transformendall, not by return.
                    if (_attachNodeStack.Count > 0)
                    {
                        _attachNodeStack.Peek().AddChild(sGNode);
                        _attachNodeStack.Push(sGNode);
                    }
                    else
                    {
                        RaiseLogEvent("Failed to attach animation to a node, skipping!", EventLogLevel.Warning);
                    }

                    currentLine++;
                }
                else if (sca.Command.ToLower() == "interpolate")
                {
                    // Argument 3 names the variable to replace and argument 1 its substitute.
                    _variableOverwrite = new KeyValuePair<string, string>(sca.Arguments[3], sca.Arguments[1]);
                    currentLine++;
                }
                else if (sca.Command.ToLower() == "varbase")
                {
                    // Only numeric arguments below -1 clear the substitution; label arguments
                    // starting with ':' are left alone.
                    if (!sca.Arguments[0].StartsWith(":") && Convert.ToInt32(sca.Arguments[0]) < -1)
                    {
                        _variableOverwrite = new KeyValuePair<string, string>();
                    }
                    currentLine++;
                }
                else if (sca.Command.ToLower() == "enda")
                {
                    _finishedObject = true;
                }
                else if (sca.Command.ToLower() == "gobj")
                {
                    // Argument 0 selects the kind: an effect with name and parameters, a library
                    // object with GUID and scale, or an empty attach point. A fourth argument
                    // overrides the generated name of effects and library objects. Unknown kinds
                    // are logged and skipped.
                    switch (sca.Arguments[0])
                    {
                        case "EFFECT":
                            AttachedEffect eff = new AttachedEffect
                            {
                                Name = _obj.GetUniqueAttachPointName("attpt_effect"),
                                EffectName = sca.Arguments[1].Trim('"'),
                                EffectParameters = sca.Arguments[2].Trim('"')
                            };
                            if (sca.Arguments.Count == 4)
                            {
                                eff.Name = sca.Arguments[3];
                            }
                            _attachNodeStack.Peek().AddChild(eff);
                            break;
                        case "OBJECT":
                            AttachedLibraryObject lib = new AttachedLibraryObject
                            {
                                Name = _obj.GetUniqueAttachPointName("attpt_lib"),
                                GUID = new Guid(sca.Arguments[1]),
                                Scale = ToDouble(sca.Arguments[2])
                            };
                            if (sca.Arguments.Count == 4)
                            {
                                lib.Name = sca.Arguments[3];
                            }
                            _attachNodeStack.Peek().AddChild(lib);
                            break;
                        case "EMPTY":
                            AttachedObject emp = new AttachedObject {Name = sca.Arguments[1]};
                            _attachNodeStack.Peek().AddChild(emp);
                            break;
                        default:
                            RaiseLogEvent("Unsupported GObj type " + sca.Arguments[0] + " in line " + sca.LineNumber, EventLogLevel.Warning);
                            break;
                    }
                    currentLine++;
                }
                else if (sca.Command.ToLower() == "light")
                {
                    // Lights are created with generated unique names and attach to the current
                    // node.
                    _attachNodeStack.Peek().AddChild(Light2AttachedLight(sca, _obj.GetUniqueAttachPointName("attpt_light")));
                    currentLine++;
                }
                else if (sca.Command.ToLower() == "platform")
                {
                    // Platforms and crash trees attach to the model root, not to the current
                    // transform node.
                    _obj.RootNode.AddChild(DecodePlatform(sca));
                    currentLine++;
                }
                else if (sca.Command.ToLower() == "crashocttree")
                {
                    _obj.RootNode.AddChild(DecodeCrashOctTree(sca));
                    currentLine++;
                }
                else if (sca.Command.ToLower() == "overrideboundingbox")
                {
                    // it seems that the AMX bounding box has its axes interchanged
                    _obj.OverrideBoundingBox = new BoundingBox
                    {
                        min = new Vector3D(ToDouble(sca.Arguments[0]), ToDouble(sca.Arguments[2]), ToDouble(sca.Arguments[1])),
                        max = new Vector3D(ToDouble(sca.Arguments[3]), ToDouble(sca.Arguments[5]), ToDouble(sca.Arguments[4])),
                    };
                    currentLine++;
                }
                else if (sca.Command.ToLower() == "dot")
                {
                    // Point lights from dot, bigdot and ball take the current part's diffuse
                    // colour, untextured first; bigdot and ball have their position one argument
                    // later.
                    AttachedLight light = new AttachedLight(LightType.Point, LightCategory.Other)
                    {
                        Name = _obj.GetUniqueAttachPointName("attpt_light"),
                        Position = new Vector3D(ToDouble(sca.Arguments[0]), ToDouble(sca.Arguments[1]), ToDouble(sca.Arguments[2]))
                    };
                    if (_modelPartNoTex != null)
                    {
                        light.Color = _modelPartNoTex.Material.DiffuseColor.Clone();
                    }
                    else if (_modelPartTex != null)
                    {
                        light.Color = _modelPartTex.Material.DiffuseColor.Clone();
                    }
                    _attachNodeStack.Peek().AddChild(light);
                    currentLine++;
                }
                else if (sca.Command.ToLower() == "bigdot" || sca.Command.ToLower() == "ball")
                {
                    AttachedLight light = new AttachedLight(LightType.Point, LightCategory.Other)
                    {
                        Name = _obj.GetUniqueAttachPointName("attpt_light"),
                        Position = new Vector3D(ToDouble(sca.Arguments[1]), ToDouble(sca.Arguments[2]), ToDouble(sca.Arguments[3]))
                    };
                    if (_modelPartNoTex != null)
                    {
                        light.Color = _modelPartNoTex.Material.DiffuseColor.Clone();
                    }
                    else if (_modelPartTex != null)
                    {
                        light.Color = _modelPartTex.Material.DiffuseColor.Clone();
                    }
                    _attachNodeStack.Peek().AddChild(light);
                    currentLine++;
                }
                else if (sca.Command.ToLower() == "dotpt")
                {
                    // Each argument is a vertex index that becomes one light at that vertex's
                    // position.
                    foreach (string arg in sca.Arguments)
                    {
                        AttachedLight light = new AttachedLight(LightType.Point, LightCategory.Other) {Name = _obj.GetUniqueAttachPointName("attpt_light")};
                        int num = Convert.ToInt32(arg);
                        if (_vertexList.Count > num)
                        {
                            light.Position = _vertexList[num].Coor.Clone();
                            if (_modelPartNoTex != null)
                            {
                                light.Color = _modelPartNoTex.Material.DiffuseColor.Clone();
                            }
                            else if (_modelPartTex != null)
                            {
                                light.Color = _modelPartTex.Material.DiffuseColor.Clone();
                            }
                            _attachNodeStack.Peek().AddChild(light);
                        }
                        else
                        {
                            RaiseLogEvent("Vertex specified for light does not exist, skipping light", EventLogLevel.Warning);
                        }
                    }
                    currentLine++;
                }
                else if (sca.Command.ToLower() == "movetopt")
                {
                    // In surface mode the point and the following drawtopt commands form one
                    // polygon with auto texture mapping and normal, triangulated into the current
                    // part. Otherwise the points form a line chain extruded like drawlinelist. The
                    // consumed drawtopt commands advance currentLine so they are not interpreted
                    // again.
                    if (surface)
                    {
                        Polygon poly = new Polygon();
                        Vector3D coor = _vertexList[Convert.ToInt32(sca.Arguments[0])].Coor.Clone();
                        Vertex vertex = new Vertex {Coor = coor.Clone()};
                        poly.AddVertex(vertex);
                        while (cmdList[currentLine + 1].Command.ToLower() == "drawtopt")
                        {
                            foreach (string arg in cmdList[currentLine + 1].Arguments)
                            {
                                coor = _vertexList[Convert.ToInt32(arg)].Coor.Clone();
                                vertex = new Vertex {Coor = coor.Clone()};
                                poly.AddVertex(vertex);
                            }
                            currentLine++;
                        }
                        poly.AutoTextureMapping(0, 1, 0, 1);
                        poly.SetNormal(AutoNormalOptions.AutoNormal, false);
                        if (_obj.NodeList.Contains(_modelPartTex))
                        {
                            _modelPartTex.AddTriangles(Triangulator.TriangulatePolygon(poly));
                        }
                        else if (_obj.NodeList.Contains(_modelPartNoTex))
                        {
                            _modelPartNoTex.AddTriangles(Triangulator.TriangulatePolygon(poly));
                        }
                        else
                        {
                            RaiseLogEvent("No part defined yet, ignoring polygon.", EventLogLevel.Warning);
                        }
                    }
                    else
                    {
                        List<Line> lines = new List<Line>();
                        int vertexNumber = Convert.ToInt32(sca.Arguments[0]);
                        if (_vertexList.ContainsKey(vertexNumber))
                        {
                            Vector3D from = _vertexList[vertexNumber].Coor.Clone();
                            while (cmdList[currentLine + 1].Command.ToLower() == "drawtopt")
                            {
                                foreach (string arg in cmdList[currentLine + 1].Arguments)
                                {
                                    Vector3D start = from.Clone();
                                    from = _vertexList[Convert.ToInt32(arg)].Coor.Clone();
                                    Vector3D end = from.Clone();
                                    Line l = new Line(start, end);
                                    lines.Add(l);
                                }
                                currentLine++;
                            }
                            Extruder e = new Extruder();
                            _modelPartNoTex.AddTriangles(e.ExtrudeAlongLine(lines, ObjectReaderSettings.Default.LineExtrudeRadius / _scale, ObjectReaderSettings.Default.LineExtrudeVertexCount));
                        }
                    }

                    currentLine++;
                }
                else if (sca.Command.ToLower() == "moveto")
                {
                    // Same as movetopt but with explicit coordinates from moveto and drawto. In
                    // line mode nothing is emitted without an untextured part or without at least
                    // one drawto.
                    if (surface)
                    {
                        Polygon poly = new Polygon();
                        Vector3D coor = new Vector3D(ToDouble(sca.Arguments[0]), ToDouble(sca.Arguments[1]), ToDouble(sca.Arguments[2]));
                        Vertex vertex = new Vertex(coor.x, coor.y, coor.z);
                        poly.AddVertex(vertex);
                        while (cmdList[currentLine + 1].Command.ToLower() == "drawto")
                        {
                            coor = new Vector3D(ToDouble(cmdList[currentLine + 1].Arguments[0]), ToDouble(cmdList[currentLine + 1].Arguments[1]), ToDouble(cmdList[currentLine + 1].Arguments[2]));
                            vertex = new Vertex(coor.x, coor.y, coor.z);
                            poly.AddVertex(vertex);
                            currentLine++;
                        }
                        poly.AutoTextureMapping(0, 1, 0, 1);
                        poly.SetNormal(AutoNormalOptions.AutoNormal, false);
                        if (_obj.NodeList.Contains(_modelPartTex))
                        {
                            _modelPartTex.AddTriangles(Triangulator.TriangulatePolygon(poly));
                        }
                        else if (_obj.NodeList.Contains(_modelPartNoTex))
                        {
                            _modelPartNoTex.AddTriangles(Triangulator.TriangulatePolygon(poly));
                        }
                        else
                        {
                            RaiseLogEvent("No part defined yet, ignoring polygon.", EventLogLevel.Warning);
                        }
                    }
                    else
                    {
                        List<Line> lines = new List<Line>();
                        Vector3D from = new Vector3D(ToDouble(sca.Arguments[0]), ToDouble(sca.Arguments[1]), ToDouble(sca.Arguments[2]));
                        while (cmdList[currentLine + 1].Command.ToLower() == "drawto")
                        {
                            Vector3D start = from.Clone();
                            from = new Vector3D(ToDouble(cmdList[currentLine + 1].Arguments[0]), ToDouble(cmdList[currentLine + 1].Arguments[1]), ToDouble(cmdList[currentLine + 1].Arguments[2]));
                            Vector3D end = from.Clone();
                            Line l = new Line(start, end);
                            lines.Add(l);
                            currentLine++;
                        }
                        if (_modelPartNoTex != null && lines.Count > 0)
                        {
                            Extruder e = new Extruder();
                            _modelPartNoTex.AddTriangles(e.ExtrudeAlongLine(lines, ObjectReaderSettings.Default.LineExtrudeRadius / _scale, ObjectReaderSettings.Default.LineExtrudeVertexCount));
                        }
                    }

                    currentLine++;
                }
                else if (sca.Command.ToLower() == "setmouserect")
                {
                    // -1 ends the current mouse rectangle by popping a node. Any other id pushes a
                    // node, named from the rectangle table when the id is known, so a later -1
                    // stays balanced even for unknown ids.
                    int mousePos = Convert.ToInt32(sca.Arguments[0]);
                    SceneGraphNode mouseNode = new SceneGraphNode();
                    if (mousePos == -1)
                    {
                        PopAttachNode();
                    }
                    else
                    {
                        if (mouseRects.ContainsKey(mousePos))
                        {
                            mouseNode.MouseRectangle = mouseRects[mousePos];
                        }
                        else
                        {
                            RaiseLogEvent($"Unknown mouse rectangle ID {mousePos}, skipping this mouse rectangle.", EventLogLevel.Warning);
                        }
                        _attachNodeStack.Peek().AddChild(mouseNode);
                        _attachNodeStack.Push(mouseNode);
                    }
                    currentLine++;
                }
                else if (sca.Command.ToLower() == "mouserectlist")
                {
                    // Each command replaces the whole table; arguments come as id and quoted name
                    // pairs.
                    mouseRects = new Dictionary<int, string>();
                    for (int i = 0; i < sca.Arguments.Count / 2; i++)
                    {
                        int a = Convert.ToInt32(sca.Arguments[2 * i]);
                        string s = sca.Arguments[2 * i + 1].Trim('"');
                        mouseRects.Add(a, s);
                    }
                    currentLine++;
                }
                else
                {
                    // Unknown commands are logged with their source line and skipped.
                    RaiseLogEvent("Unsupported command " + sca.Command + " in line " + sca.LineNumber, EventLogLevel.Warning);
                    currentLine++;
                }

                // Running off the end of the list ends the pass, so scripts without enda or a
                // final return still finish.
                if (currentLine >= cmdList.Count)
                {
                    _finishedObject = true;
                    RaiseLogEvent("Reached end of file", EventLogLevel.Verbose);
                }
            }

            if (_obj.NodeList.Count > 1)
            {
                // Scaling by _scale converts file units to output units; example: _scale 0.5
                // halves every coordinate.
                _obj.RemoveDuplicateAttachPoints();

                // scale everything to be meter
                _obj.Scale(_scale, false);
                return _obj;
            }

            //remove placement for empty objects
            if (_scen.ContainsPlacement(_obj.GUID))
            {
                // Placements created by refpoint for an object that ended up empty are removed
                // from the scenery.
                List<ObjectPlacement> lop = _scen.GetPlacementList(_obj.GUID);
                foreach (ObjectPlacement op in lop)
                {
                    _scen.RemoveItem(op);
                }
            }

            RaiseLogEvent("This is an empty object!", EventLogLevel.Warning);
            return null;
        }

        /// <summary>
        /// Returns the file's upper deflection limit for known control surfaces, or the given angle
        /// when none applies. The right aileron uses the negated down limit; example:
        /// aileron_down_limit 15 gives -15.
        /// </summary>
        private double CheckUpperDeflectionLimit(string name, double angle)
        {
            double ret = 0;
            bool found = false;

            switch (name.ToLower())
            {
                case "elevator":
                    found = _deflectionLimits.TryGetValue("elevator_up_limit", out ret);
                    break;
                case "left_ailer":
                    found = _deflectionLimits.TryGetValue("aileron_up_limit", out ret);
                    break;
                case "right_ailer":
                    found = _deflectionLimits.TryGetValue("aileron_down_limit", out ret);
                    ret *= -1.0;
                    break;
                case "rudder":
                    found = _deflectionLimits.TryGetValue("rudder_limit", out ret);
                    break;
                case "elevator_trim":
                    found = _deflectionLimits.TryGetValue("elevator_trim_limit", out ret);
                    break;
                case "spoiler":
                    found = _deflectionLimits.TryGetValue("spoiler_limit", out ret);
                    break;

            }

            if (!found)
            {
                return angle;
            }
            return ret;
        }

        /// <summary>
        /// Returns the negated lower limit, or the given angle when none applies. Example:
        /// elevator_down_limit 20 gives -20; the right aileron negates aileron_up_limit 25 twice
        /// and gives 25. A spoiler always starts at 0.
        /// </summary>
        private double CheckLowerDeflectionLimit(string name, double angle)
        {
            double ret = 0;
            bool found = false;

            switch (name.ToLower())
            {
                case "elevator":
                    found = _deflectionLimits.TryGetValue("elevator_down_limit", out ret);
                    break;
                case "left_ailer":
                    found = _deflectionLimits.TryGetValue("aileron_down_limit", out ret);
                    break;
                case "right_ailer":
                    found = _deflectionLimits.TryGetValue("aileron_up_limit", out ret);
                    ret *= -1;
                    break;
                case "rudder":
                    found = _deflectionLimits.TryGetValue("rudder_limit", out ret);
                    break;
                case "elevator_trim":
                    found = _deflectionLimits.TryGetValue("elevator_trim_limit", out ret);
                    break;
                case "spoiler":
                    found = true;
                    ret = 0;
                    break;

            }

            if (!found)
            {
                return angle;
            }

            return -ret;
        }

        /// <summary>
        /// Returns the first argument that is not "0", or null when all three are "0".
        /// </summary>
        private string GetAnimationVariable(string var1, string var2, string var3)
        {
            if (var1 != "0")
            {
                return var1;
            }

            if (var2 != "0")
            {
                return var2;
            }

            return var3 != "0" ? var3 : null;
        }

        /// <summary>
        /// Goes to the label and records a return to the next command, unless the target is the
        /// very next command. A missing label also yields the next command, so nothing is pushed
        /// and return is not expected. Example: a call at 10 to a label at 11 pushes nothing; to a
        /// label at 40 it pushes 11.
        /// </summary>
        private int CallToLabel(string label, int commandIndex, bool isTransform)
        {
            int oldPosition = commandIndex;
            commandIndex = JumpToLabel(label, commandIndex);
            if (commandIndex - oldPosition != 1)
            {
                _callStack.Push(oldPosition + 1);
                _isTransformStack.Push(isTransform);
            }
            return commandIndex;
        }

        /// <summary>
        /// Arguments 0 to 2 are the position, 3 to 5 the size, 6 to 13 eight level start values,
        /// and each further group of eight gives one node's child entries. 255 becomes -2 and 254
        /// becomes -1; other entries are offset by the level value of their slot for node 0, or by
        /// the level of the highest j whose start is not above the node number. Example: levels
        /// starting 1, 9 and node 3 offsets its entries by 1.
        /// </summary>
        private CrashTree DecodeCrashOctTree(ScasmCommand sca)
        {
            CrashTree tree = new CrashTree
            {
                Position = new Vector3D(ToDouble(sca.Arguments[0]), ToDouble(sca.Arguments[1]), ToDouble(sca.Arguments[2])),
                Size = new Vector3D(ToDouble(sca.Arguments[3]), ToDouble(sca.Arguments[4]), ToDouble(sca.Arguments[5]))
            };

            int[] levels = new int[8];
            for (int i = 0; i < 8; i++)
            {
                levels[i] = Convert.ToInt32(sca.Arguments[6 + i]);
            }

            // Fourteen header arguments are followed by groups of eight; a partial group at the
            // end is ignored.
            int maxLevel = (sca.Arguments.Count - 14)/8;

            for (int i = 0; i < maxLevel; i++)
            {
                int parent = 0;
                for( int j = 7; j >= 0; j--) {
                    if (i >= levels[j])
                    {
                        parent = j;
                        break;
                    }
                }

                int[] all = new int[8];
                for (int j = 0; j < 8; j++)
                {
                    int p = Convert.ToInt32(sca.Arguments[14 + 8 * i + j]);
                    if (p == 255)
                    {
                        p = -2;
                    }
                    else if (p == 254)
                    {
                        p = -1;
                    }
                    else
                    {
                        if (i == 0)
                        {
                            p += levels[j];
                        }
                        else
                        {
                            p += levels[parent];
                        }
                    }
                    all[j] = p;
                }
                tree.AddNode(all);
            }

            tree.GenerateGeometry();

            return tree;
        }

        /// <summary>
        /// Argument 0 is the name, 1 the numeric platform type, and the rest are x, y, z triples
        /// forming one polygon that is triangulated with an automatic normal.
        /// </summary>
        private AttachedPlatform DecodePlatform(ScasmCommand sca)
        {
            AttachedPlatform plat = new AttachedPlatform(true)
            {
                PlatformType = (PlatformType) Convert.ToInt32(sca.Arguments[1]),
                Name = sca.Arguments[0]
            };

            Polygon pol = new Polygon();
            for (int i = 2; i < sca.Arguments.Count; i += 3)
            {
                pol.AddVertex(new Vertex(ToDouble(sca.Arguments[i]), ToDouble(sca.Arguments[i + 1]), ToDouble(sca.Arguments[i + 2])));
            }
            pol.SetNormal(AutoNormalOptions.AutoNormal, false);

            plat.TriangleList.AddRange(Triangulator.TriangulatePolygon(pol));

            return plat;
        }

        /// <summary>
        /// Returns the label's own index; the label is a no-op, so execution continues after it. If
        /// that label sits right before the current command, the jump would repeat forever, so the
        /// pass is stopped; the index is still returned.
        /// </summary>
        private int JumpToLabel(string label, int commandIndex)
        {
            if (_labelDict.ContainsKey(label))
            {
                if (_labelDict[label] + 1 == commandIndex)
                {
                    _finishedObject = true;
                    RaiseLogEvent("Jump to label " + label + " would result in endless loop. Stopping reading of this object", EventLogLevel.Warning);
                }
                return _labelDict[label];
            }
            RaiseLogEvent("Label " + label + " does not exist in file, trying to continue at next command", EventLogLevel.Warning);
            return commandIndex + 1;
        }

        /// <summary>
        /// Rebuilds each current part with a copy of its material carrying the bias, so geometry
        /// added afterward goes to a separate biased part under the current node.
        /// </summary>
        private void SetZBias(double zBias)
        {
            if ((_modelPartNoTex != null) && (_modelPartNoTex.Material != null))
            {
                // create a new material, because we don't want to change the properties of the existing one
                Material newMat = _modelPartNoTex.Material.Clone();
                if (newMat != null)
                {
                    newMat.ZBias = zBias;
                    _modelPartNoTex = _obj.GetPart(_attachNodeStack.Peek(), newMat);
                }
            }
            if ((_modelPartTex != null) && (_modelPartTex.Material != null))
            {
                // create a new material, because we don't want to change the properties of the existing one
                Material newMat = _modelPartTex.Material.Clone();
                if (newMat != null)
                {
                    newMat.ZBias = zBias;
                    _modelPartTex = _obj.GetPart(_attachNodeStack.Peek(), newMat);
                }
            }
        }

        #endregion

        #region converting

        /// <summary>
        /// Arguments 2 to 4 give the position. When argument 8 starts with "0x", characters 2 to 7
        /// are three hex colour pairs, e.g. "0xFF8000" gives 255, 128, 0; otherwise arguments 9 to
        /// 11 are decimal components.
        /// </summary>
        private AttachedLight Light2AttachedLight(ScasmCommand sca, string name)
        {
            AttachedLight light = new AttachedLight(LightType.Point, LightCategory.Other) {Name = name, Position = new Vector3D(ToDouble(sca.Arguments[2]), ToDouble(sca.Arguments[3]), ToDouble(sca.Arguments[4]))};
            if (sca.Arguments[8].StartsWith("0x"))
            {
                int intValue = Convert.ToInt32(sca.Arguments[8].Substring(2, 2), 16);
                int intValue2 = Convert.ToInt32(sca.Arguments[8].Substring(4, 2), 16);
                int intValue3 = Convert.ToInt32(sca.Arguments[8].Substring(6, 2), 16);
                light.Color.R = intValue;
                light.Color.G = intValue2;
                light.Color.B = intValue3;
            }
            else
            {

                light.Color.R = Convert.ToInt32(sca.Arguments[9]);
                light.Color.G = Convert.ToInt32(sca.Arguments[10]);
                light.Color.B = Convert.ToInt32(sca.Arguments[11]);
            }
            return light;
        }

        /// <summary>
        /// Argument 0 is an index offset, or "q" for none; the rest are index triples. A triangle
        /// with any unknown index is skipped. Example: "10 0 1 2" uses vertices 10, 11 and 12.
        /// </summary>
        private List<Triangle> DrawTriList2TriList(ScasmCommand sca)
        {
            List<Triangle> triList = new List<Triangle>();
            string first = sca.Arguments[0];
            int vertexOffset = 0;
            if (first != "q")
            {
                vertexOffset = Convert.ToInt32(first);
            }

            for (int i = 0; i < sca.Arguments.Count - 1; i += 3)
            {
                Triangle tri = new Triangle();
                bool indexError = false;
                for (int j = 0; j < 3; j++)
                {
                    int vertexNum = Convert.ToInt32(sca.Arguments[i + j + 1]) + vertexOffset;
                    if (_vertexList.ContainsKey(vertexNum))
                    {
                        tri.Vertices[j] = _vertexList[vertexNum].Clone();
                    }
                    else
                    {
                        indexError = true;
                    }
                }
                if (indexError == false)
                {
                    triList.Add(tri);
                }
            }

            return triList;
        }

        /// <summary>
        /// bitmap takes the file name from argument 0. loadbitmap takes it lowercased from argument
        /// 6 and, when argument 1 contains "L", adds an emissive texture named with an "_lm"
        /// suffix, e.g. "wall.bmp" gives "wall_lm.bmp". Colours are fixed to white diffuse and grey
        /// ambient.
        /// </summary>
        private ModelPart Bitmap2ModelPart(ScasmCommand sca, ObjectModel obj)
        {
            Material mat = new Material();
            if (sca.Command.ToLower() == "bitmap")
            {
                mat.DiffuseTexture = sca.Arguments[0].Trim('"');
            }
            else
            {
                mat.DiffuseTexture = sca.Arguments[6].ToLower().Trim('"');
                if (sca.Arguments[1].Contains("L"))
                {
                    string lightMapTexture = Path.GetFileNameWithoutExtension(mat.DiffuseTexture) + "_lm" + Path.GetExtension(mat.DiffuseTexture);
                    mat.EmissiveTexture = lightMapTexture;
                }
            }
            mat.DiffuseColor = new Color(1, 1, 1);
            mat.AmbientColor = new Color(0.392156, 0.392156, 0.392156);
            mat.SpecularColor = new Color(0, 0, 0);
            mat.EmissiveColor = new Color(0, 0, 0);

            return obj.GetPart(_attachNodeStack.Peek(), mat);
        }

        /// <summary>
        /// With a known texture index, the texture's material is cloned and, when the material
        /// index is known too, takes that material's four colours. Otherwise a known material gives
        /// a colour-only part; failing both, a blank material is used. Unknown indices are logged.
        /// </summary>
        private ModelPart SetMaterial2ModelPart(ScasmCommand sca, ObjectModel obj, int defaultLod)
        {
            int mat = Convert.ToInt32(sca.Arguments[0]);
            int tex = Convert.ToInt32(sca.Arguments[1]);
            if (tex != -1)
            {
                if (_textureList.ContainsKey(tex))
                {
                    Material newMat = _textureList[tex].Clone();
                    if ((mat != -1) && (_materialList.ContainsKey(mat)))
                    {
                        Material oldMat = _materialList[mat];
                        newMat.DiffuseColor = oldMat.DiffuseColor;
                        newMat.AmbientColor = oldMat.AmbientColor;
                        newMat.SpecularColor = oldMat.SpecularColor;
                        newMat.EmissiveColor = oldMat.EmissiveColor;
                    }
                    return obj.GetPart(_attachNodeStack.Peek(), newMat, defaultLod);
                }
                RaiseLogEvent(string.Format("Texture index {0} not in material list", tex), EventLogLevel.Warning);
            }

            if (mat != -1)
            {
                if (_materialList.ContainsKey(mat))
                {
                    Material oldMat = _materialList[mat];
                    return obj.GetPart(_attachNodeStack.Peek(), oldMat.DiffuseColor, oldMat.AmbientColor, oldMat.SpecularColor, oldMat.EmissiveColor, defaultLod);
                }
                RaiseLogEvent(string.Format("Material index {0} not in material list", mat), EventLogLevel.Warning);
            }

            return obj.GetPart(_attachNodeStack.Peek(), new Material(), defaultLod);
        }

        /// <summary>
        /// Unparsable text gives 0. NumberStyles.Any with invariant format accepts forms such as
        /// "1,000" (1000) and "1e3".
        /// </summary>
        private double ToDouble(string arg)
        {
            double.TryParse(arg, System.Globalization.NumberStyles.Any, System.Globalization.NumberFormatInfo.InvariantInfo, out double val);
            return val;
        }

        private double Argument2Double(string arg, double defaultValue)
        {
            if (double.TryParse(arg, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.NumberFormatInfo.InvariantInfo, out double dblValue))
            {
                return dblValue;
            }

            return defaultValue;
        }

        /// <summary>
        /// Degrees, minutes and seconds separated by ':' are summed with each part divided by 60 to
        /// the power of its position. Example: "N47:30:00" gives 47.5 and "W122:15" gives -122.25.
        /// </summary>
        private double Coordinate2Double(string coordinate)
        {
            double sign = 1;
            if (coordinate.StartsWith("S") || coordinate.StartsWith("W"))
            {
                sign = -1;
            }
            coordinate = coordinate.TrimStart('N', 'S', 'E', 'W');
            string[] st = coordinate.Split(':');
            double res = 0;

            for (int i = 0; i < st.Length; i++)
            {
                res = res + ToDouble(st[i]) / Math.Pow(60, i);
            }
            return sign * res;
        }

        private int HexArgument2Int(string arg, int defaultValue)
        {
            // AllowHexSpecifier parses digits only, so "1A" gives 26 while a "0x" prefix fails and
            // returns the default.
            if (int.TryParse(arg, System.Globalization.NumberStyles.AllowHexSpecifier, null, out int intValue))
            {
                return intValue;
            }

            return defaultValue;
        }

        private int Argument2Int(string arg, int defaultValue)
        {
            if (int.TryParse(arg, out int intValue))
            {
                return intValue;
            }

            return defaultValue;
        }

        /// <summary>
        /// Parses with the current culture and clamps to the int range; Convert.ToInt32 rounds
        /// halves to even, so 2.5 gives 2.
        /// </summary>
        private int DoubleArgument2Int(string arg, int defaultValue)
        {
            if (double.TryParse(arg, out double dblValue))
            {
                if (dblValue > int.MaxValue)
                {
                    return int.MaxValue;
                }

                if (dblValue < int.MinValue)
                {
                    return int.MinValue;
                }
                return Convert.ToInt32(dblValue);
            }

            return defaultValue;
        }

        /// <summary>
        /// A non-numeric argument 0 holds flags that are checked in sequence, later ones
        /// overriding: "a", "ai", "au", "ad", then "m" for normals, and "b", "t", "L" for
        /// texturing. The flag choice sets where vertex indices start (4 with an explicit normal, 5
        /// or 7 with "m" or "L", else 1) and whether each index is followed by u and v. Example: "a
        /// 1 10 20 2 30 40" with per-vertex coordinates gives vertices 1 and 2 with u,v 10,20 and
        /// 30,40 divided by 255.
        /// </summary>
        private List<Triangle> Polygon2TriList(ScasmCommand sca, bool textureMapping, bool shading, bool vecPoly)
        {
            int vertexCountindex;
            int stepSize = 1;

            Vector3D normal = new Vector3D(Vector3D.VectorType.Normal);
            AutoNormalOptions normalProcessing = AutoNormalOptions.NormalFromCurrentVertices;
            AutoTextureOptions textureProcessing = AutoTextureOptions.None;

            if (Double.TryParse(sca.Arguments[0], out double _) == false)
            {
                if (sca.Arguments[0].Contains("a"))
                {
                    normalProcessing = AutoNormalOptions.AutoNormal;
                }
                if (sca.Arguments[0].Contains("ai"))
                {
                    normalProcessing = AutoNormalOptions.AutoNormalInverse;
                }
                if (sca.Arguments[0].Contains("au"))
                {
                    normalProcessing = AutoNormalOptions.AutoNormalUp;
                }
                if (sca.Arguments[0].Contains("ad"))
                {
                    normalProcessing = AutoNormalOptions.AutoNormalDown;
                }
                if (sca.Arguments[0].Contains("m"))
                {
                    normalProcessing = AutoNormalOptions.PolyNormal;
                }
                if (sca.Arguments[0].Contains("b"))
                {
                    textureProcessing = AutoTextureOptions.Box;
                }
                if (sca.Arguments[0].Contains("t"))
                {
                    textureProcessing = AutoTextureOptions.TextureOnly;
                }
                if (sca.Arguments[0].Contains("L"))
                {
                    // lightmap
                    textureProcessing = AutoTextureOptions.LightMap;
                }
            }

             // if texture processing options are different from none, the textureMapping from the command is ingored (FSX using "t" instead of "1")
            if (textureProcessing != AutoTextureOptions.None)
            {
                // Automatic texturing replaces per-vertex coordinates, so the index list then has
                // no u and v entries.
                textureMapping = false;
            }

            if (textureMapping)
            {
                stepSize = 3;
            }

            if (normalProcessing == AutoNormalOptions.NormalFromCurrentVertices)
            {
                vertexCountindex = 4;
            }
            else if (normalProcessing == AutoNormalOptions.PolyNormal || textureProcessing == AutoTextureOptions.LightMap)
            {
                if (vecPoly)
                {
                    vertexCountindex = 7;
                }
                else
                {
                    vertexCountindex = 5;
                }
            }
            else
            {
                 vertexCountindex = 1;
            }

            int vertexCount = (sca.Arguments.Count - vertexCountindex) / stepSize;

            Polygon pol = new Polygon();
            for (int i = 0; i < vertexCount; i++)
            {
                int num = Convert.ToInt32(sca.Arguments[vertexCountindex + i * stepSize]);
                if (_vertexList.ContainsKey(num))
                {
                    Vertex vertex = _vertexList[num].Clone();
                    if (textureMapping)
                    {
                        for (int j = 1; j < 3; j++)
                        {
                            int tmp = Convert.ToInt32(ToDouble(sca.Arguments[vertexCountindex + i * stepSize + j]));
                            // Values above 32768 are taken as negative 16-bit numbers and written
                            // back into the command, so later passes over the same command read
                            // the already converted value. Example: 65280 becomes -256, which
                            // divides to about -1.004.
                            if (tmp > 32768)
                            {
                                tmp = tmp - 65536;
                            }
                            sca.Arguments[vertexCountindex + i * stepSize + j] = tmp.ToString();
                        }

                        vertex.TexCoor.x = ToDouble(sca.Arguments[vertexCountindex + i * stepSize + 1]) / 255;
                        vertex.TexCoor.y = ToDouble(sca.Arguments[vertexCountindex + i * stepSize + 2]) / 255;
                    }
                    pol.AddVertex(vertex);
                }
                else
                {
                    RaiseLogEvent("Vertex index not in VertexList, skipping this vertex", EventLogLevel.Warning);
                }
            }

            if (textureProcessing != AutoTextureOptions.None)
            {
                if (textureProcessing == AutoTextureOptions.LightMap)
                {
                    // Lightmap mapping passes arguments 1, 3, 4 and 2, each divided by 255.
                    pol.AutoTextureMapping(ToDouble(sca.Arguments[1])/255, ToDouble(sca.Arguments[3])/255, ToDouble(sca.Arguments[4])/255, ToDouble(sca.Arguments[2])/255);
                }
                else
                {
                    pol.AutoTextureMapping(0, 1, 0, 1);
                }

            }

            // With a numeric first argument, arguments 0 to 2 are the normal; with "m" it is read
            // from 1 to 3, or 4 to 6 for vector polygons; otherwise the chosen automatic option
            // computes it.
            if (normalProcessing == AutoNormalOptions.NormalFromCurrentVertices)
            {
                normal.x = ToDouble(sca.Arguments[0]);
                normal.y = ToDouble(sca.Arguments[1]);
                normal.z = ToDouble(sca.Arguments[2]);
                pol.SetNormal(normal, shading);
            }
            else if (normalProcessing == AutoNormalOptions.PolyNormal)
            {
                if (vecPoly)
                {
                    normal.x = ToDouble(sca.Arguments[4]);
                    normal.y = ToDouble(sca.Arguments[5]);
                    normal.z = ToDouble(sca.Arguments[6]);
                }
                else
                {
                    normal.x = ToDouble(sca.Arguments[1]);
                    normal.y = ToDouble(sca.Arguments[2]);
                    normal.z = ToDouble(sca.Arguments[3]);
                }
                pol.SetNormal(normal, shading);
            }
            else 
            {
               pol.SetNormal(normalProcessing, shading);
            }

            List<Triangle> triList = Triangulator.TriangulatePolygon(pol, out var success);
            if (!success)
            {
                RaiseLogEvent("The triangulation failed, some polygons might be missing!", EventLogLevel.Warning);
            }
            return triList;
        }

        private Color RgbColor2Color(ScasmCommand sca)
        {
            // Arguments 1 to 3 are 0 to 255 components scaled to 0 to 1.
            Color blub = new Color(ToDouble(sca.Arguments[1]) / 255, ToDouble(sca.Arguments[2]) / 255, ToDouble(sca.Arguments[3]) / 255);
            return blub;
        }

        /// <summary>
        /// Both codes are parsed as hex, so colour "0A" is entry 10 and type "68" is 104. The
        /// colour index selects a fixed table entry, with black for unknown indices. Type 104 sets
        /// alpha 0.5, and type 240 with an index below 15 makes the emissive variant black.
        /// </summary>
        private Color SurfaceColor2Color(string colorCode, string type, bool emissive = false)
        {
            int col = HexArgument2Int(colorCode, 0);
            int typ = HexArgument2Int(type, 0);
            Color color;

            switch (col)
            {
                case 0:
                    color = new Color(0.0, 0.0, 0.0);
                    break;
                case 1:
                    color = new Color(0.25, 0.25, 0.25);
                    break;
                case 2:
                    color = new Color(0.5, 0.5, 0.5);
                    break;
                case 3:
                    color = new Color(0.75, 0.75, 0.75);
                    break;
                case 4:
                    color = new Color(1, 1, 1);
                    break;
                case 5:
                    color = new Color(1, 0.25, 0.25);
                    break;
                case 6:
                    color = new Color(0.25, 1, 0.25);
                    break;
                case 7:
                    color = new Color(0.25, 0.25, 1);
                    break;
                case 8:
                    color = new Color(1, 0.5, 0.0);
                    break;
                case 9:
                    color = new Color(1, 1, 0.0);
                    break;
                case 10:
                    color = new Color(0.5, 0.625, 0.25);
                    break;
                case 11:
                    color = new Color(0.875, 0.75, 0.5);
                    break;
                case 12:
                    color = new Color(0.75, 0.3, 0.2);
                    break;
                case 13:
                    color = new Color(0.5, 0.6, 0.25);
                    break;
                case 14:
                    color = new Color(0.0, 0.375, 0.5);
                    break;
                case 15:
                    color = new Color(1, 0.0, 0.0);
                    break;
                case 16:
                    color = new Color(0.25, 1, 0.25);
                    break;
                case 17:
                    color = new Color(0.0, 0.0, 0.75);
                    break;
                case 18:
                    color = new Color(0.5, 0.5, 1);
                    break;
                case 19:
                    color = new Color(1, 0.5, 0.0);
                    break;
                case 20:
                    color = new Color(1, 1, 0.0);
                    break;
                case 21:
                    color = new Color(1, 1, 1);
                    break;
                case 22:
                    color = new Color(0.75, 0.75, 0.75);
                    break;
                default:
                    color = new Color(0.0, 0.0, 0.0);
                    break;
            }

            if (typ == 104)
            {
                color.a = 0.5;
            }
            else if (typ == 240 && col < 15 && emissive)
            {
                color = new Color(0, 0, 0);
            }

            return color;
        }

        /// <summary>
        /// Sets one vertex from index and x, y, z, replacing any earlier vertex with the same
        /// index.
        /// </summary>
        private void Point2VertexList(ScasmCommand sca)
        {
            int vertexNumber = Convert.ToInt32(sca.Arguments[0]);
            Vertex vertex = new Vertex(ToDouble(sca.Arguments[1]), ToDouble(sca.Arguments[2]), ToDouble(sca.Arguments[3]));
            if (_vertexList.ContainsKey(vertexNumber))
            {
                _vertexList[vertexNumber] = vertex;
            }
            else
            {
                _vertexList.Add(vertexNumber, vertex);
            }
        }

        /// <summary>
        /// Argument 0 is the first index and each x, y, z triple takes the next. Example: 5
        /// followed by two triples sets vertices 5 and 6.
        /// </summary>
        private void Points2VertexList(ScasmCommand sca)
        {
            int vertexNumber = Convert.ToInt32(sca.Arguments[0]);
            for (int i = 1; i < sca.Arguments.Count - 1; i += 3)
            {
                Vertex vertex = new Vertex(ToDouble(sca.Arguments[i]), ToDouble(sca.Arguments[i + 1]), ToDouble(sca.Arguments[i + 2]));
                if (_vertexList.ContainsKey(vertexNumber))
                {
                    _vertexList[vertexNumber] = vertex;
                }
                else
                {
                    _vertexList.Add(vertexNumber, vertex);
                }
                ++vertexNumber;
            }
        }

        /// <summary>
        /// A leading mode selects how normals are made. "a" uses the normalised position; "xy",
        /// "xz" and "yz" keep only those two position components, e.g. (3, 4, 7) with "xy" gives
        /// (0.6, 0.8, 0). "m" reads three normal values divided by 32768 and "p" rotates (1, 0, 0)
        /// by two angles. Without a mode, argument 0 is the start index with six values per vertex.
        /// </summary>
        private void VecPoints2VertexList(ScasmCommand sca)
        {
            if (sca.Arguments[0] == "a" || sca.Arguments[0] == "xy" || sca.Arguments[0] == "yz" || sca.Arguments[0] == "xz")
            {
                int vertexNumber = Convert.ToInt32(sca.Arguments[1]);
                for (int i = 2; i < sca.Arguments.Count - 2; i += 3)
                {
                    Vertex vertex = new Vertex(ToDouble(sca.Arguments[i]), ToDouble(sca.Arguments[i + 1]), ToDouble(sca.Arguments[i + 2])) {Normal = {x = 0, y = 0, z = 0}};

                    if (sca.Arguments[0] == "a")
                    {
                        vertex.Normal = vertex.Coor.Clone().Normalize();
                    }
                    else if (sca.Arguments[0] == "xy")
                    {
                        vertex.Normal.x = vertex.Coor.x;
                        vertex.Normal.y = vertex.Coor.y;
                        vertex.Normal = vertex.Normal.Normalize();
                    }
                    else if (sca.Arguments[0] == "xz")
                    {
                        vertex.Normal.x = vertex.Coor.x;
                        vertex.Normal.z = vertex.Coor.z;
                        vertex.Normal = vertex.Normal.Normalize();
                    }
                    else if (sca.Arguments[0] == "yz")
                    {
                        vertex.Normal.y = vertex.Coor.y;
                        vertex.Normal.z = vertex.Coor.z;
                        vertex.Normal = vertex.Normal.Normalize();
                    }
                   
                    if (_vertexList.ContainsKey(vertexNumber))
                    {
                        _vertexList[vertexNumber] = vertex;
                    }
                    else
                    {
                        _vertexList.Add(vertexNumber, vertex);
                    }
                    ++vertexNumber;
                }
                return;
            }

            if (sca.Arguments[0] == "m")
            {
                int vertexNumber = Convert.ToInt32(sca.Arguments[1]);
                for (int i = 2; i < sca.Arguments.Count - 2; i += 6)
                {
                    Vertex vertex = new Vertex(ToDouble(sca.Arguments[i]), ToDouble(sca.Arguments[i + 1]), ToDouble(sca.Arguments[i + 2])) {Normal = {x = ToDouble(sca.Arguments[i + 3])/32768, y = ToDouble(sca.Arguments[i + 4])/32768, z = ToDouble(sca.Arguments[i + 5])/32768}};
                    if (_vertexList.ContainsKey(vertexNumber))
                    {
                        _vertexList[vertexNumber] = vertex;
                    }
                    else
                    {
                        _vertexList.Add(vertexNumber, vertex);
                    }
                    ++vertexNumber;
                }
                return;
            }

            if (sca.Arguments[0] == "p")
            {
                int vertexNumber = Convert.ToInt32(sca.Arguments[1]);
                for (int i = 2; i < sca.Arguments.Count - 2; i += 5)
                {
                    Vertex vertex = new Vertex(ToDouble(sca.Arguments[i]), ToDouble(sca.Arguments[i + 1]), ToDouble(sca.Arguments[i + 2])) {Normal = {x = 1, y = 0, z = 0}};
                    Transformation rot = new Transformation();
                    rot.SetRotation(ToDouble(sca.Arguments[i + 4]), 0, ToDouble(sca.Arguments[i + 3]), AxisRotationOrder.yxz);
                    vertex.Normal = rot.Apply(vertex.Normal);

                    if (_vertexList.ContainsKey(vertexNumber))
                    {
                        _vertexList[vertexNumber] = vertex;
                    }
                    else
                    {
                        _vertexList.Add(vertexNumber, vertex);
                    }
                    ++vertexNumber;
                }
                return;
            }

            {
                int vertexNumber = Convert.ToInt32(sca.Arguments[0]);
                for (int i = 1; i < sca.Arguments.Count - 1; i += 6)
                {
                    Vertex vertex = new Vertex(ToDouble(sca.Arguments[i]), ToDouble(sca.Arguments[i + 1]), ToDouble(sca.Arguments[i + 2])) { Normal = { x = ToDouble(sca.Arguments[i + 3]) / 32768, y = ToDouble(sca.Arguments[i + 4]) / 32768, z = ToDouble(sca.Arguments[i + 5]) / 32768 } };
                    if (_vertexList.ContainsKey(vertexNumber))
                    {
                        _vertexList[vertexNumber] = vertex;
                    }
                    else
                    {
                        _vertexList.Add(vertexNumber, vertex);
                    }
                    ++vertexNumber;
                }
            }
        }

        /// <summary>
        /// Eight values per vertex: position, a normal or "p" followed by two angles, then texture
        /// coordinates. The "p" form rotates (1, 0, 0) by the negated first angle and 90 minus the
        /// second.
        /// </summary>
        private void VertexList2VertexList(ScasmCommand sca)
        {
            int vertexNumber = Convert.ToInt32(sca.Arguments[0]);
            for (int i = 1; i < sca.Arguments.Count - 1; i += 8)
            {
                Vertex vertex = new Vertex(ToDouble(sca.Arguments[i]), ToDouble(sca.Arguments[i + 1]), ToDouble(sca.Arguments[i + 2]));
                if (sca.Arguments[i + 3] == "p")
                {
                    double facade = ToDouble(sca.Arguments[i + 4]);
                    double depth = ToDouble(sca.Arguments[i + 5]);

                    Transformation rot = new Transformation();
                    rot.SetRotation(-facade, 0, 90 - depth, AxisRotationOrder.yxz);
                    Vector3D normal = new Vector3D(1, 0, 0);
                    normal = rot.Apply(normal);
                    vertex.Normal = normal;
                }
                else
                {
                    vertex.Normal.x = ToDouble(sca.Arguments[i + 3]);
                    vertex.Normal.y = ToDouble(sca.Arguments[i + 4]);
                    vertex.Normal.z = ToDouble(sca.Arguments[i + 5]);
                }
                vertex.TexCoor.x = ToDouble(sca.Arguments[i + 6]);
                vertex.TexCoor.y = ToDouble(sca.Arguments[i + 7]);

                if (_vertexList.ContainsKey(vertexNumber))
                {
                    _vertexList[vertexNumber] = vertex;
                }
                else
                {
                    _vertexList.Add(vertexNumber, vertex);
                }
                ++vertexNumber;
            }
        }

        /// <summary>
        /// Argument 0 is the first index; each material takes sixteen values, RGBA for diffuse,
        /// ambient, specular and emissive in that order.
        /// </summary>
        private void MaterialList2MaterialList(ScasmCommand sca)
        {
            int matNumber = Convert.ToInt32(sca.Arguments[0]);
            for (int j = 0; j < sca.Arguments.Count - 1; j += 17)
            {
                Color diff = new Color(ToDouble(sca.Arguments[j + 1]), ToDouble(sca.Arguments[j + 2]), ToDouble(sca.Arguments[j + 3]), ToDouble(sca.Arguments[j + 4]));
                Color am = new Color(ToDouble(sca.Arguments[j + 5]), ToDouble(sca.Arguments[j + 6]), ToDouble(sca.Arguments[j + 7]), ToDouble(sca.Arguments[j + 8]));
                Color spec = new Color(ToDouble(sca.Arguments[j + 9]), ToDouble(sca.Arguments[j + 10]), ToDouble(sca.Arguments[j + 11]), ToDouble(sca.Arguments[j + 12]));
                Color emi = new Color(ToDouble(sca.Arguments[j + 13]), ToDouble(sca.Arguments[j + 14]), ToDouble(sca.Arguments[j + 15]), ToDouble(sca.Arguments[j + 16]));
                Material mat = new Material(diff, am, spec, emi);
                if (_materialList.ContainsKey(matNumber))
                {
                    _materialList[matNumber] = mat;
                }
                else
                {
                    _materialList.Add(matNumber, mat);
                }
                ++matNumber;
            }
        }

        /// <summary>
        /// Entries take eight arguments: group number first and file name last. Group 0 to 255
        /// starts a new base texture at the running index; groups 256, 512, 768, 1024 and 1280 add
        /// overlay, reflection, light-map or detail textures to the preceding base. The index
        /// advances for every entry, so a modifier's index stays empty. Example: a base entry then
        /// a 256 entry puts the overlay on the base and leaves the next index unused.
        /// </summary>
        private void TextureList2TextureList(ScasmCommand sca)
        {
            Material mat = null;
            int num = Convert.ToInt32(sca.Arguments[0]);
            for (int i = 0; i < (sca.Arguments.Count - 1) / 8; i++)
            {
                int groupNum = Convert.ToInt32(sca.Arguments[8 * i + 1]);
                if (mat != null && groupNum > 255)
                {
                    if (groupNum == 256)
                    {
                        // overlay texture
                        mat.EmissiveTexture = sca.Arguments[8 * i + 8];
                        mat.EmissiveMode = EmissiveMode.DiffuseColourTwoPasses;
                    }
                    else if (groupNum == 512)
                    {
                        // reflection texture
                        mat.SpecularTexture = sca.Arguments[8 * i + 8];
                        mat.UseGlobalEnvironmentMap = true;
                        if (mat.SpecularTexture == mat.DiffuseTexture)
                        {
                            mat.BlendEnvironmentByInverseDiffuseAlpha = true;
                        }
                        else
                        {
                            mat.BlendEnvironmentBySpecularAlpha = true;
                        }
                    }
                    else if (groupNum == 768 || groupNum == 1024)
                    {
                        // light map, also often used for blurry textures
                        mat.EmissiveTexture = sca.Arguments[8 * i + 8];
                        mat.EmissiveMode = EmissiveMode.AlwaysOn;
                    }
                    else if (groupNum == 1280)
                    {
                        // detail texture
                        mat.DetailTexture = sca.Arguments[8 * i + 8];
                    }
                }
                else
                {
                    mat = new Material {DiffuseTexture = sca.Arguments[8 * i + 8], DiffuseColor = new Color(1, 1, 1), AmbientColor = new Color(0.392156, 0.392156, 0.392156), SpecularColor = new Color(0, 0, 0) , EmissiveColor = new Color(0, 0, 0)};
                    if (_textureList.ContainsKey(num))
                    {
                        _textureList[num] = mat;
                    }
                    else
                    {
                        _textureList.Add(num, mat);
                    }
                }
                ++num;
            }
        }

        #endregion

        #region override

        /// <summary>
        /// Accepts the listed script extensions, compared case-insensitively.
        /// </summary>
        public override bool CanRead(string filename)
        {
            return Path.GetExtension(filename.ToLower()) == ".api" || Path.GetExtension(filename.ToLower()) == ".scm" || Path.GetExtension(filename.ToLower()) == ".sca" || Path.GetExtension(filename.ToLower()) == ".txt" || Path.GetExtension(filename.ToLower()) == ".scd" || Path.GetExtension(filename.ToLower()) == ".scc" || Path.GetExtension(filename.ToLower()) == ".sbm";
        }

        /// <summary>
        /// Releases pass state and resets scale, bias and the variable substitution so the reader
        /// can be used for another file.
        /// </summary>
        public override void CleanUp()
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
}
