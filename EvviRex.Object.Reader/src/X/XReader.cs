/*
 * Turns a text X file's command tree into an ObjectModel and returns it inside a Scenery.
 * ReadFormat first collects animations from a side .xanim file and from the file's top-level
 * AnimationSet blocks. It then walks the command tree depth first. Frame commands push scene-graph
 * nodes on _attachNodeStack. Mesh, normal, UV, skin, colour and material-list commands fill
 * per-mesh fields, and BuildPart turns those fields into model parts once a Mesh's children are
 * done. Material property commands always change _currentMaterial, the material created last.
 * After the walk, visibility conditions and mouse rectangles move down to parts, empty platforms
 * are dropped, and the graph is tidied and posed.
 */
using EvviRex.Geometry;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Object.DataModel.Interfaces;
using EvviRex.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace EvviRex.Object.Reader.X
{
    /// <summary>
    /// All parse state lives in instance fields. ReadFormat and its helpers fill them as commands
    /// arrive, and CleanUp clears most of them after a read.
    /// </summary>
    public class XReader : ObjectReader
    {
        /// <summary>
        /// The node on top receives every new frame, bone, attached object, frame matrix and built
        /// part. BuildObjectModel puts the model root at the bottom, ProcessFrame pushes each frame
        /// and AddFrameAnimations pops it when that frame's subtree is done.
        /// </summary>
        private Stack<SceneGraphNode> _attachNodeStack;
        /// <summary>
        /// The model being built. BuildObjectModel creates it and ReadFormat hands it out inside
        /// the Scenery.
        /// </summary>
        private ObjectModel _obj;

        /// <summary>
        /// Flat x,y,z floats, three per vertex, for the Mesh being read. _meshIndexList keeps each
        /// face's vertex indices as written. _meshTriangulatedIndexList holds 3*(n-2) indices per
        /// n-vertex face, in face order, and every Construct method walks it.
        /// </summary>
        private float[] _meshPositionArray;
        private List<uint[]> _meshIndexList;
        private List<uint> _meshTriangulatedIndexList;

        /// <summary>
        /// Normals are flat x,y,z floats. The normal index list has one entry per mesh face and is
        /// paired with the mesh faces by list position in ConstructNormals.
        /// </summary>
        private float[] _meshNormalArray;
        private List<uint[]> _meshNormalIndexList;

        /// <summary>
        /// Two floats per vertex for UV channel 1 and channel 2, with V already flipped. A channel
        /// stays null when its MeshTextureCoords command is absent.
        /// </summary>
        private float[] _meshTexCoordArray;
        private float[] _meshTexCoord2Array;

        /// <summary>
        /// Four slots per vertex, parallel arrays: slot k of a vertex pairs bone index 4*v+k with
        /// weight 4*v+k.
        /// </summary>
        private int[] _meshBoneIndexArray;
        private float[] _meshWeightArray;

        /// <summary>
        /// One material index per mesh face. It stays null until a MeshMaterialList is read, and
        /// BuildPart then fills it with -1 for every face.
        /// </summary>
        private int[] _meshMaterialArray;

        /// <summary>
        /// Four floats per colour entry. The index list is matched face by face to _meshIndexList.
        /// </summary>
        private float[] _meshColorArray;
        private List<uint[]> _meshColorIndexList;

        /// <summary>
        /// The materials of the current MeshMaterialList, in the order that face indices refer to
        /// them. It is null outside a material list, and ProcessXCommand resets it to null after
        /// every mesh, so Material commands outside a mesh go to the global table.
        /// </summary>
        private List<Material> _materialList;

        /// <summary>
        /// Materials stored by command name, for top-level definitions and for name references
        /// inside a MeshMaterialList. A later definition with the same name replaces the earlier
        /// one.
        /// </summary>
        private Dictionary<string, Material> _globalMaterialList;
        /// <summary>
        /// Every material property command writes to this object. ParseMaterial and
        /// ProcessPbrMaterial replace it, so properties always attach to the material created last.
        /// </summary>
        private Material _currentMaterial;

        /// <summary>
        /// True selects the per-face colour layout. CheckTemplate may switch it, and the value then
        /// holds for later MeshVertexColors commands.
        /// </summary>
        private bool _useP3DVertexColorTemplate = true;

        /// <summary>
        /// Animation lists keyed by the name of the animated frame. AddFrameAnimations looks them
        /// up by frame name and ProcessAnimLinkName by the linked name.
        /// </summary>
        private Dictionary<string, List<Animation>> _animDict;
        /// <summary>
        /// Bone names in first-seen order. A name's position in this list is the bone index that
        /// BoneInfo, skin weights and IK chains all use.
        /// </summary>
        private List<string> _boneList;

        /// <summary>
        /// Set by PartData inside the current frame. Together with _partDataReadGeometry it decides
        /// in ProcessXCommand whether a Mesh in this frame is built.
        /// </summary>
        private bool _frameHasPartData;
        /// <summary>
        /// Set when PartData holds a Visibility, MouseRect or Platform element, which are the cases
        /// where the frame's mesh is still built.
        /// </summary>
        private bool _partDataReadGeometry;
        /// <summary>
        /// Set when the frame's PartData describes a platform. GetMeshPart then hands out a
        /// detached part, and BuildPart copies its triangles to _currentPlatform.
        /// </summary>
        private bool _isAttachedPlatform;

        /// <summary>
        /// The platform created last by CreateAttachedObject. BuildPart adds triangles to it while
        /// _isAttachedPlatform is set.
        /// </summary>
        private AttachedPlatform _currentPlatform;

        /// <summary>
        /// The bone from the last BoneInfo command. JointConstraint commands attach their limits to
        /// it.
        /// </summary>
        private Bone _activeBone;

        /// <summary>
        /// The constructor is internal, so readers of this type can only be created inside this
        /// assembly.
        /// </summary>
        internal XReader() : base(false,
            ["x"],
            ["DirectX X file"],
            [ShortFormat.X],
            [ObjectProcessorType.SetAlphaTextures], false, TextureLayoutStyle.FS_P3D)
        {
        }

        /// <summary>
        /// .xanim animations load into _animDict first. The in-file sets read later are added to
        /// the same dictionary by name.
        /// </summary>
        private void ParseXAnim(string filename)
        {
            // Looks for a sibling file that shares the model's base name, for example "model.x"
            // gives "model.xanim".
            string fileNameAnim = Path.ChangeExtension(filename, ".xanim");
            // An empty dictionary is set up first so that later lookups and the in-file animation
            // sets work even when no .xanim file exists.
            _animDict = new Dictionary<string, List<Animation>>();
            if (File.Exists(fileNameAnim))
            {
                XAnimParser animParser = new XAnimParser();
                _animDict = animParser.Parse(fileNameAnim);
                // When the parser reports an error, its result is still kept and reading goes on,
                // so some animations may be missing.
                if (animParser.Error)
                {
                    RaiseLogEvent("Error file parsing XAnim file, animations might be missing", EvviRex.Interfaces.Events.EventLogLevel.Error);
                }
            }
        }
        
        /// <summary>
        /// Platforms that got no triangles from any mesh are removed from the graph.
        /// </summary>
        private void RemovedEmptyPlatforms()
        {
            // Triangles reach a platform only in BuildPart, while its frame is being read. A
            // platform whose frame built no mesh therefore still has an empty TriangleList here.
            foreach (var p in _obj.AttachedObjectList.OfType<AttachedPlatform>())
            {
                if (p.TriangleList.Count == 0)
                {
                    p.Parent.RemoveChild(p);
                }
            }
        }

        /// <summary>
        /// The steps run in order. Animations are read first, the model is built, empty platforms
        /// are removed and the matrices collapsed, then the scene graph is optimised. Bone poses
        /// are computed last, on the final graph.
        /// </summary>
        internal override Scenery ReadFormat(string filename, List<string> liveries = null)
        {
            // This must run before BuildObjectModel, because PreProcessFs2004Animations adds to
            // the dictionary that ParseXAnim creates.
            ParseXAnim(filename);
            XParser xParser = new XParser();
            // The root's children are the top-level commands of the file.
            XCommand xRoot = xParser.Read(filename);
            BuildObjectModel(xRoot);

            RemovedEmptyPlatforms();
            CollapseGamepackMatrices();

            _obj.CorrectAttachPointOrientationFs(true);
            _obj.OptimizeSceneGraph();
            _obj.CalculateBonePoseMatrices();

            // The model is the only item in the returned scenery.
            var scenery = new Scenery();
            scenery.AddItem(_obj);

            return scenery;
        }

        /// <summary>
        /// Removes an outer pair of nodes whose scales of 0.000977 and 1024 are each other's
        /// reverse, and moves the inner node's children up to the root. This runs only when the
        /// root has exactly that single chain.
        /// </summary>
        private void CollapseGamepackMatrices()
        {
            // This runs only when the setting is on and the root has exactly one child.
            if (ObjectReaderSettings.Default.CollapseGamepackMatrices && _obj.RootNode.Children.Count == 1)
            {
                var n1 = _obj.RootNode.FirstChild;
                if (n1.Children.Count == 1)
                {
                    var n2 = n1.FirstChild;
                    var scales1 = n1.GetTransformation().GetScales();
                    var scales2 = n2.GetTransformation().GetScales();
                    if (scales1.X == 0.000977 && scales1.Y == 0.000977 && scales1.Z == 0.000977 &&
                        scales2.X == 1024 && scales2.Y == 1024 && scales2.Z == 1024)
                    {
                        // n1 is removed first, then n2's children are attached straight to the
                        // root. The two scale transforms are dropped together with n1 and n2, and
                        // the children keep their own transforms.
                        _obj.RootNode.RemoveChild(n1);
                        _obj.RootNode.AddChild(n2.Children);

                    }

                }
            }
        }

        /// <summary>
        /// Each call starts from new state, so a second read on the same instance does not see
        /// nodes, bones or materials from the first.
        /// </summary>
        private void BuildObjectModel(XCommand xRoot)
        {
            _attachNodeStack = new Stack<SceneGraphNode>();
            _boneList = new List<string>();
            _obj = new ObjectModel(UpAxis.FS);
            // The root is pushed first so that top-level frames attach to the model root.
            _attachNodeStack.Push(_obj.RootNode);
            _globalMaterialList = new Dictionary<string, Material>();
            // The animation sets have to be in _animDict before the frames are walked, because
            // frames and AnimLinkName look animations up while they are processed.
            PreProcessFs2004Animations(xRoot);
            // Top-level AnimationSet commands come through here as well. ProcessXCommand takes no
            // action for them, since they were already read.
            foreach (var child in xRoot.Children)
            {
                ProcessXCommand(child);
            }

            // This runs after every mesh has been built, so the parts that are to receive the
            // conditions exist.
            MoveMouseRectanglesAndVisibilityConditionsToModelPart();
         }

        /// <summary>
        /// Conditions move down to direct ModelPart or AttachedObject children only. Other children
        /// lose them when the node's condition is cleared.
        /// </summary>
        private static void MoveVisibilityConditionToChildren(SceneGraphNode node)
            {
                // Parts and attached objects keep their own values. Only grouping nodes hand
                // theirs down and lose them.
                if ((node.VisibilityCondition != null) && !(node is ModelPart) && !(node is AttachedObject))
                {
                    foreach (var child in node.Children)
                    {
                        if ((child is ModelPart) || (child is AttachedObject))
                        {
                            // An existing condition on the child is overwritten by the parent's.
                            child.VisibilityCondition = node.VisibilityCondition;
                        }
                    }
                    node.VisibilityCondition = null;
                }
            }

        /// <summary>
        /// Unlike visibility conditions, a mouse rectangle moves only to ModelPart children.
        /// Attached objects do not receive it.
        /// </summary>
        private static void MoveMouseRectangleToChildren(SceneGraphNode node)
        {
            if ((node.MouseRectangle != null) && !(node is ModelPart))
            {
                foreach (var child in node.Children.OfType<ModelPart>())
                {
                    child.MouseRectangle = node.MouseRectangle;
                }
                node.MouseRectangle = null;
            }
        }

        /// <summary>
        /// Runs after the whole graph is built, because the conditions come from frame names or
        /// PartData on nodes that have not yet been given parts.
        /// </summary>
        private void MoveMouseRectanglesAndVisibilityConditionsToModelPart()
        {
            // A node hands its values only to direct part or attached-object children, which then
            // skip their own turn. A condition on a frame therefore does not pass through a nested
            // plain frame, and the order of NodeList does not change the result.
            foreach (var node in _obj.NodeList)
            {
                MoveVisibilityConditionToChildren(node);
                MoveMouseRectangleToChildren(node);
            }
        }

        /// <summary>
        /// Scale keys (type 1) abort the rest of this animation's keys after logging.
        /// </summary>
        private void ParseFs2004Animations(XCommand command)
        {
            // Quotes and braces are trimmed from the first argument, so a reference written as
            // {Wheel} files the keys under Wheel, the name that AddFrameAnimations later matches.
            var name = StripString(command.Arguments[0]);
            foreach (var child in command.Children)
            {
                // Only AnimationKey children are read. Other children, such as AnimationOptions,
                // are skipped.
                if (string.Equals(child.Command, "animationkey", StringComparison.OrdinalIgnoreCase))
                {
                    var fs2004AnimType = Converter.ToInt(child.Arguments[0], 0);
                    if (fs2004AnimType == 1)
                    {
                        RaiseLogEvent("Unsupported animation type scale", EvviRex.Interfaces.Events.EventLogLevel.Error);
                        return;
                    }
                  
                    // Each key block adds its own animations under the same name, so a frame can
                    // end up with separate translation and rotation animations.
                    ParseAnimationKeys(child, name);
                }
            }
        }

        /// <summary>
        /// Key layouts by type. Type 2 is time, a count and xyz, 5 values. Type 0 is time, a count
        /// and wxyz, 6 values, with w negated. Types above 2 are time, the count 16 and a matrix,
        /// 18 values. A matrix key is split into a translation and a rotation animation.
        /// </summary>
        private void ParseAnimationKeys(XCommand command, string name)
        {
            // Arguments 0 and 1 are the key type and the key count. The keys start at argument 2,
            // and index moves forward by each key's size.
            var animType = Converter.ToInt(command.Arguments[0], 0);
            var numKeys = Converter.ToInt(command.Arguments[1], 0);
            var index = 2;
            var anim = new Animation();
            var anim2 = new Animation();
            // Both animations are registered before their keys are read. anim2 is stored only for
            // matrix keys, so for other types it is thrown away.
            AddAnimationsToDict(name, animType, anim, anim2);

            for (var i = 0; i < numKeys; i++)
            {
                // The loop stops early when no argument is left for a key's time, so a count above
                // the data gives fewer keys.
                if (index >= command.Arguments.Count)
                    break;
                
                switch (animType)
                {
                    case 2:
                    {
                        // Layout: time, value count (3), then x, y, z at index+2..+4. For example,
                        // arguments 10, 3, 1, 2, 3 give a translation of (1, 2, 3) at time 10.
                        var key = new AnimationKeyTranslation(Converter.ToDouble(command.Arguments[index]),
                            Converter.ToDouble(command.Arguments[index + 2]), Converter.ToDouble(command.Arguments[index + 3]),
                            Converter.ToDouble(command.Arguments[index + 4]));
                        anim.AddKey(key);
                        index += 5;
                        break;
                    }
                    case 0:
                    {
                        // Layout: time, value count (4), then w at index+2 and x, y, z at
                        // index+3..+5. The constructor takes x, y, z, w. For example, 0, 4, 1, 0,
                        // 0, 0 gives the key (0, 0, 0, -1) at time 0.
                        var key = new AnimationKeyRotation(Converter.ToDouble(command.Arguments[index]),
                            Converter.ToDouble(command.Arguments[index + 3]), Converter.ToDouble(command.Arguments[index + 4]),
                            Converter.ToDouble(command.Arguments[index + 5]), -Converter.ToDouble(command.Arguments[index + 2]));
                        anim.AddKey(key);
                        index += 6;
                        break;
                    }
                    case > 2:
                    {
                        // Matrix keys whose count is not 16 do not advance the index, so every
                        // remaining iteration sees the same arguments.
                        if (Converter.ToInt(command.Arguments[index + 1]) == 16)
                        {
                            // The matrix is split into a translation key for anim and a rotation
                            // key for anim2, both at the same time. Any scale in the matrix does
                            // not become a key.
                            var matrix = ParseMatrix(command, index);
                            var t = new Transformation { Matrix = new Matrix(matrix) };
                            var time = Converter.ToDouble(command.Arguments[index]);
                            var v = t.GetTranslation();
                            var key = new AnimationKeyTranslation(time, v.X, v.Y, v.Z);
                            anim.AddKey(key);
                            var q = t.GetRotationAsQuaternion();
                            var key2 = new AnimationKeyRotation(time, q);
                            anim2.AddKey(key2);
                            // 18 arguments make one key: the time, the count 16 and the sixteen
                            // matrix values.
                            index += 18;
                        }

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Reads sixteen values that start two arguments after index, skipping the key time and the
        /// count.
        /// </summary>
        private static double[,] ParseMatrix(XCommand command, int index)
        {
            var matrix = new double[4, 4];
            for (var m = 0; m < 4; m++)
            {
                for (var n = 0; n < 4; n++)
                {
                    // Arguments run row by row but are stored as matrix[column, row], which
                    // transposes the matrix. ProcessFrameTransformMatrix uses the same order, so
                    // both read the file's matrices the same way.
                    matrix[n, m] = Converter.ToDouble(command.Arguments[index + 2 + 4 * m + n]);
                }
            }

            return matrix;
        }

        private void AddAnimationsToDict(string name, int type, Animation anim, Animation anim2)
        {
            // The first block for a name creates its list. Later blocks, from the file or from the
            // .xanim parser, are appended, so all animations for one frame gather in one list.
            if (!_animDict.ContainsKey(name))
            {
                _animDict.Add(name, new List<Animation>());
            }

            _animDict[name].Add(anim);
            // Only matrix keys fill anim2. For other types it would stay empty, so it is not
            // stored.
            if (type > 2)
            {
                _animDict[name].Add(anim2);
            }
        }

        /// <summary>
        /// Animation sets are read before the frames so that AnimLinkName and frame-name lookups
        /// can find them in _animDict.
        /// </summary>
        private void PreProcessFs2004Animations(XCommand xRoot)
        {
            // Only AnimationSet commands directly under the root are read here.
            foreach (var command in xRoot.Children)
            {
                if (string.Equals(command.Command, "animationset", StringComparison.OrdinalIgnoreCase))
                {
                    foreach (var child in command.Children)
                    {
                        // Each child is normally one Animation block. Its first argument names the
                        // frame it animates.
                        ParseFs2004Animations(child);
                    }
                }
            }
        }

        /// <summary>
        /// Runs while _materialList is open and before the name references are resolved. Material
        /// children go only into the global table here, as a separate object from the one the
        /// children loop later appends. A PbrMaterial is appended by ProcessPbrMaterial and removed
        /// again at once, so it is neither listed nor stored by name at this point. Both kinds
        /// reach _materialList in order only when ProcessXCommand visits the children.
        /// </summary>
        private void CheckChildMaterials(XCommand command)
        {
            foreach (var child in command.Children)
            {
                if (string.Equals(child.Command, "material", StringComparison.OrdinalIgnoreCase))
                {
                    ParseMaterial(child, true);
                }
                else if (string.Equals(child.Command, "pbrmaterial", StringComparison.OrdinalIgnoreCase))
                {
                    ProcessPbrMaterial(child);
                    // ProcessPbrMaterial appends to _materialList whenever a list is open, and
                    // this removal undoes that entry. _currentMaterial still points to the removed
                    // material.
                    _materialList.RemoveAt(_materialList.Count - 1);
                }
            }
        }

        /// <summary>
        /// Ambient is set equal to diffuse because both are read from arguments 0..3. The alpha
        /// blend defaults set here can be overridden by later material commands.
        /// </summary>
        private void ParseMaterial(XCommand command, bool alwaysGlobal)
        {
            var colorDiffuse = new Color(Converter.ToDouble(command.Arguments[0]),
                Converter.ToDouble(command.Arguments[1]), Converter.ToDouble(command.Arguments[2]),
                Converter.ToDouble(command.Arguments[3]));
            var colorAmbient = new Color(Converter.ToDouble(command.Arguments[0]),
                Converter.ToDouble(command.Arguments[1]), Converter.ToDouble(command.Arguments[2]),
                Converter.ToDouble(command.Arguments[3]));
            // Argument layout: 0..3 face colour RGBA, 4 specular power, 5..7 specular RGB, 8..10
            // emissive RGB. Specular and emissive use the three-value Color constructor.
            var specularPower = Converter.ToDouble(command.Arguments[4]);
            var colorSpecular = new Color(Converter.ToDouble(command.Arguments[5]),
                Converter.ToDouble(command.Arguments[6]), Converter.ToDouble(command.Arguments[7]));
            var colorEmissive = new Color(Converter.ToDouble(command.Arguments[8]),
                Converter.ToDouble(command.Arguments[9]), Converter.ToDouble(command.Arguments[10]));

            // From here on, nested property commands such as TextureFilename change this material.
            _currentMaterial = new Material(colorAmbient, colorDiffuse, colorSpecular, colorEmissive);
            if (!IsAutoGeneratedMaterialName(command.Name))
            {
                _currentMaterial.Name = command.Name;
            }
            _currentMaterial.SpecularPower = specularPower;
            // Alpha defaults: alpha test GreaterEqual with z test and z write, and
            // SrcAlpha/InvSrcAlpha blending. AlphaData, EnhancedParameters and Fs10Material can
            // change them later.
            _currentMaterial.ZWriteAlpha = true;
            _currentMaterial.ZTestAlpha = true;
            _currentMaterial.AlphaTestFunction = Material.EAlphaTest.GreaterEqual;
            _currentMaterial.DestinationBlend = Material.EBlend.InvSrcAlpha;
            _currentMaterial.SourceBlend = Material.EBlend.SrcAlpha;

            // Inside a mesh material list, materials are added to the list in order so that face
            // indices resolve to them. Top-level ones, and those added through
            // CheckChildMaterials, are stored by name.
            if (_materialList != null && !alwaysGlobal)
            {
                _materialList.Add(_currentMaterial);
                return;
            }

            // The key is the raw command name, even when the name was not copied onto the
            // material. A second material with the same name replaces the first in the table.
            _globalMaterialList[command.Name] = _currentMaterial;
        }

        /// <summary>
        /// Names like "mat12" are not kept on the material, but the name is still used as the
        /// global lookup key.
        /// </summary>
        private static bool IsAutoGeneratedMaterialName(string? name)
        {
            // "mat12" matches. "mat" alone does not, because the empty rest fails int.TryParse,
            // and "matBody" does not either, so those names are kept.
            return name != null && name.StartsWith("mat") && int.TryParse(name.Substring(3), out _);
        }

        private void ProcessXCommand(XCommand command)
        {
            // With the debug setting on, every command is logged before it is handled, including
            // the ones that are skipped.
            if (ObjectReaderSettings.Default.DebugMode)
            {
                RaiseLogEvent($"Processing command: {command.Command}", EvviRex.Interfaces.Events.EventLogLevel.Information);
            }

            // The name is lower-cased, so command names match whatever their case in the file, and
            // every case label is lower case.
            switch (command.Command.ToLower())
            {
                case "template":
                    // Template commands only matter for the vertex colour layout choice. Other
                    // templates fall through without effect.
                    CheckTemplate(command);
                    break;
                case "guidtoname":
                    ProcessGuidToName(command);
                    break;
                case "frame":
                    ProcessFrame(command);
                    break;
                case "boneinfo":
                    ProcessBoneInfo(command);
                    break;
                case "jointconstraint":
                    ProcessJointConstraint(command);
                    break;
                case "ikchain":
                    ProcessIkChain(command);
                    break;
                case "partdata":
                    ProcessPartData(command);
                    break;
                case "frametransformmatrix":
                    ProcessFrameTransformMatrix(command);
                    break;
                case "mesh":
                    ProcessMesh(command);
                    break;
                case "meshvertexcolors":
                    // The layout follows the last MeshVertexColors template seen before this
                    // command, and the per-face layout is used when there is none.
                    if (_useP3DVertexColorTemplate)
                    {
                        ProcessMeshVertexColorsP3D(command);
                    }
                    else
                    {
                        ProcessMeshVertexColorsStandard(command);
                    }

                    break;
                case "meshnormals":
                    ProcessMeshNormals(command);
                    break;
                case "meshtexturecoords":
                    // The number selects the UV set. Any value other than 1 or 2 would throw in
                    // InitTexCoordArray.
                    ProcessMeshTextureCoords(command, 1);
                    break;
                case "meshtexturecoords2":
                    ProcessMeshTextureCoords(command, 2);
                    break;
                case "meshskinweights":
                    ProcessMeshSkinWeights(command);
                    break;
                case "meshmateriallist":
                    ProcessMeshMaterialList(command);
                    break;
                case "material":
                    ParseMaterial(command, false);
                    break;
                case "texturefilename":
                    // TextureFilename, DiffuseTextureFilename and AlbedoTextureFilename all set
                    // DiffuseTexture, so the last one in the material wins.
                    _currentMaterial.DiffuseTexture = StripString(command.Arguments[0]);
                    break;
                case "allowbloom":
                    _currentMaterial.AllowBloom = Converter.ToInt(command.Arguments[0]) == 1;
                    break;
                case "alphadata":
                    ProcessAlphaData(command);
                    break;
                case "ambientlightscale":
                    _currentMaterial.AmbientLightScale = Converter.ToDouble(command.Arguments[0]);
                    break;
                case "ambienttexturefilename":
                    _currentMaterial.EmissiveTexture = StripString(command.Arguments[0]);
                    break;
                case "basematerialskin":
                    _currentMaterial.SkinnedMesh = Converter.ToInt(command.Arguments[0]) == 1;
                    break;
                case "basematerialspecular":
                    // This one is inverted: a value of 0 sets NoBaseMaterialSpecular to true and a
                    // value of 1 sets it to false.
                    _currentMaterial.NoBaseMaterialSpecular = Converter.ToInt(command.Arguments[0]) == 0;
                    break;
                case "blendconstantsetting":
                    _currentMaterial.BlendConstant = Converter.ToInt(command.Arguments[0]) == 1;
                    break;
                case "blenddiffusebybasealpha":
                    _currentMaterial.BlendDiffuseByDiffuseAlpha = Converter.ToInt(command.Arguments[0]) == 1;
                    break;
                case "blenddiffusebyinversespecularmapalpha":
                    _currentMaterial.BlendDiffuseByInverseSpecularAlpha = Converter.ToInt(command.Arguments[0]) == 1;
                    break;
                case "bloomdata":
                    ProcessBloomData(command);
                    break;
                case "bumptexturefilename":
                    _currentMaterial.BumpTexture = StripString(command.Arguments[0]);
                    break;
                case "detailtexturefilename":
                    _currentMaterial.DetailTexture = StripString(command.Arguments[0]);
                    break;
                case "diffusetexturefilename":
                    _currentMaterial.DiffuseTexture = StripString(command.Arguments[0]);
                    break;
                case "albedotexturefilename":
                    _currentMaterial.DiffuseTexture = StripString(command.Arguments[0]);
                    break;
                case "metallictexturefilename":
                    _currentMaterial.MetallicSmoothAoTexture = StripString(command.Arguments[0]);
                    break;
                case "normaltexturefilename":
                    // NormalTextureFilename and BumpTextureFilename share the BumpTexture slot,
                    // and the UV channel cases below pair them the same way.
                    _currentMaterial.BumpTexture = StripString(command.Arguments[0]);
                    break;
                case "doublesidedmaterial":
                    _currentMaterial.DoubleSided = Converter.ToInt(command.Arguments[0]) == 1;
                    break;
                case "emissivebloom":
                    _currentMaterial.AllowEmissiveBloom = Converter.ToInt(command.Arguments[0]) == 1;
                    break;
                case "emissivedata":
                    ProcessEmissiveData(command);
                    break;
                case "emissivetexturefilename":
                    _currentMaterial.EmissiveTexture = StripString(command.Arguments[0]);
                    break;
                case "enhancedparameters":
                    ProcessEnhancedParameters(command);
                    break;
                case "forcetextureaddressclampsetting":
                    _currentMaterial.ForceTextureClamp = Converter.ToInt(command.Arguments[0]) == 1;
                    break;
                case "forcetextureaddresswrapsetting":
                    _currentMaterial.ForceTextureWrap = Converter.ToInt(command.Arguments[0]) == 1;
                    break;
                case "fresneltexturefilename":
                    _currentMaterial.FresnelTexture = StripString(command.Arguments[0]);
                    break;
                case "detailtexturescale":
                    ProcessDetailTextureScale(command);
                    break;
                case "normaltexturescale":
                    ProcessNormalTextureScale(command);
                    break;
                case "metallichasreflectance":
                    _currentMaterial.MetallicHasReflectance = Converter.ToInt(command.Arguments[0]) == 1;
                    break;
                case "emissivecolor":
                    _currentMaterial.EmissiveColor = ReadColor(command);
                    break;
                case "precipitationeffects":
                    _currentMaterial.Precipitation = Converter.ToInt(command.Arguments[0]) == 1;
                    break;
                case "porousness":
                    _currentMaterial.Porousness = Converter.ToDouble(command.Arguments[0]);
                    break;
                case "snow":
                    _currentMaterial.Snow = Converter.ToDouble(command.Arguments[0]);
                    break;
                case "snowonverticalsurfacesonly":
                    _currentMaterial.SnowOnVerticalSurfacesOnly = Converter.ToInt(command.Arguments[0]) == 1;
                    break;
                case "puddles":
                    _currentMaterial.Puddles = Converter.ToInt(command.Arguments[0]) == 1;
                    break;
                case "noshadowcast":
                    _currentMaterial.NoShadow = Converter.ToInt(command.Arguments[0]) == 1;
                    break;
                case "vertexcolorflags":
                    // Bit 0 turns on albedo multiply and bit 1 turns on wind weight. For example,
                    // a value of 3 sets both and 2 sets only wind weight.
                    var colorFlags = Converter.ToInt(command.Arguments[0]);
                    _currentMaterial.VertexColorAlbedoMultiply = (colorFlags & 1) == 1;
                    _currentMaterial.VertexColorWindWeight = (colorFlags & 2) == 2;
                    break;
                case "twosidedthin":
                    _currentMaterial.TwoSidedThin = Converter.ToInt(command.Arguments[0]) == 1;
                    break;
                case "camerafacingnormals":
                    _currentMaterial.CameraFacingNormals = Converter.ToInt(command.Arguments[0]) == 1;
                    break;
                case "haspixelmovement":
                    _currentMaterial.HasPixelMovement = Converter.ToInt(command.Arguments[0]) == 1;
                    break;
                case "pbrmaterial":
                    ProcessPbrMaterial(command);
                    break;
                case "fs10material":
                case "p3dmaterial":
                    // Both command names use the same argument layout.
                    ProcessFs10Material(command);
                    break;
                case "nospecularbloom":
                    _currentMaterial.NoSpecularBloom = Converter.ToInt(command.Arguments[0]) == 1;
                    break;
                case "specularbloomfloor":
                    _currentMaterial.SpecularBloomFloor = Converter.ToDouble(command.Arguments[0]);
                    break;
                case "speculartexturefilename":
                case "reflectiontexturefilename":
                    // Specular and reflection texture names share one slot, so the later one wins.
                    _currentMaterial.SpecularTexture = StripString(command.Arguments[0]);
                    break;
                case "clearcoattexturefilename":
                    _currentMaterial.ClearCoatTexture = StripString(command.Arguments[0]);
                    break;
                case "precipitationtexturefilename":
                    _currentMaterial.PrecipitationTexture = StripString(command.Arguments[0]);
                    break;
                case "zbiasvalue":
                    // ZBiasValue and ZBiasOverride both write ZBias, and so does PbrMaterial, so
                    // the last command read decides.
                    _currentMaterial.ZBias = Converter.ToDouble(command.Arguments[0]);
                    break;
                case "temperaturescale":
                    _currentMaterial.TemperatureScale = Converter.ToDouble(command.Arguments[0]);
                    break;
                case "materialscript":
                    _currentMaterial.Script = StripString(command.Arguments[0]);
                    break;
                case "detailcolor":
                    ProcessDetailColor(command);
                    break;
                case "detailtextureparameters":
                    ProcessDetailTextureParameters(command);
                    break;
                case "maskdiffuseblendsbydetailblendmask":
                    _currentMaterial.MaskDiffuseBlendsByDetailBlendMask = Converter.ToInt(command.Arguments[0]) == 1;

                    break;
                case "maskfinalalphablendbydetailblendmask":
                    _currentMaterial.MaskByDetailBlendMask = Converter.ToInt(command.Arguments[0]) == 1;

                    break;
                case "useemissivealphaasheatmap":
                    _currentMaterial.UseEmissiveMapAlphaAsHeatMap = Converter.ToInt(command.Arguments[0]) == 1;
                    break;

                case "diffusetextureuvchannel":
                    _currentMaterial.DiffuseUvChannel = Converter.ToInt(command.Arguments[0]);
                    break;
                case "speculartextureuvchannel":
                    _currentMaterial.SpecularUvChannel = Converter.ToInt(command.Arguments[0]);
                    break;
                case "detailtextureuvchannel":
                    _currentMaterial.DetailUvChannel = Converter.ToInt(command.Arguments[0]);
                    break;
                case "bumptextureuvchannel":
                    _currentMaterial.BumpUvChannel = Converter.ToInt(command.Arguments[0]);
                    break;
                case "emissivetextureuvchannel":
                    _currentMaterial.EmissiveUvChannel = Converter.ToInt(command.Arguments[0]);
                    break;
                case "albedotextureuvchannel":
                    _currentMaterial.DiffuseUvChannel = Converter.ToInt(command.Arguments[0]);
                    break;
                case "metallictextureuvchannel":
                    _currentMaterial.MetallicUvChannel = Converter.ToInt(command.Arguments[0]);
                    break;
                case "normaltextureuvchannel":
                    _currentMaterial.BumpUvChannel = Converter.ToInt(command.Arguments[0]);
                    break;
                case "clearcoattextureuvchannel":
                    _currentMaterial.ClearCoatUvChannel = Converter.ToInt(command.Arguments[0]);
                    break;
                case "precipitationtextureuvchannel":
                    _currentMaterial.PrecipitationUvChannel = Converter.ToInt(command.Arguments[0]);
                    break;
                case "clearcoatcontainsnormals":
                    _currentMaterial.ClearCoatContainsNormals = Converter.ToInt(command.Arguments[0]) == 1;
                    break;
                
                case "zbiasoverride":
                    _currentMaterial.ZBias = Converter.ToDouble(command.Arguments[0]);
                    break;
                
                case "animlinkname":
                    ProcessAnimLinkName(command);
                    break;
                case "overrideradius":
                    ReadOverrideRadius(command);
                    break;
                case "overrideboundingbox":
                    ReadOverrideBoundingBox(command);
                    break;
                // These commands are accepted with no work. Animation data was read in
                // PreProcessFs2004Animations, and their nested commands reach the same no-op cases
                // through the recursion below.
                case "header":
                    break;
                case "animationset":
                    break;
                case "animationkey":
                    break;
                case "animation":
                    break;
                case "animationoptions":
                    break;
                case "shadowmapready":
                    break;
                // An unknown command is logged, but its children are still processed by the loop
                // below.
                default:
                    RaiseLogEvent($"Unsupported X command {command.Command}", EvviRex.Interfaces.Events.EventLogLevel.Error);
                    break;
            }

            // Children are handled after their parent's own data, so a frame's node and a mesh's
            // positions exist before nested material, normal and UV commands are read.
            foreach (var child in command.Children)
            {
                ProcessXCommand(child);
            }

            // Work that needs the fully processed subtree runs after the children. Frame
            // animations pop the frame node. A mesh is built only once its normals, UVs and
            // materials have been read.
            if (string.Equals(command.Command, "frame", StringComparison.OrdinalIgnoreCase))
            {
                // Every frame pops its node here, whether or not it has animations, so each push
                // in ProcessFrame has exactly one matching pop.
                AddFrameAnimations(command);
            }
            else if (string.Equals(command.Command, "mesh", StringComparison.OrdinalIgnoreCase))
            {
                // A frame with PartData gets geometry only if that data set _partDataReadGeometry.
                // That happens for visibility, mouse rectangle or platform data. A bare attach
                // point therefore gets no mesh.
                if ((!_frameHasPartData) || (_partDataReadGeometry))
                {
                    // this is the correct place to build the object, not when processing <MeshMaterialList>
                    BuildPart();
                }

                // _materialList closes after every mesh, so a later Material command outside a
                // list goes to the global table. The other mesh fields stay set until the next
                // Mesh resets them.
                _materialList = null;
            }
        }

        /// <summary>
        /// This pushes the node that the following commands attach to. AddFrameAnimations pops it
        /// when the frame's children are done. Frame-level part flags reset on each frame,
        /// including nested ones.
        /// </summary>
        private void ProcessFrame(XCommand command)
        {
            // A new node is made for every frame, even one with no name. The part flags reset
            // here, so a nested frame's flags do not carry back to its parent after the pop.
            var node = new SceneGraphNode();
            _frameHasPartData = false;
            _partDataReadGeometry = false;
            _isAttachedPlatform = false;


            if (command.Name != null && command.Name.Contains("_LOD_"))
            {
                var i1 = command.Name.IndexOf("_LOD_", StringComparison.Ordinal);
                var i2 = i1 + 5;
                // i2 moves forward while the characters are digits, so it ends at the first
                // non-digit or at the end of the name.
                for (; i2 < command.Name.Length && char.IsNumber(command.Name[i2]); i2++)
                {
                }

                // Reads the digits right after "_LOD_". "Wing_LOD_50a" gives 50. A name with no
                // digits there gives an empty string for the converter.
                var lodString = command.Name.Substring(i1 + 5, i2 - i1 - 5);
                var lod = Converter.ToInt(lodString);
                node.Lod = lod;
            }
            else
            {
                // Frames without an LOD marker get 100.
                node.Lod = 100;
            }

            // Only the first "MR_" counts. For "Knob_MR_Gear_VT_Lit" the mouse rectangle is
            // "Gear_VT_Lit" and the visibility condition below is "Lit".
            if (ObjectReaderSettings.Default.ParseFrameNames && command.Name != null && command.Name.Contains("MR_"))
            {
                var i1 = command.Name.IndexOf("MR_", StringComparison.Ordinal);
                const int i = 3;
                var i2 = i1 + i;
                // Everything after "MR_" becomes the mouse rectangle name. "Knob_MR_Gear" gives
                // "Gear".
                var mouseRect = command.Name.Substring(i2);
                node.MouseRectangle = mouseRect;
            }

            // The visibility name is everything after the first "VT_", read the same way as the
            // mouse rectangle above.
            if (ObjectReaderSettings.Default.ParseFrameNames && command.Name != null && command.Name.Contains("VT_"))
            {
                var i1 = command.Name.IndexOf("VT_", StringComparison.Ordinal);
                const int i = 3;
                var i2 = i1 + i;
                var visCondition = command.Name.Substring(i2);
                node.VisibilityCondition = visCondition;
            }

            // The node joins the current top as a child, then becomes the top itself, so the
            // frame's nested commands attach to it.
            _attachNodeStack.Peek().AddChild(node);
            _attachNodeStack.Push(node);
        }

        /// <summary>
        /// A MeshVertexColors template with 11 members selects the per-face colour layout. Any
        /// other template selects the standard layout. The choice lasts for the rest of the file.
        /// </summary>
        private void CheckTemplate(XCommand command)
        {
            // The match is exact and case-sensitive, unlike command names.
            if (command.Name == @"MeshVertexColors")
            {
                _useP3DVertexColorTemplate = command.Arguments.Count == 11;
            }
        }

        private void ProcessGuidToName(XCommand command)
        {
            // Argument 1 sets the name even when argument 0 is not a valid GUID. In that case the
            // catch leaves the model's Guid unchanged.
            _obj.Name = StripString(command.Arguments[1]);
            try
            {
                _obj.Guid = new Guid(StripString(command.Arguments[0]));
            }
            catch
            {
                // ignored
            }
        }

        private void ProcessBoneInfo(XCommand command)
        {
            var bone = new Bone();
            // The tag is used as written, without StripString. Skin weights also use raw names, so
            // the two spellings must match exactly to share an index.
            var elementTag = command.Arguments[0];
            if (!_boneList.Contains(elementTag))
            {
                _boneList.Add(elementTag);
            }

            // A bone first named by skin weights keeps that earlier index here.
            bone.Index = _boneList.IndexOf(elementTag);
            // The bone hangs under the current frame, beside that frame's parts.
            _attachNodeStack.Peek().AddChild(bone);
            _activeBone = bone;
        }

        private void ProcessJointConstraint(XCommand command)
        {
            // 24 arguments in six groups of four: X, Y and Z rotation, then X, Y and Z
            // translation. Each group is read by ParseJointConstraint.
            var jointConstraint = new IKConstraints
            {
                XRot = ParseJointConstraint(command, 0),
                YRot = ParseJointConstraint(command, 4),
                ZRot = ParseJointConstraint(command, 8),
                XTrans = ParseJointConstraint(command, 12),
                YTrans = ParseJointConstraint(command, 16),
                ZTrans = ParseJointConstraint(command, 20)
            };
            if (_activeBone != null)
                _activeBone.InverseKinematicConstraints = jointConstraint;
            else
                RaiseLogEvent("No bone read yet to assign joint constraints to", EvviRex.Interfaces.Events.EventLogLevel.Error);
        }

        private void ProcessIkChain(XCommand command)
        {
            // Bones are looked up by raw name. A name not yet in _boneList gives an index of -1,
            // so the chain must come after the BoneInfo or skin weights that name its bones.
            var ikChain = new IKChain()
            {
                Name = command.Arguments[0],
                StartBone = _boneList.IndexOf(command.Arguments[1]),
                EndBone = _boneList.IndexOf(command.Arguments[2])
            };
            _obj.IkChainList.Add(ikChain);
        }

        /// <summary>
        /// Argument 0 is a character count, followed by one character code per argument. Together
        /// they make an XML fragment that is checked for each tag in turn.
        /// </summary>
        private void ProcessPartData(XCommand command)
        {
            // This is set as soon as PartData is seen. Unless a Visibility, MouseRect or Platform
            // element also sets _partDataReadGeometry, the frame's mesh will not be built.
            _frameHasPartData = true;
            var packedData = Converter.ToInt(command.Arguments[0]);
            var xml = new StringBuilder();
            // Arguments 1 to count are character codes. For example, 3, 60, 97, 62 build the
            // string "<a>".
            for (var i = 1; i <= packedData; i++)
            {
                xml.Append(Convert.ToChar(Converter.ToInt(command.Arguments[i])));
            }

            var libraryXml = xml.ToString();
            // A quick substring check. The XML is parsed only if the tag text appears.
            if (libraryXml.Contains("Attachpoint") || libraryXml.Contains("Platform"))
            {
                var ao = CreateAttachedObject(libraryXml);
                if (ao != null)
                {
                    // The attached object becomes a child of the current frame. It does not
                    // replace the frame.
                    _attachNodeStack.Peek().AddChild(ao);
                }
            }

            if (libraryXml.Contains("Visibility"))
            {
                // The condition is stored on the frame for now.
                // MoveMouseRectanglesAndVisibilityConditionsToModelPart later moves it down to the
                // frame's parts.
                _attachNodeStack.Peek().VisibilityCondition = GetVisibilityCondition(libraryXml);
            }

            if (libraryXml.Contains("MouseRect"))
            {
                _attachNodeStack.Peek().MouseRectangle = GetMouseRect(libraryXml);
            }
        }

        /// <summary>
        /// Each FrameTransformMatrix appends another Transformation to the current node, so a frame
        /// with two matrices keeps both in order. The values are stored column by column, the same
        /// transposition that ParseMatrix uses.
        /// </summary>
        private void ProcessFrameTransformMatrix(XCommand command)
        {
            var t = new Transformation();
            var m = new double[4, 4];

            for (var j = 0; j < 4; j++)
            {
                for (var i = 0; i < 4; i++)
                {
                    m[i, j] = Converter.ToDouble(command.Arguments[4 * j + i]);
                }
            }

            t.Matrix = new Matrix(m);
            _attachNodeStack.Peek().TransformItems.Add(t);
        }

        /// <summary>
        /// Called at the start of every Mesh, so normals, UVs, weights or colours from one mesh
        /// never reach the next one. _materialList is not cleared here, because ProcessXCommand
        /// closes it after each mesh.
        /// </summary>
        private void ResetMeshData()
        {
            _meshPositionArray = null;
            _meshIndexList = null;
            _meshTriangulatedIndexList = null;
            _meshNormalArray = null;
            _meshNormalIndexList = null;
            _meshTexCoordArray = null;
            _meshTexCoord2Array = null;
            _meshMaterialArray = null;
            _meshBoneIndexArray = null;
            _meshWeightArray = null;
            _meshColorArray = null;
            _meshColorIndexList = null;
        }

        /// <summary>
        /// Reads colours per vertex, then one colour-index face per mesh face. The later build step
        /// pairs these faces with the mesh faces by position.
        /// </summary>
        private void ProcessMeshVertexColorsP3D(XCommand command)
        {
            // there can be multiple MeshVertexColors commands
            var index = 0;
            // Each colour needs 4 arguments, so ReadCount caps the count at a quarter of the
            // arguments left.
            var numVertices = ReadCount(command, index, 4);
            _meshColorArray = new float[4 * numVertices];
            index++;
            for (var vertex = 0; vertex < numVertices; vertex++)
            {
                _meshColorArray[4 * vertex] = Converter.ToFloat(command.Arguments[index]);
                _meshColorArray[4 * vertex + 1] = Converter.ToFloat(command.Arguments[index + 1]);
                _meshColorArray[4 * vertex + 2] = Converter.ToFloat(command.Arguments[index + 2]);
                _meshColorArray[4 * vertex + 3] = Converter.ToFloat(command.Arguments[index + 3]);
                index += 4;
            }

            // Colour faces have the same layout as mesh faces: a count, then that many indices
            // into _meshColorArray.
            var numFaces = ReadCount(command, index, 1);
            _meshColorIndexList = new List<uint[]>();
            index++;
            for (var face = 0; face < numFaces; face++)
            {
                var numFaceIndices = ReadCount(command, index, 1);

                var faceList = new uint[numFaceIndices];
                for (var faceVertex = 0; faceVertex < numFaceIndices; faceVertex++)
                {
                    faceList[faceVertex] = Converter.ToUInt(command.Arguments[index + 1 + faceVertex]);
                }

                _meshColorIndexList.Add(faceList);

                // The step skips the face's own count argument plus its indices.
                index += 1 + numFaceIndices;
            }
        }

        /// <summary>
        /// In this layout each entry is a vertex index plus four colour values, 5 arguments in all.
        /// Colours are stored by vertex index, so the colour index faces repeat the mesh faces.
        /// </summary>
        private void ProcessMeshVertexColorsStandard(XCommand command)
        {
            var index = 0;
            var numVertices = ReadCount(command, index, 5);
            _meshColorIndexList = new List<uint[]>();
            // The array is sized by the mesh's vertex count, so this needs the Mesh positions read
            // first. Vertices with no entry keep all four components at zero.
            _meshColorArray = new float[4 * (_meshPositionArray.Length / 3)];
            index++;
            for (var vertex = 0; vertex < numVertices; vertex++)
            {
                var vertexIndex = Converter.ToUInt(command.Arguments[index]);

                _meshColorArray[4 * vertexIndex] = Converter.ToFloat(command.Arguments[index + 1]);
                _meshColorArray[4 * vertexIndex + 1] = Converter.ToFloat(command.Arguments[index + 2]);
                _meshColorArray[4 * vertexIndex + 2] = Converter.ToFloat(command.Arguments[index + 3]);
                _meshColorArray[4 * vertexIndex + 3] = Converter.ToFloat(command.Arguments[index + 4]);

                index += 5;
            }

            // The same face arrays are shared, not copied, so ConstructVertexColors finds each
            // vertex at the same position as in the mesh face and takes its colour by vertex
            // index.
            _meshColorIndexList.AddRange(_meshIndexList);
        }

        private void ProcessMesh(XCommand command)
        {
            ResetMeshData();
            var index = 0;
            // Each position needs 3 arguments. For example, 10 arguments after the count allow at
            // most 3 vertices.
            var numVertices = ReadCount(command, index, 3);
            _meshPositionArray = new float[3 * numVertices];
            index++;
            for (var vertex = 0; vertex < numVertices; vertex++)
            {
                _meshPositionArray[3 * vertex] = Converter.ToFloat(command.Arguments[index]);
                _meshPositionArray[3 * vertex + 1] = Converter.ToFloat(command.Arguments[index + 1]);
                _meshPositionArray[3 * vertex + 2] = Converter.ToFloat(command.Arguments[index + 2]);
                index += 3;
            }

            var numFaces = ReadCount(command, index, 1);
            _meshIndexList = new List<uint[]>();
            _meshTriangulatedIndexList = new List<uint>();
            index++;

            // The face layout is a vertex count followed by that many vertex indices. Faces may
            // have any number of corners, and each is triangulated at once.
            for (var face = 0; face < numFaces; face++)
            {
                var numFaceIndices = ReadCount(command, index, 1);

                var faceList = new uint[numFaceIndices];
                for (var faceVertex = 0; faceVertex < numFaceIndices; faceVertex++)
                {
                    faceList[faceVertex] = Converter.ToUInt(command.Arguments[index + 1 + faceVertex]);
                    // An out-of-range index is rejected here so that later lookups into the
                    // position arrays cannot overrun.
                    if (faceList[faceVertex] >= (uint)numVertices)
                    {
                        throw new InvalidDataException(
                            $"Vertex index {faceList[faceVertex]} in {command.Command} is out of range");
                    }
                }

                _meshIndexList.Add(faceList);

                index += 1 + numFaceIndices;
                // Each face adds 3*(n-2) indices, which is the slot count that GetIndicesMaterial,
                // ConstructNormals and ConstructVertexColors assume for it.
                _meshTriangulatedIndexList.AddRange(TriangulateGeometry(faceList));
            }
        }

        private List<uint> TriangulateGeometry(uint[] indices)
        {
            // Triangles are passed through unchanged, so they keep their source order. Larger
            // polygons are split by the triangulator using their positions.
            if (indices.Length == 3)
            {
                return indices.ToList();
            }

            // The positions are looked up through the face's indices. Out-of-range indices were
            // already rejected in ProcessMesh.
            var polygon = new Polygon();
            var vertexDict = new Dictionary<uint, Vertex>();
            foreach (var index in indices)
            {
                var x = _meshPositionArray[3 * index];
                var y = _meshPositionArray[3 * index + 1];
                var z = _meshPositionArray[3 * index + 2];

                var v = new Vertex(x, y, z);
                // Dictionary.Add throws if a face lists the same vertex index twice. This happens
                // only for faces that are not triangles.
                vertexDict.Add(index, v);
                polygon.AddVertex(v);
            }

            // The triangles returned hold the same Vertex objects added to the polygon, which is
            // what lets GetVertexIndex map them back to file indices.
            var triangles = Triangulator.TriangulatePolygon(polygon);
            return DetermineTriangleIndices(triangles, vertexDict, polygon.NumberOfVertices);
        }

        private static List<uint> DetermineTriangleIndices(List<Triangle> triangles, Dictionary<uint, Vertex> vertexDict,
            int numPolygonVertices)
        {
            // Each triangle adds its three corners in the order the triangulator returns them.
            var indices = new List<uint>();
            foreach (var triangle in triangles)
            {
                foreach (var vertex in triangle.Vertices)
                {
                    var index = GetVertexIndex(vertexDict, vertex);
                    indices.Add(index);
                }
            }

            // resize entries to max size of a polygon corresponding to n - 2 triangles
            if (triangles.Count != (numPolygonVertices - 2))
            {
                for (var i = 0; i < (3 * ((numPolygonVertices - 2) - triangles.Count)); i++)
                {
                    indices.Add(0);
                }
            }

            return indices;
        }

        /// <summary>
        /// Finds a vertex by reference identity. If the same vertex appears twice, the later key
        /// wins. If no vertex matches, it falls back to index 0.
        /// </summary>
        private static uint GetVertexIndex(Dictionary<uint, Vertex> vertexDict, Vertex v)
        {
            var index = 0U;
            foreach (var pair in vertexDict)
            {
                if (pair.Value == v)
                {
                    index = pair.Key;
                }
            }

            return index;
        }

        private void ProcessMeshNormals(XCommand command)
        {
            var index = 0;
            // Three arguments per normal set the upper limit in ReadCount.
            var numNormals = ReadCount(command, index, 3);
            _meshNormalArray = new float[3 * numNormals];
            index++;
            for (var normal = 0; normal < numNormals; normal++)
            {
                _meshNormalArray[3 * normal] = Converter.ToFloat(command.Arguments[index]);
                _meshNormalArray[3 * normal + 1] = Converter.ToFloat(command.Arguments[index + 1]);
                _meshNormalArray[3 * normal + 2] = Converter.ToFloat(command.Arguments[index + 2]);
                index += 3;
            }

            // Normal faces are read like mesh faces. They index into _meshNormalArray, not into
            // the positions.
            var numFaces = ReadCount(command, index, 1);
            _meshNormalIndexList = new List<uint[]>();
            index++;
            for (var face = 0; face < numFaces; face++)
            {
                var numFaceIndices = ReadCount(command, index, 1);

                var faceList = new uint[numFaceIndices];
                for (var faceVertex = 0; faceVertex < numFaceIndices; faceVertex++)
                {
                    faceList[faceVertex] = Converter.ToUInt(command.Arguments[index + 1 + faceVertex]);
                }

                _meshNormalIndexList.Add(faceList);

                index += 1 + numFaceIndices;
            }
        }

        private void ProcessMeshTextureCoords(XCommand command, int uvChannel)
        {
            var index = 0;
            // Two arguments per vertex. This count is the size of the UV array that
            // ConstructTexCoords indexes by position index.
            var numVertices = ReadCount(command, index, 2);
            // Each command replaces that channel's array, so a second command for the same channel
            // discards the first.
            InitTexCoordArray(uvChannel, numVertices);
            index++;
            for (var vertex = 0; vertex < numVertices; vertex++)
            {
                switch (uvChannel)
                {
                    case 1:
                        _meshTexCoordArray[2 * vertex] = Converter.ToFloat(command.Arguments[index]);
                        // V is flipped (1 - v), so 0.25 in the file becomes 0.75.
                        _meshTexCoordArray[2 * vertex + 1] = 1f - Converter.ToFloat(command.Arguments[index + 1]);
                        break;
                    case 2:
                        _meshTexCoord2Array[2 * vertex] = Converter.ToFloat(command.Arguments[index]);
                        _meshTexCoord2Array[2 * vertex + 1] = 1f - Converter.ToFloat(command.Arguments[index + 1]);
                        break;
                }

                index += 2;
            }
        }

        /// <summary>
        /// Only channels 1 and 2 exist, and any other value throws.
        /// </summary>
        private void InitTexCoordArray(int uvChannel, int numVertices)
        {
            switch (uvChannel)
            {
                case 1:
                    _meshTexCoordArray = new float[2 * numVertices];
                    break;
                case 2:
                    _meshTexCoord2Array = new float[2 * numVertices];
                    break;
                default:
                    throw new ArgumentException($"UV channel {uvChannel} is not supported");
            }
        }

        /// <summary>
        /// Each vertex has four bone slots. Influences beyond four are dropped, but the index still
        /// skips all of them. Unused slots stay at bone 0 with weight 0.
        /// </summary>
        private void ProcessMeshSkinWeights(XCommand command)
        {
            var index = 0;
            // Each entry has a variable length, a bone count plus a name and weight per bone, so
            // only one argument per item can be assumed in the check.
            var numVertices = ReadCount(command, index, 1);
            _meshBoneIndexArray = new int[4 * numVertices];
            _meshWeightArray = new float[4 * numVertices];
            index++;
            for (var vertex = 0; vertex < numVertices; vertex++)
            {
                // Layout per vertex: bone count, then name and weight pairs. For example, 2, Arm,
                // 0.7, Hand, 0.3 fill slots 0 and 1 with the indices of Arm and Hand and the
                // weights 0.7 and 0.3.
                var numBones = Converter.ToInt(command.Arguments[index]);
                for (var boneIndex = 0; boneIndex < Math.Min(4, numBones); boneIndex++)
                {
                    var boneName = command.Arguments[index + boneIndex * 2 + 1];
                    // Bone names share one list with BoneInfo. The first time a name is seen fixes
                    // its index for both skinning and IK chains.
                    if (!_boneList.Contains(boneName))
                    {
                        _boneList.Add(boneName);
                    }

                    _meshBoneIndexArray[4 * vertex + boneIndex] = _boneList.IndexOf(boneName);
                    _meshWeightArray[4 * vertex + boneIndex] = Converter.ToFloat(command.Arguments[index + boneIndex * 2 + 2]);
                }

                // The step covers all pairs, so with 6 influences it moves 13 arguments although
                // only 4 were stored.
                index += 1 + numBones * 2;
            }
        }

        private void ProcessMeshMaterialList(XCommand command)
        {
            // A new list opens for this mesh. It stays open for the material children and is
            // closed after the mesh is built.
            _materialList = new List<Material>();
            var index = 0;
            // The first argument is skipped. The count of per-face material indices is the second
            // argument, and the indices start at argument 2.
            var numMaterialListEntries = ReadCount(command, index + 1, 1);
            // Index i gives the material of mesh face i.
            _meshMaterialArray = new int[numMaterialListEntries];
            index += 2;
            for (var i = 0; i < numMaterialListEntries; i++)
            {
                _meshMaterialArray[i] = Converter.ToInt(command.Arguments[index]);
                index++;
            }

            // Any arguments left after the indices are taken as names of global materials. Inline
            // child materials, PbrMaterial ones too, reach _materialList through the children loop,
            // after the references. This order decides what each index points to.
            if (index < command.Arguments.Count)
            {
                CheckChildMaterials(command);
                CheckGlobalMaterialsUsed(command, index);
            }

        }

        private void CheckGlobalMaterialsUsed(XCommand command, int index)
        {
            // The scan starts right after the per-face indices and runs to the last argument.
            for (; index < command.Arguments.Count; index++)
            {
                // Braces that the parser leaves as separate tokens are not material names.
                if (command.Arguments[index] != "{" && command.Arguments[index] != "}")
                {
                    var name = StripString(command.Arguments[index]);
                    // Names are looked up after StripString. The global table must already hold
                    // the material, so referenced materials have to be defined before the mesh.
                    if (_globalMaterialList.TryGetValue(name, out var material))
                        _materialList.Add(material);
                    else
                    {
                        // A placeholder is added for a missing name so the indices after it still
                        // line up.
                        _materialList.Add(new Material());
                        RaiseLogEvent($"Could not find material named {name}", EvviRex.Interfaces.Events.EventLogLevel.Error);
                    } 
                }
            }
        }

        #region material properties

        private void ProcessAlphaData(XCommand command)
        {
            // AlphaData layout: 0 z test flag, 1 threshold, 2 test function name, 3 final alpha
            // render flag, 4 final alpha multiplier.
            _currentMaterial.ZTestAlpha = Converter.ToInt(command.Arguments[0]) == 1;
            _currentMaterial.AlphaTestThreshold = Converter.ToDouble(command.Arguments[1]);
            try
            {
                // Enum.Parse takes the enum member name. On failure the earlier function stays,
                // the GreaterEqual default when the material came from ParseMaterial.
                _currentMaterial.AlphaTestFunction =
                    (Material.EAlphaTest)Enum.Parse(typeof(Material.EAlphaTest), StripString(command.Arguments[2]));
            }
            catch
            {
                // ignored
            }

            _currentMaterial.SetFinalAlphaRender = Converter.ToInt(command.Arguments[3]) == 1;
            _currentMaterial.AlphaFinalMultiply = Converter.ToDouble(command.Arguments[4]);
        }

        private void ProcessBloomData(XCommand command)
        {
            _currentMaterial.BloomMaterialByCopying = Converter.ToInt(command.Arguments[0]) == 1;
            _currentMaterial.BloomMaterialModulatingByAlpha = Converter.ToInt(command.Arguments[1]) == 1;
        }

        private void ProcessEmissiveData(XCommand command)
        {
            try
            {
                _currentMaterial.EmissiveMode =
                    (EmissiveMode)Enum.Parse(typeof(EmissiveMode), StripString(command.Arguments[0]));
            }
            catch
            {
                // ignored
            }
        }

        private void ProcessEnhancedParameters(XCommand command)
        {
            // Six flags in a fixed order. ZWriteAlpha here replaces the default from
            // ParseMaterial, and NoShadow can also be set by NoShadowCast, so the last one read
            // wins.
            _currentMaterial.AssumeVerticalNormal = Converter.ToInt(command.Arguments[0]) == 1;
            _currentMaterial.ZWriteAlpha = Converter.ToInt(command.Arguments[1]) == 1;
            _currentMaterial.NoZWrite = Converter.ToInt(command.Arguments[2]) == 1;
            _currentMaterial.VolumeShadow = Converter.ToInt(command.Arguments[3]) == 1;
            _currentMaterial.NoShadow = Converter.ToInt(command.Arguments[4]) == 1;
            _currentMaterial.PrelitVertices = Converter.ToInt(command.Arguments[5]) == 1;
        }

        private void ProcessDetailTextureScale(XCommand command)
        {
            _currentMaterial.DetailScaleX = Converter.ToDouble(command.Arguments[0]);
            _currentMaterial.DetailScaleY = Converter.ToDouble(command.Arguments[1]);
        }

        private void ProcessNormalTextureScale(XCommand command)
        {
            _currentMaterial.NormalScaleX = Converter.ToDouble(command.Arguments[0]);
            _currentMaterial.NormalScaleY = Converter.ToDouble(command.Arguments[1]);
        }

        private static Color ReadColor(XCommand command, int offset = 0, bool readAlpha = true)
        {
            // With readAlpha false only three arguments are read and alpha is 1.
            var color = new Color(Converter.ToDouble(command.Arguments[offset]),
                Converter.ToDouble(command.Arguments[offset + 1]),
                Converter.ToDouble(command.Arguments[offset + 2]),
                readAlpha ? Converter.ToDouble(command.Arguments[offset + 3]) : 1);
            return color;
        }

        private void ProcessFs10Material(XCommand command)
        {
            // Arguments 0..3 set both diffuse and ambient. Specular takes 4..6 with alpha 1, and
            // the scalar and flag values follow from 7 to 20.
            _currentMaterial.DiffuseColor = ReadColor(command);
            _currentMaterial.AmbientColor = ReadColor(command);
            _currentMaterial.SpecularColor = ReadColor(command, 4, false);
            _currentMaterial.SpecularPower = Converter.ToDouble(command.Arguments[7]);
            _currentMaterial.DetailMapScale = Converter.ToDouble(command.Arguments[8]);
            _currentMaterial.BumpMapScale = Converter.ToDouble(command.Arguments[9]);
            _currentMaterial.ReflectionScale = Converter.ToDouble(command.Arguments[10]);
            _currentMaterial.UseGlobalEnvironmentMap = Converter.ToInt(command.Arguments[11]) == 1;
            _currentMaterial.BlendEnvironmentByInverseDiffuseAlpha = Converter.ToInt(command.Arguments[12]) == 1;
            _currentMaterial.BlendEnvironmentBySpecularAlpha = Converter.ToInt(command.Arguments[13]) == 1;
            _currentMaterial.FresnelDiffuse = Converter.ToInt(command.Arguments[14]) == 1;
            _currentMaterial.FresnelSpecular = Converter.ToInt(command.Arguments[15]) == 1;
            _currentMaterial.FresnelReflection = Converter.ToInt(command.Arguments[16]) == 1;
            _currentMaterial.Precipitation = Converter.ToInt(command.Arguments[17]) == 1;
            _currentMaterial.ApplyPrecipitationOffset = Converter.ToInt(command.Arguments[18]) == 1;
            _currentMaterial.PrecipitationOffset = Converter.ToDouble(command.Arguments[19]);
            _currentMaterial.SpecularMapPowerScale = Converter.ToDouble(command.Arguments[20]);
            try
            {
                // The blend names are at 21 and 22. A name that does not parse keeps the previous
                // blend, the SrcAlpha and InvSrcAlpha defaults when the material came from
                // ParseMaterial.
                _currentMaterial.SourceBlend =
                    (Material.EBlend)Enum.Parse(typeof(Material.EBlend), StripString(command.Arguments[21]));
            }
            catch
            {
                // ignored
            }

            try
            {
                _currentMaterial.DestinationBlend =
                    (Material.EBlend)Enum.Parse(typeof(Material.EBlend), StripString(command.Arguments[22]));
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// This is added to _materialList, or to the global table when no material list is open.
        /// </summary>
        private void ProcessPbrMaterial(XCommand command)
        {
            // This starts a new material without the alpha defaults that ParseMaterial sets, and
            // the command name is kept as written.
            _currentMaterial = new Material()
            {
                Name = command.Name
            };
            if (_materialList != null)
            {
                _materialList.Add(_currentMaterial);
            }
            else
            {
                _globalMaterialList[command.Name] = _currentMaterial;
            }
            _currentMaterial.IsPbrMaterial = true;
            // PbrMaterial layout: 0..3 colour, 4 metallic, 5 smoothness, 6 render mode name, 7
            // mask threshold, 8..9 flags, 10 smoothness source name, 11 emissive mode name, 12..14
            // flags, 15 z bias.
            _currentMaterial.DiffuseColor = new Color(Converter.ToDouble(command.Arguments[0]),
                Converter.ToDouble(command.Arguments[1]), Converter.ToDouble(command.Arguments[2]),
                Converter.ToDouble(command.Arguments[3]));
            _currentMaterial.Metallic = Converter.ToDouble(command.Arguments[4]);
            _currentMaterial.Smoothness = Converter.ToDouble(command.Arguments[5]);
            try
            {
                _currentMaterial.RenderMode =
                    (Material.ERenderMode)Enum.Parse(typeof(Material.ERenderMode), StripString(command.Arguments[6]));
            }
            catch
            {
                // ignored
            }

            _currentMaterial.MaskedThreshold = Converter.ToDouble(command.Arguments[7]);
            _currentMaterial.AlphaToCoverage = Converter.ToInt(command.Arguments[8]) == 1;
            _currentMaterial.MetallicHasOcclusion = Converter.ToInt(command.Arguments[9]) == 1;
            try
            {
                _currentMaterial.SmoothnessSource = (Material.ESmoothnessSource)Enum.Parse(
                    typeof(Material.ESmoothnessSource), StripString(command.Arguments[10]));
            }
            catch
            {
                // ignored
            }

            try
            {
                _currentMaterial.EmissiveModePbr =
                    (EmissiveModePbr)Enum.Parse(typeof(EmissiveModePbr), StripString(command.Arguments[11]));
            }
            catch
            {
                // ignored
            }

            _currentMaterial.AssumeVerticalNormal = Converter.ToInt(command.Arguments[12]) == 1;
            _currentMaterial.PrelitVertices = Converter.ToInt(command.Arguments[13]) == 1;
            _currentMaterial.DoubleSided = Converter.ToInt(command.Arguments[14]) == 1;
            _currentMaterial.ZBias = Converter.ToInt(command.Arguments[15]);
        }

        private void ProcessDetailColor(XCommand command)
        {
            _currentMaterial.DetailColor = new Color(Converter.ToDouble(command.Arguments[0]),
                Converter.ToDouble(command.Arguments[1]), Converter.ToDouble(command.Arguments[2]),
                Converter.ToDouble(command.Arguments[3]));
        }

        private void ProcessDetailTextureParameters(XCommand command)
        {
            _currentMaterial.DetailOffsetU = Converter.ToDouble(command.Arguments[0]);
            _currentMaterial.DetailOffsetV = Converter.ToDouble(command.Arguments[1]);
            _currentMaterial.DetailRotation = Converter.ToDouble(command.Arguments[2]);
            _currentMaterial.DetailScaleV = Converter.ToDouble(command.Arguments[3]);
            try
            {
                _currentMaterial.DetailBlendMode =
                    (Material.EDetailBlend)Enum.Parse(typeof(Material.EDetailBlend),
                        StripString(command.Arguments[4]));
            }
            catch
            {
                // ignored
            }

            _currentMaterial.DetailBlendWeight = Converter.ToDouble(command.Arguments[5]);
            _currentMaterial.UseDetailAlphaAsBlendMask = Converter.ToInt(command.Arguments[6]) == 1;
          
        }

        #endregion

        /// <summary>
        /// Attaches the named animations to the current frame. If ordering creates an aggregate
        /// node, that node takes the frame's place under the parent.
        /// </summary>
        private void ProcessAnimLinkName(XCommand command)
        {
            // A command with no arguments is ignored without a log entry.
            if (command.Arguments.Count > 0)
            {
                var animName = StripString(command.Arguments[0]);
                // The name is stripped of quotes and braces before the lookup, and a missing name
                // only logs.
                if (_animDict.TryGetValue(animName, out var animList))
                {
                    // The animations come after any frame matrices already read for this node.
                    // OrderTransformationsAndAnimations then decides how they are arranged.
                    _attachNodeStack.Peek().TransformItems.AddRange(animList);
                    var aggregateNode = _attachNodeStack.Peek().OrderTransformationsAndAnimations();
                    if (aggregateNode != null)
                    {
                        // The frame stays on _attachNodeStack, so later children still attach to
                        // the frame, which now sits under the aggregate node.
                        var node = _attachNodeStack.Peek();
                        node.Parent.AddChild(aggregateNode);
                        node.Parent.RemoveChild(node);
                        aggregateNode.AddChild(node);
                    }
                }
                else
                {
                    RaiseLogEvent($"Could not find linked animation for {animName}", EvviRex.Interfaces.Events.EventLogLevel.Error);
                }
            }
        }

        private void ReadOverrideRadius(XCommand command)
        {
            // The first argument is the on/off flag and the second is the radius.
            _obj.DoRadiusOverride = Converter.ToInt(command.Arguments[0]) == 1;
            _obj.OverrideRadius = Converter.ToDouble(command.Arguments[1]);
        }

        /// <summary>
        /// The file stores y and z swapped compared with this Y-up model, so arguments 2 and 3 are
        /// exchanged.
        /// </summary>
        private void ReadOverrideBoundingBox(XCommand command)
        {
            // The flag goes into DoRadiusOverride, the same flag that ReadOverrideRadius sets.
            // Arguments 1..3 are the minimum and 4..6 the maximum.
            _obj.DoRadiusOverride = Converter.ToInt(command.Arguments[0]) == 1;
            _obj.OverrideBoundingBox.Min =
                new Vector3D(Converter.ToDouble(command.Arguments[1]), Converter.ToDouble(command.Arguments[3]),
                    Converter.ToDouble(command.Arguments[2]));
            _obj.OverrideBoundingBox.Max =
                new Vector3D(Converter.ToDouble(command.Arguments[4]), Converter.ToDouble(command.Arguments[6]),
                    Converter.ToDouble(command.Arguments[5]));

        }

        private void AddFrameAnimations(XCommand command)
        {
            var frameNode = _attachNodeStack.Pop();
            // The frame name is compared as written, while animation names were stripped of quotes
            // and braces when they were stored.
            if (command.Name != null && _animDict.ContainsKey(command.Name))
            {
                AddAnimationsToNode(command.Name, frameNode);
            }
        }

        /// <summary>
        /// A rotation animation zeroes the translation of the node's static transforms.
        /// </summary>
        private void AddAnimationsToNode(string name, SceneGraphNode node)
        {
            foreach (var anim in _animDict[name])
            {
                // For example, a frame matrix that moves the node by (1, 2, 3) loses that offset
                // once a rotation animation is attached. The position then has to come from a
                // translation animation.
                if (anim.Type == AnimationType.Rotation)
                {
                    foreach (var t in node.TransformItems.OfType<Transformation>())
                    {
                        t.SetTranslation(0,0,0);
                    }
                }

                node.TransformItems.Add(anim);
            }

            // Any aggregate node takes the node's place under the same parent and then holds it as
            // a child.
            var aggregateNode = node.OrderTransformationsAndAnimations();
            if (aggregateNode != null)
            {
                node.Parent.AddChild(aggregateNode);
                node.Parent.RemoveChild(node);
                aggregateNode.AddChild(node);
            }

        }

        private static IKJointConstraint ParseJointConstraint(XCommand command, int index)
        {
            // Layout per axis: active flag, limited flag, upper limit, lower limit.
            return new IKJointConstraint
            {
                Active = Converter.ToInt(command.Arguments[index]) == 1,
                Limited = Converter.ToInt(command.Arguments[index + 1]) == 1,
                UpperLimit = Converter.ToDouble(command.Arguments[index + 2]),
                LowerLimit = Converter.ToDouble(command.Arguments[index + 3])
            };
        }

        /// <summary>
        /// Rejects a count that is negative or needs more items than the remaining arguments could
        /// supply. For example, with 10 arguments, index 0 and 3 per item, the limit is 9/3 = 3.
        /// This catches malformed files before any array is sized from the count.
        /// </summary>
        private static int ReadCount(XCommand command, int index, int argumentsPerItem)
        {
            var count = Converter.ToInt(command.Arguments[index]);
            if (count < 0 || count > (command.Arguments.Count - index - 1) / argumentsPerItem)
            {
                throw new InvalidDataException($"Count {count} in {command.Command} exceeds the available data");
            }

            return count;
        }

        private static string StripString(string param)
        {
            // Trim removes quotes and braces only at the two ends. For example, "{\"tex.dds\"}"
            // becomes tex.dds, and characters inside the name are kept.
            var chars = new[] { '\"', '{', '}' };
            return param.Trim(chars);
        }

        private string GetVisibilityCondition(string xml)
        {
            try
            {

                var xmlDoc = new XmlDocument();
                // The whole PartData string is parsed as one XML document. SelectSingleNode with a
                // bare name searches only the root's direct children.
                xmlDoc.LoadXml(xml);
                var docElement = xmlDoc.DocumentElement;
                var vis = docElement?.SelectSingleNode("Visibility");
                if (vis != null)
                {
                    // The flag is set once the element is found, before the name is read. If the
                    // name attribute is missing, the read throws and the catch returns null, but
                    // the mesh will still be built.
                    _partDataReadGeometry = true;
                    return vis.Attributes?.GetNamedItem("name").Value;
                }
            }
            catch
            {
                RaiseLogEvent("Failed to parse visibility condition XML code, skipping", EvviRex.Interfaces.Events.EventLogLevel.Error);
            }

            return null;
        }

        private string GetMouseRect(string xml)
        {
            try
            {
                var xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(xml);
                var docElement = xmlDoc.DocumentElement;
                // This works the same way as GetVisibilityCondition, but for a MouseRect element
                // under the root.
                var vis = docElement?.SelectSingleNode("MouseRect");
                if (vis != null)
                {
                    _partDataReadGeometry = true;
                    return vis.Attributes?.GetNamedItem("name").Value;
                }
            }
            catch
            {
                RaiseLogEvent("Failed to parse mouse rectangle XML code, skipping", EvviRex.Interfaces.Events.EventLogLevel.Error);

            }

            return null;
        }

        private AttachedObject CreateAttachedObject(string xml)
        {
            try
            {
                var xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(xml);
                var docElement = xmlDoc.DocumentElement;
                // Attachpoint is checked before Platform, so a fragment that has both gives only
                // the attach point.
                var attachPoint = docElement.SelectSingleNode("Attachpoint");
                if (attachPoint != null)
                {
                    var name = attachPoint.Attributes.GetNamedItem("name").Value;

                    var attachedObject = attachPoint.SelectSingleNode("AttachedObject");
                    if (attachedObject != null)
                    {
                        // An Effect child wins over a LibraryObject child.
                        var node = attachedObject.SelectSingleNode("Effect");
                        if (node != null)
                        {
                            var effect = node;
                            var ao = new AttachedEffect
                            {
                                Name = name,
                                EffectName = effect.Attributes.GetNamedItem("effectName").Value,
                                EffectParameters = effect.Attributes.GetNamedItem("effectParams").Value
                            };

                            return ao;
                        }

                        var libObject = attachedObject.SelectSingleNode("LibraryObject");
                        if (libObject != null)
                        {
                            // The library object's name attribute must parse as a GUID and its
                            // scale as a number. A missing attribute or a bad GUID throws into the
                            // outer catch, which logs and drops the attach point.
                            var ao = new AttachedLibraryObject
                            {
                                Name = name,
                                Guid = new Guid(libObject.Attributes.GetNamedItem("name").Value),
                                Scale = Converter.ToDouble(libObject.Attributes.GetNamedItem("scale").Value)
                            };


                            return ao;
                        }
                    }

                    // An attach point without a known child still gives a plain named
                    // AttachedObject.
                    return new AttachedObject
                    {
                        Name = name
                    };
                }

                var platform = docElement.SelectSingleNode("Platform");
                if (platform != null)
                {
                    // Platform geometry goes into a standalone part, and its triangles are copied
                    // to this platform in BuildPart.
                    _isAttachedPlatform = true;
                    _partDataReadGeometry = true;
                    var name = platform.Attributes.GetNamedItem("name").Value;
                    var ap = new AttachedPlatform(false)
                    {
                        Name = name
                    };
                    try
                    {
                        // A surfaceType that does not parse leaves the platform's default type.
                        ap.PlatformType = (PlatformType)Enum.Parse(typeof(PlatformType),
                            platform.Attributes.GetNamedItem("surfaceType").Value);
                    }
                    catch
                    {
                        // ignored
                    }

                    // The following Mesh in this frame adds its triangles to this platform through
                    // BuildPart.
                    _currentPlatform = ap;
                    return ap;
                }
            }
            catch
            {
                RaiseLogEvent("Failed to parse attachpoint XML code, skipping attachpoint", EvviRex.Interfaces.Events.EventLogLevel.Error);
            }

            return null;
        }

        /// <summary>
        /// With no material list, one pass runs with the sentinel -1, which BuildPart gives every
        /// face, so GetIndicesMaterial returns the whole mesh for it.
        /// </summary>
        private IEnumerable<int> GetUsedMaterials()
        {
            // BuildPart fills the array with -1 before calling this, so both branches yield the
            // single value -1 when the mesh has no material list.
            if (_meshMaterialArray == null)
            {
                return [-1];
            }

            return _meshMaterialArray.Distinct();
        }

        /// <summary>
        /// Index -1 means the mesh has no material list. An index past the end falls back to the
        /// last material and does not throw.
        /// </summary>
        private Material GetMeshMaterial(int materialIndex)
        {
            // Indices 0 and up come only from a MeshMaterialList, and that command also creates
            // _materialList, so the list exists whenever it is read here.
            if (materialIndex == -1 || _materialList.Count == 0)
            {
                return new Material();
            }

            if (materialIndex >= _materialList.Count)
            {
                RaiseLogEvent("Invalid material index specified, using last defined material instead", EvviRex.Interfaces.Events.EventLogLevel.Error);
                return _materialList[^1];
            }

            return _materialList[materialIndex];
        }

        private int NumberOfMeshIndices => _meshTriangulatedIndexList.Count;

        /// <summary>
        /// Builds the index buffer for one material from the faces that use it. A face with n
        /// vertices takes 3*(n-2) slots in the triangulated list. For example, faces of sizes 3, 4
        /// and 3 with materials 0, 1 and 0 give material 0 the slots 0..2 and 9..11, and material 1
        /// the slots 3..8.
        /// </summary>
        private uint[] GetIndicesMaterial(int materialIndex)
        {
            // materialIndexBufferUsed counts slots written for this material. indexBasePos is the
            // start of the current face's slots in the triangulated list, and it moves past every
            // face, used or not.
            var materialIndexBufferUsed = 0;
            var indexBasePos = 0;
            var materialIndices = new uint[NumberOfMeshIndices];
            if (_meshMaterialArray != null)
            {
                // The loop runs over the material array, so faces beyond its length get no indices
                // in any material.
                for (var index = 0; index < _meshMaterialArray.Length; index++)
                {
                    var numVerticesPolygon = _meshIndexList[index].Length;
                    var numIndicesPolygon = 3 * (numVerticesPolygon - 2);
                    if (_meshMaterialArray[index] == materialIndex)
                    {
                        for (var indicesVolygon = 0; indicesVolygon < numIndicesPolygon; indicesVolygon++)
                        {
                            // The slots inside each face are written in reverse order, which flips
                            // the triangle winding. All materials must keep this same reversal, or
                            // faces would point the wrong way.
                            materialIndices[materialIndexBufferUsed + indicesVolygon] =
                                Convert.ToUInt32(indexBasePos + numIndicesPolygon - 1 - indicesVolygon);
                        }

                        materialIndexBufferUsed += numIndicesPolygon;
                        indexBasePos += numIndicesPolygon;
                    }
                    else
                    {
                        indexBasePos += numIndicesPolygon;
                    }
                }
            }

            // The buffer was sized for the whole mesh and is cut down to the slots this material
            // used.
            Array.Resize(ref materialIndices, materialIndexBufferUsed);
            return materialIndices;
        }

        private float[] ConstructTexCoords(float[] texCoordArray, bool isSecond)
        {
            // There is one UV pair per triangulated corner, zero-filled until written.
            var materialTextureArray = new float[2 * NumberOfMeshIndices];
            if (texCoordArray != null)
            {
                var index = 0;
                // Each corner copies the UV of its source vertex, so a vertex shared by two faces
                // gives both the same UV.
                foreach (var indexPos in _meshTriangulatedIndexList)
                {
                    // The UVs are indexed by position index. This assumes one UV per mesh vertex,
                    // in the same order as the positions.
                    materialTextureArray[2 * index] = texCoordArray[2 * indexPos];
                    materialTextureArray[2 * index + 1] = texCoordArray[2 * indexPos + 1];
                    index++;
                }
            }
            else
            {
                if (isSecond)
                {
                    // A missing second UV set returns null so the part carries no second channel.
                    // A missing first set instead gives zeroed UVs.
                    return null;
                }
            }

            return materialTextureArray;
        }

        private float[] ConstructPositions()
        {
            // Every corner gets its own copy of its vertex position, in triangulated order.
            var materialPositionArray = new float[3 * NumberOfMeshIndices];
            var index = 0;
            foreach (var indexPos in _meshTriangulatedIndexList)
            {
                materialPositionArray[3 * index] = _meshPositionArray[3 * indexPos];
                materialPositionArray[3 * index + 1] = _meshPositionArray[3 * indexPos + 1];
                materialPositionArray[3 * index + 2] = _meshPositionArray[3 * indexPos + 2];
                index++;
            }

            return materialPositionArray;
        }

        /// <summary>
        /// Normal faces are matched to mesh faces by position in the list. Each triangulated corner
        /// looks up where its vertex sits in the source face and takes the normal listed at that
        /// same spot. A corner whose vertex is not found gets a zero normal.
        /// </summary>
        private float[] ConstructNormals()
        {
            var materialNormalArray = new float[3 * NumberOfMeshIndices];
            var index = 0;
            var indexPosBase = 0;
            // Without MeshNormals the loop does not run and every normal stays zero.
            for (var i = 0; i < (_meshNormalIndexList != null ? _meshNormalIndexList.Count : 0); i++)
            {
                // IndexOf returns the first place of a vertex in the face, so a vertex listed
                // twice always takes the normal of its first place.
                var meshIndex = _meshIndexList[i].ToList();
                var indexNormalList = _meshNormalIndexList[i];
                var numIndices = 3 * (indexNormalList.Length - 2);

                // This reads 3*(n-2) slots, with n taken from the normal face. It must equal the
                // mesh face's size, or indexPosBase drifts out of step with the triangulated list.
                for (var pos = 0; pos < numIndices; pos++)
                {
                    var vertIndex = _meshTriangulatedIndexList[indexPosBase + pos];
                    // For example, mesh face (7, 8, 9, 10) with normal face (0, 1, 2, 3): a corner
                    // at vertex 9 is at place 2 and takes normal 2.
                    var normalIndex = meshIndex.IndexOf(vertIndex);

                    if (normalIndex != -1)
                    {
                        materialNormalArray[3 * index] = _meshNormalArray[3 * indexNormalList[normalIndex]];
                        materialNormalArray[3 * index + 1] = _meshNormalArray[3 * indexNormalList[normalIndex] + 1];
                        materialNormalArray[3 * index + 2] = _meshNormalArray[3 * indexNormalList[normalIndex] + 2];
                    }
                    else
                    {
                        materialNormalArray[3 * index] = 0;
                        materialNormalArray[3 * index + 1] = 0;
                        materialNormalArray[3 * index + 2] = 0;
                    }
                    index++;
                }

                // The base moves by this face's slot count so the next normal face starts at its
                // own triangulated slots.
                indexPosBase += numIndices;
            }

            return materialNormalArray;
        }

        private float[] ConstructWeights()
        {
            if (_meshWeightArray != null)
            {
                // Four weights per corner, copied from the corner's source vertex. Without
                // MeshSkinWeights null is returned and no weights are passed on.
                var materialWeightArray = new float[4 * NumberOfMeshIndices];

                var index = 0;
                foreach (var indexPos in _meshTriangulatedIndexList)
                {
                    materialWeightArray[4 * index] = _meshWeightArray[4 * indexPos];
                    materialWeightArray[4 * index + 1] = _meshWeightArray[4 * indexPos + 1];
                    materialWeightArray[4 * index + 2] = _meshWeightArray[4 * indexPos + 2];
                    materialWeightArray[4 * index + 3] = _meshWeightArray[4 * indexPos + 3];
                    index++;
                }

                return materialWeightArray;
            }

            return null;
        }

        private int[] ConstructBoneIndices()
        {
            if (_meshBoneIndexArray != null)
            {
                // Bone indices go along with the weights from ConstructWeights, four per corner in
                // the same order.
                var materialBoneIndexArray = new int[4 * NumberOfMeshIndices];
                var index = 0;
                foreach (var indexPos in _meshTriangulatedIndexList)
                {
                    materialBoneIndexArray[4 * index] = _meshBoneIndexArray[4 * indexPos];
                    materialBoneIndexArray[4 * index + 1] = _meshBoneIndexArray[4 * indexPos + 1];
                    materialBoneIndexArray[4 * index + 2] = _meshBoneIndexArray[4 * indexPos + 2];
                    materialBoneIndexArray[4 * index + 3] = _meshBoneIndexArray[4 * indexPos + 3];
                    index++;
                }

                return materialBoneIndexArray;
            }

            return null;
        }

        /// <summary>
        /// Colours are mapped to faces the same way as normals: face i of the colour list pairs
        /// with mesh face i.
        /// </summary>
        private float[] ConstructVertexColors()
        {
            if (_meshColorArray != null)
            {
                var materialColorArray = new float[4 * NumberOfMeshIndices];
                var index = 0;
                var indexPosBase = 0;
                // The loop runs over the colour faces. In the standard layout those are the mesh
                // faces themselves, so place and vertex always match.
                for (var i = 0; i < _meshColorIndexList.Count; i++)
                {
                    var meshIndex = _meshIndexList[i].ToList();
                    var indexColorList = _meshColorIndexList[i];
                    var numIndices = 3 * (indexColorList.Length - 2);

                    for (var pos = 0; pos < numIndices; pos++)
                    {
                        var vertIndex = _meshTriangulatedIndexList[indexPosBase + pos];
                        var ciRv = meshIndex.IndexOf(vertIndex);

                        if (ciRv != -1)
                        {
                            materialColorArray[4 * index] = _meshColorArray[4 * indexColorList[ciRv]];
                            materialColorArray[4 * index + 1] = _meshColorArray[4 * indexColorList[ciRv] + 1];
                            materialColorArray[4 * index + 2] = _meshColorArray[4 * indexColorList[ciRv] + 2];
                            materialColorArray[4 * index + 3] = _meshColorArray[4 * indexColorList[ciRv] + 3];
                        }
                        else
                        {
                            materialColorArray[4 * index] = 0;
                            materialColorArray[4 * index + 1] = 0;
                            materialColorArray[4 * index + 2] = 0;
                            // an invalid color index is handled as black and fully transparent in P3D
                            materialColorArray[4 * index + 3] = 1;
                        }
                        index++;
                    }

                    indexPosBase += numIndices;
                }

                return materialColorArray;
            }

            return null;
        }

        /// <summary>
        /// Platforms get a detached part, so their geometry is not added to the visible model.
        /// </summary>
        private ModelPart GetMeshPart(SceneGraphNode attach, Material mat)
        {
            // The detached part is not added to the graph. Only its triangles are used, by
            // BuildPart, for the platform.
            if (_isAttachedPlatform)
            {
                return new ModelPart();
            }

            // The frame's LOD read in ProcessFrame goes to ObjectModel.GetPart together with the
            // node and the material.
            return ObjectModel.GetPart(attach, mat, attach.Lod);
        }

        private void BuildPart()
        {
            // Every array built below is expanded per triangulated index, so each triangle corner
            // gets its own position, normal, UV, weight and colour. Each used material then picks
            // its share of those corners by index. The index buffers and the per-corner arrays
            // must therefore stay in the same corner order.
            var attach = _attachNodeStack.Peek();
            // Without a material list every face gets the sentinel -1, so GetIndicesMaterial puts
            // the whole mesh under that one pass.
            _meshMaterialArray ??= Enumerable.Repeat(-1, _meshIndexList.Count).ToArray();
            // The per-corner arrays are built once per mesh and shared by all materials. Only the
            // index buffer differs from one material to the next.
            var materialPositionArray = ConstructPositions();
            var materialNormalArray = ConstructNormals();
            var materialTextureArray = ConstructTexCoords(_meshTexCoordArray, false);
            var materialTextureArray2 = ConstructTexCoords(_meshTexCoord2Array, true);
            var materialWeightArray = ConstructWeights();
            var materialBoneIndexArray = ConstructBoneIndices();
            var materialColorArray = ConstructVertexColors();
            foreach (var materialIndex in GetUsedMaterials())
            {

                var material = GetMeshMaterial(materialIndex);
                var meshPart = GetMeshPart(attach, material);
                var materialIndices = GetIndicesMaterial(materialIndex);
                // The full arrays go to every part, and the material's index buffer picks its
                // corners. OptimizeVertices then runs on the part after the append.
                meshPart.AppendGeometry(materialIndices, materialPositionArray, materialNormalArray,
                    materialTextureArray, materialWeightArray, materialBoneIndexArray, materialTextureArray2,
                    materialColorArray);
                meshPart.OptimizeVertices();


                if (_isAttachedPlatform)
                {
                    // On a platform frame, each material's detached part adds its triangles to the
                    // same platform.
                    _currentPlatform.TriangleList.AddRange(meshPart.GetTriangles());
                }
            }
        }
        
#region Reader setup

        /// <summary>
        /// Only text X files are accepted. The first line must contain both "xof" and "txt".
        /// </summary>
        public override bool CanRead(string filename)
        {
            // The extension is lower-cased first, so "MODEL.X" is also accepted. Files with other
            // extensions return false without opening them.
            if (Path.GetExtension(filename.ToLower()) == ".x")
            {
                using (var sr = new StreamReader(new FileStream(filename, FileMode.Open, FileAccess.Read,
                           FileShare.ReadWrite)))
                {
                    var firstLine = sr.ReadLine();
                    sr.Close();
                    // For example, a header like "xof 0303txt 0032" passes, while a binary "xof
                    // 0303bin 0032" is logged and rejected.
                    if (firstLine.Contains("xof") && firstLine.Contains("txt"))
                    {
                        return true;
                    }

                    RaiseLogEvent("Only X files using text encoding are supported", EvviRex.Interfaces.Events.EventLogLevel.Error);
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Clears the per-file state. The animation and bone lists are rebuilt at the start of each
        /// read.
        /// </summary>
        internal override void CleanUp()
        {
            // The vertex colour template choice and the frame flags are not reset here, so they
            // carry into the next file read by this instance.
            ResetMeshData();
            _attachNodeStack = null;
            _obj = null;
            _materialList = null;
            _globalMaterialList = null;
            _currentMaterial = null;
        }

#endregion

    }
}
