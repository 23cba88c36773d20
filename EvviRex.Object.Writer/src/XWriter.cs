/*
 * Converts an ObjectModel into DirectX text .x files for six output formats, and writes side files
 * as needed: .fx effects for attached lights, MakeMDL.parts.xml for the FS2004 formats, and an
 * .xanim animation library for later versions. WriteFormat sets the target version from the
 * format, loads the automatic animation directions and clones the model. It then writes a single
 * file, or, for the FS2004 formats, one file per representation (and per LOD for aircraft)
 * followed by a pass that only writes the parts XML. WriteXFile clones again into _localObj and
 * runs version-specific passes that rename, reshape and re-axis animations, visibility conditions
 * and attach points, then streams the header, materials and a nested frame tree through _xFile.
 * Frame numbers handed out during the frame walk are what AnimationSet blocks and .xanim streams
 * refer to, so those are written after the walk, and because all of this state lives in fields one
 * instance writes one file at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Text;
using System.Globalization;
using System.Runtime.CompilerServices;
using EvviRex.Coordinates;
using EvviRex.Geometry;
using EvviRex.Interfaces.Events;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Object.Processor;
using EvviRex.ParticleEffects;
using EvviRex.Utils;
using EvviRex.Utils.FS;

namespace EvviRex.Object.Writer
{
    /// <summary>
    /// Keeps per-write state in fields rather than passing it around: WriteXFile replaces
    /// _localObj, recreates the frame dictionaries and alpha cache and reopens _xFile on every
    /// call, and the Write* helpers all read those fields, so two writes must not interleave on one
    /// instance.
    /// </summary>
    public class XWriter : ObjectWriter
    {
        /// <summary>
        /// Consulted only in WriteMaterial for the FS2004 alpha-channel check; when it is null that
        /// check is skipped and minAlpha stays at 1.0.
        /// </summary>
        private ITextureCache _textureCache;
        /// <summary>
        /// Writer for the .x file being produced; it is opened in WriteXFile and closed once the
        /// frame tree and any AnimationSet are written, so every helper that writes through it must
        /// run between those two points.
        /// </summary>
        private StreamWriter _xFile;
        /// <summary>
        /// Full path of the current .x file; GetXmlCode puts generated .fx files in its directory
        /// and WriteXFile derives the .xanim file name from it, so it must be set before the frame
        /// walk starts.
        /// </summary>
        private string _xFileName;
        /// <summary>
        /// Set by SetVersion before any other work and read by nearly every branch; WriteXFile also
        /// tests _xVersion &gt; FsVersion.FS2004, which depends on how FsVersion orders its values.
        /// </summary>
        private FsVersion _xVersion;
        /// <summary>
        /// Set to true only by the X_9_AIRCRAFT case in SetVersion; it switches light mapping, VC
        /// texture flipping, the PartData skip, attached-object meshes and several material name
        /// choices.
        /// </summary>
        private bool _isFs2004Aircraft;
        /// <summary>
        /// Frame number of each node, assigned in the order WriteSceneGraphNode visits nodes
        /// (pre-order, the root first as 0). Frame names, mesh and material indices, AnimLinkName
        /// entries and .xanim partName values are all built from it, so WriteAnimation and
        /// WriteXanimFile only work after the frame walk has filled it.
        /// </summary>
        private Dictionary<SceneGraphNode, int> _frameNumDict;
        /// <summary>
        /// Exact frame name written for each node, kept so WriteAnimation can reference the frame
        /// inside its braces with the same string that GetNodeName produced.
        /// </summary>
        private Dictionary<SceneGraphNode, string> _frameNameDict;
        /// <summary>
        /// Animation names from the FS2004_AUTOMATIC section mapped to their expected axis; it
        /// serves both as the list of automatic animation names and as the reference axis used by
        /// CheckAutoAnimationDirection and CheckAutoAnimationVisCond.
        /// </summary>
        private Dictionary<string, Vector3D> _autoAnimationDirection;
        /// <summary>
        /// Per-file cache of whether a diffuse texture has an alpha channel, keyed by the texture
        /// name as stored in the material, so each texture image is inspected at most once per
        /// written .x file.
        /// </summary>
        private Dictionary<string, bool> _alphaChannelCache;
        /// <summary>
        /// Working copy that all preparation passes change and all Write* helpers read; it is
        /// replaced at the start of each WriteXFile call, so nothing done to it carries over to the
        /// next file.
        /// </summary>
        private ObjectModel _localObj;

        /// <summary>
        /// The four arrays are parallel: entry i of each describes one output format, so index 1
        /// pairs the second description with ShortFormat.X_9_AIRCRAFT and
        /// MultipleRepresentationSupport.Full. Adding or reordering a format means changing all
        /// four arrays at the same position, and SetVersion must map the new ShortFormat.
        /// </summary>
        public XWriter(ITextureCache textureCache) : base(["x", "x", "x", "x", "x", "x"],
            ["FS2004 scenery object X file", "FS2004 aircraft object X file", "FSX object X file", "P3D v2 object X file", "P3D v4 object X file", "P3D v4.4 object X file"],
            [ShortFormat.X_9_SCENERY, ShortFormat.X_9_AIRCRAFT, ShortFormat.X_X, ShortFormat.X_P2, ShortFormat.X_P4, ShortFormat.X_P44],
            [MultipleRepresentationSupport.ExternalShadow, MultipleRepresentationSupport.Full, MultipleRepresentationSupport.None, MultipleRepresentationSupport.None, MultipleRepresentationSupport.None, MultipleRepresentationSupport.None])
        {
            _textureCache = textureCache;
        }

        /// <summary>
        /// Builds the XML text that WriteSceneGraphNode embeds in a PartData block. Visibility and
        /// mouse rectangle entries are emitted only for versions other than FS2004, platforms and
        /// attach points add their own elements, and attached lights also write .fx files beside
        /// the .x file as a side effect, so _xFileName must already be set when this runs.
        /// </summary>
        private string GetXmlCode(SceneGraphNode node, int index)
        {
            using (StringWriter xmlFile = new StringWriter())
            {
                xmlFile.Write("<?xml version=\"1.0\" encoding=\"ISO-8859-1\" ?><FSMakeMdlData version=\"9.0\">");
                // Visibility and MouseRect tags are left out for FS2004; there those names go into
                // the frame name through GetNodeName and into MakeMDL.parts.xml instead.
                if (_xVersion != FsVersion.FS2004)
                {
                    if (node.VisibilityCondition != null)
                    {
                        xmlFile.Write("<Visibility name=\"{0}\"></Visibility>", node.VisibilityCondition);
                    }
                }
                if (_xVersion != FsVersion.FS2004)
                {
                    if (node.MouseRectangle != null)
                    {
                        xmlFile.Write("<MouseRect name=\"{0}\"></MouseRect>", node.MouseRectangle);
                    }
                }
                // The node is matched against ModelPart and the attached types independently, so
                // both checks can add elements to the same XML.
                if (node is ModelPart p)
                {
                    if (p.NoCrash)
                    {
                        xmlFile.Write("<NoCrash/>");
                    }
                }
                // WriteAttachedObject tests an AttachedObject for AttachedPlatform, so platforms
                // can arrive here as attached objects; testing AttachedPlatform first keeps them
                // out of the Attachpoint branch and gives them a Platform element followed by
                // NoCrash.
                if (node is AttachedPlatform platform)
                {
                    xmlFile.Write("<Platform name=\"{0}\" surfaceType=\"{1}\" /><NoCrash/>",
                        platform.Name, platform.PlatformType);
                }
                else if (node is AttachedObject attachedObject)
                {
                    // An unnamed attach point takes its name from the frame index passed in, e.g.
                    // index 7 gives attachpoint7; frame numbers are unique within one file, so
                    // these names do not collide.
                    if (!string.IsNullOrEmpty(attachedObject.Name))
                    {
                        xmlFile.Write("<Attachpoint name=\"{0}\">", attachedObject.Name);
                    }
                    else
                    {
                        xmlFile.Write("<Attachpoint name=\"attachpoint{0}\">", index);
                    }
                    if (attachedObject is AttachedEffect attachedEffect)
                    {
                        // Only the effect file's base name is written, e.g. an EffectName ending
                        // in fx_smoke.fx becomes fx_smoke; the parameters are written unchanged.
                        xmlFile.Write("<AttachedObject><Effect effectName=\"{0}\" effectParams=\"{1}\"/></AttachedObject>",
                            Path.GetFileNameWithoutExtension(attachedEffect.EffectName), attachedEffect.EffectParameters);
                    }
                    else if (attachedObject is AttachedLibraryObject attachedLibraryObject)
                    {
                        // FS2004 takes the GUID in the form GuidConverter.FSXtoFS2004 returns;
                        // every other version uses Guid.ToString().
                        string guid = _xVersion == FsVersion.FS2004 ? GuidConverter.FSXtoFS2004(attachedLibraryObject.Guid) : attachedLibraryObject.Guid.ToString();
                        xmlFile.Write("<AttachedObject><LibraryObject name=\"{0}\" scale=\"{1}\"/></AttachedObject>", guid, attachedLibraryObject.Scale);
                    }
                    else if (attachedObject is AttachedLight attachedLight)
                    {
                        string fxFileName;
                        // Spot and point lights get their own .fx writers only for Prepar3Dv4 and
                        // Prepar3Dv5 (the X_P4 and X_P44 formats); every other version, and every
                        // other light type, falls through to a billboard effect. GetFxFilename
                        // receives true for the first two cases and false for the billboard.
                        if (attachedLight.Type == LightType.Spot && (_xVersion == FsVersion.Prepar3Dv4 || _xVersion == FsVersion.Prepar3Dv5))
                        {
                            fxFileName = attachedLight.GetFxFilename(true);
                            // Each .fx goes into the .x file's directory as its name plus .fx, so
                            // lights that yield the same name write the same file. If Strength is
                            // a double, Convert.ToInt32 rounds half to even, so 2.5 gives 2 and
                            // 3.5 gives 4.
                            FxWriter.WriteSpotLightFx(Path.GetDirectoryName(_xFileName) + "\\" + fxFileName + ".fx", attachedLight.Color,
                                Convert.ToInt32(attachedLight.Strength), attachedLight.ShowDuringDay,
                                attachedLight.FlashDuration, attachedLight.InnerConeAngle, attachedLight.OuterConeAngle, attachedLight.FalloffExponent, attachedLight.Range);
                        }
                        else if (attachedLight.Type == LightType.Point && (_xVersion == FsVersion.Prepar3Dv4 || _xVersion == FsVersion.Prepar3Dv5))
                        {
                            fxFileName = attachedLight.GetFxFilename(true);
                            FxWriter.WritePointLightFx(Path.GetDirectoryName(_xFileName) + "\\" + fxFileName + ".fx", attachedLight.Color,
                                Convert.ToInt32(attachedLight.Strength), attachedLight.ShowDuringDay,
                                attachedLight.FlashDuration, attachedLight.FalloffExponent, attachedLight.Range);
                        }
                        else
                        {
                            fxFileName = attachedLight.GetFxFilename(false);
                            FxWriter.WriteBillboardLightFx(Path.GetDirectoryName(_xFileName) + "\\" + fxFileName + ".fx",
                                attachedLight.Color, attachedLight.FlashDuration);
                        }
                        // With UseEffectController a second, controller .fx that refers to the
                        // light effect is written, and the attach point references the controller
                        // instead of the light effect itself; GetControllerName derives the
                        // controller's name.
                        if (ObjectWriterSettings.Default.UseEffectController)
                        {
                            string controllerName = GetControllerName(fxFileName);
                            FxWriter.WriteControllerFx(Path.GetDirectoryName(_xFileName) + "\\" + controllerName + ".fx",
                                fxFileName);
                            xmlFile.Write("<AttachedObject><Effect effectName=\"{0}\" effectParams=\"\"/></AttachedObject>",
                                controllerName);
                        }
                        else
                        {
                            xmlFile.Write("<AttachedObject><Effect effectName=\"{0}\" effectParams=\"\"/></AttachedObject>", fxFileName);
                        }
                    }
                    // Closes the Attachpoint element opened above; it is written only inside the
                    // AttachedObject branch, so the open and close tags stay balanced.
                    xmlFile.Write("</Attachpoint>");
                }
                xmlFile.Write("</FSMakeMdlData>");
                return xmlFile.ToString();
            }
        }

        /// <summary>
        /// Turns a light effect name into its controller name by swapping the fx_ marker for
        /// cntrl_, e.g. fx_spotlight_red becomes cntrl_spotlight_red; a name without any of the
        /// three markers just gets cntrl_ in front, so fx_smoke becomes cntrl_fx_smoke. Replace
        /// swaps every occurrence, not only the first.
        /// </summary>
        private static string GetControllerName(string fxName)
        {
            if (fxName.Contains("fx_light") || fxName.Contains("fx_spotlight") || fxName.Contains("fx_pointlight"))
            {
                return fxName.Replace("fx_light", "cntrl_light").Replace("fx_spotlight", "cntrl_spotlight")
                    .Replace("fx_pointlight", "cntrl_pointlight");
            }

            return "cntrl_" + fxName;
        }

        /// <summary>
        /// Adds a box slightly larger than the model so FS2004 has a mesh to work with (see the
        /// calls in WriteXFile). The box goes on the highest LOD, uses a material whose four
        /// colours are all zero, and is attached under whatever RootNode is at the time of the
        /// call.
        /// </summary>
        private void AddDummyBox(double buffer)
        {
            ModelPart part = new ModelPart { Lod = _localObj.GetHighestLod() };
            Material white = new Material
            {
                AmbientColor = new Color(0, 0, 0, 0),
                DiffuseColor = new Color(0, 0, 0, 0),
                EmissiveColor = new Color(0, 0, 0, 0),
                SpecularColor = new Color(0, 0, 0, 0)
            };

            // The bounding box is measured before the box part exists, so the box does not include
            // itself, and is then grown by the same buffer on all three axes.
            BoundingBox box = _localObj.GetBoundingBox(0.0, false);
            box = box.Buffer(buffer, buffer, buffer);
            part.Material = white;
            part.AddTriangles(ObjectCreator.Box(box));
            _localObj.RootNode.AddChild(part);
        }

        /// <summary>
        /// Gives every part flagged EmptyLod one small triangle (0.01 units along each leg in the
        /// XY plane, normals +Z), assigns it the model's first material and clears the flag, so
        /// WriteModelPart writes a mesh for it instead of skipping it. It needs MaterialList to
        /// hold at least one material whenever such a part exists.
        /// </summary>
        private static void ReplaceEmptyLodByTriangle(ObjectModel objectModel)
        {
            foreach (var part in objectModel.ModelPartList)
            {
                if (part.EmptyLod)
                {
                    Triangle smallTri = new Triangle();
                    smallTri.Vertices[0] = new Vertex(0, 0, 0) { Normal = new Vector3D(0, 0, 1) };
                    smallTri.Vertices[1] = new Vertex(0.01, 0.0, 0) { Normal = new Vector3D(0, 0, 1) };
                    smallTri.Vertices[2] = new Vertex(0.01, 0.01, 0) { Normal = new Vector3D(0, 0, 1) };
                    part.AddTriangles(new List<Triangle> { smallTri });
                    part.Material = objectModel.MaterialList[0];
                    part.EmptyLod = false;
                }
            }
        }

        //-----------------------------------------
        // Writer
        //-----------------------------------------
        private void SetVersion(ShortFormat format)
        {
            // Maps the chosen format to an FsVersion: X_X falls to the default FSX, X_P2 becomes
            // Prepar3Dv3 and X_P44 becomes Prepar3Dv5, the only version for which WriteModelPart
            // writes PBR materials. Only the aircraft case touches _isFs2004Aircraft.
            switch (format)
            {
                case ShortFormat.X_9_SCENERY:
                    _xVersion = FsVersion.FS2004;
                    break;
                case ShortFormat.X_9_AIRCRAFT:
                    _xVersion = FsVersion.FS2004;
                    _isFs2004Aircraft = true;
                    break;
                case ShortFormat.X_P2:
                    _xVersion = FsVersion.Prepar3Dv3;
                    break;
                case ShortFormat.X_P4:
                    _xVersion = FsVersion.Prepar3Dv4;
                    break;
                case ShortFormat.X_P44:
                    _xVersion = FsVersion.Prepar3Dv5;
                    break;
                default:
                    _xVersion = FsVersion.FSX;
                    break;
            }
        }

        /// <summary>
        /// Reads the FS2004_AUTOMATIC section of animation_mapping.ini in the application directory
        /// and parses each value as an x,y,z direction. A value with fewer than three
        /// comma-separated fields gets Vector3D.Up and fields past the third are ignored, so the
        /// value 0,0,1 stores (0, 0, 1) for its key.
        /// </summary>
        private void InitAutomaticAnimationDirectionDict()
        {
            Dictionary<string, string> animationMapping = IniReader.ReadSectionDictionary(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                "animation_mapping.ini"), "FS2004_AUTOMATIC");
            _autoAnimationDirection = new Dictionary<string, Vector3D>();

            foreach (var kvPair in animationMapping)
            {
                string[] splitted = kvPair.Value.Split(',');
                Vector3D dir = Vector3D.Up;
                if (splitted.Length >= 3)
                {
                    dir = new Vector3D(Converter.ToDouble(splitted[0], 0.0, true), Converter.ToDouble(splitted[1], 0.0, true), Converter.ToDouble(splitted[2], 0.0, true));
                }
                _autoAnimationDirection.Add(kvPair.Key, dir);
            }
        }

        /// <summary>
        /// Entry point from the base class. The version must be known and the automatic animation
        /// table loaded before any pass runs, and the passes that follow act on what Clone returns.
        /// FS2004 formats fan out into several files; every other format writes a single file.
        /// </summary>
        protected override void WriteFormat(string filename, ObjectModel objectModel, ShortFormat format)
        {
            SetVersion(format);
            InitAutomaticAnimationDirectionDict();
            ObjectModel clonedModel = objectModel.Clone();

            if (format == ShortFormat.X_9_AIRCRAFT)
            {
                WriteFs2004AircraftXFiles(filename, clonedModel);
            }
            else if (format == ShortFormat.X_9_SCENERY)
            {
                WriteFs2004SceneryXFiles(filename, clonedModel);
            }
            else
            {
                WriteXFile(filename, clonedModel, false);
            }
        }

        /// <summary>
        /// Returns the file name of the highest-LOD aircraft file, preferring the External
        /// representation and falling back to Internal. For out\plane.x with external LODs 0 and
        /// 100 it gives out\plane_100.x; with only an interior at LOD 5 it gives
        /// out\plane_interior_005.x.
        /// </summary>
        public static string GetHighestLodFileName(string filename, ObjectModel obj)
        {
            if (obj.HasRepresentation(NodeRepresentation.External))
            {
                return GetFs2004AircraftXFileName(filename, NodeRepresentation.External,
                    obj.GetOnlyRepresentation(NodeRepresentation.External).GetHighestLod());
            }

            return GetFs2004AircraftXFileName(filename, NodeRepresentation.Internal,
                obj.GetOnlyRepresentation(NodeRepresentation.Internal).GetHighestLod());
        }

        /// <summary>
        /// Builds the per-representation, per-LOD file name from the base name, a representation
        /// prefix and the LOD padded to three digits. Only External, Internal and Shadow have
        /// prefixes, so any other representation makes the dictionary lookup throw
        /// KeyNotFoundException. The 000 format only pads, so LOD 1234 is written in full.
        /// </summary>
        private static string GetFs2004AircraftXFileName(string filename, NodeRepresentation representation, int lod)
        {
            string justName = Path.GetFileNameWithoutExtension(filename);
            string folder = Path.GetDirectoryName(filename);
            Dictionary<NodeRepresentation, string> prefix = new Dictionary<NodeRepresentation, string>
            {
                {NodeRepresentation.External, ""},
                {NodeRepresentation.Internal, "interior_"},
                {NodeRepresentation.Shadow, "shadow_"}
            };
            return Path.Combine(folder, $"{justName}_{prefix[representation]}{lod:000}.x");
        }

        /// <summary>
        /// Writes one .x per representation and LOD, then calls WriteXFile on the whole model with
        /// onlyPartsXml set. That call runs the same preparation passes and writes
        /// MakeMDL.parts.xml from the complete model without producing an .x file. Every call saves
        /// that XML into the same folder, so this last call supplies the copy that remains whenever
        /// the full model has animations, visibility conditions or mouse rectangles.
        /// </summary>
        private void WriteFs2004AircraftXFiles(string filename, ObjectModel obj)
        {
            foreach (NodeRepresentation representation in Enum.GetValues<NodeRepresentation>())
            {
                if (obj.HasRepresentation(representation))
                {
                    foreach (int lod in obj.GetOnlyRepresentation(representation).GetLods())
                    {
                        string reprFileName = GetFs2004AircraftXFileName(filename, representation, lod);
                        WriteXFile(reprFileName, obj.GetOnlyRepresentation(representation).GetOnlyLOD(lod), false);
                    }
                }
            }
            // The empty.x path only supplies the folder for MakeMDL.parts.xml: with onlyPartsXml
            // true, WriteXFile returns before the .x name is used, so no empty.x is created.
            WriteXFile(Path.Combine(Path.GetDirectoryName(filename), "empty.x"), obj, true);
        }

        /// <summary>
        /// Scenery variant: the External representation goes to name.x and Shadow to name_shadow.x
        /// in the same folder, each only when present, followed by the same parts-XML-only pass
        /// over the full model as the aircraft path. Other representations are not written.
        /// </summary>
        private void WriteFs2004SceneryXFiles(string filename, ObjectModel obj)
        {
            string folder = Path.GetDirectoryName(filename);
            string justName = Path.GetFileNameWithoutExtension(filename);
            Dictionary<NodeRepresentation, string> postfixes = new Dictionary<NodeRepresentation, string>
            {
                {NodeRepresentation.External, ""},
                {NodeRepresentation.Shadow, "_shadow"}
            };

            foreach (var rep in postfixes.Keys)
            {
                if (obj.HasRepresentation(rep))
                {
                    string reprFileName = Path.Combine(folder, justName + postfixes[rep] + ".x");
                    WriteXFile(reprFileName, obj.GetOnlyRepresentation(rep), false);
                }
            }

            WriteXFile(Path.Combine(folder, "empty.x"), obj, true);
        }

        /// <summary>
        /// Prepares a fresh copy of the model and writes it. The order of the preparation passes
        /// matters (see below). With onlyPartsXml the method stops after MakeMDL.parts.xml;
        /// otherwise it writes the .x file and, for versions after FS2004, possibly an .xanim file
        /// next to it.
        /// </summary>
        private void WriteXFile(string filename, ObjectModel objectModel, bool onlyPartsXml)
        {
            _localObj = objectModel.Clone();
            _localObj.ApplyBonePoseToGeometry();

            // These two FS2004 passes run before the Y-up wrapper node is inserted:
            // CheckAutoAnimationVisCond compares node.Parent with _localObj.RootNode, and after
            // the wrapping below that root would be the new wrapper, whose only child is the old
            // root, so top-level parts would no longer match.
            if (_xVersion == FsVersion.FS2004)
            {
                CombineAnimationVisibilityCondition();
                CheckAutoAnimationVisCond();
            }

            // Wraps the model in a new root carrying the Y-up transform, with the old root as its
            // child, before the scene graph is optimised and attach point orientation is
            // corrected.
            SceneGraphNode newRoot = new SceneGraphNode();
            newRoot.AddTransformForYAxisUp();
            newRoot.AddChild(_localObj.RootNode);
            _localObj.RootNode = newRoot;
            _localObj.OptimizeSceneGraph();
            _localObj.CorrectAttachPointOrientationFs(false);

            // CombineAnimationVisibilityCondition runs again here on the reworked graph; its first
            // run happened before wrapping and optimising.
            if (_xVersion == FsVersion.FS2004)
            {
                CombineAnimationVisibilityCondition();
                _localObj.SeparateTransformationAnimationNodes();
                // Clamp to 65,535 to stay within the Fs2004 spec
                ModelPartSplitter.SplitParts(_localObj, 65535 / 3, int.MaxValue, MaterialChangeMode.FS2004);

                // The call just above passes 65535 / 3, which is 21845 in integer arithmetic. The
                // FS2004 fix-ups then run in a fixed order: mouse rectangles without animation get
                // a placeholder animation named after them, animation names are mapped, reversals
                // are applied to the mapped names, automatic animations have their axis checked
                // and are then turned into visibility conditions, and trailing digits are removed
                // from part names.
                CheckMouseRectangleWithoutAnimation();
                MapAnimationToFs2004();
                CheckReversedAnimations();
                CheckAutoAnimationDirection();
                RemoveAutomaticAnimations();
                EnsurePartNameNoDigit();
                // Light mapping and VC texture flipping apply only to FS2004 aircraft, not to
                // scenery.
                if (_isFs2004Aircraft)
                {
                    MapLightsToFs2004();
                    FlipVcTexCoords();
                }

                // Runs after MapLightsToFs2004, so lights created there are covered too, as long
                // as they appear in AttachedObjectList.
                CheckAttachpointIdentityMatrix();
            }
            else if (_xVersion > FsVersion.FS2004)
            {
                // Later versions get three passes instead: ampersands removed from texture names,
                // position animations rebased to start at zero, and a child's animation merged
                // into a parent that has an animation of the same name.
                ReplaceTextureSpecialCharacters();
                EnsurePositionAnimationsFirstKeyZero();
                CombineSameAnimations();
            }

            if (_xVersion == FsVersion.FS2004)
            {
                // The parts XML is written only when something names a part; for a static FS2004
                // model it is skipped, and any MakeMDL.parts.xml already in the folder stays as it
                // was.
                if ((_localObj.HasAnimation(AnimationType.Any) ||
                     _localObj.HasVisibilityConditions() ||
                     _localObj.HasMouseRectangles()))
                {
                    WriteMakeMdlPartsXml(Path.GetDirectoryName(filename), _localObj);
                }
            }
            // Parts-XML-only calls stop here, after all preparation, so _xFile, _xFileName and the
            // frame dictionaries are not touched.
            if (onlyPartsXml)
            {
                return;
            }
            // Done checking, start writing
            _xFileName = Path.ChangeExtension(filename, "x");
            // The StreamWriter is opened with append set to false, so an existing file of the same
            // name is overwritten.
            _xFile = new StreamWriter(_xFileName, false, Encoding.Default);

            // The frame dictionaries and the alpha cache are recreated for each file, so frame
            // numbering restarts at 0 and alpha-channel results are not shared between files.
            _frameNumDict = new Dictionary<SceneGraphNode, int>();
            _frameNameDict = new Dictionary<SceneGraphNode, string>();
            _alphaChannelCache = new Dictionary<string, bool>();

            // For versions after FS2004, empty LOD parts become a tiny triangle; FS2004 keeps the
            // flag, so WriteModelPart skips those parts there.
            if (_xVersion != FsVersion.FS2004)
            {
                ReplaceEmptyLodByTriangle(_localObj);
            }
            // Aircraft skip the first branch below, so an FS2004 aircraft with attached objects
            // can still get the smaller box when its radius is under 1.25. The radius is measured
            // before any box is added.
            if (_xVersion == FsVersion.FS2004)
            {
                // Fs2004 model exporter doesn't seem to like models without mesh
                if (!_isFs2004Aircraft && _localObj.AttachedObjectList.Count > 0)
                {
                    AddDummyBox(5); // There are attached light or attached effects that don't behave properly without mesh
                }
                else if (_localObj.GetBoundingBox(0.0, false).Radius < 1.25)
                {
                    AddDummyBox(1.0); // Fs2004 does a weird collision check with very small objects
                }
            }

            // Blocks go out in this order: header with templates, GuidToName, the override blocks,
            // then one RootTransform frame that contains the whole scene graph and the IK chains.
            WriteHeader();
            WriteGuidAndFriendlyName();
            WriteOverrideRadiusBoundingBox();

            _xFile.WriteLine("Frame RootTransform {");
            // RootTransform always gets an identity matrix; any Y-up transform is carried by the
            // scene graph nodes written inside it.
            WriteMatrix(Matrix.IdentityMatrix(4));
            // A model without parts still gets a mesh: WriteDummyTriangle writes a transparent
            // triangle directly inside RootTransform.
            if (_localObj.ModelPartList.Count == 0)
            {
                WriteDummyTriangle();
            }
            // Fills _frameNumDict and _frameNameDict as it goes; both the AnimationSet below and
            // the .xanim file read those dictionaries, so they must come after this call.
            WriteSceneGraphNode(_localObj.RootNode, _localObj.GetNumberOfLods());
            // IK chains are written after the frames, inside RootTransform, and refer to bones by
            // the Bone names that WriteBone emitted in the frames.
            foreach (IKChain chain in _localObj.IkChainList)
            {
                WriteIkChain(chain);
            }
            _xFile.WriteLine("}");
            // write animations
            if (_xVersion == FsVersion.FS2004 && _localObj.HasAnimation(AnimationType.Any))
            {
                _xFile.WriteLine("AnimationSet {");
                WriteAnimation(_localObj.RootNode);
                _xFile.WriteLine("}");
            }
            _xFile.Close();  // flush .x file contents

            // For versions after FS2004 the .xanim file is written when any of these holds: the
            // model has animations, visibility conditions or mouse rectangles; batching is off;
            // there is more than one LOD while DrawcallBatching and DrawcallBatchingWorkingLOD are
            // both on; or some part has more than 43000 triangles. && binds tighter than ||, so
            // the LOD test forms one grouped term.
            if (_xVersion != FsVersion.FS2004 && (_localObj.HasAnimation(AnimationType.Any) ||
                                                  _localObj.HasVisibilityConditions() || _localObj.HasMouseRectangles()
                                                  || !ObjectWriterSettings.Default.DrawcallBatching
                                                  || _localObj.GetNumberOfLods() > 1 && ObjectWriterSettings.Default.DrawcallBatching && ObjectWriterSettings.Default.DrawcallBatchingWorkingLOD
                                                  || _localObj.HighestTriangleCountPart() > 43000))
            {
                // In P3D the triangle vertex order is reversed when animations are used, this matters for double sided rendering (and also for model bounding boxes!)
                // So also if batching is disabled, use the .xanim file, for the triangles that use double sided material
                WriteXanimFile(Path.ChangeExtension(_xFileName, "xanim"), _localObj);
            }
        }

        /// <summary>
        /// Collects every part name MakeMDL.parts.xml must list: animation names first, then
        /// visibility conditions and mouse rectangles not already present, then removes names found
        /// in _autoAnimationDirection. List.Remove takes out only the first match, so a name
        /// present twice in names keeps one copy. ModelDef.Instance.SaveFs2004 writes the result
        /// into the given folder.
        /// </summary>
        private void WriteMakeMdlPartsXml(string folder, ObjectModel obj)
        {
            // Ensure parts are created for all visibility conditions, mouse rectangles and other animations
            List<string> names = obj.GetAnimationNames();

            // add visibility conditions for which there are no animations
            names.AddRange(obj.GetVisibilityConditionNames().Where(visCond => !names.Contains(visCond)));
            // add mouse rectangles for which there are no animations
            names.AddRange(obj.GetMouseRectangleNames().Where(mouseRect => !names.Contains(mouseRect)));

            // Make ignores animations from animLib.xml for automatic animations, so remove those
            List<string> autoAnimations = new List<string>();
            autoAnimations.AddRange(_autoAnimationDirection.Keys);
            foreach (var defaultAnim in autoAnimations.Where(defaultAnim => names.Contains(defaultAnim)))
            {
                names.Remove(defaultAnim);
            }

            ModelDef.Instance.SaveFs2004(Path.Combine(folder, "MakeMDL.parts.xml"), names);
        }

        /// <summary>
        /// Walks the graph in the same pre-order as WriteSceneGraphNode and writes one Animation
        /// block per animation on each node. The animation name comes before the frame number, so
        /// animation gear on frame 3 gives anim-gear_3, and the braces name the frame by the string
        /// stored earlier. A node never written as a frame makes the dictionary lookup throw.
        /// </summary>
        private void WriteAnimation(SceneGraphNode node)
        {
            if (node.HasAnimation(AnimationType.Any))
            {
                // The node's static transform at time 0 supplies the translation that
                // WriteAnimationKeys adds to every position key, for the reason given below.
                Transformation trans = node.GetTransformation(0.0);
                foreach (Animation an in node.GetAnimations())
                {
                    _xFile.WriteLine("Animation anim-{1}_{0} {{", _frameNumDict[node], an.Name);
                    _xFile.WriteLine("{{{0}}}", _frameNameDict[node]);
                    // we need to apply translation offset here, because Fs2004 does not consider the translation of the frame
                    // FSX and P3D1-3 do consider the translation the frame.
                    WriteAnimationKeys(an, trans.GetTranslation());
                    _xFile.WriteLine("}");
                }
            }
            foreach (SceneGraphNode c in node.Children)
            {
                WriteAnimation(c);
            }
        }

        /// <summary>
        /// Writes one AnimationKey block: key type 0 for rotation animations and 2 for all others,
        /// matching the X file codes for rotation and position keys. Times are cast to int, so 12.7
        /// becomes 12, and the last key ends the list with ;; instead of ;,. The count written is
        /// an.Keys.Count.
        /// </summary>
        private void WriteAnimationKeys(Animation an, Vector3D offset)
        {
            _xFile.WriteLine("AnimationKey {");
            _xFile.WriteLine("{0};", an.Type == AnimationType.Rotation ? 0 : 2);
            _xFile.WriteLine("{0};", an.Keys.Count);
            foreach (AnimationKey key in an.Keys)
            {
                // scale is not supported
                if (key is AnimationKeyRotation rotationKey)
                {
                    // Rotation keys are written as W, X, Y, Z with W negated, so QW 0.7071 and QX
                    // 0.7071 are written as -0.70710; 0.70710; 0.00000; 0.00000 after the time and
                    // the value count 4.
                    _xFile.WriteLine(key == an.Keys[^1] ? "{0}; 4; {1}; {2}; {3}; {4};;" : "{0}; 4; {1}; {2}; {3}; {4};,",
                        (int)key.Time,
                        (-rotationKey.QW).ToString("0.00000", NumberFormatInfo.InvariantInfo),
                        rotationKey.QX.ToString("0.00000", NumberFormatInfo.InvariantInfo),
                        rotationKey.QY.ToString("0.00000", NumberFormatInfo.InvariantInfo),
                        rotationKey.QZ.ToString("0.00000", NumberFormatInfo.InvariantInfo));
                }
                else if (key is AnimationKeyTranslation translationKey)
                {
                    // Position keys get the frame's translation added, so a key at (0, 1, 0) on a
                    // frame translated by (2, 0, 0) is written as 2.00000; 1.00000; 0.00000.
                    double dx = translationKey.X + offset.X;
                    double dy = translationKey.Y + offset.Y;
                    double dz = translationKey.Z + offset.Z;
                    _xFile.WriteLine(key == an.Keys[^1] ? "{0}; 3; {1}; {2}; {3};;;" : "{0}; 3; {1}; {2}; {3};;,",
                        (int)key.Time,
                        dx.ToString("0.00000", NumberFormatInfo.InvariantInfo),
                        dy.ToString("0.00000", NumberFormatInfo.InvariantInfo),
                        dz.ToString("0.00000", NumberFormatInfo.InvariantInfo));
                }
            }
            _xFile.WriteLine("}");
        }

        /// <summary>
        /// Writes the .xanim XML animation library. Without ModelDef.xml it logs an error and
        /// writes nothing. Only names that ModelDef knows (FindGuid not null) and that are not
        /// unknown are written; each becomes an Anim element holding one AnimStream per node
        /// animation of that name.
        /// </summary>
        private void WriteXanimFile(string fileName, ObjectModel obj)
        {
            if (!ModelDef.ModelDefXmlFound())
            {
                RaiseLogEvent("Failed to locate ModelDef.xml file, please update the path in the options",
                    EventLogLevel.Error);
                return;
            }
            StreamWriter xanimFile = new StreamWriter(fileName, false);

            xanimFile.WriteLine("<?xml version=\"1.0\" encoding=\"ISO-8859-1\" ?>");
            xanimFile.WriteLine("<AnimLib version=\"9.1\">");
            foreach (string animationName in obj.GetAnimationNames())
            {
                if (ObjectWriterSettings.Default.DebugMode)
                {
                    RaiseLogEvent("Processing animation: " + animationName, EventLogLevel.Information);
                }
                if (ModelDef.Instance.FindGuid(animationName) != null && animationName != "unknown")
                {
                    // The length attribute is the model-wide length for this animation name, while
                    // each AnimStream below carries the length of its own animation.
                    xanimFile.WriteLine("  <Anim name=\"{0}\" guid=\"{1}\" length=\"{2}\" type=\"{3}\" typeParam=\"{4}\" typeParam2=\"{5}\">",
                        animationName, ModelDef.Instance.FindGuid(animationName),
                        obj.GetAnimationLength(animationName).ToString("0.000", NumberFormatInfo.InvariantInfo),
                        ModelDef.Instance.FindType(animationName),
                        ModelDef.Instance.FindTypeParam(animationName),
                        ModelDef.Instance.FindTypeParam2(animationName));

                    foreach (SceneGraphNode node in obj.NodeList)
                    {
                        foreach (Animation an in node.GetAnimations())
                        {
                            if (an.Name == animationName)
                            {
                                // id is the numeric value of an.Type and name its enum text;
                                // partName uses ToString("00"), so frame 5 gives node05 and frame
                                // 123 gives node123, the same string WriteSceneGraphNode wrote
                                // into that frame's AnimLinkName.
                                xanimFile.WriteLine("    <AnimStream name=\"{0}\" id=\"{1}\" partName=\"{2}\" length=\"{3}\">",
                                    an.Type, (int)an.Type, "node" + _frameNumDict[node].ToString("00"),
                                    an.Length.ToString("0.000", NumberFormatInfo.InvariantInfo));

                                foreach (AnimationKey key in an.Keys)
                                {
                                    // Every keyframe writes four data values whatever its type,
                                    // read from key.Data[0] to key.Data[3]; the type attribute
                                    // comes from GetAnimationKeyType, which throws for key types
                                    // other than translation and rotation.
                                    xanimFile.WriteLine("      <Keyframe time=\"{0}\" type=\"{1}\" data=\"{2};{3};{4};{5}\"/>",
                                        key.Time.ToString("0.000", NumberFormatInfo.InvariantInfo),
                                        GetAnimationKeyType(key),
                                        key.Data[0].ToString("0.000000", NumberFormatInfo.InvariantInfo),
                                        key.Data[1].ToString("0.000000", NumberFormatInfo.InvariantInfo),
                                        key.Data[2].ToString("0.000000", NumberFormatInfo.InvariantInfo),
                                        key.Data[3].ToString("0.000000", NumberFormatInfo.InvariantInfo));
                                }
                                xanimFile.WriteLine("    </AnimStream>");
                            }
                        }
                    }
                    xanimFile.WriteLine("  </Anim>");
                }
            }
            xanimFile.WriteLine("</AnimLib>");
            xanimFile.Close();
        }

        /// <summary>
        /// Maps a key to the type name used in the .xanim Keyframe element: translation keys give
        /// Vector and rotation keys Quaternion; any other key type throws NotSupportedException out
        /// of WriteXanimFile.
        /// </summary>
        private static string GetAnimationKeyType(AnimationKey key)
        {
            switch (key)
            {
                case AnimationKeyTranslation _:
                    return "Vector";
                case AnimationKeyRotation _:
                    return "Quaternion";
                default:
                    throw new NotSupportedException("Animation key type is not supported");
            }
        }

        /// <summary>
        /// Builds a frame name from frm-, an FS2004-only prefix (the visibility condition first,
        /// else the mouse rectangle, else the first animation's name), the frame number and, when
        /// there is more than one LOD and the node's Lod is not -1, a _LOD_ suffix. Spaces and dots
        /// become underscores: FS2004 frame 12 with visibility gear.up and Lod 50 in a 3-LOD model
        /// gives frm-gear_up_12_LOD_50. The node must already be numbered.
        /// </summary>
        private String GetNodeName(SceneGraphNode node, int numberOfLod)
        {
            string s = "frm-";
            if (_xVersion == FsVersion.FS2004)
            {
                if (node.VisibilityCondition != null)
                {
                    s += node.VisibilityCondition + "_";
                }
                else if (node.MouseRectangle != null)
                {
                    s += node.MouseRectangle + "_";
                }
                else if (node.HasAnimation(AnimationType.Any))
                {
                    s += node.GetAnimations()[0].Name + "_";
                }
            }
            s += _frameNumDict[node];
            if (numberOfLod > 1 && node.Lod!=-1)
            {
                s = s + "_LOD_" + node.Lod;
            }
            return s.Replace(@" ", @"_").Replace(@".", @"_");
        }

        /// <summary>
        /// Writes the 4x4 matrix transposed: each output line lists one column of Data, so
        /// Data[0,3], Data[1,3] and Data[2,3] become the first three numbers on the fourth line.
        /// Lines end with a comma except the last, which ends with a semicolon, and the invariant
        /// culture keeps the decimal separator a point.
        /// </summary>
        private void WriteMatrix(Matrix matrix)
        {
            _xFile.WriteLine("FrameTransformMatrix {");
            _xFile.WriteLine("   {0}, {1}, {2}, {3},", matrix.Data[0, 0].ToString("0.000000", NumberFormatInfo.InvariantInfo),
                matrix.Data[1, 0].ToString("0.000000", NumberFormatInfo.InvariantInfo),
                matrix.Data[2, 0].ToString("0.000000", NumberFormatInfo.InvariantInfo),
                matrix.Data[3, 0].ToString("0.000000", NumberFormatInfo.InvariantInfo));

            _xFile.WriteLine("   {0}, {1}, {2}, {3},", matrix.Data[0, 1].ToString("0.000000", NumberFormatInfo.InvariantInfo),
                matrix.Data[1, 1].ToString("0.000000", NumberFormatInfo.InvariantInfo),
                matrix.Data[2, 1].ToString("0.000000", NumberFormatInfo.InvariantInfo),
                matrix.Data[3, 1].ToString("0.000000", NumberFormatInfo.InvariantInfo));

            _xFile.WriteLine("   {0}, {1}, {2}, {3},", matrix.Data[0, 2].ToString("0.000000", NumberFormatInfo.InvariantInfo),
                matrix.Data[1, 2].ToString("0.000000", NumberFormatInfo.InvariantInfo),
                matrix.Data[2, 2].ToString("0.000000", NumberFormatInfo.InvariantInfo),
                matrix.Data[3, 2].ToString("0.000000", NumberFormatInfo.InvariantInfo));

            _xFile.WriteLine("   {0}, {1}, {2}, {3};", matrix.Data[0, 3].ToString("0.000000", NumberFormatInfo.InvariantInfo),
                matrix.Data[1, 3].ToString("0.000000", NumberFormatInfo.InvariantInfo),
                matrix.Data[2, 3].ToString("0.000000", NumberFormatInfo.InvariantInfo),
                matrix.Data[3, 3].ToString("0.000000", NumberFormatInfo.InvariantInfo));

            _xFile.WriteLine("}");
            _xFile.WriteLine("");
        }

        /// <summary>
        /// Writes one Frame and recurses into the children before closing it, so the frame nesting
        /// mirrors the scene graph. The frame number is the count of nodes written so far and is
        /// stored before GetNodeName runs, because the name contains it. Adding the same node twice
        /// throws, so each node may appear only once in the graph.
        /// </summary>
        private void WriteSceneGraphNode(SceneGraphNode node, int numberOfLod)
        {
            _frameNumDict.Add(node, _frameNumDict.Count);

            string frameName = GetNodeName(node, numberOfLod);
            _frameNameDict.Add(node, frameName);
            _xFile.WriteLine("Frame {0} {{", frameName);
            Matrix frameMatrix = node.GetTransformation(0.0).Matrix;

            // PartData is written for all versions except FS2004 aircraft, so FS2004 scenery still
            // gets it; only nodes with a visibility condition, a mouse rectangle, an attached
            // object or a NoCrash part carry one.
            if (_xVersion != FsVersion.FS2004 || !_isFs2004Aircraft)
            {
                if (node.VisibilityCondition != null || node.MouseRectangle != null || node is AttachedObject || (node is ModelPart p && p.NoCrash))
                {
                    _xFile.WriteLine("PartData {");
                    // The XML is stored as a byte list: the count is the character count plus one
                    // for the terminating 0, then each char is cast to byte, so the text <a> gives
                    // 4; followed by 60, 97, 62,  0;. The cast keeps only the low 8 bits of
                    // characters above 255.
                    string s = GetXmlCode(node, _frameNumDict[node]);
                    _xFile.WriteLine("{0};", s.ToCharArray().Length + 1);
                    foreach (char c in s)
                    {
                        _xFile.Write("{0}, ", (byte)c);
                    }
                    _xFile.Write(" 0;");
                    _xFile.WriteLine("");

                    _xFile.WriteLine("}");
                }
            }

            // Within the frame the order is PartData, matrix, AnimLinkName, then the node's own
            // mesh or bone data, then child frames.
            WriteMatrix(frameMatrix);

            // Animated nodes get an AnimLinkName of node plus the two-digit frame number; the
            // .xanim partName uses the same string to bind its streams to this frame.
            if (node.HasAnimation(AnimationType.Any))
            {
                _xFile.WriteLine("AnimLinkName {");
                _xFile.WriteLine("\"{0}\";", "node" + _frameNumDict[node].ToString("00"));
                _xFile.WriteLine("}");
                _xFile.WriteLine("");
            }

            // A node can match more than one of these type tests; each matching writer runs, in
            // the order part, attached object, bone.
            if (node is ModelPart modelPart)
            {
                WriteModelPart(modelPart, _frameNumDict[modelPart]);
            }

            if (node is AttachedObject attachedObject)
            {
                WriteAttachedObject(attachedObject, _frameNumDict[attachedObject]);
            }

            if (node is Bone bone)
            {
                WriteBone(bone);
            }

            foreach (SceneGraphNode c in node.Children)
            {
                WriteSceneGraphNode(c, numberOfLod);
            }
            _xFile.WriteLine("}");
            _xFile.WriteLine("");
        }

        /// <summary>
        /// Bone names are Bone plus the bone index, e.g. Bone3; WriteSkinWeights and WriteIkChain
        /// refer to bones by the same string, so the three must stay in step. Constraints, when
        /// present, follow as six lines: X, Y and Z rotation, then X, Y and Z translation.
        /// </summary>
        private void WriteBone(Bone bone)
        {
            _xFile.WriteLine("BoneInfo {");
            _xFile.WriteLine("   \"Bone{0}\" ;", bone.Index);
            _xFile.WriteLine("}");
            _xFile.WriteLine("");
            if (bone.InverseKinematicConstraints != null)
            {
                _xFile.WriteLine("JointConstraint {");
                WriteJointConstraintLine(bone.InverseKinematicConstraints.XRot);
                WriteJointConstraintLine(bone.InverseKinematicConstraints.YRot);
                WriteJointConstraintLine(bone.InverseKinematicConstraints.ZRot);
                WriteJointConstraintLine(bone.InverseKinematicConstraints.XTrans);
                WriteJointConstraintLine(bone.InverseKinematicConstraints.YTrans);
                WriteJointConstraintLine(bone.InverseKinematicConstraints.ZTrans);
                _xFile.WriteLine("}");
                _xFile.WriteLine("");
            }
        }

        /// <summary>
        /// Each line holds active and limited as 1 or 0, then the upper limit before the lower
        /// limit, both with five decimals.
        /// </summary>
        private void WriteJointConstraintLine(IKJointConstraint constraint)
        {
            _xFile.WriteLine("   {0}, {1}, {2}, {3};", constraint.Active ? 1 : 0, constraint.Limited ? 1 : 0,
                constraint.UpperLimit.ToString("0.00000", NumberFormatInfo.InvariantInfo),
                constraint.LowerLimit.ToString("0.00000", NumberFormatInfo.InvariantInfo));
        }

        /// <summary>
        /// The chain name is used unquoted as the block name and quoted as the first data item,
        /// followed by the start and end bones as Bone names built from their indices.
        /// </summary>
        private void WriteIkChain(IKChain chain)
        {
            _xFile.WriteLine("IKChain " + chain.Name + " {");
            _xFile.WriteLine("   \"{0}\";", chain.Name);
            _xFile.WriteLine("   \"Bone{0}\";", chain.StartBone);
            _xFile.WriteLine("   \"Bone{0}\";", chain.EndBone);
            _xFile.WriteLine("}");
            _xFile.WriteLine("");
        }

        /// <summary>
        /// Writes a transparent single-triangle mesh so RootTransform has geometry when the model
        /// has no parts. Its material has an all-zero diffuse colour with source-alpha and
        /// inverse-source-alpha blending and is named mat20480. The block order works because
        /// WriteMaterial closes both its Material block and the MeshMaterialList block that
        /// WriteMaterialList leaves open.
        /// </summary>
        private void WriteDummyTriangle()
        {
            ModelPart dummyPart = new ModelPart();
            dummyPart.AddTriangles(new List<Triangle> { ObjectCreator.TinyTriangle() });
            Material dummyMat = new Material { DiffuseColor = new Color(0, 0, 0, 0), SourceBlend = Material.EBlend.SrcAlpha, DestinationBlend = Material.EBlend.InvSrcAlpha };

            _xFile.WriteLine("Mesh dummy {");
            WriteVertices(dummyPart);
            WriteFaces(dummyPart);
            WriteMaterialList(dummyPart);
            WriteMaterial(dummyMat, 20480);
            WriteNormals(dummyPart);
            _xFile.WriteLine("");
            _xFile.WriteLine("}");
        }

        /// <summary>
        /// Maps a light category to the material name prefix used for FS2004 aircraft lights; None
        /// and any unlisted category give an empty string, which WriteMaterial treats as no prefix.
        /// </summary>
        private static string GetMaterialPrefixLight(LightCategory category)
        {
            switch (category)
            {
                case LightCategory.Beacon:
                    return "LIGHT_BEACON";
                case LightCategory.Logo:
                    return "LIGHT_LOGO";
                case LightCategory.Taxi:
                    return "LIGHT_TAXI";
                case LightCategory.Landing:
                    return "LIGHT_LAND";
                case LightCategory.Nav:
                    return "LIGHT_NAV";
                case LightCategory.Wing:
                    return "LIGHT_WING";
                case LightCategory.Strobe:
                    return "LIGHT_STROBE";
                case LightCategory.Reco:
                    return "LIGHT_RECO";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Writes the placeholder geometry for an attached object. Platforms write their own
        /// triangles. In FS2004 aircraft only lights with a category get a tiny triangle, with a
        /// prefixed material in the light's colour, and other attached objects get no mesh. In
        /// every other case a tiny triangle with a white material is written.
        /// </summary>
        private void WriteAttachedObject(AttachedObject ao, int index)
        {
            ModelPart modelPart = new ModelPart();
            string matNamePrefix = string.Empty;
            Color matDiffuseColor = new Color(1, 1, 1, 1);
            bool mirrored = false;
            if (ao is AttachedPlatform platform)
            {
                modelPart.AddTriangles(platform.TriangleList);
            }
            else
            {
                if (_xVersion == FsVersion.FS2004 && _isFs2004Aircraft)
                {
                    if (ao is AttachedLight light && light.Category != LightCategory.None)
                    {
                        modelPart.AddTriangles(new List<Triangle> { ObjectCreator.TinyTriangle() });
                        matNamePrefix = GetMaterialPrefixLight(light.Category);
                        matDiffuseColor = light.Color;
                        // Landing and taxi lights are written twice, the copy inside a child frame
                        // named with _2, so light L1 gives mesh L1 and frame L1_2 holding mesh
                        // L1_2, both with the same material name.
                        mirrored = light.Category == LightCategory.Landing || light.Category == LightCategory.Taxi;
                    }
                }
                else
                {
                    modelPart.AddTriangles(new List<Triangle> { ObjectCreator.TinyTriangle() });
                }
            }
            // An empty part writes nothing; this happens for uncategorised lights and non-light
            // attachments in FS2004 aircraft.
            if (modelPart.NumberOfVertices > 0)
            {
                Material material = new Material { DiffuseColor = matDiffuseColor };
                string frameName = ao.Name;
                // Backticks and single quotes in the name are replaced by underscores before it is
                // used as the mesh and frame name.
                frameName = frameName.Replace('`', '_');
                frameName = frameName.Replace('\'', '_');
                // The material index is the frame index plus 10240, so attach point frame 7 gets a
                // material named mat10247, or LIGHT_LAND_mat10247 for a landing light.
                WriteAttachedObjectMesh(modelPart, material, frameName, index + 10240, matNamePrefix);
                if (mirrored)
                {
                    _xFile.WriteLine($"Frame {frameName}_2 {{");
                    WriteMatrix(Matrix.IdentityMatrix(4));
                    WriteAttachedObjectMesh(modelPart, material, frameName + "_2", index + 10240, matNamePrefix);
                    _xFile.WriteLine("}");
                }
            }
        }

        /// <summary>
        /// Uses the same block order as WriteDummyTriangle: vertices and faces, the material list
        /// left open and then closed by WriteMaterial, and finally normals.
        /// </summary>
        private void WriteAttachedObjectMesh(ModelPart p, Material mat, string attName, int matIndex, string matNamePrefix)
        {
            _xFile.WriteLine("Mesh {0} {{", attName);
            WriteVertices(p);
            WriteFaces(p);
            WriteMaterialList(p);
            WriteMaterial(mat, matIndex, matNamePrefix);
            WriteNormals(p);
            _xFile.WriteLine("}");
        }

        /// <summary>
        /// Writes the face count and each triangle with its three indices in reverse order, so
        /// indices 0, 1, 2 become 3; 2, 1, 0; and the winding flips. WriteNormals and
        /// WriteVertexColors write the same reversed order, so their face lists match this one.
        /// Integer division drops any indices past the last full triangle.
        /// </summary>
        private void WriteFaces(ModelPart p)
        {
            uint[] idx = p.IndexArray;
            int numberOfFaces = idx.Length / 3;
            _xFile.WriteLine("{0};", numberOfFaces);
            for (int i = 0; i < numberOfFaces; i++)
            {
                _xFile.WriteLine("3; {0}, {1}, {2};{3}",
                    idx[3 * i + 2], idx[3 * i + 1], idx[3 * i], (i == numberOfFaces - 1) ? ";" : ",");
            }

            _xFile.WriteLine("");
        }

        /// <summary>
        /// A model with an empty GUID gets a new random one on the working copy, so separate files
        /// written from a model without a GUID each carry a different GUID. The GUID is written
        /// inside braces and the name as given.
        /// </summary>
        private void WriteGuidAndFriendlyName()
        {
            _xFile.WriteLine("GuidToName {");
            if (_localObj.Guid == Guid.Empty)
            {
                _localObj.Guid = Guid.NewGuid();
            }
            _xFile.WriteLine("   \"{{{0}}}\";", _localObj.Guid.ToString());
            _xFile.WriteLine("   \"" + _localObj.Name + "\";");
            _xFile.WriteLine("}");
            _xFile.Write("");
        }

        /// <summary>
        /// Both override blocks are written even when their flags are off; the flag line is 1 or 0.
        /// Coordinates go out as X, Z, Y, so a minimum of (1, 2, 3) is written as 1; 3; 2;.
        /// </summary>
        private void WriteOverrideRadiusBoundingBox()
        {
            _xFile.WriteLine("OverrideBoundingBox {");
            _xFile.WriteLine("{0};", (_localObj.DoOverrideBoundingBox) ? 1 : 0);
            _xFile.WriteLine("{0}; {1}; {2};", Converter.ToString(_localObj.OverrideBoundingBox.Min.X, false),
                Converter.ToString(_localObj.OverrideBoundingBox.Min.Z, false),
                Converter.ToString(_localObj.OverrideBoundingBox.Min.Y, false));
            _xFile.WriteLine("{0}; {1}; {2};", Converter.ToString(_localObj.OverrideBoundingBox.Max.X, false),
                Converter.ToString(_localObj.OverrideBoundingBox.Max.Z, false),
                Converter.ToString(_localObj.OverrideBoundingBox.Max.Y, false));
            _xFile.WriteLine("}");
            _xFile.WriteLine("");
            _xFile.WriteLine("OverrideRadius {");
            _xFile.WriteLine("{0};", (_localObj.DoRadiusOverride) ? 1 : 0);
            _xFile.WriteLine("{0};", Converter.ToString(_localObj.OverrideRadius, false));
            _xFile.WriteLine("}");
            _xFile.WriteLine("");
        }

        /// <summary>
        /// Writes the text header xof 0302txt 0032 (DirectX text format, version 3.2, 32-bit
        /// floats), a timestamp comment and the template block from
        /// FSUtilsResource.XHeaderTemplate. For Prepar3Dv4 and Prepar3Dv5 the template's
        /// FS10Material name becomes P3DMaterial, matching the block name WriteFs10Material uses
        /// for those versions.
        /// </summary>
        private void WriteHeader()
        {
            _xFile.WriteLine("xof 0302txt 0032");
            _xFile.WriteLine("");
            _xFile.WriteLine("// Direct3D X file written by ModelConverterX");
            _xFile.WriteLine("// {0} {1}", DateTime.Now.ToShortDateString(), DateTime.Now.ToShortTimeString());
            _xFile.WriteLine("");
            string texTemplate = FSUtilsResource.XHeaderTemplate;
            if (_xVersion == FsVersion.Prepar3Dv4 || _xVersion == FsVersion.Prepar3Dv5)
            {
                texTemplate = texTemplate.Replace("FS10Material", "P3DMaterial");
            }
            _xFile.WriteLine(texTemplate);
        }

        /// <summary>
        /// Writes an RGBA line with alpha capped at minAlpha: alpha 1.0 with minAlpha 0.99 gives
        /// 0.99, while alpha 0.5 stays 0.5; with the default 1.0 only alpha above 1 changes.
        /// </summary>
        private void WriteColor4(Color color, double minAlpha = 1.0)
        {
            double a = color.a;
            a = Math.Min(a, minAlpha);

            _xFile.WriteLine("  {0}; {1}; {2}; {3};;",
                color.r.ToString("0.000000", NumberFormatInfo.InvariantInfo),
                color.g.ToString("0.000000", NumberFormatInfo.InvariantInfo),
                color.b.ToString("0.000000", NumberFormatInfo.InvariantInfo),
                a.ToString("0.000000", NumberFormatInfo.InvariantInfo));
        }

        /// <summary>
        /// RGB-only variant used for the specular and emissive colours of the standard Material
        /// block, which take no alpha.
        /// </summary>
        private void WriteColor3(Color color)
        {
            _xFile.WriteLine("  {0}; {1}; {2};;",
                color.r.ToString("0.000000", NumberFormatInfo.InvariantInfo),
                color.g.ToString("0.000000", NumberFormatInfo.InvariantInfo),
                color.b.ToString("0.000000", NumberFormatInfo.InvariantInfo));
        }

        /// <summary>
        /// Writes a Material block and also closes the enclosing MeshMaterialList with the second
        /// closing brace. The name is an optional prefix, then for FS2004 ds_ for double-sided and
        /// zbias_&lt;value&gt;_ for positive ZBias, then mat and the index: FS2004, double-sided,
        /// ZBias 2 and index 4 give ds_zbias_2_mat4.
        /// </summary>
        private void WriteMaterial(Material mat, int index, string namePrefix = "")
        {
            bool onlyWriteTextureName = ObjectWriterSettings.Default.OnlyWriteTextureName;
            string fullName = string.Empty;
            if (namePrefix != string.Empty)
            {
                fullName = namePrefix + "_";
            }
            if (_xVersion == FsVersion.FS2004 && mat.DoubleSided)
            {
                fullName += "ds_";
            }
            if (_xVersion == FsVersion.FS2004 && mat.ZBias > 0.0)
            {
                fullName += $"zbias_{mat.ZBias}_";
            }
            // minAlpha drops to 0.99 only for FS2004 when a texture cache exists, the diffuse
            // texture is set, differs from the specular texture and is not used for environment
            // blending, the source blend is not One, the destination blend is not Zero, and the
            // image loads and has an alpha channel.
            double minAlpha = 1.0;
            // Check if the material has an alpha channel
            if (_xVersion == FsVersion.FS2004 && _textureCache != null &&
                mat.DiffuseTexture != string.Empty &&
                mat.DiffuseTexture != mat.SpecularTexture &&
                !mat.BlendEnvironmentBySpecularAlpha &&
                !mat.BlendEnvironmentByInverseDiffuseAlpha &&
                mat.SourceBlend != Material.EBlend.One &&
                mat.DestinationBlend != Material.EBlend.Zero)
            {
                ITextureImage image = _textureCache.GetTextureImage(mat.DiffuseTexture,
                    _localObj.FilePath, _localObj.ActiveLivery);
                if (image != null)
                {
                    // The cache key is the texture name as stored in the material, so one file
                    // reached through two different spellings is checked twice.
                    if (!_alphaChannelCache.TryGetValue(mat.DiffuseTexture, out bool hasAlpha))
                    {
                        hasAlpha = image.HasAlphaChannel();
                        _alphaChannelCache.Add(mat.DiffuseTexture, hasAlpha);
                    }
                    if (hasAlpha)
                    {
                        // If we're setting TexturesHaveAlpha, the diffuse color needs to be a color that
                        // is lower than 1.0 or it'll show a black diffuse texture.
                        // In theory all aircraft could use this setting rather than mapping to emissive, but FS and P3D don't always see
                        // alpha channels, in that case you wouldn't see a diffuse texture at all if this is turned on.
                        // It's not possible to check for alpha in the FS and P3D compiler before encoding, so always map to emissive then.
                        minAlpha = 0.99;
                    }
                }
            }

            // Each material needs to be named to get proper transparency for some aircraft
            _xFile.WriteLine("Material {1}mat{0} {{", index, fullName);
            // These lines follow the standard X file Material layout: face colour RGBA, specular
            // power, specular RGB, emissive RGB.
            WriteColor4(mat.DiffuseColor, minAlpha);
            _xFile.WriteLine("  {0};", mat.SpecularPower.ToString("0.000000", NumberFormatInfo.InvariantInfo));
            WriteColor3(mat.SpecularColor);
            WriteColor3(mat.EmissiveColor);
            // The diffuse texture is listed under both TextureFileName and DiffuseTextureFileName.
            if (mat.DiffuseTexture != string.Empty)
            {
                _xFile.WriteLine("  TextureFileName {");
                _xFile.WriteLine("     \"{0}\";", ProcessTextureName(mat.DiffuseTexture, onlyWriteTextureName));
                _xFile.WriteLine("  }");
                _xFile.WriteLine("  DiffuseTextureFileName  {");
                _xFile.WriteLine("     \"{0}\";", ProcessTextureName(mat.DiffuseTexture, onlyWriteTextureName));
                _xFile.WriteLine("  }");
            }
            // FS2004 only: aircraft whose EmissiveMode is the zero value or one of the listed
            // additive modes use EmissiveTextureFileName; scenery and all other modes put the same
            // texture under AmbientTextureFileName.
            if (mat.EmissiveTexture != string.Empty && _xVersion == FsVersion.FS2004)
            {
                if (_isFs2004Aircraft && (mat.EmissiveMode == 0 || mat.EmissiveMode == EmissiveMode.AdditiveUserControlled ||
                                          mat.EmissiveMode == EmissiveMode.AdditiveNightOnly || mat.EmissiveMode == EmissiveMode.AdditiveNightOnlyUserControlled ||
                                          mat.EmissiveMode == EmissiveMode.AdditiveNightOnlyUserControlled || mat.EmissiveMode == EmissiveMode.AdditiveUserControlled))
                {
                    _xFile.WriteLine("  EmissiveTextureFileName  {");
                }
                else
                {
                    _xFile.WriteLine("  AmbientTextureFileName  {");
                }
                _xFile.WriteLine("     \"{0}\";", ProcessTextureName(mat.EmissiveTexture, onlyWriteTextureName));
                _xFile.WriteLine("  }");
            }
            // FS2004 aircraft materials with SourceBlend One also list the diffuse texture as
            // ReflectionTextureFileName.
            if (_xVersion == FsVersion.FS2004 && _isFs2004Aircraft && mat.SourceBlend == Material.EBlend.One)
            {
                _xFile.WriteLine("  ReflectionTextureFileName  {");
                _xFile.WriteLine("     \"{0}\";", ProcessTextureName(mat.DiffuseTexture, onlyWriteTextureName));
                _xFile.WriteLine("  }");
            }

            // Later versions nest the extended material block inside Material, before the two
            // closing braces.
            if (_xVersion != FsVersion.FS2004)
            {
                WriteFs10Material(mat, onlyWriteTextureName);
            }
            _xFile.WriteLine("}");
            _xFile.WriteLine("}");
            _xFile.WriteLine("");
        }

        /// <summary>
        /// Writes the FS10Material or P3DMaterial block, whose fields are positional, so the line
        /// order must match the template written in WriteHeader. Booleans go out as 1 or 0 and
        /// enums by name in quotes; ZBias appears twice (ZBiasOverride and ZBiasValue), and
        /// BaseMaterialSpecular is the inverse of NoBaseMaterialSpecular.
        /// </summary>
        private void WriteFs10Material(Material mat, bool onlyWriteTextureName)
        {
            if (_xVersion == FsVersion.Prepar3Dv4 || _xVersion == FsVersion.Prepar3Dv5)
            {
                _xFile.WriteLine("  P3DMaterial {");
            }
            else
            {
                _xFile.WriteLine("  FS10Material {");
            }
            WriteColor4(mat.DiffuseColor);
            WriteColor3(mat.SpecularColor);
            _xFile.WriteLine("    {0};",
                mat.SpecularPower.ToString("0.000000", NumberFormatInfo.InvariantInfo));
            _xFile.WriteLine("    {0}; {1};",
                mat.DetailMapScale.ToString("0.000000", NumberFormatInfo.InvariantInfo),
                mat.BumpMapScale.ToString("0.000000", NumberFormatInfo.InvariantInfo));
            _xFile.WriteLine("    {0};",
                mat.ReflectionScale.ToString("0.000000", NumberFormatInfo.InvariantInfo));
            _xFile.WriteLine("    {0};", mat.UseGlobalEnvironmentMap ? 1 : 0);
            _xFile.WriteLine("    {0};", mat.BlendEnvironmentByInverseDiffuseAlpha ? 1 : 0);
            _xFile.WriteLine("    {0};", mat.BlendEnvironmentBySpecularAlpha ? 1 : 0);
            _xFile.WriteLine("    {0}; {1}; {2};", mat.FresnelDiffuse ? 1 : 0, mat.FresnelSpecular ? 1 : 0, mat.FresnelReflection ? 1 : 0);
            _xFile.WriteLine("    {0}; {1}; {2};", mat.Precipitation ? 1 : 0, mat.ApplyPrecipitationOffset ? 1 : 0, mat.PrecipitationOffset.ToString("0.000", NumberFormatInfo.InvariantInfo));
            _xFile.WriteLine("    {0};",
                mat.SpecularMapPowerScale.ToString("0.000000", NumberFormatInfo.InvariantInfo));
            _xFile.WriteLine("    \"{0}\"; \"{1}\";", mat.SourceBlend, mat.DestinationBlend);
            _xFile.WriteLine("    BlendDiffuseByBaseAlpha  {");
            _xFile.WriteLine("      {0};", mat.BlendDiffuseByDiffuseAlpha ? 1 : 0);
            _xFile.WriteLine("    }");
            _xFile.WriteLine("    BlendDiffuseByInverseSpecularMapAlpha  {");
            _xFile.WriteLine("      {0};", mat.BlendDiffuseByInverseSpecularAlpha ? 1 : 0);
            _xFile.WriteLine("    }");
            _xFile.WriteLine("    AllowBloom  {");
            _xFile.WriteLine("      {0};", mat.AllowBloom ? 1 : 0);
            _xFile.WriteLine("    }");
            _xFile.WriteLine("    BloomData {");
            _xFile.WriteLine("      {0};", mat.BloomMaterialByCopying ? 1 : 0);
            _xFile.WriteLine("      {0};", mat.BloomMaterialModulatingByAlpha ? 1 : 0);
            _xFile.WriteLine("    }");
            _xFile.WriteLine("    SpecularBloomFloor  {");
            _xFile.WriteLine("      {0};", mat.SpecularBloomFloor.ToString("0.000000", NumberFormatInfo.InvariantInfo));
            _xFile.WriteLine("    }");
            _xFile.WriteLine("    EmissiveData  {");
            _xFile.WriteLine("      \"{0}\";",
                mat.EmissiveMode);
            _xFile.WriteLine("    }");
            _xFile.WriteLine("    AlphaData  {");
            _xFile.WriteLine("      {0};", mat.ZTestAlpha ? 1 : 0);
            _xFile.WriteLine("      {0};",
                mat.AlphaTestThreshold.ToString("0.000000", NumberFormatInfo.InvariantInfo));
            _xFile.WriteLine("      \"{0}\";", mat.AlphaTestFunction);
            _xFile.WriteLine("      {0};", mat.SetFinalAlphaRender ? 1 : 0);
            _xFile.WriteLine("      {0};",
                mat.AlphaFinalMultiply.ToString("0.000000", NumberFormatInfo.InvariantInfo));
            _xFile.WriteLine("    }");
            _xFile.WriteLine("    ZBiasOverride  {");
            _xFile.WriteLine("      {0};",
                mat.ZBias.ToString("0.000000", NumberFormatInfo.InvariantInfo));
            _xFile.WriteLine("    }");
            _xFile.WriteLine("    EnhancedParameters  {");
            _xFile.WriteLine("      {0};", mat.AssumeVerticalNormal ? 1 : 0);
            _xFile.WriteLine("      {0};", mat.ZWriteAlpha ? 1 : 0);
            _xFile.WriteLine("      {0};", mat.NoZWrite ? 1 : 0);
            _xFile.WriteLine("      {0};", mat.VolumeShadow ? 1 : 0);
            _xFile.WriteLine("      {0};", mat.NoShadow ? 1 : 0);
            _xFile.WriteLine("      {0};", mat.PrelitVertices ? 1 : 0);
            _xFile.WriteLine("    }");
            _xFile.WriteLine("    BaseMaterialSkin {");
            _xFile.WriteLine("      {0};", mat.SkinnedMesh ? 1 : 0);
            _xFile.WriteLine("    }");
            _xFile.WriteLine("    DoubleSidedMaterial {");
            _xFile.WriteLine("      {0};", mat.DoubleSided ? 1 : 0);
            _xFile.WriteLine("    }");
            _xFile.WriteLine("    BlendConstantSetting {");
            _xFile.WriteLine("      {0};", mat.BlendConstant ? 1 : 0);
            _xFile.WriteLine("    }");
            _xFile.WriteLine("    ForceTextureAddressWrapSetting {");
            _xFile.WriteLine("      {0};", mat.ForceTextureWrap ? 1 : 0);
            _xFile.WriteLine("    }");
            _xFile.WriteLine("    ForceTextureAddressClampSetting {");
            _xFile.WriteLine("      {0};", mat.ForceTextureClamp ? 1 : 0);
            _xFile.WriteLine("    }");
            _xFile.WriteLine("    ZBiasValue {");
            _xFile.WriteLine("      {0};",
                mat.ZBias.ToString("0.000000", NumberFormatInfo.InvariantInfo));
            _xFile.WriteLine("    }");
            _xFile.WriteLine("    BaseMaterialSpecular {");
            _xFile.WriteLine("      {0};", !mat.NoBaseMaterialSpecular ? 1 : 0);
            _xFile.WriteLine("    }");
            _xFile.WriteLine("    NoSpecularBloom {");
            _xFile.WriteLine("      {0};", mat.NoSpecularBloom ? 1 : 0);
            _xFile.WriteLine("    }");
            _xFile.WriteLine("    EmissiveBloom {");
            _xFile.WriteLine("      {0};", mat.AllowEmissiveBloom ? 1 : 0);
            _xFile.WriteLine("    }");
            _xFile.WriteLine("    AmbientLightScale  {");
            _xFile.WriteLine("      {0};",
                mat.AmbientLightScale.ToString("0.000000", NumberFormatInfo.InvariantInfo));
            _xFile.WriteLine("    }");

            // Texture blocks appear only for non-empty texture names; the scalar blocks before and
            // after them are always written.
            if (mat.DiffuseTexture != string.Empty)
            {
                _xFile.WriteLine("    DiffuseTextureFileName  {");
                _xFile.WriteLine("     \"{0}\";", ProcessTextureName(mat.DiffuseTexture, onlyWriteTextureName));
                _xFile.WriteLine("    }");
            }
            if (mat.EmissiveTexture != string.Empty)
            {
                _xFile.WriteLine("     EmissiveTextureFileName  {");
                _xFile.WriteLine("      \"{0}\";", ProcessTextureName(mat.EmissiveTexture, onlyWriteTextureName));
                _xFile.WriteLine("    }");
            }
            if (mat.EnvironmentTexture != string.Empty)
            {
                _xFile.WriteLine("     ReflectionTextureFileName  {");
                _xFile.WriteLine("      \"{0}\";", ProcessTextureName(mat.EnvironmentTexture, onlyWriteTextureName));
                _xFile.WriteLine("     }");
            }
            if (mat.BumpTexture != string.Empty)
            {
                _xFile.WriteLine("     BumpTextureFileName  {");
                _xFile.WriteLine("      \"{0}\";", ProcessTextureName(mat.BumpTexture, onlyWriteTextureName));
                _xFile.WriteLine("     }");
            }
            if (mat.DetailTexture != string.Empty)
            {
                _xFile.WriteLine("     DetailTextureFileName  {");
                _xFile.WriteLine("      \"{0}\";", ProcessTextureName(mat.DetailTexture, onlyWriteTextureName));
                _xFile.WriteLine("     }");
            }
            if (mat.SpecularTexture != string.Empty)
            {
                _xFile.WriteLine("     SpecularTextureFileName  {");
                _xFile.WriteLine("      \"{0}\";", ProcessTextureName(mat.SpecularTexture, onlyWriteTextureName));
                _xFile.WriteLine("     }");
            }
            if (mat.FresnelTexture != string.Empty)
            {
                _xFile.WriteLine("     FresnelTextureFileName  {");
                _xFile.WriteLine("      \"{0}\";", ProcessTextureName(mat.FresnelTexture, onlyWriteTextureName));
                _xFile.WriteLine("     }");
            }
            if (mat.Script.Length > 0)
            {
                _xFile.WriteLine("    MaterialScript  {");
                _xFile.WriteLine("      \"{0}\";", mat.Script);
                _xFile.WriteLine("    }");
            }

            _xFile.WriteLine("    TemperatureScale  {");
            _xFile.WriteLine("       {0};",
                mat.TemperatureScale.ToString("0.000000", NumberFormatInfo.InvariantInfo));
            _xFile.WriteLine("    }");
            // DetailColor writes all four channels as stored; unlike WriteColor4 its alpha is not
            // capped.
            Color c = mat.DetailColor;
            _xFile.WriteLine("    DetailColor  {");
            _xFile.WriteLine("       {0}; {1}; {2}; {3};;",
                c.r.ToString("0.000000", NumberFormatInfo.InvariantInfo),
                c.g.ToString("0.000000", NumberFormatInfo.InvariantInfo),
                c.b.ToString("0.000000", NumberFormatInfo.InvariantInfo),
                c.a.ToString("0.000000", NumberFormatInfo.InvariantInfo));
            _xFile.WriteLine("    }");
            _xFile.WriteLine("    DetailTextureParameters  {");
            _xFile.WriteLine("       {0};",
                mat.DetailOffsetU.ToString("0.000000", NumberFormatInfo.InvariantInfo));
            _xFile.WriteLine("       {0};",
                mat.DetailOffsetV.ToString("0.000000", NumberFormatInfo.InvariantInfo));
            _xFile.WriteLine("       {0};",
                mat.DetailRotation.ToString("0.000000", NumberFormatInfo.InvariantInfo));
            _xFile.WriteLine("       {0};",
                mat.DetailScaleV.ToString("0.000000", NumberFormatInfo.InvariantInfo));
            _xFile.WriteLine("       \"{0}\";", mat.DetailBlendMode);
            _xFile.WriteLine("       {0};",
                mat.DetailBlendWeight.ToString("0.000000", NumberFormatInfo.InvariantInfo));
            _xFile.WriteLine("       {0};", mat.UseDetailAlphaAsBlendMask ? 1 : 0);
            _xFile.WriteLine("    }");
            _xFile.WriteLine("    MaskDiffuseBlendsByDetailBlendMask  {");
            _xFile.WriteLine("      {0};", mat.MaskDiffuseBlendsByDetailBlendMask ? 1 : 0);
            _xFile.WriteLine("    }");
            _xFile.WriteLine("    MaskFinalAlphaBlendByDetailBlendMask  {");
            _xFile.WriteLine("      {0};", mat.MaskByDetailBlendMask ? 1 : 0);
            _xFile.WriteLine("    }");
            _xFile.WriteLine("    UseEmissiveAlphaAsHeatMap {");
            _xFile.WriteLine("      {0};", mat.UseEmissiveMapAlphaAsHeatMap ? 1 : 0);
            _xFile.WriteLine("    }");
            _xFile.WriteLine("    DiffuseTextureUVChannel  {");
            _xFile.WriteLine("       {0};", mat.DiffuseUvChannel);
            _xFile.WriteLine("    }");
            _xFile.WriteLine("    SpecularTextureUVChannel  {");
            _xFile.WriteLine("       {0};", mat.SpecularUvChannel);
            _xFile.WriteLine("    }");
            _xFile.WriteLine("    BumpTextureUVChannel  {");
            _xFile.WriteLine("       {0};", mat.BumpUvChannel);
            _xFile.WriteLine("    }");
            _xFile.WriteLine("    DetailTextureUVChannel  {");
            _xFile.WriteLine("       {0};", mat.DetailUvChannel);
            _xFile.WriteLine("    }");
            _xFile.WriteLine("    EmissiveTextureUVChannel  {");
            _xFile.WriteLine("       {0};", mat.EmissiveUvChannel);
            _xFile.WriteLine("    }");
            _xFile.WriteLine("  }");
        }

        /// <summary>
        /// Writes a PBRMaterial block in place of Material; WriteModelPart calls it only for PBR
        /// materials on Prepar3Dv5. Like WriteMaterial it ends with two closing braces, the second
        /// closing the MeshMaterialList.
        /// </summary>
        private void WritePbrMaterial(Material mat, int index)
        {
            bool onlyWriteTextureName = ObjectWriterSettings.Default.OnlyWriteTextureName;
            Color c = mat.DiffuseColor;
            _xFile.WriteLine("PBRMaterial mat{0} {{", index);
            _xFile.WriteLine("  {0}; {1}; {2}; {3};;",
                c.r.ToString("0.000000", NumberFormatInfo.InvariantInfo),
                c.g.ToString("0.000000", NumberFormatInfo.InvariantInfo),
                c.b.ToString("0.000000", NumberFormatInfo.InvariantInfo),
                c.a.ToString("0.000000", NumberFormatInfo.InvariantInfo));
            _xFile.WriteLine("  {0};", mat.Metallic.ToString("0.000000", NumberFormatInfo.InvariantInfo));
            _xFile.WriteLine("  {0};", mat.Smoothness.ToString("0.000000", NumberFormatInfo.InvariantInfo));
            _xFile.WriteLine("  \"{0}\";", mat.RenderMode);
            _xFile.WriteLine("  {0};", mat.MaskedThreshold.ToString("0.000000", NumberFormatInfo.InvariantInfo));
            _xFile.WriteLine("  {0};", mat.AlphaToCoverage ? 1 : 0);
            _xFile.WriteLine("  {0};", mat.MetallicHasOcclusion ? 1 : 0);
            _xFile.WriteLine("  \"{0}\";", mat.SmoothnessSource);
            _xFile.WriteLine("  \"{0}\";", mat.EmissiveModePbr);
            _xFile.WriteLine("  {0};", mat.AssumeVerticalNormal ? 1 : 0);
            _xFile.WriteLine("  {0};", mat.PrelitVertices ? 1 : 0);
            _xFile.WriteLine("  {0};", mat.DoubleSided ? 1 : 0);
            _xFile.WriteLine("  {0};", mat.ZBias);
            if (mat.DiffuseTexture != string.Empty)
            {
                _xFile.WriteLine("    AlbedoTextureFileName  {");
                _xFile.WriteLine("     \"{0}\";", ProcessTextureName(mat.DiffuseTexture, onlyWriteTextureName));
                _xFile.WriteLine("    }");
            }
            if (mat.MetallicSmoothAoTexture != string.Empty)
            {
                _xFile.WriteLine("     MetallicTextureFileName  {");
                _xFile.WriteLine("      \"{0}\";", ProcessTextureName(mat.MetallicSmoothAoTexture, onlyWriteTextureName));
                _xFile.WriteLine("    }");
            }
            if (mat.BumpTexture != string.Empty)
            {
                _xFile.WriteLine("     NormalTextureFileName  {");
                _xFile.WriteLine("      \"{0}\";", ProcessTextureName(mat.BumpTexture, onlyWriteTextureName));
                _xFile.WriteLine("     }");
            }
            if (mat.EmissiveTexture != string.Empty)
            {
                _xFile.WriteLine("     EmissiveTextureFileName  {");
                _xFile.WriteLine("      \"{0}\";", ProcessTextureName(mat.EmissiveTexture, onlyWriteTextureName));
                _xFile.WriteLine("    }");
            }
            if (mat.DetailTexture != string.Empty)
            {
                _xFile.WriteLine("     DetailTextureFileName  {");
                _xFile.WriteLine("      \"{0}\";", ProcessTextureName(mat.DetailTexture, onlyWriteTextureName));
                _xFile.WriteLine("    }");
            }
            if (mat.ClearCoatTexture != string.Empty)
            {
                _xFile.WriteLine("     ClearCoatTextureFileName  {");
                _xFile.WriteLine("      \"{0}\";", ProcessTextureName(mat.ClearCoatTexture, onlyWriteTextureName));
                _xFile.WriteLine("     }");
            }
            if (mat.PrecipitationTexture != string.Empty)
            {
                _xFile.WriteLine("     PrecipitationTextureFileName  {");
                _xFile.WriteLine("      \"{0}\";", ProcessTextureName(mat.PrecipitationTexture, onlyWriteTextureName));
                _xFile.WriteLine("     }");
            }
            if (mat.Script.Length > 0)
            {
                _xFile.WriteLine("    MaterialScript  {");
                _xFile.WriteLine("      \"{0}\";", mat.Script);
                _xFile.WriteLine("    }");
            }
            _xFile.WriteLine("    AlbedoTextureUVChannel  {");
            _xFile.WriteLine("       {0};", mat.DiffuseUvChannel);
            _xFile.WriteLine("    }");
            _xFile.WriteLine("    MetallicTextureUVChannel  {");
            _xFile.WriteLine("       {0};", mat.MetallicUvChannel);
            _xFile.WriteLine("    }");
            _xFile.WriteLine("    NormalTextureUVChannel  {");
            _xFile.WriteLine("       {0};", mat.BumpUvChannel);
            _xFile.WriteLine("    }");
            _xFile.WriteLine("    EmissiveTextureUVChannel  {");
            _xFile.WriteLine("       {0};", mat.EmissiveUvChannel);
            _xFile.WriteLine("    }");
            _xFile.WriteLine("    DetailTextureUVChannel  {");
            _xFile.WriteLine("       {0};", mat.DetailUvChannel);
            _xFile.WriteLine("    }");
            _xFile.WriteLine("    ClearCoatTextureUVChannel  {");
            _xFile.WriteLine("       {0};", mat.ClearCoatUvChannel);
            _xFile.WriteLine("    }");
            _xFile.WriteLine("    PrecipitationTextureUVChannel  {");
            _xFile.WriteLine("       {0};", mat.PrecipitationUvChannel);
            _xFile.WriteLine("    }");
            _xFile.WriteLine("    ClearCoatContainsNormals  {");
            _xFile.WriteLine("       {0};", mat.ClearCoatContainsNormals ? 1 : 0);
            _xFile.WriteLine("    }");
            _xFile.WriteLine("    NormalTextureScale  {");
            _xFile.WriteLine("       {0};",
                mat.NormalScaleX.ToString("0.000000", NumberFormatInfo.InvariantInfo));
            _xFile.WriteLine("       {0};",
                mat.NormalScaleY.ToString("0.000000", NumberFormatInfo.InvariantInfo));
            _xFile.WriteLine("    }");
            _xFile.WriteLine("    DetailTextureScale  {");
            _xFile.WriteLine("       {0};",
                mat.DetailScaleX.ToString("0.000000", NumberFormatInfo.InvariantInfo));
            _xFile.WriteLine("       {0};",
                mat.DetailScaleY.ToString("0.000000", NumberFormatInfo.InvariantInfo));
            _xFile.WriteLine("    }");
            _xFile.WriteLine("    MetallicHasReflectance {");
            _xFile.WriteLine("       {0};", mat.MetallicHasReflectance ? 1 : 0);
            _xFile.WriteLine("    }");
            _xFile.WriteLine("    EmissiveColor {");
            _xFile.WriteLine("       {0}; {1}; {2}; {3};",
                mat.EmissiveColor.r.ToString("0.000000", NumberFormatInfo.InvariantInfo),
                mat.EmissiveColor.g.ToString("0.000000", NumberFormatInfo.InvariantInfo),
                mat.EmissiveColor.b.ToString("0.000000", NumberFormatInfo.InvariantInfo),
                mat.EmissiveColor.a.ToString("0.000000", NumberFormatInfo.InvariantInfo));
            _xFile.WriteLine("    }");
            _xFile.WriteLine("    PrecipitationEffects {");
            _xFile.WriteLine("       {0};", mat.Precipitation ? 1 : 0);
            _xFile.WriteLine("    }");
            _xFile.WriteLine("    Porousness {");
            _xFile.WriteLine("       {0};",
                mat.Porousness.ToString("0.000000", NumberFormatInfo.InvariantInfo));
            _xFile.WriteLine("    }");
            _xFile.WriteLine("    Snow {");
            _xFile.WriteLine("       {0};",
                mat.Snow.ToString("0.000000", NumberFormatInfo.InvariantInfo));
            _xFile.WriteLine("    }");
            _xFile.WriteLine("    SnowOnVerticalSurfacesOnly {");
            _xFile.WriteLine("       {0};", mat.SnowOnVerticalSurfacesOnly ? 1 : 0);
            _xFile.WriteLine("    }");
            _xFile.WriteLine("    Puddles {");
            _xFile.WriteLine("       {0};", mat.Puddles ? 1 : 0);
            _xFile.WriteLine("    }");
            _xFile.WriteLine("    NoShadowCast {");
            _xFile.WriteLine("       {0};", mat.NoShadow ? 1 : 0);
            _xFile.WriteLine("    }");
            // VertexColorFlags is a bit set: albedo multiply adds 1 and wind weight adds 2, so
            // both together give 3.
            int flagValue = 0;
            if (mat.VertexColorAlbedoMultiply)
            {
                flagValue++;
            }
            if (mat.VertexColorWindWeight)
            {
                flagValue += 2;
            }
            _xFile.WriteLine("    VertexColorFlags {");
            _xFile.WriteLine("       {0};", flagValue);
            _xFile.WriteLine("    }");
            _xFile.WriteLine("    TwoSidedThin {");
            _xFile.WriteLine("       {0};", mat.TwoSidedThin ? 1 : 0);
            _xFile.WriteLine("    }");
            _xFile.WriteLine("    CameraFacingNormals {");
            _xFile.WriteLine("       {0};", mat.CameraFacingNormals ? 1 : 0);
            _xFile.WriteLine("    }");
            _xFile.WriteLine("    HasPixelMovement {");
            _xFile.WriteLine("       {0};", mat.HasPixelMovement ? 1 : 0);
            _xFile.WriteLine("    }");
            _xFile.WriteLine("}");
            _xFile.WriteLine("}");
            _xFile.WriteLine("");
        }

        /// <summary>
        /// Optionally strips the folder, then doubles each backslash for the quoted string, so
        /// maps\a.dds is written as maps\\a.dds, or as a.dds when only the file name is kept.
        /// </summary>
        private static string ProcessTextureName(string tex, bool onlyWriteName)
        {
            if (onlyWriteName)
            {
                tex = Path.GetFileName(tex);
            }
            return tex.Replace(@"\", @"\\");  // escape backslash
        }

        /// <summary>
        /// Declares one material and assigns index 0 to every face, so three faces give 1;, 3;,
        /// then 0, 0, 0; on separate lines. It leaves the block open; the material writer that
        /// follows writes its closing brace.
        /// </summary>
        private void WriteMaterialList(ModelPart p)
        {
            // we currently assume a single material per mesh part, but this is irrelevant since
            // the material is appended to the mesh when writing
            int nFaces = p.IndexArray.Length / 3;

            _xFile.WriteLine("MeshMaterialList {");
            _xFile.WriteLine("1;");  // one material per mesh part (so far)
            _xFile.WriteLine("{0};", nFaces);
            for (int i = 0; i < nFaces; i++)
            {
                _xFile.WriteLine(i == nFaces - 1 ? "0;" : "0,");
            }
        }

        /// <summary>
        /// Writes a part as a Mesh named Part plus its frame number. Parts still flagged EmptyLod
        /// are skipped, which after ReplaceEmptyLodByTriangle only happens for FS2004. Blocks
        /// follow in the order vertices, faces, normals, optional vertex colours, material list and
        /// material, texture coordinates, skin weights; a part without a material gets none of the
        /// last three.
        /// </summary>
        private void WriteModelPart(ModelPart p, int index)
        {
            if (!p.EmptyLod)
            {
                _xFile.WriteLine("Mesh Part{0} {{", index);
                WriteVertices(p);
                WriteFaces(p);
                WriteNormals(p);
                if (p.HasColor)
                {
                    WriteVertexColors(p);
                }
                if (p.Material != null)
                {
                    WriteMaterialList(p);
                    // PBR materials are written as PBR only for Prepar3Dv5; for other versions a
                    // warning is logged and the same material goes through the standard material
                    // writer.
                    if (p.Material.IsPbrMaterial && _xVersion == FsVersion.Prepar3Dv5)
                    {
                        WritePbrMaterial(p.Material, index);
                    }
                    else
                    {
                        if (p.Material.IsPbrMaterial)
                        {
                            RaiseLogEvent($"Material {p.Material.DisplayName} is a PBR material, this is only supported for P3D v4.4",
                                EventLogLevel.Warning);
                        }
                        WriteMaterial(p.Material, index);
                    }
                    // Texture coordinates are written only when the material has textures, and the
                    // second set only when the part has one as well.
                    if (p.Material.HasTextures())
                    {
                        WriteTextureCoordinates(p);
                        if (p.HasTextureCoordinate2)
                        {
                            WriteTextureCoordinates2(p);
                        }
                    }
                    // Skin weights need both a skinned or PBR material and per-vertex bone weights
                    // on the part.
                    if (p.Material.SkinnedMesh || p.Material.IsPbrMaterial)
                    {
                        if (p.HasBoneWeight)
                        {
                            WriteSkinWeights(p);
                        }
                    }
                }
                _xFile.WriteLine("}");
                _xFile.WriteLine("");
            }
        }

        /// <summary>
        /// Writes one normal per vertex, then the same reversed face list as WriteFaces. FS2004
        /// materials with AssumeVerticalNormal get (0, 0, 1) for every vertex; otherwise
        /// zero-length, infinite or NaN normals are replaced by (0, 0, 1). The NaN checks are
        /// needed because a NaN component makes the length NaN, which never equals 0.
        /// </summary>
        private void WriteNormals(ModelPart p)
        {
            float[] n = p.NormalArray;
            uint[] idx = p.IndexArray;
            int numberOfNormals = n.Length / 3;
            int numberOfFaces = idx.Length / 3;
            _xFile.WriteLine("MeshNormals {");
            _xFile.WriteLine("{0};", numberOfNormals);
            for (int i = 0; i < numberOfNormals; i++)
            {
                if (_xVersion == FsVersion.FS2004 && p.Material.AssumeVerticalNormal)
                {
                    _xFile.WriteLine("{0}; {1}; {2};{3}",
                        Converter.ToString(0.0, false),
                        Converter.ToString(0.0, false),
                        Converter.ToString(1.0, false),
                        (i == numberOfNormals - 1) ? ";" : ",");
                }
                else
                {
                    var x = n[3 * i];
                    var y = n[3 * i + 1];
                    var z = n[3 * i + 2];
                    if (Math.Sqrt(x * x + y * y + z * z) == 0 || float.IsInfinity(x) || float.IsInfinity(y) || float.IsInfinity(z) || float.IsNaN(x) || float.IsNaN(y) || float.IsNaN(z))
                    {
                        x = y = 0.0f;
                        z = 1.0f;
                    }
                    _xFile.WriteLine("{0}; {1}; {2};{3}",
                        Converter.ToString(x, false),
                        Converter.ToString(y, false),
                        Converter.ToString(z, false),
                        (i == numberOfNormals - 1) ? ";" : ",");
                }
            }
            _xFile.WriteLine("");
            _xFile.WriteLine("{0};", numberOfFaces);
            for (int i = 0; i < numberOfFaces; i++)
            {
                _xFile.WriteLine("3; {0}, {1}, {2};{3}",
                    idx[3 * i + 2], idx[3 * i + 1], idx[3 * i], (i == numberOfFaces - 1) ? ";" : ",");
            }
            _xFile.WriteLine("}");
        }

        /// <summary>
        /// Four floats per vertex colour (RGBA), so a 12-float ColorArray gives 3 colours, followed
        /// by a face list in the same reversed order as WriteFaces.
        /// </summary>
        private void WriteVertexColors(ModelPart p)
        {
            float[] c = p.ColorArray;
            uint[] idx = p.IndexArray;
            int nColor = c.Length / 4;
            int nFaces = idx.Length / 3;
            _xFile.WriteLine("MeshVertexColors {");
            _xFile.WriteLine("{0};", nColor);
            for (int i = 0; i < nColor; i++)
            {
                _xFile.WriteLine("{0}; {1}; {2}; {3};{4}",
                    Converter.ToString(c[4 * i], false),
                    Converter.ToString(c[4 * i + 1], false),
                    Converter.ToString(c[4 * i + 2], false),
                    Converter.ToString(c[4 * i + 3], false),
                    (i == nColor - 1) ? ";" : ",");
            }
            _xFile.WriteLine("");
            _xFile.WriteLine("{0};", nFaces);
            for (int i = 0; i < nFaces; i++)
            {
                _xFile.WriteLine("3; {0}, {1}, {2};{3}",
                    idx[3 * i + 2], idx[3 * i + 1], idx[3 * i], (i == nFaces - 1) ? ";" : ",");
            }
            _xFile.WriteLine("}");
        }

        /// <summary>
        /// One entry per vertex, counted as WeightArray.Length / 4: the number of weights, then one
        /// line per weight with bone name and weight, e.g. "Bone2", 0.75;. The bone names must
        /// match those written by WriteBone.
        /// </summary>
        private void WriteSkinWeights(ModelPart p)
        {
            int numberOfVertices = p.WeightArray.Length / 4;
            _xFile.WriteLine("MeshSkinWeights {");
            _xFile.WriteLine("{0};", numberOfVertices);
            for (int i = 0; i < numberOfVertices; i++)
            {
                int numberOfWeights = p.NumberOfVertexWeights(i);
                _xFile.WriteLine("{0};", numberOfWeights);
                p.GetBoneIndicesWeights(i, out int[] indices, out float[] weight);
                for (int j = 0; j < numberOfWeights; j++)
                {
                    _xFile.WriteLine("\"Bone{0}\", {1};", indices[j], Converter.ToString(weight[j], false));
                }
            }
            _xFile.WriteLine("}");
            _xFile.WriteLine("");
        }

        /// <summary>
        /// V is flipped as 1 - v while U is kept, so (0.25, 0.2) is written as 0.25; 0.8;.
        /// </summary>
        private void WriteTextureCoordinates(ModelPart p)
        {
            float[] tex = p.TextureCoordinateArray;
            int numberOfTexCoordinates = tex.Length / 2;

            _xFile.WriteLine("MeshTextureCoords {");
            _xFile.WriteLine("{0};", numberOfTexCoordinates);
            for (int i = 0; i < numberOfTexCoordinates; i++)
            {
                // We need to reverse the v texture coordinate for the X file
                _xFile.WriteLine("{0}; {1};{2}",
                    Converter.ToString(tex[2 * i], false),
                    Converter.ToString(1.0 - tex[2 * i + 1], false),
                    (i == numberOfTexCoordinates - 1) ? ";" : ",");
            }
            _xFile.WriteLine("}");
            _xFile.WriteLine("");
        }

        /// <summary>
        /// Second UV set, flipped the same way as WriteTextureCoordinates and written as
        /// MeshTextureCoords2.
        /// </summary>
        private void WriteTextureCoordinates2(ModelPart p)
        {
            float[] tex = p.TextureCoordinate2Array;
            int numberOfTexCoordinates = tex.Length / 2;

            _xFile.WriteLine("MeshTextureCoords2 {");
            _xFile.WriteLine("{0};", numberOfTexCoordinates);
            for (int i = 0; i < numberOfTexCoordinates; i++)
            {
                // We need to reverse the v texture coordinate for the X file
                _xFile.WriteLine("{0}; {1};{2}",
                    Converter.ToString(tex[2 * i], false),
                    Converter.ToString(1.0 - tex[2 * i + 1], false),
                    (i == numberOfTexCoordinates - 1) ? ";" : ",");
            }
            _xFile.WriteLine("}");
            _xFile.WriteLine("");
        }

        /// <summary>
        /// Writes the vertex count and positions right after the Mesh header the caller opened. For
        /// Prepar3Dv3 only, vertices of a material with positive ZBias that is not a VC texture are
        /// pushed along their normal by ZBias times the ZBiasOffset setting: ZBias 2, setting 0.001
        /// and normal (0, 1, 0) raise y by 0.002. A null material makes the lifted comparison
        /// false, so no offset is applied.
        /// </summary>
        private void WriteVertices(ModelPart p)
        {
            double zbias = ObjectWriterSettings.Default.ZBiasOffset;
            float[] v = p.PositionArray;
            float[] n = p.NormalArray;

            int numberOfVertices = v.Length / 3;
            _xFile.WriteLine("{0};", numberOfVertices);
            for (int i = 0; i < numberOfVertices; i++)
            {
                double x = v[3 * i];
                double y = v[3 * i + 1];
                double z = v[3 * i + 2];
                if (p.Material?.ZBias > 0.0 && _xVersion == FsVersion.Prepar3Dv3 && !p.Material.IsVcTexture())
                {
                    x += p.Material.ZBias * zbias * n[3 * i];
                    y += p.Material.ZBias * zbias * n[3 * i + 1];
                    z += p.Material.ZBias * zbias * n[3 * i + 2];
                }
                _xFile.WriteLine("{0}; {1}; {2};{3}",
                    Converter.ToString(x, false),
                    Converter.ToString(y, false),
                    Converter.ToString(z, false),
                    (i == numberOfVertices - 1) ? ";" : ",");
            }
            _xFile.WriteLine("");
        }

        /// <summary>
        /// Converts mapped effects into AttachedLight nodes first, so AssignLightCategories sees
        /// them together with the model's existing lights.
        /// </summary>
        private void MapLightsToFs2004()
        {
            MapAttachedEffects();
            LightUtils.AssignLightCategories(_localObj, true);
        }

        /// <summary>
        /// Replaces each effect whose base file name appears in the FSX_FS2004 section of the light
        /// mapping file with a point light. The mapped value is split on underscores: field 0 is a
        /// LightCategory name and fields 1 to 4 are 0-255 channels, so Nav_255_0_0_255 gives
        /// category Nav and a Color built from 1, 0, 0 and 1, unless the effect keeps its original
        /// light colour. The light takes over the effect's attributes, children and transforms and
        /// replaces it under the same parent.
        /// </summary>
        private void MapAttachedEffects()
        {
            Dictionary<string, string> mapping =
                IniReader.ReadSectionDictionary(LightUtils.LightMappingFile, "FSX_FS2004");
            foreach (AttachedEffect effect in _localObj.AttachedObjectList.OfType<AttachedEffect>())
            {
                string fileName = Path.GetFileNameWithoutExtension(effect.EffectName);
                if (fileName != null && mapping.TryGetValue(fileName, out string matchingEffect))
                {
                    string[] vals = matchingEffect.Split('_');

                    AttachedLight lightObj = new AttachedLight(LightType.Point, LightCategory.None);
                    // Any exception here, such as an unknown category name, too few fields or a
                    // non-numeric channel, is caught; when it happens before AddChild the effect
                    // stays in the graph unchanged.
                    try
                    {
                        lightObj.Category = Enum.Parse<LightCategory>(vals[0]);
                        lightObj.Color = effect.HasOriginalLightColor ? effect.OriginalLightColor :
                            new Color(Convert.ToDouble(vals[1]) / 255d, Convert.ToDouble(vals[2]) / 255d, Convert.ToDouble(vals[3]) / 255d, Convert.ToDouble(vals[4]) / 255d);
                        effect.CopyAttributesChildrenTransforms(lightObj, false, false);
                        effect.Parent.AddChild(lightObj);
                        effect.Parent.RemoveChild(effect);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Gives each mouse rectangle node without animation a two-key translation animation named
        /// after the rectangle, built from (0, 0, 0, 0) and (100, 0, 0, 0.0001). The node then
        /// counts as animated, so it goes through the FS2004 animation passes that follow and gets
        /// an Animation block in the AnimationSet.
        /// </summary>
        private void CheckMouseRectangleWithoutAnimation()
        {
            foreach (SceneGraphNode node in _localObj.NodeList)
            {
                if (!string.IsNullOrEmpty(node.MouseRectangle) && !node.HasAnimation(AnimationType.Any))
                {
                    Animation an = new Animation { Name = node.MouseRectangle };
                    an.AddKey(new AnimationKeyTranslation(0.0, 0.0, 0.0, 0.0));
                    an.AddKey(new AnimationKeyTranslation(100.0, 0.0, 0.0, 0.0001));
                    node.TransformItems.Add(an);
                }
            }
        }

        /// <summary>
        /// Reverses every animation whose name is listed in the FS2004_FSX_REVERSED section; it
        /// runs after MapAnimationToFs2004, so it compares against names already mapped.
        /// </summary>
        private void CheckReversedAnimations()
        {
            string animationMappingLocation = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                "animation_mapping.ini");
            List<string> animReversed =
                IniReader.ReadSectionValues(animationMappingLocation, "FS2004_FSX_REVERSED");
            foreach (Animation anim in _localObj.GetAnimations().Where(anim => animReversed.Contains(anim.Name)))
            {
                anim.Reverse();
            }
        }

        /// <summary>
        /// Renames animations through the FSX_FS2004 section of animation_mapping.ini; names
        /// without an entry keep their name.
        /// </summary>
        private void MapAnimationToFs2004()
        {
            string animationMappingLocation = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                "animation_mapping.ini");
            Dictionary<string, string> mapping =
                IniReader.ReadSectionDictionary(animationMappingLocation, "FSX_FS2004");

            foreach (SceneGraphNode node in _localObj.NodeList)
            {
                foreach (var an in node.TransformItems.OfType<Animation>())
                {
                    if (mapping.TryGetValue(an.Name, out string match))
                    {
                        an.Name = match;
                    }
                }
            }
        }

        /// <summary>
        /// Gives each attach point at least one transform and nudges a single identity transform to
        /// a translation of (0, 0, 0.0001), so no attach point is left with only an identity
        /// matrix. Nodes with two or more transform items are left as they are.
        /// </summary>
        private void CheckAttachpointIdentityMatrix()
        {
            foreach (AttachedObject node in _localObj.AttachedObjectList)
            {
                if (node.TransformItems.Count == 0)
                {
                    node.TransformItems.Add(new Transformation());
                }

                if (node.TransformItems.Count == 1 && node.TransformItems[0] is Transformation trans &&
                    trans.Matrix.IsIdentityMatrix())
                {
                    trans.SetTranslation(0.0, 0.0, 0.0001);
                }
            }
        }

        /// <summary>
        /// Removes every &amp; from the texture names of each part's material.
        /// </summary>
        private void ReplaceTextureSpecialCharacters()
        {
            foreach (var part in _localObj.ModelPartList)
            {
                part.Material.ReplaceInTextureName("&", "");
            }
        }

        /// <summary>
        /// Merges a node into its parent when the node has an animation, no non-identity static
        /// transform and no content, and the parent has exactly one animation with the same name
        /// but a different type. A rotation door on the parent and a position door on an empty
        /// child leave the parent with both animations and the child's children moved up. If a node
        /// has several animations, only the last one found is considered.
        /// </summary>
        private void CombineSameAnimations()
        {
            // Combining animation with identical parent animation does not work for the dynamic instrument pin
            foreach (var node in _localObj.NodeList)
            {
                bool staticTransform = true;
                Animation anim = null;
                foreach (ITransformItem transItem in node.TransformItems)
                {
                    if (transItem is Animation an)
                    {
                        anim = an;
                    }
                    else if (transItem is Transformation trans)
                    {
                        if (!trans.Matrix.IsIdentityMatrix())
                        {
                            staticTransform = false;
                        }
                    }
                }

                if (anim != null && staticTransform && !node.HasContent())
                {
                    if (node.Parent?.GetAnimations().Count == 1 && node.Parent.GetAnimations()[0].Name == anim.Name &&
                        node.Parent.GetAnimations()[0].Type != anim.Type)
                    {
                        node.Parent.TransformItems.Add(anim);
                        node.Parent.AddChild(node.Children);
                        node.Parent.RemoveChild(node);
                    }
                }
            }
        }

        /// <summary>
        /// Rebases each position animation so its first key sits at the origin and moves the
        /// removed offset into a static translation just before the animation. If the preceding
        /// item is a Transformation its translation grows by the offset; otherwise a new one is
        /// inserted and i is advanced past it. A first key of (1, 2, 3) after an item translating
        /// by (0, 0, 5) leaves that item at (1, 2, 8). Each position animation needs at least one
        /// key, and that key must be an AnimationKeyTranslation or the cast throws.
        /// </summary>
        private void EnsurePositionAnimationsFirstKeyZero()
        {
            foreach (var node in _localObj.NodeList)
            {
                for (int i = 0; i < node.TransformItems.Count; i++)
                {
                    if (node.TransformItems[i] is Animation { Type: AnimationType.Position } anim)
                    {
                        Vector3D first = new Vector3D(((AnimationKeyTranslation)anim.Keys[0]).X,
                            ((AnimationKeyTranslation)anim.Keys[0]).Y,
                            ((AnimationKeyTranslation)anim.Keys[0]).Z);
                        if (first.Length() > 0.0)
                        {
                            var firstTrans = new Transformation();
                            firstTrans.SetTranslation(-1.0 * first);
                            anim.ApplyTransformation(firstTrans);

                            if (i > 0 && node.TransformItems[i - 1] is Transformation trans)
                            {
                                var previousTrans = trans.GetTranslation();
                                trans.SetTranslation(previousTrans + first);
                            }
                            else
                            {
                                var origTrans = new Transformation();
                                origTrans.SetTranslation(first);
                                node.TransformItems.Insert(i, origTrans);
                                ++i;
                            }
                        }
                    }
                }
            }
        }

        private void FlipVcTexCoords()
        {
            // In FS2004 the texture coordinates are mirrored in the Y axis for VC textures,
            // this behavior is accounted for in the FS9 TextureForce, so the object model
            // uses the mirrored texcoords (which can be mapped from any texture editing software).
            // To reverse this behavior, mirror the texcoordinates in the Y axis again.
            foreach (var part in _localObj.ModelPartList.Where(part => part.Material?.IsVcTexture() ?? false))
            {
                // Only parts whose material reports IsVcTexture are flipped; a part with a null
                // material counts as false and is skipped.
                part.FlipUv1();
            }
        }

        /// <summary>
        /// Renames every animation called from to to across all nodes; EnsurePartNameNoDigit uses
        /// it to keep animation names equal to the renamed part names.
        /// </summary>
        private void RenameAnimation(string from, string to)
        {
            foreach (var node in _localObj.NodeList)
            {
                foreach (var anim in node.GetAnimations())
                {
                    if (anim.Name == from)
                    {
                        anim.Name = to;
                    }
                }
            }
        }

        /// <summary>
        /// Appends p to visibility condition and mouse rectangle names that end in a digit, so
        /// light1 becomes light1p, and renames the ModelDef part info and matching animations too
        /// so the names stay linked. Both names are handled independently on the same node.
        /// </summary>
        private void EnsurePartNameNoDigit()
        {
            foreach (var node in _localObj.NodeList)
            {
                if (!string.IsNullOrEmpty(node.VisibilityCondition))
                {
                    string vis = node.VisibilityCondition;
                    // Make.exe does not like part names with a number at the end
                    if (char.IsDigit(vis[^1]))
                    {
                        ModelDef.Instance.RenamePartInfo(node.VisibilityCondition, node.VisibilityCondition + "p");
                        RenameAnimation(node.VisibilityCondition, node.VisibilityCondition + "p");
                        node.VisibilityCondition += "p";
                    }
                }

                if (!string.IsNullOrEmpty(node.MouseRectangle))
                {
                    string mouseRect = node.MouseRectangle;
                    // Make.exe does not like part names with a number at the end
                    if (char.IsDigit(mouseRect[^1]))
                    {
                        ModelDef.Instance.RenamePartInfo(node.MouseRectangle, node.MouseRectangle + "p");
                        RenameAnimation(node.MouseRectangle, node.MouseRectangle + "p");
                        node.MouseRectangle += "p";
                    }
                }
            }
        }

        /// <summary>
        /// Removes animations listed in _autoAnimationDirection and stores the name as the node's
        /// visibility condition, overwriting any earlier one; if a node has several such
        /// animations, the last one wins.
        /// </summary>
        private void RemoveAutomaticAnimations()
        {
            foreach (var node in _localObj.NodeList)
            {
                foreach (var an in node.GetAnimations().Where(an => _autoAnimationDirection.ContainsKey(an.Name)))
                {
                    // Make.exe will give errors and ignore the visibility condition if animation.mdl
                    // doesn't contain an animation with the specified name
                    node.TransformItems.Remove(an);
                    node.VisibilityCondition = an.Name;
                }
            }
        }

        /// <summary>
        /// True when the node has an animation named visCond and its own visibility condition is
        /// either unset or that same name.
        /// </summary>
        private static bool CheckNodeAnimationMatchesVisibilityCondition(SceneGraphNode node, string visCond)
        {
            return node.HasAnimation(AnimationType.Any) &&
                   node.GetAnimations().Any(anim => anim.Name == visCond) &&
                   (node.VisibilityCondition == null || node.VisibilityCondition == visCond);
        }

        /// <summary>
        /// For each part with a visibility condition, looks at up to four ancestors starting at its
        /// parent; the first one animated under the same name takes over the condition and the
        /// part's is cleared. A part with condition gear whose grandparent animates gear hands the
        /// condition to the grandparent.
        /// </summary>
        private void CombineAnimationVisibilityCondition()
        {
            // Fs2004 Make.exe has a weird bug wrt the visibility condition.. if the node which has the vis condition
            // also has an animation, which has the same name as the vis condition, the animation doesn't work
            // (probably already disabled as it is visible, so not to be animated)
            foreach (var part in _localObj.ModelPartList)
            {
                if (!string.IsNullOrEmpty(part.VisibilityCondition))
                {
                    // We will try it at most 4 levels up from the part with vis condition
                    SceneGraphNode animatedParent = part.Parent;
                    // The search stops after four steps or at a null parent, whichever comes
                    // first, so shallow parts end early at the root.
                    for (int i = 0; i < 4; i++)
                    {
                        // Skip root node, also abort if there is no animated parent with same animation name as vis condition
                        if (animatedParent == null)
                        {
                            break;
                        }
                        if (CheckNodeAnimationMatchesVisibilityCondition(animatedParent, part.VisibilityCondition))
                        {
                            animatedParent.VisibilityCondition = part.VisibilityCondition;
                            part.VisibilityCondition = null;
                            break;
                        }
                        // Try another level up
                        animatedParent = animatedParent.Parent;
                    }
                }
            }
        }

        /// <summary>
        /// Turns visibility conditions that name an automatic animation, on unanimated nodes, into
        /// an animation of the same name: a rotation built by SetAnimationAroundAxes from the
        /// negated configured direction with 0.0, 360.0, 100.0 and 0.0. Nodes directly under the
        /// root are first recentred so their own origin is their bounding-box centre.
        /// </summary>
        private void CheckAutoAnimationVisCond()
        {
            // In FS2004, some animations are automatically applicable when a vis condition
            // with that name is found in the aircraft file
            // so remove these and replace with visibility condition
            foreach (var node in _localObj.NodeList)
            {
                if (!node.HasAnimation(AnimationType.Any) && node.VisibilityCondition != null)
                {
                    if (_autoAnimationDirection.ContainsKey(node.VisibilityCondition))
                    {
                        // Make.parts.xml is ignored if a part has a non-identity transformation, so move its vertices to its origin
                        // FS/P3D tools will then relocate it, so it behaves the same in game as predicted by the animations
                        if (node.Parent == _localObj.RootNode)
                        {
                            // The centre goes into a transformation and a ModelPart's vertices are
                            // moved by its negative, so the part stays where it was: a centre of
                            // (4, 0, 2) adds a translation of (4, 0, 2) and shifts the vertices by
                            // (-4, 0, -2).
                            Vector3D origin = node.GetBoundingBox(0.0, false, true).Center;
                            // Translate the part to its origin using a transformation
                            Transformation orig = new Transformation();
                            orig.SetTranslation(origin);
                            node.TransformItems.Add(orig);
                            if (node is ModelPart mp)
                            {
                                Transformation moveToOrigin = new Transformation();
                                moveToOrigin.SetTranslation(-1.0 * origin);
                                mp.ApplyTransformationToModelPart(moveToOrigin);
                            }
                        }
                        // Now add the animation
                        Animation an = new Animation { Name = node.VisibilityCondition };
                        // The axis passed in is the configured direction negated, so (0, 1, 0)
                        // becomes (0, -1, 0).
                        an.SetAnimationAroundAxes(-1.0 * _autoAnimationDirection[an.Name], 0.0, 360.0, 100.0, 0.0);
                        node.TransformItems.Add(an);
                    }
                }
            }
        }

        /// <summary>
        /// Checks each rotation animation whose name has an automatic direction against that
        /// direction; other animations are left alone.
        /// </summary>
        private void CheckAutoAnimationDirection()
        {
            foreach (var node in _localObj.NodeList)
            {
                foreach (var an in node.GetAnimations().Where(an =>
                             _autoAnimationDirection.ContainsKey(an.Name) && an.Type == AnimationType.Rotation))
                {
                    CheckAutoAnimationDirection(node, an);
                }
            }
        }

        /// <summary>
        /// When the animation's axis differs from the configured one, a rotation from the actual
        /// axis to the configured axis is inserted first on the node, and its inverse is inserted
        /// first on each child and applied to the node's own vertices, so the geometry stays in
        /// place while the node's frame is turned. Equal axes leave everything unchanged.
        /// </summary>
        private void CheckAutoAnimationDirection(SceneGraphNode node, Animation anim)
        {
            Vector3D axis = anim.GetRotationAxis();
            Vector3D dictAxis = _autoAnimationDirection[anim.Name];

            if (axis != dictAxis)
            {
                // Fs2004 rotates the mesh to the Y axis itself, then rotates it back by its original matrix
                // Calculate the reverse matrix and rotate the subparts with it:
                // They will appear back in their geometrically correct position, and be rotated by
                // the inverse inverse rotation of their parent
                // So add this transformation to their transformation list first, so it will be
                // executed before the subparts rotation matrix is added.

                // Calculate the rotation from the axis to the new axis
                Transformation autoRot = new Transformation();
                // SetRotation(axis, dictAxis) gives the rotation that turns the animation's axis
                // onto the configured one; Inverse gives the compensating rotation used for the
                // children and the vertices.
                autoRot.SetRotation(axis, dictAxis);

                Transformation compensateRot = autoRot.Inverse();

                node.TransformItems.Insert(0, autoRot);

                foreach (var child in node.Children)
                {
                    child.TransformItems.Insert(0, compensateRot);
                }

                // If we are a mesh part, also rotate the vertices itself
                if (node is ModelPart part)
                {
                    part.ApplyTransformationToModelPart(compensateRot);
                }
            }
        }

    }
}
