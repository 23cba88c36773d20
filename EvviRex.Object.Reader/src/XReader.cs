/*
 * Reads a text-encoded DirectX X file into an ObjectModel and returns it inside a Scenery.
 * ReadFormat first loads animations from a sidecar .xanim file, then XParser turns the file into a
 * tree of XCommand nodes. BuildObjectModel parses the top-level AnimationSet keys into the same
 * animation dictionary and then walks the tree depth-first through ProcessXCommand, which
 * dispatches on the lower-cased command name. The walk shares state through fields: a stack whose
 * top is the scene node receiving new children, per-mesh arrays that Mesh* commands fill and
 * BuildPart consumes once a Mesh's children are done, and _currentMaterial, which material
 * property commands modify. After the walk, visibility conditions and mouse rectangles are moved
 * onto model parts, empty platforms are dropped, a doubled gamepack scale may be collapsed, and
 * attach point orientation is corrected.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using EvviRex.Geometry;
using EvviRex.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Utils;
using static EvviRex.Object.DataModel.Material;

namespace EvviRex.Object.Reader
{
    /// <summary>
    /// One instance is reused across reads: BuildObjectModel re-creates the per-read state, CleanUp
    /// clears most of it, and _animDict survives between reads.
    /// </summary>
    public class XReader : ObjectReader
    {
        /// <summary>
        /// The top of this stack is the node that new frames, bones, attached objects, transforms
        /// and mesh parts attach to; the model root is pushed first, each Frame pushes its node,
        /// and AddFrameAnimations pops it after the frame's children.
        /// </summary>
        private Stack<SceneGraphNode> _attachNodeStack;
        private ObjectModel _obj;
        /// <summary>
        /// Three floats per vertex, so vertex i's coordinates sit at 3i, 3i+1 and 3i+2; the
        /// triangulator and ConstructPositions both index it this way.
        /// </summary>
        private float[] _meshPositionArray;
        /// <summary>
        /// One array per face exactly as read, so a face may have more than three vertex indices;
        /// ConstructNormals and ConstructVertexColors look up a vertex's position inside its face
        /// here.
        /// </summary>
        private List<uint[]> _meshIndexList;
        /// <summary>
        /// Triangulated indices for all faces in face order, each face contributing 3*(n-2) entries
        /// for n vertices; its length sets the size of every expanded vertex array built in
        /// BuildPart.
        /// </summary>
        private List<uint> _meshTriangulatedIndexList;
        /// <summary>
        /// Three floats per normal, indexed through _meshNormalIndexList, which holds one array per
        /// face matching the faces of _meshIndexList position by position.
        /// </summary>
        private float[] _meshNormalArray;
        private List<uint[]> _meshNormalIndexList;
        /// <summary>
        /// Two floats per vertex for the first and second UV channels, with V already flipped when
        /// stored.
        /// </summary>
        private float[] _meshTexCoordArray;
        private float[] _meshTexCoord2Array;
        /// <summary>
        /// Four slots per vertex for bone index and weight; slots a vertex does not use stay 0 in
        /// both arrays.
        /// </summary>
        private int[] _meshBoneIndexArray;
        private float[] _meshWeightArray;
        /// <summary>
        /// One material index per face; null until a MeshMaterialList is read, and filled with -1
        /// by BuildPart when the mesh has none.
        /// </summary>
        private int[] _meshMaterialArray;
        /// <summary>
        /// Four floats per color, indexed through _meshColorIndexList, one index array per face.
        /// </summary>
        private float[] _meshColorArray;
        private List<uint[]> _meshColorIndexList;
        /// <summary>
        /// Materials of the mesh being read, in the order the face material indices refer to them.
        /// While non-null, Material and PbrMaterial commands append here instead of going to the
        /// global table; it is set to null after each mesh is built.
        /// </summary>
        private List<Material> _materialList;
        /// <summary>
        /// Materials keyed by command name, filled when no mesh material list is open and by
        /// CheckChildMaterials; CheckGlobalMaterialsUsed resolves names in a material list against
        /// it.
        /// </summary>
        private Dictionary<string, Material> _globalMaterialList;
        /// <summary>
        /// Target of the material property commands in ProcessXCommand; those commands need a
        /// Material or PbrMaterial read before them, because they dereference this field directly.
        /// </summary>
        private Material _currentMaterial;
        /// <summary>
        /// Animation lists keyed by frame or link name. Entries come from the .xanim file and from
        /// AnimationSet keys; a matrix key list adds a second animation holding the rotations.
        /// </summary>
        private Dictionary<string, List<Animation>> _animDict;
        /// <summary>
        /// Bone names in first-seen order; a name's position in this list is the bone index used by
        /// BoneInfo, IKChain and skin weights alike.
        /// </summary>
        private List<string> _boneList;
        /// <summary>
        /// Set by a PartData command in the current frame. With _partDataReadGeometry it decides
        /// whether a Mesh in that frame is turned into a part.
        /// </summary>
        private bool _frameHasPartData;
        /// <summary>
        /// Set when part data holds a visibility condition, a mouse rectangle or a platform, which
        /// allows the frame's mesh to be built even though the frame has part data.
        /// </summary>
        private bool _partDataReadGeometry;
        /// <summary>
        /// Marks the current frame as a platform; its mesh goes into detached ModelParts whose
        /// triangles are copied to _currentPlatform.
        /// </summary>
        private bool _isAttachedPlatform;
        private AttachedPlatform _currentPlatform;

        /// <summary>
        /// Most recent bone created by BoneInfo; a following JointConstraint is applied to it.
        /// </summary>
        private Bone _activeBone;

        /// <summary>
        /// Passes the X file extension, description, short format and processor type to the
        /// ObjectReader base.
        /// </summary>
        internal XReader() : base(false, new[] { "x" }, new[] { "DirectX X file" }, new[] { ShortFormat.X }, new[] { DataModel.Interfaces.ObjectProcessorType.X }, true, TextureLayoutStyle.Flat)
        {
        }

        /// <summary>
        /// Parses with the invariant culture, so a non-integer argument throws FormatException and
        /// an out-of-range one throws OverflowException.
        /// </summary>
        private static int ToInt(string arg)
        {
            return Convert.ToInt32(arg, NumberFormatInfo.InvariantInfo);
        }

        /// <summary>
        /// Reads a count and checks that the arguments after argIndex can hold count items of
        /// valuesPerItem values each. Example: 10 arguments, argIndex 0 and 3 values per vertex
        /// leave 9 values, so a count of 3 passes and 4 (12 values) throws. The product is formed
        /// as long so a huge count cannot overflow past the check.
        /// </summary>
        private static int ReadCount(XCommand command, int argIndex, int valuesPerItem)
        {
            int count = ToInt(command.Arguments[argIndex]);
            long available = (long)command.Arguments.Count - argIndex - 1;
            if (count < 0 || (long)count * valuesPerItem > available)
            {
                throw new InvalidDataException(string.Format("Invalid element count {0} in {1}", count, command.Command));
            }
            return count;
        }

        /// <summary>
        /// Rejects indices at or beyond count, so with 4 vertices "4" throws; negative text such as
        /// "-1" fails earlier inside Convert.ToUInt32 with OverflowException.
        /// </summary>
        private static uint ReadIndex(XCommand command, int argIndex, int count)
        {
            uint index = Convert.ToUInt32(command.Arguments[argIndex]);
            if (index >= (uint)count)
            {
                throw new InvalidDataException(string.Format("Index {0} out of range in {1}", index, command.Command));
            }
            return index;
        }

        /// <summary>
        /// The animation file has the model's path with the extension changed to .xanim. The
        /// dictionary is replaced on each read, so animations from an earlier file are not reused;
        /// when the parser reports an error its result is still used and only a warning is logged.
        /// </summary>
        private void ParseXAnim(string filename)
        {
            string xAnimFilename = Path.ChangeExtension(filename, ".xanim");
            _animDict = new Dictionary<string, List<Animation>>();
            if (File.Exists(xAnimFilename))
            {
                XAnimParser parser = new XAnimParser();
                _animDict = parser.Parse(xAnimFilename);
                if (parser.Error) RaiseLogEvent("Error file parsing XAnim file, animations might be missing", EventLogLevel.Warning);
            }
        }

        /// <summary>
        /// Drops platforms that ended up with no triangles, for example a Platform part data whose
        /// frame had no mesh. The loop runs from the end so the indexes still to be visited stay
        /// valid if a removal shortens the list.
        /// </summary>
        private void RemovedEmptyPlatforms()
        {
            for (int i = _obj.AttachedObjectList.Count - 1; i >= 0; i--)
            {
                if (_obj.AttachedObjectList[i] is AttachedPlatform)
                {
                    AttachedPlatform platform = _obj.AttachedObjectList[i] as AttachedPlatform;
                    if (platform.TriangleList.Count == 0)
                    {
                        platform.Parent.RemoveChild(platform);
                    }
                }
            }
        }

        /// <summary>
        /// The steps run in a fixed order: animations must be loaded before the tree walk looks
        /// them up, and platform removal and matrix collapsing work on the finished node tree.
        /// </summary>
        internal override Scenery ReadFormat(string filename, List<string> liveries = null)
        {
            ParseXAnim(filename);

            XParser parser = new XParser();

            XCommand xObjectRoot = parser.Read(filename);

            BuildObjectModel(xObjectRoot);
            RemovedEmptyPlatforms();

            CollapseGamepackMatrices();

            _obj.CorrectAttachPointOrientationFs(true);

            Scenery scenery = new Scenery();
            scenery.AddItem(_obj);
            return scenery;
        }

        /// <summary>
        /// Applies only when the setting is on and the root has exactly one child, which itself has
        /// exactly one child. Each scale component of the first transformation must equal the
        /// literal constants exactly; the wrapper node is then removed and the inner node's
        /// children are attached to the root, so both scaling nodes and their transforms disappear
        /// from the tree.
        /// </summary>
        private void CollapseGamepackMatrices()
        {
            //Check for Gamepacks in which all geometry is incorrectly scaled using 1.0 / 1024.0
            if (ObjectReaderSettings.Default.CollapseGamepackMatrices && _obj.RootNode.Children.Count == 1)
            {
                SceneGraphNode rootChild = _obj.RootNode.FirstChild;
                if (rootChild.Children.Count == 1)
                {
                    SceneGraphNode child = rootChild.FirstChild;
                    Vector3D rootChildScale = rootChild.GetTransformation(0).GetScales();
                    Vector3D childScale = child.GetTransformation(0).GetScales();
                    if (rootChildScale.x == 0.000977 && rootChildScale.y == 0.000977 && rootChildScale.z == 0.000977
                        && childScale.x == 1024 && childScale.y == 1024 && childScale.z == 1024)
                    {
                        _obj.RootNode.RemoveChild(rootChild);
                        _obj.RootNode.AddChild(child.Children);
                    }
                }
            }
        }

        /// <summary>
        /// Creates fresh per-read state and pushes the model root, so top-level frames attach to
        /// it. AnimationSet keys are parsed before the walk so that AnimLinkName commands and frame
        /// names met during the walk can find them.
        /// </summary>
        private void BuildObjectModel(XCommand xRoot)
        {
            _attachNodeStack = new Stack<SceneGraphNode>();
            _boneList = new List<string>();
            _obj = new ObjectModel();
            _attachNodeStack.Push(_obj.RootNode);
            _globalMaterialList = new Dictionary<string, Material>();

            PreProcessFS2004Animations(xRoot);

            foreach (XCommand command in xRoot.Children)
            {
                ProcessXCommand(command);
            }

            MoveMouseRectanglesAndVisibilityConditionsToModelPart();
        }

        /// <summary>
        /// A frame that carried a condition from its part data hands it to each direct child that
        /// is a ModelPart or attached object and then loses it; children of other kinds get
        /// nothing. Parts and attached objects keep their own conditions.
        /// </summary>
        private void MoveVisibilityConditionToChildren(SceneGraphNode node)
        {
            //Visibility conditions are currently always inserted below an AttachedPlatfom
            //In this preprocessing step we move them back up appropriately to the direct child of the
            //AttachedPlatfom.
            if (node.VisibilityCondition != null &&
                !(node is ModelPart) &&
                !(node is DataModel.AttachedObject))
            {
                foreach (SceneGraphNode child in node.Children)
                {
                    if ((child is ModelPart) || (child is DataModel.AttachedObject))
                    {
                        child.VisibilityCondition = node.VisibilityCondition;
                    }
                }
                node.VisibilityCondition = null;
            }
        }

        /// <summary>
        /// Like MoveVisibilityConditionToChildren, but only ModelPart children receive the
        /// rectangle, and the source node may itself be an attached object.
        /// </summary>
        private void MoveMouseRectangleToChildren(SceneGraphNode node)
        {
            //Mouse rectangles are currently always inserted below an AttachedPlatfom
            //In this preprocessing step we move them back up appropriately to the direct child of the
            //AttachedPlatfom.
            if (node.MouseRectangle != null &&
                !(node is ModelPart))
            {
                foreach (ModelPart child in node.Children.OfType<ModelPart>())
                {
                    child.MouseRectangle = node.MouseRectangle;
                }
                node.MouseRectangle = null;
            }
        }

        /// <summary>
        /// Both moves only look at direct children of each node, so a condition is copied down one
        /// level only.
        /// </summary>
        private void MoveMouseRectanglesAndVisibilityConditionsToModelPart()
        {
            foreach (SceneGraphNode node in _obj.NodeList)
            {
                MoveVisibilityConditionToChildren(node);
                MoveMouseRectangleToChildren(node);
            }
        }

        /// <summary>
        /// The animation name is the first argument with quotes and braces trimmed. Key type 1 logs
        /// a warning and returns at once, so any later AnimationKey children of the same animation
        /// are also skipped.
        /// </summary>
        private void ParseFS2004Animations(XCommand command)
        {
            string name = StripString(command.Arguments[0]);
            foreach (XCommand child in command.Children)
            {
                if (child.Command.ToLower() == "animationkey")
                {
                    if (ToInt(child.Arguments[0]) == 1)
                    {
                        RaiseLogEvent("Unsupported animation type scale", EventLogLevel.Warning);
                        return;
                    }
                    ParseAnimationKeys(child, name);
                }
            }
        }

        /// <summary>
        /// Arguments are laid out as key type, key count, then for each key a time, a value count
        /// and the values. Type 2 reads time plus three values (5 arguments per key). Type 0 reads
        /// four values and passes the first one negated as the last key argument, after the other
        /// three (6 per key). Types above 2 with 16 values are full matrices (18 per key). Other
        /// combinations leave keyIndex unchanged, so the remaining iterations read nothing.
        /// </summary>
        private void ParseAnimationKeys(XCommand command, string name)
        {
            int type = ToInt(command.Arguments[0]);
            int numKeys = ToInt(command.Arguments[1]);
            //Skip static count
            int keyIndex = 2;
            Animation anim = new Animation();
            Animation anim2 = new Animation();
            // Both animations are registered before any key is read, so a key list that yields no
            // keys still adds its empty animation; anim2 is registered only for types above 2, the
            // only branch that fills it.
            AddAnimationsToDict(name, type, anim, anim2);
            //Use keyIndex smaller with check on Arguments.Count in effort to circumvent crashes on a weird gamepack
            for (int i = 0; i < numKeys; i++)
            {
                if (keyIndex>= command.Arguments.Count)
                {
                    break;
                }

                if (type == 2)
                {
                    AnimationKey key = new AnimationKey(Converter.ToDouble(command.Arguments[keyIndex]), Converter.ToDouble(command.Arguments[keyIndex + 2]), Converter.ToDouble(command.Arguments[keyIndex + 3]), Converter.ToDouble(command.Arguments[keyIndex + 4]));
                    anim.AddKey(key, consolidateEqualSubsequentKeys:true);

                    keyIndex += 5;
                }
                else if (type == 0)
                {
                    AnimationKey key = new AnimationKey(Converter.ToDouble(command.Arguments[keyIndex]), Converter.ToDouble(command.Arguments[keyIndex + 3]), Converter.ToDouble(command.Arguments[keyIndex + 4]), Converter.ToDouble(command.Arguments[keyIndex + 5]), -Converter.ToDouble(command.Arguments[keyIndex + 2]));
                    anim.AddKey(key, true);
                    keyIndex += 6;
                }
                else if (type > 2 && Convert.ToInt32(command.Arguments[keyIndex + 1])==16)
                {
                    //Animation on full Matrix
                    double[,] values = ParseMatrix(command, keyIndex);
                    // A matrix key is split into two animations with the same time: its
                    // translation goes to anim and its rotation, as a quaternion, to anim2.
                    Transformation trans = new Transformation() { Matrix=new EvviRex.Geometry.Matrix(values)};
                    double time = Converter.ToDouble(command.Arguments[keyIndex]);
                    Vector3D transVec = trans.GetTranslation();
                    anim.AddKey(new AnimationKey(time, transVec.x, transVec.y, transVec.z), true);
                    Vector rotQ = trans.GetRotationAsQuaternion();
                    anim2.AddKey(new AnimationKey(time, rotQ.Data[0], rotQ.Data[1], rotQ.Data[2], rotQ.Data[3]), true);
                    keyIndex += 2 + 16;
                }
            }
        }

        /// <summary>
        /// Reads the 16 values after a key's time and value count, filling the matrix column by
        /// column. Example: argument index+2 goes to [0,0], index+3 to [1,0] and index+6 to [0,1],
        /// the same order ProcessFrameTransformMatrix uses.
        /// </summary>
        private static double[,] ParseMatrix(XCommand command, int index)
        {
            double[,] values = new double[4, 4];
            for (int col = 0; col < 4; col++)
            {
                for (int row = 0; row < 4; row++)
                {
                    values[row, col] = Converter.ToDouble(command.Arguments[index + 2 + 4 * col + row]);
                }
            }

            return values;
        }

        /// <summary>
        /// Appends to any list already stored under the name, so key lists from AnimationSet add to
        /// those loaded from the .xanim file instead of replacing them.
        /// </summary>
        private void AddAnimationsToDict(string name, int type, Animation anim, Animation anim2)
        {
            if (!_animDict.ContainsKey(name))
            {
                _animDict.Add(name, new List<Animation>());
            }

            _animDict[name].Add(anim);
            if (type > 2)
            {
                _animDict[name].Add(anim2);
            }
        }

        /// <summary>
        /// Only AnimationSet commands directly under the root are read; the walk in ProcessXCommand
        /// later ignores these commands and their Animation and AnimationKey children.
        /// </summary>
        private void PreProcessFS2004Animations(XCommand xRoot)
        {
            foreach (XCommand command in xRoot.Children)
            {
                if (command.Command.ToLower() == "animationset")
                {
                    foreach (XCommand child in command.Children)
                    {
                        ParseFS2004Animations(child);
                    }
                }
            }
        }

        /// <summary>
        /// Runs before the recursive walk of the same children. A Material child is stored in the
        /// global table by name; the walk then parses it again with alwaysGlobal false and appends
        /// a new Material to _materialList. For a PbrMaterial child _materialList is already
        /// non-null, so ProcessPbrMaterial appends to it and RemoveAt takes that entry off again;
        /// the walk appends it later.
        /// </summary>
        private void CheckChildMaterials(XCommand command)
        {
            foreach (XCommand child in command.Children)
            {
                if (child.Command.ToLower() == "material")
                {
                    ParseMaterial(child, true);
                }
                else if (child.Command.ToLower() == "pbrmaterial")
                {
                    ProcessPbrMaterial(child);
                    _materialList.RemoveAt(_materialList.Count - 1);
                }
            }
        }

        private void ParseMaterial(XCommand command, bool alwaysGlobal)
        {
            Color diffuse = new Color(Converter.ToDouble(command.Arguments[0]), Converter.ToDouble(command.Arguments[1]), Converter.ToDouble(command.Arguments[2]), Converter.ToDouble(command.Arguments[3]));
            Color ambient = new Color(Converter.ToDouble(command.Arguments[0]), Converter.ToDouble(command.Arguments[1]), Converter.ToDouble(command.Arguments[2]), Converter.ToDouble(command.Arguments[3]));
            double specularPower = Converter.ToDouble(command.Arguments[4]);
            Color specular = new Color(Converter.ToDouble(command.Arguments[5]), Converter.ToDouble(command.Arguments[6]), Converter.ToDouble(command.Arguments[7]));
            Color emissive = new Color(Converter.ToDouble(command.Arguments[8]), Converter.ToDouble(command.Arguments[9]), Converter.ToDouble(command.Arguments[10]));
            _currentMaterial = new Material(diffuse, ambient, specular, emissive);
            if (!IsAutoGeneratedMaterialName(command.Name))
            {
                _currentMaterial.Name = command.Name;
            }
            _currentMaterial.SpecularPower = specularPower;
            //Default parameters, as used in MDL64

            _currentMaterial.ZWriteAlpha = true;
            _currentMaterial.ZTestAlpha = true;
            _currentMaterial.AlphaTestFunction = EAlphaTest.TestGreaterEqual;
            _currentMaterial.DestinationBlend = EBlend.InvSourceAlpha;
            _currentMaterial.SourceBlend = EBlend.SourceAlpha;

            // Inside a mesh material list, unless called with alwaysGlobal, the material is
            // appended in order so face material indices can refer to it by position.
            if (_materialList != null && !alwaysGlobal)
            {
                _materialList.Add(_currentMaterial);
            }
            else
            {
                if (_globalMaterialList.ContainsKey(command.Name))
                {
                    _globalMaterialList[command.Name] = _currentMaterial;
                }
                else
                {
                    _globalMaterialList.Add(command.Name, _currentMaterial);
                }
            }
        }

        /// <summary>
        /// Matches "mat" followed by text int.TryParse accepts: "mat12" and "mat-1" match, while
        /// "mat" (empty rest) and "material" do not.
        /// </summary>
        private bool IsAutoGeneratedMaterialName(string name)
        {
            return name.StartsWith("mat") && int.TryParse(name.Substring(3), out _);
        }

        /// <summary>
        /// Lower-casing makes command names case-insensitive. Unknown commands only log a warning
        /// and their children are still walked. The command itself is handled before its children
        /// and the Frame and Mesh follow-up steps run after them, which is what keeps the node
        /// stack and the per-mesh arrays consistent.
        /// </summary>
        private void ProcessXCommand(XCommand command)
        {
            if (ObjectReaderSettings.Default.DebugMode)
            {
                RaiseLogEvent(string.Format("Processing command: {0}", command.Command), EventLogLevel.Info);
            }
            switch (command.Command.ToLower())
            {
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
                    ProcessMeshVertexColors(command);
                    break;
                case "meshnormals":
                    ProcessMeshNormals(command);
                    break;
                case "meshtexturecoords":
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
                    _currentMaterial.DiffuseTexture = StripString(command.Arguments[0]);
                    break;
                case "allowbloom":
                    _currentMaterial.AllowBloom = ToInt(command.Arguments[0]) == 1;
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
                    _currentMaterial.SkinnedMesh = ToInt(command.Arguments[0]) == 1;
                    break;
                case "basematerialspecular":
                    _currentMaterial.NoBaseMaterialSpecular = ToInt(command.Arguments[0]) == 0;
                    break;
                case "blendconstantsetting":
                    _currentMaterial.BlendConstant = ToInt(command.Arguments[0]) == 1;
                    break;
                case "blenddiffusebybasealpha":
                    _currentMaterial.BlendDiffuseByDiffuseAlpha = ToInt(command.Arguments[0]) == 1;
                    break;
                case "blenddiffusebyinversespecularmapalpha":
                    _currentMaterial.BlendDiffuseByInverseSpecularAlpha = ToInt(command.Arguments[0]) == 1;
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
                    _currentMaterial.MetalSmoothAOTexture = StripString(command.Arguments[0]);
                    break;
                case "normaltexturefilename":
                    _currentMaterial.BumpTexture = StripString(command.Arguments[0]);
                    break;
                case "doublesidedmaterial":
                    _currentMaterial.DoubleSided = ToInt(command.Arguments[0]) == 1;
                    break;
                case "emissivebloom":
                    _currentMaterial.AllowEmissiveBloom = ToInt(command.Arguments[0]) == 1;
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
                    _currentMaterial.ForceTextureClamp = ToInt(command.Arguments[0]) == 1;
                    break;
                case "forcetextureaddresswrapsetting":
                    _currentMaterial.ForceTextureWrap = ToInt(command.Arguments[0]) == 1;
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
                    _currentMaterial.MetallicHasReflectance = ToInt(command.Arguments[0]) == 1;
                    break;
                case "emissivecolor":
                    _currentMaterial.EmissiveColor = ReadColor(command);
                    break;
                case "precipitationeffects":
                    _currentMaterial.Precipitation = ToInt(command.Arguments[0]) == 1;
                    break;
                case "porousness":
                    _currentMaterial.Porousness = Converter.ToDouble(command.Arguments[0]);
                    break;
                case "snow":
                    _currentMaterial.Snow = Converter.ToDouble(command.Arguments[0]);
                    break;
                case "snowonverticalsurfacesonly":
                    _currentMaterial.SnowOnVerticalSurfacesOnly = ToInt(command.Arguments[0]) == 1;
                    break;
                case "puddles":
                    _currentMaterial.Puddles = ToInt(command.Arguments[0]) == 1;
                    break;
                case "noshadowcast":
                    _currentMaterial.NoShadow = ToInt(command.Arguments[0]) == 1;
                    break;
                case "vertexcolorflags":
                    // Bit 1 sets albedo multiply and bit 2 sets wind weight; for example 3 sets
                    // both and 2 sets only wind weight.
                    int flags = ToInt(command.Arguments[0]);
                    _currentMaterial.VertexColorAlbedoMultiply = (flags & 1) == 1;
                    _currentMaterial.VertexColorWindWeight = (flags & 2) == 2;
                    break;
                case "twosidedthin":
                    _currentMaterial.TwoSidedThin = ToInt(command.Arguments[0]) == 1;
                    break;
                case "camerafacingnormals":
                    _currentMaterial.CameraFacingNormals = ToInt(command.Arguments[0]) == 1;
                    break;
                case "haspixelmovement":
                    _currentMaterial.HasPixelMovement = ToInt(command.Arguments[0]) == 1;
                    break;
                case "pbrmaterial":
                    ProcessPbrMaterial(command);
                    break;
                case "fs10material":
                case "p3dmaterial":
                    ProcessFS10Material(command);
                    break;
                case "nospecularbloom":
                    _currentMaterial.NoSpecularBloom = ToInt(command.Arguments[0]) == 1;
                    break;
                case "specularbloomfloor":
                    _currentMaterial.SpecularBloomFloor = Converter.ToDouble(command.Arguments[0]);
                    break;
                case "reflectiontexturefilename":
                case "speculartexturefilename":
                    _currentMaterial.SpecularTexture = StripString(command.Arguments[0]);
                    break;
                case "clearcoattexturefilename":
                    _currentMaterial.ClearCoatTexture = StripString(command.Arguments[0]);
                    break;
                case "precipitationtexturefilename":
                    _currentMaterial.PrecipitationTexture = StripString(command.Arguments[0]);
                    break;
                case "zbiasvalue":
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
                    _currentMaterial.MaskDiffuseBlendsByDetailBlendMask = ToInt(command.Arguments[0]) == 1;
                    break;
                case "maskfinalalphablendbydetailblendmask":
                    _currentMaterial.MaskByDetailBlendMask = ToInt(command.Arguments[0]) == 1;
                    break;
                case "useemissivealphaasheatmap":
                    _currentMaterial.UseEmissiveMapAlphaAsHeatMap = ToInt(command.Arguments[0]) == 1;
                    break;
                case "diffusetextureuvchannel":
                    _currentMaterial.DiffuseUVChannel = ToInt(command.Arguments[0]);
                    break;
                case "speculartextureuvchannel":
                    _currentMaterial.SpecularUVChannel = ToInt(command.Arguments[0]);
                    break;
                case "detailtextureuvchannel":
                    _currentMaterial.DetailUVChannel = ToInt(command.Arguments[0]);
                    break;
                case "bumptextureuvchannel":
                    _currentMaterial.BumpUVChannel = ToInt(command.Arguments[0]);
                    break;
                case "emissivetextureuvchannel":
                    _currentMaterial.EmissiveUVChannel = ToInt(command.Arguments[0]);
                    break;
                case "albedotextureuvchannel":
                    _currentMaterial.DiffuseUVChannel = ToInt(command.Arguments[0]);
                    break;
                case "metallictextureuvchannel":
                    _currentMaterial.MetallicUVChannel = ToInt(command.Arguments[0]);
                    break;
                case "normaltextureuvchannel":
                    _currentMaterial.BumpUVChannel = ToInt(command.Arguments[0]);
                    break;
                case "clearcoattextureuvchannel":
                    _currentMaterial.ClearCoatUVChannel = ToInt(command.Arguments[0]);
                    break;
                case "precipitationtextureuvchannel":
                    _currentMaterial.PrecipitationUVChannel = ToInt(command.Arguments[0]);
                    break;
                case "clearcoatcontainsnormals":
                    _currentMaterial.ClearCoatContainsNormals = ToInt(command.Arguments[0]) == 1;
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
                // These are accepted without action; the animation commands were already handled
                // by PreProcessFS2004Animations.
                case "template":
                case "header":
                case "animationset":
                case "animation":
                case "animationkey":
                case "animationoptions":
                case "shadowmapready":
                    break;
                default:
                    RaiseLogEvent("Unsupported X command " + command.Command, EventLogLevel.Warning);
                    break;
            }

            // Children are handled depth-first in file order, so a frame's node is on the stack
            // before its children and a Mesh's arrays are reset before its MeshNormals,
            // MeshTextureCoords and MeshMaterialList children fill them.
            foreach (XCommand child in command.Children)
            {
                ProcessXCommand(child);
            }

            if (command.Command.ToLower() == "frame")
            {
                // Runs after all children so the frame's node, pushed in ProcessFrame, is popped
                // only when everything inside the frame is attached to it.
                AddFrameAnimations(command);
            }
            else if (command.Command.ToLower() == "mesh")
            {
                //Create mesh part
                if (!_frameHasPartData || _partDataReadGeometry)
                {
                    BuildPart();
                }

                // Clearing the list sends Material commands after this mesh to the global table.
                _materialList = null;
            }
        }

        /// <summary>
        /// Creates a scene node under the stack top and pushes it, resetting the part-data flags
        /// for the new frame. LOD defaults to 100; with "_LOD_" in the name the digits right after
        /// it are used, so "Body_LOD_50_x" gives 50, while "_LOD_" followed by no digit makes
        /// Convert.ToInt32 receive an empty string and throw.
        /// </summary>
        private void ProcessFrame(XCommand command)
        {
            SceneGraphNode node = new SceneGraphNode();
            _frameHasPartData = false;
            _partDataReadGeometry = false;
            _isAttachedPlatform = false;
            //Encode parsing of LOD in the name as generated by ReadFSLODModel
            if (command.Name != null && command.Name.Contains("_LOD_"))
            {
                int lodPosition = command.Name.IndexOf("_LOD_");
                int i = lodPosition + 5;
                for (; i < command.Name.Length && char.IsNumber(command.Name[i]); i++)
                {
                }
                int lod = 0;
                lod = Convert.ToInt32(command.Name.Substring(lodPosition + 5, i - lodPosition - 5));
                node.LOD = lod;
            }
            else
            {
                node.LOD = 100;
            }

            //Encode Parsing of Mouse Rectangles as generated by convert_and_compose_gauges.exe
            if (ObjectReaderSettings.Default.ParseFrameNames && command.Name != null && command.Name.Contains("MR_"))
            {
                int mrPosition = command.Name.IndexOf("MR_");
                string mouseRect = command.Name.Substring(mrPosition + 3);
                node.MouseRectangle = mouseRect;
            }

            if (ObjectReaderSettings.Default.ParseFrameNames && command.Name != null && command.Name.Contains("VT_"))
            {
                int vtPosition = command.Name.IndexOf("VT_");
                string visibilityCondition = command.Name.Substring(vtPosition + 3);
                node.VisibilityCondition = visibilityCondition;
            }

            _attachNodeStack.Peek().AddChild(node);
            _attachNodeStack.Push(node);
        }

        /// <summary>
        /// The name is argument 1 and the GUID text argument 0; text that Guid cannot parse is
        /// ignored and leaves the model's GUID as it was.
        /// </summary>
        private void ProcessGuidToName(XCommand command)
        {
            _obj.Name = StripString(command.Arguments[1]);
            try
            {
                _obj.GUID = new Guid(StripString(command.Arguments[0]));
            }
            catch { }
        }

        /// <summary>
        /// The bone becomes a child of the current frame but is not pushed on the stack. Its index
        /// is the name's position in _boneList, shared with skin weights, so a name already seen
        /// there keeps its earlier index.
        /// </summary>
        private void ProcessBoneInfo(XCommand command)
        {
            Bone bone = new Bone();
            string name = command.Arguments[0];
            if (!_boneList.Contains(name))
            {
                _boneList.Add(name);
            }

            bone.Index = _boneList.IndexOf(name);
            _attachNodeStack.Peek().AddChild(bone);
            _activeBone = bone;
        }

        /// <summary>
        /// Reads six groups of four arguments in the order X, Y, Z rotation then X, Y, Z
        /// translation; offset 12, for example, is the X translation group.
        /// </summary>
        private void ProcessJointConstraint(XCommand command)
        {
            IKConstraints constraints = new IKConstraints();
            constraints.XRot = ParseJointConstraint(command, 0);
            constraints.YRot = ParseJointConstraint(command, 4);
            constraints.ZRot = ParseJointConstraint(command, 8);
            constraints.XTrans = ParseJointConstraint(command, 12);
            constraints.YTrans = ParseJointConstraint(command, 16);
            constraints.ZTrans = ParseJointConstraint(command, 20);

            if (_activeBone != null)
            {
                _activeBone.IKConstraints = constraints;
            }
            else
            {
                RaiseLogEvent("No bone read yet to assign joint constraints to", EventLogLevel.Warning);
            }
        }

        /// <summary>
        /// Bone names are looked up in _boneList, so bones must appear in an earlier BoneInfo or
        /// skin weight list; an unknown name gives -1 through IndexOf.
        /// </summary>
        private void ProcessIkChain(XCommand command)
        {
            IKChain chain = new IKChain();
            chain.Name = command.Arguments[0];
            chain.StartBone = _boneList.IndexOf(command.Arguments[1]);
            chain.EndBone = _boneList.IndexOf(command.Arguments[2]);
            _obj.IKChainList.Add(chain);
        }

        /// <summary>
        /// Argument 0 is a character count and the following arguments are character codes, so "3,
        /// 60, 65, 62" decodes to "&lt;A&gt;". The decoded text is XML, and the three checks are
        /// independent, so one PartData can create an attached object and also set a visibility
        /// condition and a mouse rectangle on the current frame.
        /// </summary>
        private void ProcessPartData(XCommand command)
        {
            _frameHasPartData = true;
            int numValues = Convert.ToInt32(command.Arguments[0]);
            StringBuilder sb = new StringBuilder();
            for (int i = 1; i <= numValues; i++)
            {
                sb.Append(Convert.ToChar(Convert.ToInt32(command.Arguments[i])));
            }

            string part = sb.ToString();
            if (part.Contains("Attachpoint") || part.Contains("Platform"))
            {

                DataModel.AttachedObject attachedObject = CreateAttachedObject(part);
                if (attachedObject != null)
                {
                    _attachNodeStack.Peek().AddChild(attachedObject);
                }
            }

            if (part.Contains("Visibility"))
            {
                _attachNodeStack.Peek().VisibilityCondition = GetVisibilityCondition(part);
            }

            if (part.Contains("MouseRect"))
            {
                _attachNodeStack.Peek().MouseRectangle = GetMouseRect(part);
            }
        }

        /// <summary>
        /// The file stores the matrix column by column, so argument col*4+row fills [row,col]. The
        /// transformation is appended to the current frame, so several matrices in one frame
        /// accumulate.
        /// </summary>
        private void ProcessFrameTransformMatrix(XCommand command)
        {
            Transformation trans = new Transformation();
            double[,] m = new double[4, 4];
            for (int row = 0; row < 4; row++)
            {
                for (int col = 0; col < 4; col++)
                {
                    m[row, col] = Converter.ToDouble(command.Arguments[col * 4 + row]);
                }
            }

            trans.Matrix = new EvviRex.Geometry.Matrix(m);
            _attachNodeStack.Peek().TransformItems.Add(trans);
        }

        /// <summary>
        /// Clearing every array keeps a mesh without, for example, normals or skin weights from
        /// picking up the arrays of the previous mesh. _materialList is not cleared here; it is
        /// reset after BuildPart.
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
        /// Layout: color count, four floats per color, face count, then for each face an index
        /// count and that many color indices, each checked against the number of colors read.
        /// </summary>
        private void ProcessMeshVertexColors(XCommand command)
        {
            //Num Vertices
            int argIndex = 0;
            int numVertices = ReadCount(command, argIndex, 4);
            _meshColorArray = new float[4 * numVertices];
            argIndex++;
            //Read Colors
            for (int i = 0; i < numVertices; i++)
            {
                _meshColorArray[4 * i] = Converter.ToFloat(command.Arguments[argIndex]);
                _meshColorArray[4 * i + 1] = Converter.ToFloat(command.Arguments[argIndex + 1]);
                _meshColorArray[4 * i + 2] = Converter.ToFloat(command.Arguments[argIndex + 2]);
                _meshColorArray[4 * i + 3] = Converter.ToFloat(command.Arguments[argIndex + 3]);
                argIndex += 4;
            }

            int numFaces = ReadCount(command, argIndex, 1);
            _meshColorIndexList = new List<uint[]>();
            argIndex++;
            //Read Indices. Actually there is no guarantee that will be one index per vertex, 
            //but in practice there is, so that one single index array is sufficient.
            for (int i = 0; i < numFaces; i++)
            {
                int length = ReadCount(command, argIndex, 1);
                uint[] indices = new uint[length];
                for (int j = 0; j < length; j++)
                {
                    indices[j] = ReadIndex(command, argIndex + 1 + j, numVertices);
                }

                _meshColorIndexList.Add(indices);
                argIndex += length + 1;
            }
        }

        /// <summary>
        /// Layout: vertex count, three floats per vertex, face count, then for each face its vertex
        /// count and indices, each checked against the vertex count. Example: a single quad "4;
        /// 0,1,2,3" is stored as one four-entry face and adds six triangulated indices. Faces are
        /// triangulated while reading, which works because the positions come first within the same
        /// command.
        /// </summary>
        private void ProcessMesh(XCommand command)
        {
            ResetMeshData();

            //Num Vertices
            int argIndex = 0;
            int length = ReadCount(command, argIndex, 3);
            _meshPositionArray = new float[3 * length];
            argIndex++;
            //Read Coordinates
            for (int i = 0; i < length; i++)
            {
                _meshPositionArray[3 * i] = Converter.ToFloat(command.Arguments[argIndex]);
                _meshPositionArray[3 * i + 1] = Converter.ToFloat(command.Arguments[argIndex + 1]);
                _meshPositionArray[3 * i + 2] = Converter.ToFloat(command.Arguments[argIndex + 2]);
                argIndex += 3;
            }

            int numFaces = ReadCount(command, argIndex, 1);
            _meshIndexList = new List<uint[]>();
            _meshTriangulatedIndexList = new List<uint>();
            argIndex++;
            //Read Indices
            for (int i = 0; i < numFaces; i++)
            {
                int triangleLength = ReadCount(command, argIndex, 1);
                uint[] indices = new uint[triangleLength];
                for (int j = 0; j < triangleLength; j++)
                {
                    indices[j] = ReadIndex(command, argIndex + 1 + j, length);
                }

                _meshIndexList.Add(indices);
                argIndex += triangleLength + 1;
                _meshTriangulatedIndexList.AddRange(TriangulateGeometry(indices));
            }
        }

        /// <summary>
        /// Triangles pass through unchanged; larger faces are built as a polygon from their
        /// positions and handed to Triangulator. The dictionary is keyed by mesh vertex index, so a
        /// face that lists the same index twice makes Dictionary.Add throw ArgumentException.
        /// </summary>
        private List<uint> TriangulateGeometry(uint[] indices)
        {
            if (indices.Length == 3)
            {
                return indices.ToList();
            }

            Polygon polygon = new Polygon();
            Dictionary<uint, Vertex> vertices = new Dictionary<uint, Vertex>();
            foreach (uint index in indices)
            {
                float x = _meshPositionArray[3 * index];
                float y = _meshPositionArray[(3 * index) + 1];
                float z = _meshPositionArray[(3 * index) + 2];
                Vertex v = new Vertex(x, y, z);
                vertices.Add(index, v);
                polygon.AddVertex(v);
            }

            List<Triangle> triangleList = Triangulator.TriangulatePolygon(polygon);
            return DetermineTriangleIndices(triangleList, vertices, polygon.NumberOfVertices);
        }

        /// <summary>
        /// Maps each triangle vertex back to its mesh index and pads with index 0 so that a face
        /// contributes 3*(n-2) indices, the block size GetIndicesMaterial, ConstructNormals and
        /// ConstructVertexColors assume for each face. Example: a pentagon expects 3 triangles (9
        /// indices); if 2 come back, three zeros are appended, forming a triangle on mesh vertex 0.
        /// </summary>
        private static List<uint> DetermineTriangleIndices(List<Triangle> triangles, Dictionary<uint, Vertex> vertexDict, int numPolygonVertices)
        {
            List<uint> indices = new List<uint>();
            foreach (Triangle triangle in triangles)
            {
                foreach (Vertex v in triangle.Vertices)
                {
                    uint vertexIndex = GetVertexIndex(vertexDict, v);
                    indices.Add(vertexIndex);
                }
            }

            // "Ears triangulation algorithm produces bad results for degenerate polygons (for example, the ones with identical vertices or self intersecting)."
            // Such bad geometry can exist in X files from standard gamepacks.
            if (triangles.Count != numPolygonVertices - 2)
            {
                for (int i = 0; i < 3 * (numPolygonVertices - 2 - triangles.Count); i++)
                {
                    indices.Add(0);
                }
            }
            return indices;
        }

        /// <summary>
        /// Linear scan comparing with ==; the key of the last matching entry wins, and 0 is
        /// returned when nothing matches.
        /// </summary>
        private static uint GetVertexIndex(Dictionary<uint, Vertex> vertexDict, Vertex v)
        {
            uint index = 0;
            foreach (KeyValuePair<uint, Vertex> kvp in vertexDict)
            {
                if (kvp.Value == v)
                {
                    index = kvp.Key;
                }
            }
            return index;
        }

        /// <summary>
        /// Same layout as ProcessMesh; normal indices are checked against the number of normals,
        /// not the number of vertices.
        /// </summary>
        private void ProcessMeshNormals(XCommand command)
        {
            //Num Vertices
            int argIndex = 0;
            int length = ReadCount(command, argIndex, 3);
            _meshNormalArray = new float[3 * length];
            argIndex++;
            //Read Coordinates
            for (int i = 0; i < length; i++)
            {
                _meshNormalArray[3 * i] = Converter.ToFloat(command.Arguments[argIndex]);
                _meshNormalArray[3 * i + 1] = Converter.ToFloat(command.Arguments[argIndex + 1]);
                _meshNormalArray[3 * i + 2] = Converter.ToFloat(command.Arguments[argIndex + 2]);
                argIndex += 3;
            }

            int numFaces = ReadCount(command, argIndex, 1);
            _meshNormalIndexList = new List<uint[]>();
            argIndex++;
            //Read Indices
            for (int i = 0; i < numFaces; i++)
            {
                int triangleLength = ReadCount(command, argIndex, 1);
                uint[] indices = new uint[triangleLength];
                for (int j = 0; j < triangleLength; j++)
                {
                    indices[j] = ReadIndex(command, argIndex + 1 + j, length);
                }

                _meshNormalIndexList.Add(indices);
                argIndex += triangleLength + 1;
            }
        }

        /// <summary>
        /// Layout: count, then U and V per vertex. V is stored as 1 - v, so 0.25 is stored as 0.75.
        /// </summary>
        private void ProcessMeshTextureCoords(XCommand command, int uvChannel)
        {
            //Num Vertices
            int argIndex = 0;
            int length = ReadCount(command, argIndex, 2);
            InitTexCoordArray(uvChannel, length);
            argIndex++;
            //Read Coordinates
            for (int i = 0; i < length; i++)
            {
                switch (uvChannel)
                {
                    case 1:
                        _meshTexCoordArray[2 * i] = Converter.ToFloat(command.Arguments[argIndex]);
                        //Flip around the V texture coordinates. In X DirectX flavor, this V coordinate starts at the top, need to start at the bottom
                        _meshTexCoordArray[2 * i + 1] = 1f - Converter.ToFloat(command.Arguments[argIndex + 1]);
                        break;
                    case 2:
                        _meshTexCoord2Array[2 * i] = Converter.ToFloat(command.Arguments[argIndex]);
                        //Flip around the V texture coordinates. In X DirectX flavor, this V coordinate starts at the top, need to start at the bottom
                        _meshTexCoord2Array[2 * i + 1] = 1f - Converter.ToFloat(command.Arguments[argIndex + 1]);
                        break;
                }

                argIndex += 2;
            }
        }

        /// <summary>
        /// Only channels 1 and 2 exist; ProcessXCommand passes only these, and any other value
        /// throws ArgumentException.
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
                    throw new ArgumentException(string.Format("UV channel {0} is not supported", uvChannel));
            }
        }

        /// <summary>
        /// Layout: vertex count, then for each vertex a bone count followed by name and weight
        /// pairs. At most four pairs are stored, but argIndex always skips all pairs: a vertex with
        /// 5 bones stores 4 and advances by 11. Bone names are added to _boneList on first sight so
        /// the stored index matches BoneInfo and IKChain.
        /// </summary>
        private void ProcessMeshSkinWeights(XCommand command)
        {
            int argIndex = 0;
            int numVertices = ReadCount(command, argIndex, 1);
            _meshBoneIndexArray = new int[4 * numVertices];
            _meshWeightArray = new float[4 * numVertices];
            argIndex++;
            //Read Vertex Indices and Weights for each bone
            for (int i = 0; i < numVertices; i++)
            {
                int numBones = ToInt(command.Arguments[argIndex]);
                for (int j = 0; j < Math.Min(4, numBones); j++)
                {
                    string bone = command.Arguments[argIndex + (j * 2) + 1];
                    if (!_boneList.Contains(bone))
                    {
                        _boneList.Add(bone);
                    }

                    _meshBoneIndexArray[(4 * i) + j] = _boneList.IndexOf(bone);
                    _meshWeightArray[(4 * i) + j] = Converter.ToFloat(command.Arguments[argIndex + (j * 2) + 2]);
                }

                argIndex += 1 + (numBones * 2);
            }
        }

        /// <summary>
        /// Layout: material count (not read), face count, one material index per face, then
        /// optional material references. Example "2; 3; 0,1,1; {Red} {Blue}" gives [0,1,1]. A new
        /// list is started so materials met while this mesh is open are appended in order; indices
        /// are not checked here and GetMeshMaterial handles out-of-range ones.
        /// </summary>
        private void ProcessMeshMaterialList(XCommand command)
        {
            _materialList = new List<Material>();
            int argIndex = 0;
            int numFaces = ReadCount(command, argIndex + 1, 1);
            //Allocate one index per face
            _meshMaterialArray = new int[numFaces];
            argIndex += 2;
            //Read one array value per face
            for (int i = 0; i < numFaces; i++)
            {
                _meshMaterialArray[i] = ToInt(command.Arguments[argIndex]);
                argIndex++;
            }

            if (argIndex < command.Arguments.Count)
            {
                //We might have children with materials...
                CheckChildMaterials(command);
                //We might view parts of the materials that exist as global materials but are only listed by their names in mesh_material_list
                CheckGlobalMaterialsUsed(command, argIndex);
            }
        }

        /// <summary>
        /// Every remaining argument other than a bare brace is taken as a material name, with
        /// quotes and braces trimmed, so "{Red}" looks up "Red". A missing name still appends a
        /// default Material, keeping list positions aligned with the face material indices.
        /// </summary>
        private void CheckGlobalMaterialsUsed(XCommand command, int index)
        {
            for (; index < command.Arguments.Count; index++)
            {
                if (command.Arguments[index] != "{" && command.Arguments[index] != "}")
                {
                    //This is pretty unlikely, since such open array references should already be {REF} keywords.
                    string materialName = StripString(command.Arguments[index]);
                    if (_globalMaterialList.ContainsKey(materialName))
                    {
                        _materialList.Add(_globalMaterialList[materialName]);
                    }
                    else
                    {
                        _materialList.Add(new Material());
                        RaiseLogEvent("Could not find material named " + materialName, EventLogLevel.Warning);
                    }
                }
            }
        }

        /// <summary>
        /// Arguments: z-test flag, threshold, test function name, final alpha render flag and final
        /// alpha multiply. A function name Enum.Parse rejects leaves the previous value, by default
        /// TestGreaterEqual from ParseMaterial.
        /// </summary>
        private void ProcessAlphaData(XCommand command)
        {
            _currentMaterial.ZTestAlpha = ToInt(command.Arguments[0]) == 1;
            //In MDL64 this value is of course also in Alpha multiply or subtract colors. In X that's not the case
            _currentMaterial.AlphaTestThreshold = Converter.ToDouble(command.Arguments[1]);

            try
            {
                _currentMaterial.AlphaTestFunction = (EAlphaTest)Enum.Parse(typeof(EAlphaTest), StripString(command.Arguments[2]));
            }
            catch
            { }
            //In MDL the MDL_SETFINALALPHARENDER_TRUE shortcut is used for this property.
            _currentMaterial.SetFinalAlphaRender = ToInt(command.Arguments[3]) == 1;
            _currentMaterial.AlphaFinalMultiply = Converter.ToDouble(command.Arguments[4]);
        }

        /// <summary>
        /// Two flags: bloom by copying, then bloom modulated by alpha.
        /// </summary>
        private void ProcessBloomData(XCommand command)
        {
            _currentMaterial.BloomMaterialByCopying = ToInt(command.Arguments[0]) == 1;
            _currentMaterial.BloomMaterialModulatingByAlpha = ToInt(command.Arguments[1]) == 1;
        }

        /// <summary>
        /// An unrecognised mode name leaves the material's current emissive mode unchanged.
        /// </summary>
        private void ProcessEmissiveData(XCommand command)
        {
            try
            {
                _currentMaterial.EmissiveMode = (EmissiveMode)Enum.Parse(typeof(EmissiveMode), StripString(command.Arguments[0]));
            }
            catch
            { }
        }

        /// <summary>
        /// Six flags in fixed order; argument 1 replaces the ZWriteAlpha default set in
        /// ParseMaterial.
        /// </summary>
        private void ProcessEnhancedParameters(XCommand command)
        {
            _currentMaterial.AssumeVerticalNormal = ToInt(command.Arguments[0]) == 1;
            _currentMaterial.ZWriteAlpha = ToInt(command.Arguments[1]) == 1;
            _currentMaterial.NoZWrite = ToInt(command.Arguments[2]) == 1;
            _currentMaterial.VolumeShadow = ToInt(command.Arguments[3]) == 1;
            _currentMaterial.NoShadow = ToInt(command.Arguments[4]) == 1;
            _currentMaterial.PrelitVertices = ToInt(command.Arguments[5]) == 1;
        }

        /// <summary>
        /// Reads the X and Y detail scale from the first two arguments.
        /// </summary>
        private void ProcessDetailTextureScale(XCommand command)
        {
            _currentMaterial.DetailScaleX = Converter.ToDouble(command.Arguments[0]);
            _currentMaterial.DetailScaleY = Converter.ToDouble(command.Arguments[1]);
        }

        /// <summary>
        /// Reads the X and Y normal map scale from the first two arguments.
        /// </summary>
        private void ProcessNormalTextureScale(XCommand command)
        {
            _currentMaterial.NormalScaleX = Converter.ToDouble(command.Arguments[0]);
            _currentMaterial.NormalScaleY = Converter.ToDouble(command.Arguments[1]);
        }

        /// <summary>
        /// Reads three or four values from offset; without alpha, the alpha is 1. Example: offset 4
        /// with readAlpha false reads arguments 4, 5 and 6.
        /// </summary>
        private Color ReadColor(XCommand command, int offset = 0, bool readAlpha = true)
        {
            return new Color(Converter.ToDouble(command.Arguments[offset]), Converter.ToDouble(command.Arguments[offset + 1]), Converter.ToDouble(command.Arguments[offset + 2]),
                readAlpha ? Converter.ToDouble(command.Arguments[offset + 3]) : 1);
        }

        /// <summary>
        /// Changes the current material instead of creating one, so it needs a Material before it.
        /// Arguments 0-3 set both the diffuse and the ambient color, 4-6 the specular color and
        /// 7-20 scalars and flags in fixed order; blend names 21 and 22 that Enum.Parse rejects
        /// keep the ParseMaterial defaults.
        /// </summary>
        private void ProcessFS10Material(XCommand command)
        {
            _currentMaterial.DiffuseColor = ReadColor(command);
            _currentMaterial.AmbientColor = ReadColor(command);
            _currentMaterial.SpecularColor = ReadColor(command, 4, false);
            _currentMaterial.SpecularPower = Converter.ToDouble(command.Arguments[7]);
            _currentMaterial.DetailMapScale = Converter.ToDouble(command.Arguments[8]);
            _currentMaterial.BumpMapScale = Converter.ToDouble(command.Arguments[9]);
            _currentMaterial.ReflectionScale = Converter.ToDouble(command.Arguments[10]);
            _currentMaterial.UseGlobalEnvironmentMap = ToInt(command.Arguments[11]) == 1;
            _currentMaterial.BlendEnvironmentByInverseDiffuseAlpha = ToInt(command.Arguments[12]) == 1;
            _currentMaterial.BlendEnvironmentBySpecularAlpha = ToInt(command.Arguments[13]) == 1;
            _currentMaterial.FresnelDiffuse = ToInt(command.Arguments[14]) == 1;
            _currentMaterial.FresnelSpecular = ToInt(command.Arguments[15]) == 1;
            _currentMaterial.FresnelReflection = ToInt(command.Arguments[16]) == 1;
            _currentMaterial.Precipitation = ToInt(command.Arguments[17]) == 1;
            _currentMaterial.ApplyPrecipitationOffset = ToInt(command.Arguments[18]) == 1;
            _currentMaterial.PrecipitationOffset = Converter.ToDouble(command.Arguments[19]);
            _currentMaterial.SpecularMapPowerScale = Converter.ToDouble(command.Arguments[20]);
            try
            {
                _currentMaterial.SourceBlend = (EBlend)Enum.Parse(typeof(EBlend), StripString(command.Arguments[21]));
            }
            catch
            { }

            try
            {
                _currentMaterial.DestinationBlend = (EBlend)Enum.Parse(typeof(EBlend), StripString(command.Arguments[22]));
            }
            catch
            { }
        }

        /// <summary>
        /// A PbrMaterial is added to the current mesh's list, or to the global table when no list
        /// has started, and becomes the target for the
        /// following property commands. Unknown enum text in arguments 6, 10 or 11 throws, because
        /// these parses are not caught.
        /// </summary>
        private void ProcessPbrMaterial(XCommand command)
        {
            _currentMaterial = new Material();
            _currentMaterial.Name = command.Name;
            if (_materialList != null)
            {
                _materialList.Add(_currentMaterial);
            }
            else
            {
                // The indexer replaces an earlier global material with the same name instead of
                // throwing.
                _globalMaterialList[command.Name] = _currentMaterial;
            }
            _currentMaterial.IsPBRMaterial = true;
            _currentMaterial.DiffuseColor = new Color(Converter.ToDouble(command.Arguments[0]), Converter.ToDouble(command.Arguments[1]), Converter.ToDouble(command.Arguments[2]), Converter.ToDouble(command.Arguments[3]));
            //Skipping un-needed ambient
            _currentMaterial.Metallic = Converter.ToDouble(command.Arguments[4]);
            _currentMaterial.Smoothness = Converter.ToDouble(command.Arguments[5]);
            _currentMaterial.RenderMode = (ERenderMode)Enum.Parse(typeof(ERenderMode), StripString(command.Arguments[6]));
            _currentMaterial.MaskedThreshold = Converter.ToDouble(command.Arguments[7]);
            _currentMaterial.AlphaToCoverage = ToInt(command.Arguments[8]) == 1;
            _currentMaterial.MetallicHasOcclusion = ToInt(command.Arguments[9]) == 1;
            _currentMaterial.SmoothnessSource = (ESmoothnessSource)Enum.Parse(typeof(ESmoothnessSource), StripString(command.Arguments[10]));
            _currentMaterial.EmissiveModePbr = (EmissiveModePbr)Enum.Parse(typeof(EmissiveModePbr), StripString(command.Arguments[11]));
            _currentMaterial.AssumeVerticalNormal = ToInt(command.Arguments[12]) == 1;
            _currentMaterial.PrelitVertices = ToInt(command.Arguments[13]) == 1;
            _currentMaterial.DoubleSided = ToInt(command.Arguments[14]) == 1;
            // Argument 15 goes through ToInt, so it must be integer text; "0.5" throws
            // FormatException.
            _currentMaterial.ZBias = ToInt(command.Arguments[15]);
            //Command has more args for Emissive UV offset, which irrelevant in modern sim
        }

        /// <summary>
        /// Reads the RGBA detail color from arguments 0-3.
        /// </summary>
        private void ProcessDetailColor(XCommand command)
        {
            _currentMaterial.DetailColor = new Color(Converter.ToDouble(command.Arguments[0]), Converter.ToDouble(command.Arguments[1]), Converter.ToDouble(command.Arguments[2]),
                Converter.ToDouble(command.Arguments[3]));
        }

        /// <summary>
        /// Arguments 0-5 are U and V offset, rotation, V scale, blend mode name and blend weight,
        /// and argument 6 is the detail-alpha-as-mask flag. The blend mode parse is not caught, so
        /// an unknown name throws out of the read.
        /// </summary>
        private void ProcessDetailTextureParameters(XCommand command)
        {
            _currentMaterial.DetailOffsetU = Converter.ToDouble(command.Arguments[0]);
            _currentMaterial.DetailOffsetV = Converter.ToDouble(command.Arguments[1]);
            _currentMaterial.DetailRotation = Converter.ToDouble(command.Arguments[2]);
            _currentMaterial.DetailScaleV = Converter.ToDouble(command.Arguments[3]);
            _currentMaterial.DetailBlendMode = (EDetailBlend)Enum.Parse(typeof(EDetailBlend), StripString(command.Arguments[4]));
            _currentMaterial.DetailBlendWeight = Converter.ToDouble(command.Arguments[5]);
            //This command has more arguments, but they are irrelevant for modern sim
            _currentMaterial.UseDetailAlphaAsBlendMask = ToInt(command.Arguments[6]) == 1;
        }

        /// <summary>
        /// Adds every animation stored under the link name to the current frame and reorders its
        /// transform items. When the reorder returns a node, that node is placed between the frame
        /// and its parent; the frame stays on top of the stack.
        /// </summary>
        private void ProcessAnimLinkName(XCommand command)
        {
            //Animations are processed by corresponding animation enty
            if (command.Arguments.Count > 0)
            {
                string animLinkName = StripString(command.Arguments[0]);
                if (_animDict.ContainsKey(animLinkName))
                {
                    foreach (Animation anim in _animDict[animLinkName])
                    {
                        _attachNodeStack.Peek().TransformItems.Add(anim);
                    }

                    //Might be a LOD frame, which needs to sorted differently
                    SceneGraphNode rightBelow = _attachNodeStack.Peek().OrderTransformationsAndAnimations();
                    if (rightBelow != null)
                    {
                        SceneGraphNode thisNode = _attachNodeStack.Peek();
                        // After these three steps the chain is parent, returned node, frame.
                        thisNode.Parent.AddChild(rightBelow);
                        thisNode.Parent.RemoveChild(thisNode);
                        rightBelow.AddChild(thisNode);
                    }
                }
                else
                {
                    RaiseLogEvent("Could not find linked animation for " + animLinkName, EventLogLevel.Warning);
                }
            }
        }

        /// <summary>
        /// Argument 0 is the override flag and argument 1 the radius.
        /// </summary>
        private void ReadOverrideRadius(XCommand command)
        {
            _obj.DoRadiusOverride = ToInt(command.Arguments[0]) == 1;
            _obj.OverrideRadius = Converter.ToDouble(command.Arguments[1]);
        }

        /// <summary>
        /// Argument 0 also sets DoRadiusOverride. Example: arguments 1, -1, 2, 3, 4, 5, 6 give min
        /// (-1, 3, 2) and max (4, 6, 5).
        /// </summary>
        private void ReadOverrideBoundingBox(XCommand command)
        {
            //Reorder X file X, Z, Y to FS2020 X, Y, Z
            _obj.DoRadiusOverride = ToInt(command.Arguments[0]) == 1;
            _obj.OverrideBoundingBox.min = new Vector3D(Converter.ToDouble(command.Arguments[1]), Converter.ToDouble(command.Arguments[3]), Converter.ToDouble(command.Arguments[2]));
            _obj.OverrideBoundingBox.max = new Vector3D(Converter.ToDouble(command.Arguments[4]), Converter.ToDouble(command.Arguments[6]), Converter.ToDouble(command.Arguments[5]));
        }

        /// <summary>
        /// Pops the node that ProcessFrame pushed, for every frame, whether or not animations are
        /// found, which keeps the stack balanced; animations are then attached when the frame name
        /// is a key in _animDict.
        /// </summary>
        private void AddFrameAnimations(XCommand command)
        {
            SceneGraphNode node = _attachNodeStack.Pop();
            if (command.Name != null && _animDict.ContainsKey(command.Name))
            {
                AddAnimationsToNode(command.Name, node);
            }
        }

        /// <summary>
        /// Adds each animation stored under the name to the node and reorders the node's items.
        /// When the reorder returns a node, that node is inserted between this node and its parent,
        /// as ProcessAnimLinkName does.
        /// </summary>
        private void AddAnimationsToNode(string name, SceneGraphNode node)
        {
            //This might likely get animations in the wrong order - to be corrected in FS200Exporter
            foreach (Animation anim in _animDict[name])
            {
                // For a rotation-only animation, every Transformation already on the node loses
                // its translation.
                if (anim.Type == AnimationType.RotationOnly)
                {
                    //Zero header translation as otherwise translations are applied multiple times
                    foreach (Transformation trans in node.TransformItems.OfType<Transformation>())
                    {
                        trans.SetTranslation(0, 0, 0);
                    }
                }
                node.TransformItems.Add(anim);
            }
            //Might be a LOD frame, which needs to sorted differently
            SceneGraphNode rightBelow = node.OrderTransformationsAndAnimations();
            if (rightBelow != null)
            {
                node.Parent.AddChild(rightBelow);
                node.Parent.RemoveChild(node);
                rightBelow.AddChild(node);
            }
        }

        /// <summary>
        /// Four arguments from index: active flag, limited flag, upper limit and lower limit.
        /// </summary>
        private IKJointConstraint ParseJointConstraint(XCommand command, int index)
        {
            IKJointConstraint constraint = new IKJointConstraint();
            constraint.Active = ToInt(command.Arguments[index]) == 1;
            constraint.Limited = ToInt(command.Arguments[index + 1]) == 1;
            constraint.UpperLimit = Converter.ToDouble(command.Arguments[index + 2]);
            constraint.LowerLimit = Converter.ToDouble(command.Arguments[index + 3]);
            return constraint;
        }

        /// <summary>
        /// Trims any mix of quotes and braces from both ends only, so "{\"Red\"}" becomes Red while
        /// inner characters stay.
        /// </summary>
        private string StripString(string param)
        {
            char[] c = new char[] { '\"', '{', '}' };
            return param.Trim(c);
        }

        /// <summary>
        /// Returns the name attribute of a Visibility element directly under the XML root. The
        /// geometry flag is set before the attribute is read, so a Visibility element without a
        /// name still lets the frame's mesh be built; that case and malformed XML are caught,
        /// logged and return null.
        /// </summary>
        private string GetVisibilityCondition(string xml)
        {
            try
            {
                XmlDocument xdoc = new XmlDocument();
                xdoc.LoadXml(xml);
                XmlNode visibility = xdoc.DocumentElement.SelectSingleNode("Visibility");
                if (visibility != null)
                {
                    _partDataReadGeometry = true;
                    return visibility.Attributes.GetNamedItem("name").Value;
                }
            }
            catch
            {
                RaiseLogEvent("Failed to parse visibility condition XML code, skipping", EventLogLevel.Warning);
            }
            return null;
        }

        /// <summary>
        /// Same as GetVisibilityCondition for a MouseRect element, also setting the geometry flag
        /// before the attribute is read.
        /// </summary>
        private string GetMouseRect(string xml)
        {
            try
            {
                XmlDocument xdoc = new XmlDocument();
                xdoc.LoadXml(xml);
                XmlNode visibility = xdoc.DocumentElement.SelectSingleNode("MouseRect");
                if (visibility != null)
                {
                    _partDataReadGeometry = true;
                    return visibility.Attributes.GetNamedItem("name").Value;
                }
            }
            catch
            {
                RaiseLogEvent("Failed to parse mouse rectangle XML code, skipping", EventLogLevel.Warning);
            }
            return null;
        }

        /// <summary>
        /// Attachpoint is checked before Platform, so XML with both yields only the attach point.
        /// Inside it, an Effect gives an AttachedEffect, a LibraryObject gives an
        /// AttachedLibraryObject whose name is parsed as a GUID, and otherwise a plain
        /// AttachedObject is returned. Any exception, such as a missing attribute, bad GUID or
        /// malformed XML, is logged and gives null, which the caller skips.
        /// </summary>
        private DataModel.AttachedObject CreateAttachedObject(string xml)
        {
            try
            {
                XmlDocument xdoc = new XmlDocument();
                xdoc.LoadXml(xml);
                XmlElement root = xdoc.DocumentElement;
                XmlNode attachpoint = root.SelectSingleNode("Attachpoint");
                if (attachpoint != null)
                {
                    string name = attachpoint.Attributes.GetNamedItem("name").Value;
                    XmlNode attachedObject = attachpoint.SelectSingleNode("AttachedObject");
                    if (attachedObject != null)
                    {
                        XmlNode effect = attachedObject.SelectSingleNode("Effect");
                        if (effect != null)
                        {
                            return new AttachedEffect
                            {
                                Name = name,
                                EffectName = effect.Attributes.GetNamedItem("effectName").Value,
                                EffectParameters = effect.Attributes.GetNamedItem("effectParams").Value
                            };
                        }

                        XmlNode libraryObject = attachedObject.SelectSingleNode("LibraryObject");
                        if (libraryObject != null)
                        {
                            return new AttachedLibraryObject
                            {
                                Name = name,
                                GUID = new Guid(libraryObject.Attributes.GetNamedItem("name").Value),
                                Scale = Converter.ToDouble(libraryObject.Attributes.GetNamedItem("scale").Value)
                            };
                        }
                    }

                    return new DataModel.AttachedObject
                    {
                        Name = name
                    };
                }

                XmlNode platform = root.SelectSingleNode("Platform");
                if (platform != null)
                {
                    // Both flags are set before the name is read, so a Platform without a name
                    // still marks the frame as a platform even though null is returned.
                    _isAttachedPlatform = true;
                    _partDataReadGeometry = true;
                    string name = platform.Attributes.GetNamedItem("name").Value;
                    AttachedPlatform ap = new AttachedPlatform(false)
                    {
                        Name = name
                    };
                    try
                    {
                        // An unknown surfaceType leaves the platform type at its default.
                        ap.PlatformType = (PlatformType)Enum.Parse(typeof(PlatformType), platform.Attributes.GetNamedItem("surfaceType").Value);
                    }
                    catch
                    {
                    }

                    _currentPlatform = ap;
                    return ap;
                }
            }
            catch
            {
                RaiseLogEvent("Failed to parse attachpoint XML code, skipping attachpoint", EventLogLevel.Warning);
            }
            return null;
        }

        private IEnumerable<int> GetUsedMaterials()
        {
            // One part is built for each distinct face material index, so [0,1,1] yields 0 and 1.
            if (_meshMaterialArray != null)
            {
                return _meshMaterialArray.Distinct();
            }
            else
            {
                // A mesh without a material list gets the single pseudo index -1. GetMeshMaterial
                // maps it to a default material, and BuildPart gives every face that index.
                return new List<int> { -1 };
            }
        }

        /// <summary>
        /// Index -1 or an empty list gives a new default Material; an index past the end reuses the
        /// last material, so with 2 materials index 5 returns the second. Another negative index
        /// such as -2 falls to the list indexer and throws ArgumentOutOfRangeException.
        /// </summary>
        private Material GetMeshMaterial(int materialIndex)
        {
            if (materialIndex == -1 || _materialList.Count == 0)
            {
                return new Material();
            }
            else if (materialIndex >= _materialList.Count)
            {
                RaiseLogEvent("Invalid material index specified, using last defined material instead", EventLogLevel.Warning);
                return _materialList[_materialList.Count - 1];
            }
            else
            {
                return _materialList[materialIndex];
            }
        }

        /// <summary>
        /// Number of expanded vertices: each triangulated index becomes its own vertex in the
        /// arrays built by the Construct methods.
        /// </summary>
        private int NumberOfMeshIndices
        {
            get => _meshTriangulatedIndexList.Count;
        }

        /// <summary>
        /// Returns slot numbers into the expanded vertex arrays, not original vertex indices. Each
        /// face occupies a block of 3*(n-2) consecutive slots, and the block is written reversed
        /// for faces with the material, flipping triangle winding. Example: triangle (material 0),
        /// quad (1), triangle (0) occupy slots 0-2, 3-8, 9-11; material 0 gives 2,1,0,11,10,9 and
        /// material 1 gives 8,7,6,5,4,3.
        /// </summary>
        private uint[] GetIndicesMaterial(int materialIndex)
        {
            int index = 0;
            int curIndex = 0;
            uint[] indices = new uint[NumberOfMeshIndices];
            if (_meshMaterialArray != null)
            {
                for (int i = 0; i < _meshMaterialArray.Length; i++)
                {
                    int faceVertexCount = _meshIndexList[i].Length;
                    int triangleIndexCount = 3 * (faceVertexCount - 2);
                    if (_meshMaterialArray[i] == materialIndex)
                    {
                        //Flipping order of indices here
                        for (int j = 0; j < triangleIndexCount; j++)
                        {
                            indices[index + j] = Convert.ToUInt32(curIndex + triangleIndexCount - 1 - j);
                        }
                        index += triangleIndexCount;
                        curIndex += triangleIndexCount;
                    }
                    else
                    {
                        curIndex += triangleIndexCount;
                    }
                }
            }
            // The array is sized for all faces and shrunk to the slots written; with no material
            // array it stays empty.
            Array.Resize(ref indices, index);
            return indices;
        }

        /// <summary>
        /// Copies each triangulated vertex's UV into its own slot, so with triangulated indices
        /// [0,2,3] vertex 2's UV lands in slot 1.
        /// </summary>
        private float[] ConstructTexCoords(float[] texCoordArray, bool isSecond)
        {
            float[] texCoords = new float[2 * NumberOfMeshIndices];
            if (texCoordArray != null)
            {
                int i = 0;
                foreach (uint vertexIndex in _meshTriangulatedIndexList)
                {
                    texCoords[2 * i] = texCoordArray[2 * vertexIndex];
                    texCoords[2 * i + 1] = texCoordArray[2 * vertexIndex + 1];
                    i += 1;
                }
            }
            else if (isSecond)
            {
                //Second texture coords are optional
                return null;
            }
            //else we are expected a texture mapping for the first, since Gamephysics surfaceparm cannot deal with it in FSX
            //Just leave initialisation as is, with Texture Map to Vertex 0.

            return texCoords;
        }

        /// <summary>
        /// Slot i holds the position of the i-th triangulated index, the numbering
        /// GetIndicesMaterial's output refers to.
        /// </summary>
        private float[] ConstructPositions()
        {
            float[] positions = new float[3 * NumberOfMeshIndices];
            int i = 0;
            foreach (uint vertexIndex in _meshTriangulatedIndexList)
            {
                positions[3 * i] = _meshPositionArray[3 * vertexIndex];
                //Original
                positions[3 * i + 1] = _meshPositionArray[3 * vertexIndex + 1];
                //Original
                positions[3 * i + 2] = _meshPositionArray[3 * vertexIndex + 2];
                i += 1;
            }

            return positions;
        }

        /// <summary>
        /// For each slot the vertex's position within its original face is found and the normal
        /// index at the same position is used. Example: face [5,6,7,8] with normal indices
        /// [0,1,2,3]; a slot for vertex 7 is at position 2 and gets normal 2. Padding vertices not
        /// in the face get a zero normal, a repeated vertex uses its first position, and without
        /// normals the array stays all zeros.
        /// </summary>
        private float[] ConstructNormals()
        {
            float[] normals = new float[3 * NumberOfMeshIndices];
            int i = 0;
            int faceIndexCount = 0;
            //Normals might be ordered in a different way
            for (int normalFaceIndex = 0; normalFaceIndex < (_meshNormalIndexList != null ? _meshNormalIndexList.Count : 0); normalFaceIndex++)
            {
                List<uint> faceIndices = _meshIndexList[normalFaceIndex].ToList();
                uint[] faceNormalIndices = _meshNormalIndexList[normalFaceIndex];
                // The block size comes from the normal face's length, so it matches the block
                // ProcessMesh produced only when both faces have the same vertex count.
                int triangulatedIndexCount = 3 * (faceNormalIndices.Length - 2);

                for (int j = 0; j < triangulatedIndexCount; j++)
                {
                    uint vertexIndex = _meshTriangulatedIndexList[faceIndexCount + j];
                    int index = faceIndices.IndexOf(vertexIndex);
                    if (index != -1)
                    {
                        //This is the corresponding normal index
                        normals[3 * i] = _meshNormalArray[3 * faceNormalIndices[index]];
                        //Original
                        normals[3 * i + 1] = _meshNormalArray[3 * faceNormalIndices[index] + 1];
                        //Original
                        normals[3 * i + 2] = _meshNormalArray[3 * faceNormalIndices[index] + 2];
                    }
                    else
                    {
                        normals[3 * i] = 0;
                        normals[3 * i + 1] = 0;
                        normals[3 * i + 2] = 0;
                    }

                    i += 1;
                }
                faceIndexCount += triangulatedIndexCount;
            }

            return normals;
        }

        /// <summary>
        /// Expands the four weights per vertex to one group per triangulated index; null when the
        /// mesh had no skin weights.
        /// </summary>
        private float[] ConstructWeights()
        {
            if (_meshWeightArray != null)
            {
                float[] weights = new float[4 * NumberOfMeshIndices];
                int i = 0;
                foreach (uint vertexIndex in _meshTriangulatedIndexList)
                {
                    weights[4 * i] = _meshWeightArray[4 * vertexIndex];
                    //Original
                    weights[4 * i + 1] = _meshWeightArray[4 * vertexIndex + 1];
                    //Original
                    weights[4 * i + 2] = _meshWeightArray[4 * vertexIndex + 2];
                    weights[4 * i + 3] = _meshWeightArray[4 * vertexIndex + 3];
                    i += 1;
                }

                return weights;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Expands the four bone indices per vertex in the same slot order as ConstructWeights;
        /// null without skin weights.
        /// </summary>
        private int[] ConstructBoneIndices()
        {
            if (_meshBoneIndexArray != null)
            {
                int[] boneIndices = new int[4 * NumberOfMeshIndices];
                int i = 0;
                foreach (uint vertexIndex in _meshTriangulatedIndexList)
                {
                    //Original
                    boneIndices[4 * i] = _meshBoneIndexArray[4 * vertexIndex];
                    //Original
                    boneIndices[4 * i + 1] = _meshBoneIndexArray[4 * vertexIndex + 1];
                    //Original
                    boneIndices[4 * i + 2] = _meshBoneIndexArray[4 * vertexIndex + 2];
                    boneIndices[4 * i + 3] = _meshBoneIndexArray[4 * vertexIndex + 3];
                    i += 1;
                }

                return boneIndices;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Same face-position lookup as ConstructNormals; padding vertices not in their face get
        /// opaque black (0,0,0,1), and a mesh without colors gives null.
        /// </summary>
        private float[] ConstructVertexColors()
        {
            if (_meshColorArray != null)
            {
                float[] vertexColors = new float[4 * NumberOfMeshIndices];
                int i = 0;
                int faceIndexCount = 0;
                //Colors might be ordered in a different way
                for (int colorFaceIndex = 0; colorFaceIndex < _meshColorIndexList.Count; colorFaceIndex++)
                {
                    List<uint> faceIndices = _meshIndexList[colorFaceIndex].ToList();
                    uint[] faceColorIndices = _meshColorIndexList[colorFaceIndex];
                    int triangulatedIndexCount = 3 * (faceColorIndices.Length - 2);

                    for (int j = 0; j < triangulatedIndexCount; j++)
                    {
                        uint vertexIndex = _meshTriangulatedIndexList[faceIndexCount + j];
                        int index = faceIndices.IndexOf(vertexIndex);
                        if (index != -1)
                        {
                            //Original
                            vertexColors[4 * i] = _meshColorArray[4 * faceColorIndices[index]];
                            //Original
                            vertexColors[4 * i + 1] = _meshColorArray[4 * faceColorIndices[index] + 1];
                            //Original
                            vertexColors[4 * i + 2] = _meshColorArray[4 * faceColorIndices[index] + 2];
                            vertexColors[4 * i + 3] = _meshColorArray[4 * faceColorIndices[index] + 3];
                        }
                        else
                        {
                            vertexColors[4 * i] = 0;
                            vertexColors[4 * i + 1] = 0;
                            vertexColors[4 * i + 2] = 0;
                            vertexColors[4 * i + 3] = 1;
                        }

                        i += 1;
                    }
                    faceIndexCount += triangulatedIndexCount;
                }

                return vertexColors;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// A normal frame obtains its part from the model by node, material and the node's LOD, so
        /// meshes sharing these can end up in the same part. A platform gets a detached ModelPart
        /// used only to gather triangles for _currentPlatform.
        /// </summary>
        private ModelPart GetMeshPart(SceneGraphNode attach, Material mat)
        {
            //Only get new ModelPart to fill up with geometric data
            // -  if this is not an attached platform or if we don't have attachedPlatform and don't have a current material
            if (!_isAttachedPlatform)
            {
                return _obj.GetPart(attach, mat, attach.LOD, false);
            }
            else
            {
                return new ModelPart();
            }
        }

        /// <summary>
        /// Builds the part for the mesh just read, attaching it to the frame on top of the stack.
        /// The expanded arrays are built once and shared; each material then gets a part whose
        /// index list selects only its faces' slots, and OptimizeVertices runs on each part.
        /// </summary>
        private void BuildPart()
        {
            SceneGraphNode attachNode = _attachNodeStack.Peek();
            // Without a material list every face gets -1, e.g. 3 faces give [-1,-1,-1], so
            // GetUsedMaterials yields -1 and GetIndicesMaterial selects every face.
            _meshMaterialArray ??= Enumerable.Repeat(-1, _meshIndexList.Count).ToArray();
            //X files follow the same convention with having a potentially multi-face mesh with a material index per face,
            //basically being the same as in FS2020 gamepack meshes.
            //Process all materials
            float[] positions = ConstructPositions();
            float[] normals = ConstructNormals();
            float[] texcoords = ConstructTexCoords(_meshTexCoordArray, false);
            float[] texcoords2 = ConstructTexCoords(_meshTexCoord2Array, true);
            float[] weights = ConstructWeights();
            int[] indices = ConstructBoneIndices();
            float[] vertexColors = ConstructVertexColors();

            foreach (int materialIndex in GetUsedMaterials())
            {
                Material mat = GetMeshMaterial(materialIndex);
                ModelPart part = GetMeshPart(attachNode, mat);
                uint[] nonTriangulatedIndices = GetIndicesMaterial(materialIndex);
                part.AppendGeometry(nonTriangulatedIndices, positions, normals, texcoords, weights, indices, texcoords2, vertexColors);
                part.OptimizeVertices();

                // For a platform, the triangles of each detached part are added to the current
                // platform, so RemovedEmptyPlatforms keeps it.
                if (_isAttachedPlatform)
                {
                    _currentPlatform.TriangleList.AddRange(part.GetTriangles());
                }
            }
        }

        /// <summary>
        /// Accepts a .x extension in any case and then reads the first line; it must contain "xof"
        /// and "txt", which rules out the binary and compressed forms of the X header. The file is
        /// opened with FileShare.ReadWrite so a file held open elsewhere can still be checked; a
        /// missing file throws from FileStream.
        /// </summary>
        public override bool CanRead(string filename)
        {
            if (Path.GetExtension(filename.ToLower()) == ".x")
            {
                using (StreamReader file = new StreamReader(new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                {
                    string header = file.ReadLine();
                    file.Close();
                    if (header != null && header.Contains("xof") && header.Contains("txt"))
                    {
                        return true;
                    }
                    else
                    {
                        RaiseLogEvent("Only X files using text encoding are supported", EventLogLevel.Warning);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Releases per-read state. BuildObjectModel re-creates the stack, bone list, model and
        /// global material table on the next read, and ParseXAnim replaces the animation
        /// dictionary.
        /// </summary>
        public override void CleanUp()
        {
            ResetMeshData();
            _attachNodeStack = null;
            _obj = null;
            _materialList = null;
            _globalMaterialList = null;
            _currentMaterial = null;
            //_animDict should be kept for next iteration in case FrameTransformChanges persist
        }
    }
}
