/*
 * Reads a text-encoded DirectX X file, plus an optional .xanim file beside it, into one
 * ObjectModel wrapped in a Scenery. Read parses the file into an XCommand tree and first gathers
 * top-level AnimationSet keys into a name-keyed animation table. It then walks the tree
 * depth-first through ProcessXCommand, which dispatches each command by its lower-cased name.
 * Frames push a scene node that later commands attach to, and pop it once their children are done.
 * Mesh commands fill per-mesh arrays that BuildPart turns into model parts after the Mesh's
 * children, and material commands edit whichever material was created last.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using EvviRex.FSUtils;
using EvviRex.Geometry;
using EvviRex.Interfaces;
using EvviRex.ObjectModel3D;
using EvviRex.Utils;

namespace EvviRex.ObjectReader
{
    /// <summary>
    /// All parse state lives in instance fields, and each Read call rebuilds them in
    /// BuildObjectModel and ParseXAnim. The event interfaces let the reader report warnings and
    /// progress to whatever subscribes, and CanRead, GetExtension and GetDescription let callers
    /// pick this reader for .x files.
    /// </summary>
    public class XReader : ISceneryReader, TransmitEventLogMessage, TransmitProgressMessage
    {
        #region Member variables
        /// <summary>
        /// The top of this stack is the scene node that new frames, bones, attached objects and
        /// mesh parts attach to. The model's root node is pushed first and stays at the bottom.
        /// Each Frame pushes its own node in ProcessFrame, and AddFrameAnimations pops it after the
        /// frame's children have been processed.
        /// </summary>
        private Stack<SceneGraphNode> attachNodeStack;
        /// <summary>
        /// The single model being built; RemovedEmptyPlatforms, CollapseGamepackMatrices and Read
        /// all edit it after the command walk.
        /// </summary>
        private ObjectModel obj;
        /// <summary>
        /// Raw data of the mesh being read, indexed by the file's vertex numbers, with three floats
        /// per position. ResetMeshData clears every one of these arrays at the start of each Mesh,
        /// so one mesh's normals or UVs never carry over to the next.
        /// </summary>
        private float[] meshPositionArray;
        /// <summary>
        /// One index array per polygon, in file order, keeping the polygon's original vertex count.
        /// </summary>
        private List<uint[]> meshIndexList;
        /// <summary>
        /// Holds 3*(n-2) vertex indices for each n-sided polygon, in polygon order.
        /// GetIndicesMaterial and ConstructNormals both step through it with that fixed stride,
        /// which is why DetermineTriangleIndices pads short results.
        /// </summary>
        private List<uint> meshTriangulatedIndexList;
        private float[] meshNormalArray;
        private List<uint[]> meshNormalIndexList;
        private float[] meshTexCoordArray;
        private float[] meshTexCoord2Array;
        /// <summary>
        /// Four slots per vertex for bone indices and weights. Slots beyond a vertex's weight count
        /// keep the 0 they got when the array was created.
        /// </summary>
        private int[] meshBoneIndexArray;
        private float[] meshWeightArray;
        /// <summary>
        /// One material index per face, indexing into materialList; null when the mesh has no
        /// MeshMaterialList.
        /// </summary>
        private int[] meshMaterialArray;

        /// <summary>
        /// Materials of the mesh now being read. It is non-null only from a MeshMaterialList until
        /// the end of its Mesh. While it is null, Material and PbrMaterial commands go into
        /// globalMaterialList instead.
        /// </summary>
        private List<Material> materialList;
        /// <summary>
        /// Materials defined outside a mesh material list, keyed by name. A later definition with
        /// the same name replaces the earlier one, and CheckGlobalMaterialsUsed looks names up
        /// here.
        /// </summary>
        private Dictionary<string, Material> globalMaterialList;
        /// <summary>
        /// Target of every material property command in ProcessXCommand. Because children are
        /// processed after their parent, a TextureFilename or AlphaData command nested in a
        /// Material lands on that material.
        /// </summary>
        private Material currentMaterial;

        /// <summary>
        /// Animations keyed by the name taken from an Animation command or the .xanim file. A frame
        /// whose name matches a key, or an AnimLinkName naming a key, receives the whole list in
        /// its stored order.
        /// </summary>
        private Dictionary<string, List<Animation>> animDict;
        /// <summary>
        /// Bone names in first-seen order. A bone's numeric index is its position here, shared by
        /// BoneInfo, skin weights and IK chains.
        /// </summary>
        private List<string> boneList;
        /// <summary>
        /// Flags for the most recently opened frame. ProcessFrame resets them when a frame opens,
        /// and nothing restores them when a frame closes. PartData sets the first, and finding
        /// Visibility, MouseRect or Platform data sets the second.
        /// </summary>
        private bool frameHasPartData;
        private bool partDataReadGeometry;

        /// <summary>
        /// Set when a Platform part is read; meshes then feed triangles to currentPlatform instead
        /// of becoming model parts.
        /// </summary>
        private bool isAttachedPlatform;
        private AttachedPlatform currentPlatform;

        /// <summary>
        /// Last bone created by BoneInfo; a following JointConstraint is attached to it.
        /// </summary>
        private Bone activeBone;
        #endregion
        #region XReader creation/destruction
        /// <summary>
        /// Registers with the shared EventDistributor so that its log and progress events can be
        /// routed.
        /// </summary>
        public XReader()
        {
            EventDistributor.Instance.RegisterComponent(this);
        }
        /// <summary>
        /// Removes the registration when the garbage collector finalizes the reader.
        /// </summary>
        ~XReader()
        {
            EventDistributor.Instance.UnRegisterComponent(this);
        }
        #endregion
        #region Event handling
        public event EventLogMessage EventLogMessage;
        public event ProgressMessage ProgressMessage;

        /// <summary>
        /// Sends a message with source "XReader" and the current local time; without subscribers
        /// the message is dropped.
        /// </summary>
        private void RaiseLogEvent(string message, EventLogLevel level)
        {
            if (EventLogMessage != null)
            {
                EventLogMessage(message, "XReader", DateTime.Now, level);
            }
        }

        /// <summary>
        /// Read reports 0 before parsing and 1 at the end; nothing in between reports progress.
        /// </summary>
        private void RaiseProgressEvent(double progress)
        {
            if (ProgressMessage != null)
            {
                ProgressMessage(progress, "Reading X");
            }
        }
        #endregion
        #region Interface methods
        /// <summary>
        /// This reader works alone, without a parent reader.
        /// </summary>
        public bool HasParentReader()
        {
            return false;
        }
        #endregion
        #region Main reading functions
        /// <summary>
        /// Parses with the invariant culture; a value such as "3.0" or "1e2" is not an integer
        /// string and makes Convert.ToInt32 throw a FormatException.
        /// </summary>
        private static int ToInt(string arg)
        {
            return Convert.ToInt32(arg,System.Globalization.NumberFormatInfo.InvariantInfo);
        }

        /// <summary>
        /// Looks for a sidecar file with the same path and the .xanim extension, so "plane.x" pairs
        /// with "plane.xanim". animDict always starts empty, and when the file exists it is
        /// replaced by the parser's result. On a parse error the result is still used, with a
        /// warning.
        /// </summary>
        private void ParseXAnim(string filename)
        {
            string xanimFileName = Path.ChangeExtension(filename, ".xanim");
            animDict = new Dictionary<string, List<Animation>>();
            if (File.Exists(xanimFileName))
            {
                XAnimParser xap = new XAnimParser();
                animDict = xap.Parse(xanimFileName);
                if(xap.Error)
                {
                    RaiseLogEvent("Error file parsing XAnim file, animations might be missing", EventLogLevel.Warning);
                }
            }
        }

        /// <summary>
        /// Walks the attached object list from the end and detaches every platform that collected
        /// no triangles, such as a Platform part whose frame had no mesh.
        /// </summary>
        private void RemovedEmptyPlatforms()
        {
            for (int i = obj.AttachedObjectList.Count - 1; i >= 0; i--)
            {
                if (obj.AttachedObjectList[i] is AttachedPlatform)
                {
                    AttachedPlatform platform = obj.AttachedObjectList[i] as AttachedPlatform;
                    if (platform.TriangleList.Count == 0)
                    {
                        platform.Parent.RemoveChild(platform);
                    }
                }
            }
        }

        /// <summary>
        /// Runs the full import. Animations must be parsed before BuildObjectModel, because frames
        /// look up animDict when they close. Empty platforms are removed after the walk, once every
        /// mesh had its chance to add triangles.
        /// </summary>
        public Scenery Read(string filename)
        {
            RaiseLogEvent("Starting reading of file " + filename, EventLogLevel.Information);
            RaiseProgressEvent(0);

            ParseXAnim(filename);

            XParser parser = new XParser();
            XCommand xRoot = parser.Read(filename);

            BuildObjectModel(xRoot);
            RemovedEmptyPlatforms();
            CollapseGamepackMatrices();
            // Falls back to the file name without extension, so "plane.x" gives "plane", when no
            // GuidToName command set a name.
            if (obj.Name == null || obj.Name.Length == 0)
            {
                obj.Name = Path.GetFileNameWithoutExtension(filename);
            }
            obj.FilePath = filename;
            // Computed after collapsing and platform removal, so it judges the final node tree.
            obj.DisallowAnimationExport = obj.HasComplexAnimations();
            obj.MakeAttachpointNamesUnique();

            Scenery scenery = new Scenery();
            scenery.AddItem(obj);

            RaiseLogEvent("Finished reading objects", EventLogLevel.Information);
            RaiseProgressEvent(1);
            return scenery;
        }

        /// <summary>
        /// Optional step controlled by a setting. When the root has exactly one child, that child
        /// has exactly one child, and their first transformations have the exact scale values
        /// checked below, both nodes are removed. The grandchildren are then attached straight to
        /// the root.
        /// </summary>
        private void CollapseGamepackMatrices()
        {
            if (ObjectReaderSettings.Default.CollapseGamepackMatrices)
            {
                if (obj.RootNode.Children.Count == 1)
                {
                    SceneGraphNode firstChild = obj.RootNode.FirstChild;
                    if (firstChild.Children.Count == 1)
                    {
                        SceneGraphNode secondChild = firstChild.FirstChild;
                        Vector3d scales1 = firstChild.GetTransformation(0).GetScales();
                        Vector3d scales2 = secondChild.GetTransformation(0).GetScales();
                        // Exact floating-point equality on both scale vectors. Values that differ
                        // from these constants even slightly leave the tree untouched.
                        if (
                            scales1.x == 0.000977 &&
                            scales1.y == 0.000977 &&
                            scales1.z == 0.000977 &&
                            scales2.x == 1024.0 &&
                            scales2.y == 1024.0 &&
                            scales2.z == 1024.0
                        )
                        {
                            // Removing the first child drops both of its transforms, because the
                            // second child itself is never re-added; only the second child's
                            // children are moved to the root.
                            obj.RootNode.RemoveChild(firstChild);
                            obj.RootNode.AddChild(secondChild.Children);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resets the per-model state, then makes two passes: animations first, then every
        /// top-level command in order. Mouse rectangles and visibility conditions are moved down
        /// last, once all nodes exist.
        /// </summary>
        private void BuildObjectModel(XCommand xRoot)
        {
            attachNodeStack = new Stack<SceneGraphNode>();
            boneList = new List<string>();
            obj = new ObjectModel(UpAxis.Z_AXIS_UP, -999);
            // The root stays at the bottom of the stack, so top-level meshes and frames attach to
            // the model root.
            attachNodeStack.Push(obj.RootNode);
            globalMaterialList = new Dictionary<string, Material>();

            // Must run before the main pass, so that AddFrameAnimations and AnimLinkName find the
            // FS2004 keys in animDict.
            PreProcessFS2004Animations(xRoot);

            foreach (XCommand xCommand in xRoot.Children)
            {
                ProcessXCommand(xCommand);
            }

            MoveMouseRectanglesAndVisibilityConditionsToModelPart();
        }

        /// <summary>
        /// Pushes a visibility condition from a plain grouping node onto its direct ModelPart and
        /// AttachedObject children, overwriting any condition they had. The node's own condition is
        /// then cleared, even when it has no such children. Deeper descendants are not reached from
        /// this node.
        /// </summary>
        private void MoveVisibilityConditionToChildren(SceneGraphNode node)
        {
            if (node.VisibilityCondition != null && !(node is ModelPart) && !(node is AttachedObject))
            {
                foreach(SceneGraphNode child in node.Children)
                {
                    if(child is ModelPart || child is AttachedObject)
                    {
                        child.VisibilityCondition = node.VisibilityCondition;
                    }
                }
                node.VisibilityCondition = null;
            }
        }

        /// <summary>
        /// Same idea as the visibility move, but only ModelPart children receive the rectangle;
        /// attached objects do not.
        /// </summary>
        private void MoveMouseRectangleToChildren(SceneGraphNode node)
        {
            if (node.MouseRectangle != null && !(node is ModelPart))
            {
                foreach (SceneGraphNode child in node.Children)
                {
                    if (child is ModelPart)
                    {
                        child.MouseRectangle = node.MouseRectangle;
                    }
                }
                node.MouseRectangle = null;
            }
        }

        /// <summary>
        /// Both moves are applied to every node of the model in the order obj.NodeList yields them.
        /// </summary>
        private void MoveMouseRectanglesAndVisibilityConditionsToModelPart()
        {
            foreach(SceneGraphNode node in obj.NodeList)
            {
                MoveVisibilityConditionToChildren(node);
                MoveMouseRectangleToChildren(node);
            }
        }

        /// <summary>
        /// The first argument, with quotes and braces trimmed, becomes the animDict key for all
        /// AnimationKey children of this command.
        /// </summary>
        private void ParseFS2004Animations(XCommand command)
        {
            string name = StripString(command.Arguments[0]);
            foreach (XCommand child in command.Children)
            {
                if (child.Command.ToLower() == "animationkey")
                {
                    // Key type 1 is rejected by returning. Any later AnimationKey children of the
                    // same command are then not parsed either, while keys already added remain in
                    // animDict.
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
        /// Arguments start with the key type and key count, followed by the keys themselves from
        /// argument 2 on. Each key begins with its time and a value count. anim receives
        /// translation or type 0 keys, and anim2 receives rotation keys from matrix keys.
        /// </summary>
        private void ParseAnimationKeys(XCommand command, string name)
        {
            int type = ToInt(command.Arguments[0]);
            int count = ToInt(command.Arguments[1]);
            int index = 2;

            Animation anim = new Animation();
            Animation anim2 = new Animation();
            // Both animations are put into the dictionary before any key is read. The list holds
            // the same objects, so keys added below appear there too.
            AddAnimationsToDict(name, type, anim, anim2);

            for (int i = 0; i < count; ++i)
            {
                // Stops early when the argument list runs out, so a count larger than the data
                // yields fewer keys rather than an index error.
                if (index >= command.Arguments.Count)
                {
                    break;
                }
                // Type 2 keys are time, value count and three values; the count is skipped. With
                // index 2, arguments 2, 4, 5 and 6 form the key, and the next key starts at 7.
                if (type == 2)
                {
                    AnimationKey key = new AnimationKey(
                        Converter.ToDouble(command.Arguments[index], 0),
                        Converter.ToDouble(command.Arguments[index + 2], 0),
                        Converter.ToDouble(command.Arguments[index + 3], 0),
                        Converter.ToDouble(command.Arguments[index + 4], 0)
                        );
                    anim.AddKey(key);
                    index += 5;
                }
                else if (type == 0)
                {
                    // Type 0 keys hold time, count and four values, and use the same five-number
                    // form as the rotation keys below. The first value is negated and moved to the
                    // end: values a, b, c, d at time 10 become (10, b, c, d, -a). The next key
                    // starts six arguments later.
                    AnimationKey key = new AnimationKey(
                        Converter.ToDouble(command.Arguments[index + 0], 0),
                        Converter.ToDouble(command.Arguments[index + 3], 0),
                        Converter.ToDouble(command.Arguments[index + 4], 0),
                        Converter.ToDouble(command.Arguments[index + 5], 0),
                        0 - Converter.ToDouble(command.Arguments[index + 2], 0)
                        );
                    anim.AddKey(key);
                    index += 6;
                }
                else if (type > 2)
                {
                    // Matrix keys are used only when their value count is 16. Each matrix is split
                    // into a translation key for anim and a quaternion key for anim2, both at the
                    // same time.
                    if (Convert.ToInt32(command.Arguments[index + 1]) == 16)
                    {
                        double[,] matArray = ParseMatrix(command, index);

                        Transformation trans = new Transformation();
                        trans.Matrix = new Matrix(matArray);
                        double Time = Converter.ToDouble(command.Arguments[index + 0], 0);
                        Vector3d pos = trans.GetTranslation();
                        anim.AddKey(new AnimationKey(
                            Time,
                            pos.x,
                            pos.y,
                            pos.z
                        ));
                        Vector quat = trans.GetRotationAsQuaternion();
                        anim2.AddKey(new AnimationKey(
                            Time,
                            quat.Data[0],
                            quat.Data[1],
                            quat.Data[2],
                            quat.Data[3]
                        ));
                        // Skips the time, the count and the 16 matrix values; for example, index 2
                        // moves to 20.
                        index += 2 + 16;
                    }
                }
            }
        }

        /// <summary>
        /// Reads 16 values starting two past index, filling the matrix column by column. With index
        /// 2, argument 4 goes to [0,0], 5 to [1,0], and 8 to [0,1].
        /// </summary>
        private static double[,] ParseMatrix(XCommand command, int index)
        {
            double[,] matArray = new double[4, 4];
            for (int col = 0; col < 4; ++col)
            {
                for (int row = 0; row < 4; ++row)
                {
                    matArray[row, col] = Converter.ToDouble(command.Arguments[index + 2 + col * 4 + row], 0);
                }
            }
            return matArray;
        }

        /// <summary>
        /// Appends rather than replaces, so several Animation commands with the same name add up
        /// under one key. The rotation animation is added only for matrix key types, so type 0 and
        /// type 2 contribute one animation each.
        /// </summary>
        private void AddAnimationsToDict(string name, int type, Animation anim, Animation anim2)
        {
            if (!animDict.ContainsKey(name))
            {
                animDict.Add(name, new List<Animation>());
            }
            animDict[name].Add(anim);
            if (type > 2)
            {
                animDict[name].Add(anim2);
            }
        }

        /// <summary>
        /// Only AnimationSet commands directly under the root are scanned, and every child of such
        /// a set is treated as one animation.
        /// </summary>
        private void PreProcessFS2004Animations(XCommand xRoot)
        {
            foreach (XCommand xCommand in xRoot.Children)
            {
                if(xCommand.Command.ToLower() == "animationset")
                {
                    foreach (XCommand animCommand in xCommand.Children)
                    {
                        ParseFS2004Animations(animCommand);
                    }
                }
            }
        }

        /// <summary>
        /// Pre-reads materials nested inside a MeshMaterialList. Material children are forced into
        /// the global table, and ParseMaterial leaves the last one as currentMaterial.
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
                    // ProcessPbrMaterial appends to the open materialList. The children loop in
                    // ProcessXCommand will append the same PbrMaterial again later, so this entry
                    // is removed to avoid a duplicate; only currentMaterial and the parse itself
                    // remain.
                    materialList.RemoveAt(materialList.Count - 1);
                }
            }
        }

        /// <summary>
        /// Arguments are RGBA 0-3, specular power 4, specular RGB 5-7 and emissive RGB 8-10.
        /// Diffuse and ambient both come from arguments 0-3. At least eleven arguments are
        /// required, or the list indexing throws.
        /// </summary>
        private void ParseMaterial(XCommand command, bool alwaysGlobal)
        {
            Color diffuse = new Color(Converter.ToDouble(command.Arguments[0], 0), Converter.ToDouble(command.Arguments[1], 0), Converter.ToDouble(command.Arguments[2], 0), Converter.ToDouble(command.Arguments[3], 0));
            Color ambient = new Color(Converter.ToDouble(command.Arguments[0], 0), Converter.ToDouble(command.Arguments[1], 0), Converter.ToDouble(command.Arguments[2], 0), Converter.ToDouble(command.Arguments[3], 0));
            double specularPower = Converter.ToDouble(command.Arguments[4], 0);
            Color specular = new Color(Converter.ToDouble(command.Arguments[5], 0), Converter.ToDouble(command.Arguments[6], 0), Converter.ToDouble(command.Arguments[7], 0));
            Color emissive = new Color(Converter.ToDouble(command.Arguments[8], 0), Converter.ToDouble(command.Arguments[9], 0), Converter.ToDouble(command.Arguments[10], 0));
            currentMaterial = new Material(diffuse, ambient, specular, emissive);
            currentMaterial.Name = command.Name;
            currentMaterial.SpecularPower = specularPower;
            // Starting values for alpha testing and blending; later AlphaData, EnhancedParameters
            // or FS10Material commands overwrite them.
            currentMaterial.ZWriteAlpha = true;
            currentMaterial.ZTestAlpha = true;
            currentMaterial.AlphaTestFunction = Material.EAlphaTest.GREATEREQUAL;
            currentMaterial.DestinationBlend = Material.EBlend.INVSRCALPHA;
            currentMaterial.SourceBlend = Material.EBlend.SRCALPHA;
            // Goes into the open mesh list unless alwaysGlobal is set. Otherwise it goes into the
            // global table, replacing any material with the same name.
            if (materialList != null && !alwaysGlobal)
            {
                materialList.Add(currentMaterial);
            }
            else
            {
                if (globalMaterialList.ContainsKey(command.Name))
                {
                    globalMaterialList[command.Name] = currentMaterial;
                }
                else
                {
                    globalMaterialList.Add(command.Name, currentMaterial);
                }
            }
        }

        /// <summary>
        /// Handles one command, then all its children, then the closing work for frames and meshes.
        /// This order lets a frame's matrix and parts attach to its node before the node is popped,
        /// and lets a mesh collect its normals, UVs, weights and materials before the part is
        /// built.
        /// </summary>
        private void ProcessXCommand(XCommand command)
        {
            if (ObjectReaderSettings.Default.DebugMode)
            {
                RaiseLogEvent(String.Format("Processing command: {0}", command.Command), EventLogLevel.Information);
            }
            // Matching is case-insensitive because the name is lower-cased. Material property
            // cases write to currentMaterial, so they need a Material, PbrMaterial or other
            // material command to have appeared first.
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
                    // Both TextureFilename and DiffuseTextureFilename set the diffuse texture; a
                    // later one replaces an earlier one.
                    currentMaterial.DiffuseTexture = StripString(command.Arguments[0]);
                    break;
                case "allowbloom":
                    currentMaterial.AllowBloom = (ToInt(command.Arguments[0]) == 1);
                    break;
                case "alphadata":
                    ProcessAlphaData(command);
                    break;
                case "ambientlightscale":
                    currentMaterial.AmbientLightScale = Converter.ToDouble(command.Arguments[0], 0);
                    break;
                case "ambienttexturefilename":
                    currentMaterial.EmissiveTexture = StripString(command.Arguments[0]);
                    break;
                case "basematerialskin":
                    currentMaterial.SkinnedMesh = (ToInt(command.Arguments[0]) == 1);
                    break;
                case "basematerialspecular":
                    currentMaterial.NoBaseMaterialSpecular = (ToInt(command.Arguments[0]) == 0);
                    break;
                case "blendconstantsetting":
                    currentMaterial.BlendConstant = (ToInt(command.Arguments[0]) == 1);
                    break;
                case "blenddiffusebybasealpha":
                    currentMaterial.BlendDiffuseByDiffuseAlpha = (ToInt(command.Arguments[0]) == 1);
                    break;
                case "blenddiffusebyinversespecularmapalpha":
                    currentMaterial.BlendDiffuseByInverseSpecularAlpha = (ToInt(command.Arguments[0]) == 1);
                    break;
                case "bloomdata":
                    ProcessBloomData(command);
                    break;
                case "bumptexturefilename":
                    currentMaterial.BumpTexture = StripString(command.Arguments[0]);
                    break;
                case "detailtexturefilename":
                    currentMaterial.DetailTexture = StripString(command.Arguments[0]);
                    break;
                case "diffusetexturefilename":
                    currentMaterial.DiffuseTexture = StripString(command.Arguments[0]);
                    break;
                // PBR texture names are stored in the same slots as the older names: albedo in
                // diffuse and normal in bump.
                case "albedotexturefilename":
                    currentMaterial.DiffuseTexture = StripString(command.Arguments[0]);
                    break;
                case "metallictexturefilename":
                    currentMaterial.MetalSmoothAOTexture = StripString(command.Arguments[0]);
                    break;
                case "normaltexturefilename":
                    currentMaterial.BumpTexture = StripString(command.Arguments[0]);
                    break;
                case "doublesidedmaterial":
                    currentMaterial.DoubleSided = (ToInt(command.Arguments[0]) == 1);
                    break;
                case "emissivebloom":
                    currentMaterial.AllowEmissiveBloom = (ToInt(command.Arguments[0]) == 1);
                    break;
                case "emissivedata":
                    ProcessEmissiveData(command);
                    break;
                case "emissivetexturefilename":
                    currentMaterial.EmissiveTexture = StripString(command.Arguments[0]);
                    break;
                case "enhancedparameters":
                    ProcessEnhancedParameters(command);
                    break;
                case "forcetextureaddressclampsetting":
                    currentMaterial.ForceTextureClamp = (ToInt(command.Arguments[0]) == 1);
                    break;
                case "forcetextureaddresswrapsetting":
                    currentMaterial.ForceTextureWrap = (ToInt(command.Arguments[0]) == 1);
                    break;
                case "fresneltexturefilename":
                    currentMaterial.FresnelTexture = StripString(command.Arguments[0]);
                    break;
                case "detailtexturescale":
                    ProcessDetailTextureScale(command);
                    break;
                case "normaltexturescale":
                    ProcessNormalTextureScale(command);
                    break;
                case "metallichasreflectance":
                    currentMaterial.MetallicHasReflectance = (ToInt(command.Arguments[0]) == 1);
                    break;
                case "pbrmaterial":
                    ProcessPbrMaterial(command);
                    break;
                case "fs10material":
                case "p3dmaterial":
                    ProcessFS10Material(command);
                    break;
                case "nospecularbloom":
                    currentMaterial.NoSpecularBloom = (ToInt(command.Arguments[0]) == 1);
                    break;
                case "reflectiontexturefilename":
                    currentMaterial.EnvironmentTexture = StripString(command.Arguments[0]);
                    break;
                case "specularbloomfloor":
                    currentMaterial.SpecularBloomFloor = Converter.ToDouble(command.Arguments[0], 0);
                    break;
                case "speculartexturefilename":
                    currentMaterial.SpecularTexture = StripString(command.Arguments[0]);
                    break;
                case "zbiasvalue":
                    currentMaterial.ZBias = Converter.ToDouble(command.Arguments[0], 0);
                    break;

                // For settings stored on both sides, such as ZBiasValue and ZBiasOverride,
                // whichever command comes later in the file wins.
                case "temperaturescale":
                    currentMaterial.TemperatureScale = Converter.ToDouble(command.Arguments[0], 0);
                    break;
                case "materialscript":
                    currentMaterial.Script = StripString(command.Arguments[0]);
                    break;
                case "detailcolor":
                    ProcessDetailColor(command);
                    break;
                case "detailtextureparameters":
                    ProcessDetailTextureParameters(command);
                    break;
                case "maskdiffuseblendsbydetailblendmask":
                    currentMaterial.MaskDiffuseBlendsByDetailBlendMask = (ToInt(command.Arguments[0]) == 1);
                    break;
                case "maskfinalalphablendbydetailblendmask":
                    currentMaterial.MaskByDetailBlendMask = (ToInt(command.Arguments[0]) == 1);
                    break;
                case "useemissivealphaasheatmap":
                    currentMaterial.UseEmissiveMapAlphaAsHeatMap = (ToInt(command.Arguments[0]) == 1);
                    break;
                case "diffusetextureuvchannel":
                    currentMaterial.DiffuseUVChannel = ToInt(command.Arguments[0]);
                    break;
                case "speculartextureuvchannel":
                    currentMaterial.SpecularUVChannel = ToInt(command.Arguments[0]);
                    break;
                case "detailtextureuvchannel":
                    currentMaterial.DetailUVChannel = ToInt(command.Arguments[0]);
                    break;
                case "bumptextureuvchannel":
                    currentMaterial.BumpUVChannel = ToInt(command.Arguments[0]);
                    break;
                case "emissivetextureuvchannel":
                    currentMaterial.EmissiveUVChannel = ToInt(command.Arguments[0]);
                    break;
                case "albedotextureuvchannel":
                    currentMaterial.DiffuseUVChannel = ToInt(command.Arguments[0]);
                    break;
                case "metallictextureuvchannel":
                    currentMaterial.MetallicUVChannel = ToInt(command.Arguments[0]);
                    break;
                case "normaltextureuvchannel":
                    currentMaterial.BumpUVChannel = ToInt(command.Arguments[0]);
                    break;
                case "zbiasoverride":
                    currentMaterial.ZBias = Converter.ToDouble(command.Arguments[0], 0);
                    break;
                case "animlinkname":
                    ProcessAnimLinkName(command);
                    break;
                // These commands are known and skipped. Animation data was already taken by
                // PreProcessFS2004Animations or the .xanim file.
                case "template":
                    break;
                case "header":
                    //Nothing to do here
                    break;
                case "animationset":
                    //Nothing to do here
                    break;
                case "animation":
                    //Nothing to do here
                    break;
                case "animationkey":
                    //Nothing to do here
                    break;
                case "animationoptions":
                    //Nothing to do here
                    break;
                case "shadowmapready":
                    //Nothing to do here
                    break;
                // Unknown commands only log a warning; their children are still processed below.
                default:
                    RaiseLogEvent("Unsupported X command " + command.Command, EventLogLevel.Warning);
                    break;
            }

            // Recursion runs depth-first in file order, so nested frames push and pop in properly
            // nested order.
            foreach (XCommand child in command.Children)
            {
                ProcessXCommand(child);
            }

            // Closing a frame pops its node; this pop matches the push in ProcessFrame.
            if (command.Command.ToLower() == "frame")
            {
                AddFrameAnimations(command);
            } else if (command.Command.ToLower() == "mesh")
            {
                // A mesh is built when its frame had no PartData, or when the PartData carried
                // visibility, mouse-rectangle or platform information. Attachpoint-only PartData
                // therefore suppresses mesh parts under that frame.
                if (!frameHasPartData || partDataReadGeometry)
                {
                    BuildPart();
                }

                // Closes the mesh's material list, so later Material commands go to the global
                // table again.
                materialList = null;
            }
        }

        /// <summary>
        /// Creates a node for the frame, reads level-of-detail and optional prefixes from its name,
        /// and attaches it to the current top node before pushing it. The pushed node becomes the
        /// parent for the frame's children.
        /// </summary>
        private void ProcessFrame(XCommand command)
        {
            SceneGraphNode node = new SceneGraphNode();
            frameHasPartData = false;
            partDataReadGeometry = false;
            isAttachedPlatform = false;
            // The digits after "_LOD_" are the level of detail: "Body_LOD_50_a" gives 50. If no
            // digit follows, the substring is empty and Convert.ToInt32 throws a FormatException.
            if (command.Name != null && command.Name.Contains("_LOD_"))
            {
                int lodIndex = command.Name.IndexOf("_LOD_");
                int indexEnd = lodIndex + 5;
                for (; indexEnd < command.Name.Length && Char.IsNumber(command.Name[indexEnd]); indexEnd++) ;
                int lod = 0;
                lod = Convert.ToInt32(command.Name.Substring(lodIndex + 5, indexEnd - lodIndex - 5));
                node.LOD = lod;
            }
            else
            {
                // Frames without a LOD marker get level 100.
                node.LOD = 100;
            }

            // Everything after "MR_" or "VT_" to the end of the name is taken. With both present,
            // "a_MR_x_VT_y" gives mouse rectangle "x_VT_y" and visibility condition "y".
            if (ObjectReaderSettings.Default.ParseFrameNames)
            {
                if (command.Name != null && command.Name.Contains("MR_"))
                {
                    int indexMR = command.Name.IndexOf("MR_");
                    string mr = command.Name.Substring(indexMR + 3);
                    node.MouseRectangle = mr;

                }
                if (command.Name != null && command.Name.Contains("VT_"))
                {
                    int viewIndex = command.Name.IndexOf("VT_");
                    string visibilityName = command.Name.Substring(viewIndex + 3);
                    node.VisibilityCondition = visibilityName;
                }
            }

            attachNodeStack.Peek().AddChild(node);
            attachNodeStack.Push(node);
        }

        /// <summary>
        /// Argument 1 becomes the model name and argument 0 the GUID. A GUID string that Guid
        /// cannot parse is ignored, leaving obj.GUID as before, while the name is kept.
        /// </summary>
        private void ProcessGuidToName(XCommand command)
        {
            obj.Name = StripString(command.Arguments[1]);
            try
            {
                obj.GUID = new Guid(StripString(command.Arguments[0]));
            } catch
            { }
        }

        /// <summary>
        /// The bone's index is its position in boneList, so a name already seen in skin weights
        /// reuses that number. The bone becomes activeBone for a following JointConstraint.
        /// </summary>
        private void ProcessBoneInfo(XCommand command)
        {
            Bone bone = new Bone();
            string boneName = command.Arguments[0];
            if (!boneList.Contains(boneName))
            {
                boneList.Add(boneName);
            }
            bone.Index = boneList.IndexOf(boneName);
            attachNodeStack.Peek().AddChild(bone);
            activeBone = bone;
        }

        /// <summary>
        /// Reads six constraints of four arguments each, in the order X, Y, Z rotation and X, Y, Z
        /// translation, which needs 24 arguments. With no bone read yet, the constraint is dropped
        /// with a warning.
        /// </summary>
        private void ProcessJointConstraint(XCommand command)
        {
            IKConstraints constraint = new IKConstraints();
            constraint.XRot = ParseJointConstraint(command, 0);
            constraint.YRot = ParseJointConstraint(command, 4);
            constraint.ZRot = ParseJointConstraint(command, 8);
            constraint.XTrans = ParseJointConstraint(command, 12);
            constraint.YTrans = ParseJointConstraint(command, 16);
            constraint.ZTrans = ParseJointConstraint(command, 20);
            if (activeBone != null)
            {
                activeBone.IKConstraints = constraint;
            }
            else
            {
                RaiseLogEvent("No bone read yet to assign joint constraints to", EventLogLevel.Warning);
            }
        }

        /// <summary>
        /// Bone names are resolved through boneList, so the bones must have been seen earlier; an
        /// unknown name gives -1.
        /// </summary>
        private void ProcessIkChain(XCommand command)
        {
            IKChain chain = new IKChain();
            chain.Name = command.Arguments[0];
            chain.StartBone = boneList.IndexOf(command.Arguments[1]);
            chain.EndBone = boneList.IndexOf(command.Arguments[2]);
            obj.IKChainList.Add(chain);
        }

        /// <summary>
        /// Argument 0 is a character count, and each following argument is one character code; "3,
        /// 60, 97, 62" decodes to "&lt;a&gt;". The text is then checked for XML parts that add an
        /// attached object, a visibility condition or a mouse rectangle to the current frame.
        /// </summary>
        private void ProcessPartData(XCommand command)
        {
            frameHasPartData = true;
            int partLength = Convert.ToInt32(command.Arguments[0]);
            StringBuilder sb = new StringBuilder();
            for (int i = 1; i <= partLength; i++)
            {
                sb.Append(Convert.ToChar(Convert.ToInt32(command.Arguments[i])));
            }
            string xml = sb.ToString();
            // Plain substring checks decide which XML parsers run; each parser logs and returns
            // null when the XML does not load.
            if (xml.Contains("Attachpoint") || xml.Contains("Platform"))
            {
                AttachedObject aobj = CreateAttachedObject(xml);
                if (aobj != null)
                {
                    attachNodeStack.Peek().AddChild(aobj);
                }
            }
            if (xml.Contains("Visibility"))
            {
                attachNodeStack.Peek().VisibilityCondition = GetVisibilityCondition(xml);
            }
            if (xml.Contains("MouseRect"))
            {
                attachNodeStack.Peek().MouseRectangle = GetMouseRect(xml);
            }
        }

        /// <summary>
        /// Reads the 16 values column by column, as ParseMatrix does but from argument 0, and
        /// appends the transform to the current frame node. Several matrices in one frame are
        /// stored in order.
        /// </summary>
        private void ProcessFrameTransformMatrix(XCommand command)
        {
            Transformation trans = new Transformation();
            double[,] matArray = new double[4, 4];
            for (int col = 0; col < 4; ++col)
            {
                for (int row = 0; row < 4; ++row)
                {
                    matArray[row, col] = Converter.ToDouble(command.Arguments[col * 4 + row], 0);
                }
            }
            trans.Matrix = new Matrix(matArray);
            attachNodeStack.Peek().TransformItems.Add(trans);
        }

        /// <summary>
        /// Also called by CleanUp; BuildPart relies on the null values to tell which optional
        /// channels this mesh has.
        /// </summary>
        private void ResetMeshData()
        {
            meshPositionArray = null;
            meshIndexList = null;
            meshTriangulatedIndexList = null;
            meshNormalArray = null;
            meshNormalIndexList = null;
            meshTexCoordArray = null;
            meshTexCoord2Array = null;
            meshMaterialArray = null;
            meshBoneIndexArray = null;
            meshWeightArray = null;
        }

        /// <summary>
        /// Arguments are the vertex count, x y z per vertex, the polygon count, then for each
        /// polygon its vertex count followed by its indices. A quad "4, 0, 1, 2, 3" adds [0,1,2,3]
        /// to meshIndexList and six indices to the triangulated list, and moves index by 5.
        /// </summary>
        private void ProcessMesh(XCommand command)
        {
            ResetMeshData();
            int index = 0;
            int numberOfVertices = ToInt(command.Arguments[index]);
            meshPositionArray = new float[3 * numberOfVertices];
            index++;
            for (int i = 0; i < numberOfVertices; ++i)
            {
                meshPositionArray[3 * i + 0] = Converter.ToFloat(command.Arguments[index + 0], 0);
                meshPositionArray[3 * i + 1] = Converter.ToFloat(command.Arguments[index + 1], 0);
                meshPositionArray[3 * i + 2] = Converter.ToFloat(command.Arguments[index + 2], 0);
                index += 3;
            }
            int numberOfPolygons = ToInt(command.Arguments[index]);
            meshIndexList = new List<uint[]>();
            meshTriangulatedIndexList = new List<uint>();
            index++;
            for (int i = 0; i < numberOfPolygons; ++i)
            {
                int numberOfPolygonVertices = ToInt(command.Arguments[index]);
                uint[] indexList = new uint[numberOfPolygonVertices];
                for (int j = 0; j < numberOfPolygonVertices; ++j)
                {
                    indexList[j] = Convert.ToUInt32(command.Arguments[index + 1 + j]);
                }
                meshIndexList.Add(indexList);
                index += numberOfPolygonVertices + 1;
                
                meshTriangulatedIndexList.AddRange(TriangulateGeometry(indexList));
            }
        }

        /// <summary>
        /// Triangles are returned unchanged. Larger polygons are built from their vertex positions
        /// and triangulated, and the resulting triangles are mapped back to file vertex indices.
        /// </summary>
        private List<uint> TriangulateGeometry(uint[] indices)
        {
            if (indices.Length == 3)
            {
                return indices.ToList();
            }

            Polygon poly = new Polygon();
            Dictionary<uint, Vertex> vertexDict = new Dictionary<uint, Vertex>();
            foreach (var index in indices)
            {
                float x = meshPositionArray[(3 * index) + 0];
                float y = meshPositionArray[(3 * index) + 1];
                float z = meshPositionArray[(3 * index) + 2];
                var v = new Vertex(x, y, z);
                // Dictionary.Add throws an ArgumentException when a polygon lists the same vertex
                // index twice.
                vertexDict.Add(index, v);
                poly.AddVertex(v);
            }

            var triangles = Triangulator.TriangulatePolygon(poly);
            return DetermineTriangleIndices(triangles, vertexDict, poly.NumVertices);
        }

        /// <summary>
        /// Flattens the triangles to three indices each. For an n-sided polygon the result always
        /// has 3*(n-2) entries: if the triangulator returns fewer triangles, zeros are appended. A
        /// pentagon that yields two triangles gets three zeros, keeping the stride other methods
        /// count on.
        /// </summary>
        private static List<uint> DetermineTriangleIndices(List<Triangle> triangles, Dictionary<uint,Vertex> vertexDict, int numPolygonVertices)
        {
            List<uint> indices = new List<uint>();

            foreach (var triangle in triangles)
            {
                foreach (var v in triangle.Vertices)
                {
                    var index = GetVertexIndex(vertexDict, v);
                    indices.Add(index);
                }
            }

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
        /// Searches all entries and returns the key of the last vertex equal to v, or 0 when none
        /// matches.
        /// </summary>
        private static uint GetVertexIndex(Dictionary<uint,Vertex> vertexDict, Vertex v)
        {
            uint index = 0;
            foreach (var vertexItem in vertexDict)
            {
                if (vertexItem.Value == v)
                {
                    index = vertexItem.Key;
                }
            }

            return index;
        }

        /// <summary>
        /// Same layout as Mesh: normal count, x y z per normal, face count, then per face a vertex
        /// count and normal indices. Face k of this list pairs with face k of meshIndexList in
        /// ConstructNormals.
        /// </summary>
        private void ProcessMeshNormals(XCommand command)
        {
            int index = 0;
            int numberOfNormals = ToInt(command.Arguments[index]);
            meshNormalArray = new float[3 * numberOfNormals];
            index++;
            for (int i = 0; i < numberOfNormals; ++i)
            {
                meshNormalArray[3 * i + 0] = Converter.ToFloat(command.Arguments[index + 0], 0);
                meshNormalArray[3 * i + 1] = Converter.ToFloat(command.Arguments[index + 1], 0);
                meshNormalArray[3 * i + 2] = Converter.ToFloat(command.Arguments[index + 2], 0);
                index += 3;
            }
            int numberOfPolygons = ToInt(command.Arguments[index]);
            meshNormalIndexList = new List<uint[]>();
            index++;
            for (int i = 0; i < numberOfPolygons; ++i)
            {
                int numberOfPolygonVertices = ToInt(command.Arguments[index]);
                uint[] indexList = new uint[numberOfPolygonVertices];
                for (int j = 0; j < numberOfPolygonVertices; ++j)
                {
                    indexList[j] = Convert.ToUInt32(command.Arguments[index + 1 + j]);
                }
                meshNormalIndexList.Add(indexList);
                index += numberOfPolygonVertices + 1;
            }
        }

        /// <summary>
        /// Argument 0 is the coordinate count, followed by one u v pair per vertex. The channel
        /// number decides which array is filled.
        /// </summary>
        private void ProcessMeshTextureCoords(XCommand command, int uvChannel)
        {
            int index = 0;
            int numberOfCoords = ToInt(command.Arguments[index]);
            InitTexCoordArray(uvChannel, numberOfCoords);
            index++;
            for (int i = 0; i < numberOfCoords; ++i)
            {
                switch (uvChannel)
                {
                    case 1:
                        meshTexCoordArray[2 * i + 0] = Converter.ToFloat(command.Arguments[index + 0], 0);
                        // V is flipped, so 0.25 in the file is stored as 0.75.
                        meshTexCoordArray[2 * i + 1] = 1.0f - Converter.ToFloat(command.Arguments[index + 1], 0);
                        break;
                    case 2:
                        meshTexCoord2Array[2 * i + 0] = Converter.ToFloat(command.Arguments[index + 0], 0);
                        meshTexCoord2Array[2 * i + 1] = 1.0f - Converter.ToFloat(command.Arguments[index + 1], 0);
                        break;
                }
                index += 2;
            }
        }

        /// <summary>
        /// Only channels 1 and 2 exist; any other number throws an ArgumentException before any
        /// data is read.
        /// </summary>
        private void InitTexCoordArray(int uvChannel, int numVertices)
        {
            switch (uvChannel)
            {
                case 1:
                    meshTexCoordArray = new float[2 * numVertices];
                    break;
                case 2:
                    meshTexCoord2Array = new float[2 * numVertices];
                    break;
                default:
                    throw new ArgumentException(String.Format("UV channel {0} is not supported", uvChannel));
            }
        }

        /// <summary>
        /// Arguments are the vertex count, then for each vertex a weight count followed by pairs of
        /// bone name and weight. Unknown bone names are appended to boneList, and at most four
        /// weights are kept per vertex.
        /// </summary>
        private void ProcessMeshSkinWeights(XCommand command)
        {
            int index = 0;
            int numberOfWeightVertices = ToInt(command.Arguments[index]);
            meshBoneIndexArray = new int[4 * numberOfWeightVertices];
            meshWeightArray = new float[4 * numberOfWeightVertices];
            index++;
            for (int i = 0; i < numberOfWeightVertices; ++i)
            {
                int numberOfWeights = ToInt(command.Arguments[index]);
                for (int j = 0; j < Math.Min(4, numberOfWeights); j++)
                {
                    string bname = command.Arguments[index + j * 2 + 1];
                    if (!boneList.Contains(bname))
                    {
                        boneList.Add(bname);
                    }
                    meshBoneIndexArray[4 * i + j] = boneList.IndexOf(bname);
                    meshWeightArray[4 * i + j] = Converter.ToFloat(command.Arguments[index + j * 2 + 2], 0);
                }
                // Advances past all pairs, including those beyond four. A vertex with 5 weights
                // reads 4 and moves index forward by 11.
                index += 1 + numberOfWeights * 2;
            }
        }

        /// <summary>
        /// Opens a fresh material list for the current mesh; it stays open until the Mesh command
        /// finishes.
        /// </summary>
        private void ProcessMeshMaterialList(XCommand command)
        {
            materialList = new List<Material>();
            int index = 0;
            // Argument 0 is skipped and argument 1 is the face count, followed by one material
            // index per face. With arguments "2, 3, 0, 1, 1", faces use materials 0, 1 and 1.
            int numberOfMaterialFaces = ToInt(command.Arguments[index + 1]);
            meshMaterialArray = new int[numberOfMaterialFaces];
            index += 2;
            for (int i = 0; i < numberOfMaterialFaces; ++i)
            {
                meshMaterialArray[i] = ToInt(command.Arguments[index]);
                index++;
            }

            // Trailing arguments are taken as inline blocks or names of materials. Inline Material
            // children are parsed first into the global table, PbrMaterial children are appended
            // to the list by the children loop, and the names are looked up.
            if (index < command.Arguments.Count)
            {
                CheckChildMaterials(command);
                CheckGlobalMaterialsUsed(command, index);
            }
        }

        /// <summary>
        /// Every trailing argument other than a lone brace is taken as a material name, trimmed of
        /// quotes and braces, and looked up in the global table. A face's material index is the
        /// position in materialList, so list order follows these names.
        /// </summary>
        private void CheckGlobalMaterialsUsed(XCommand command, int index)
        {
            for (; index < command.Arguments.Count; index++)
            {
                if (command.Arguments[index] != "{" && command.Arguments[index] != "}")
                {
                    string matName = StripString(command.Arguments[index]);
                    if (globalMaterialList.ContainsKey(matName))
                    {
                        materialList.Add(globalMaterialList[matName]);
                    }
                    else
                    {
                        // An unknown name still gets a default material, so later positions keep
                        // their indices.
                        materialList.Add(new Material());
                        RaiseLogEvent("Could not find material named " + matName, EventLogLevel.Warning);
                    }
                }
            }
        }

        /// <summary>
        /// Arguments are alpha-test flag, threshold, test function name, final-alpha flag and
        /// multiplier. A function name that Enum.Parse rejects, including a case mismatch, leaves
        /// the function set by ParseMaterial.
        /// </summary>
        private void ProcessAlphaData(XCommand command)
        {
            currentMaterial.ZTestAlpha = (ToInt(command.Arguments[0]) == 1);
            currentMaterial.AlphaTestThreshold = Converter.ToDouble(command.Arguments[1], 0);
            try
            {
                currentMaterial.AlphaTestFunction = (Material.EAlphaTest)Enum.Parse(typeof(Material.EAlphaTest), StripString(command.Arguments[2]));
            }
            catch { }
            currentMaterial.SetFinalAlphaRender = (ToInt(command.Arguments[3]) == 1);
            currentMaterial.AlphaFinalMultiply = Converter.ToDouble(command.Arguments[4], 0);
        }

        private void ProcessBloomData(XCommand command)
        {
            currentMaterial.BloomMaterialByCopying = (ToInt(command.Arguments[0]) == 1);
            currentMaterial.BloomMaterialModulatingByAlpha = (ToInt(command.Arguments[1]) == 1);
        }

        /// <summary>
        /// An unknown mode name leaves EmissiveMode unchanged.
        /// </summary>
        private void ProcessEmissiveData(XCommand command)
        {
            try
            {
                currentMaterial.EmissiveMode = (Material.EEmissiveMode)Enum.Parse(typeof(Material.EEmissiveMode), StripString(command.Arguments[0]));
            }
            catch { }
        }

        /// <summary>
        /// Six 0/1 flags in fixed order; ZWriteAlpha here overrides the true set by ParseMaterial.
        /// </summary>
        private void ProcessEnhancedParameters(XCommand command)
        {
            currentMaterial.AssumeVerticalNormal = (ToInt(command.Arguments[0]) == 1);
            currentMaterial.ZWriteAlpha = (ToInt(command.Arguments[1]) == 1);
            currentMaterial.NoZWrite = (ToInt(command.Arguments[2]) == 1);
            currentMaterial.VolumeShadow = (ToInt(command.Arguments[3]) == 1);
            currentMaterial.NoShadow = (ToInt(command.Arguments[4]) == 1);
            currentMaterial.PrelitVertices = (ToInt(command.Arguments[5]) == 1);
        }

        private void ProcessDetailTextureScale(XCommand command)
        {
            currentMaterial.DetailScaleX = Converter.ToDouble(command.Arguments[0], 0);
            currentMaterial.DetailScaleY = Converter.ToDouble(command.Arguments[1], 0);
        }

        private void ProcessNormalTextureScale(XCommand command)
        {
            currentMaterial.NormalScaleX = Converter.ToDouble(command.Arguments[0], 0);
            currentMaterial.NormalScaleY = Converter.ToDouble(command.Arguments[1], 0);
        }

        /// <summary>
        /// Overwrites the colors and properties of currentMaterial rather than creating a material.
        /// At least 23 arguments are read: diffuse and ambient both come from 0-3, specular from
        /// 4-6, then scalar and flag values, and source and destination blend names at 21 and 22.
        /// Unknown blend names keep the previous blend.
        /// </summary>
        private void ProcessFS10Material(XCommand command)
        {
            currentMaterial.DiffuseColor = new Color(Converter.ToDouble(command.Arguments[0], 0), Converter.ToDouble(command.Arguments[1], 0), Converter.ToDouble(command.Arguments[2], 0), Converter.ToDouble(command.Arguments[3], 0));
            currentMaterial.AmbientColor = new Color(Converter.ToDouble(command.Arguments[0], 0), Converter.ToDouble(command.Arguments[1], 0), Converter.ToDouble(command.Arguments[2], 0), Converter.ToDouble(command.Arguments[3], 0));
            currentMaterial.SpecularColor= new Color(Converter.ToDouble(command.Arguments[4], 0), Converter.ToDouble(command.Arguments[5], 0), Converter.ToDouble(command.Arguments[6], 0));
            currentMaterial.SpecularPower = Converter.ToDouble(command.Arguments[7], 0);
            currentMaterial.DetailMapScale = Converter.ToDouble(command.Arguments[8], 0);
            currentMaterial.BumpMapScale = Converter.ToDouble(command.Arguments[9], 0);
            currentMaterial.ReflectionScale = Converter.ToDouble(command.Arguments[10], 0);
            currentMaterial.UseGlobalEnvironmentMap = (ToInt(command.Arguments[11]) == 1);
            currentMaterial.BlendEnvironmentByInverseDiffuseAlpha = (ToInt(command.Arguments[12]) == 1);
            currentMaterial.BlendEnvironmentBySpecularAlpha = (ToInt(command.Arguments[13]) == 1);
            currentMaterial.FresnelDiffuse = (ToInt(command.Arguments[14]) == 1);
            currentMaterial.FresnelSpecular = (ToInt(command.Arguments[15]) == 1);
            currentMaterial.FresnelReflection = (ToInt(command.Arguments[16]) == 1);
            currentMaterial.Precipitation = (ToInt(command.Arguments[17]) == 1);
            currentMaterial.ApplyPrecipitationOffset = (ToInt(command.Arguments[18]) == 1);
            currentMaterial.PrecipitationOffset = Converter.ToDouble(command.Arguments[19], 0);
            currentMaterial.SpecularMapPowerScale = Converter.ToDouble(command.Arguments[20], 0);
            try
            {
                currentMaterial.SourceBlend = (Material.EBlend)Enum.Parse(typeof(Material.EBlend), StripString(command.Arguments[21]));
            }
            catch { }
            try
            {
                currentMaterial.DestinationBlend = (Material.EBlend)Enum.Parse(typeof(Material.EBlend), StripString(command.Arguments[22]));
            }
            catch { }
        }

        /// <summary>
        /// PBR materials go into the current mesh's list, or into the global table when no
        /// MeshMaterialList is open. Unknown enum names throw here, since there is no try block.
        /// </summary>
        private void ProcessPbrMaterial(XCommand command)
        {
            currentMaterial = new Material();
            currentMaterial.Name = command.Name;
            if (materialList != null)
            {
                materialList.Add(currentMaterial);
            }
            else
            {
                globalMaterialList[command.Name] = currentMaterial;
            }
            currentMaterial.IsPBRMaterial = true;
            currentMaterial.DiffuseColor = new Color(Converter.ToDouble(command.Arguments[0], 0), Converter.ToDouble(command.Arguments[1], 0), Converter.ToDouble(command.Arguments[2], 0), Converter.ToDouble(command.Arguments[3], 0));
            currentMaterial.Metallic = Converter.ToDouble(command.Arguments[4], 0);
            currentMaterial.Smoothness = Converter.ToDouble(command.Arguments[5], 0);
            currentMaterial.RenderMode = (Material.ERenderMode)Enum.Parse(typeof(Material.ERenderMode), StripString(command.Arguments[6]));
            currentMaterial.MaskedThreshold = Converter.ToDouble(command.Arguments[7], 0);
            currentMaterial.AlphaToCoverage = (ToInt(command.Arguments[8]) == 1);
            currentMaterial.MetallicHasOcclusion = (ToInt(command.Arguments[9]) == 1);
            currentMaterial.SmoothnessSource = (Material.ESmoothnessSource)Enum.Parse(typeof(Material.ESmoothnessSource), StripString(command.Arguments[10]));
            currentMaterial.EmissiveModePbr = (Material.EEmissiveModePbr)Enum.Parse(typeof(Material.EEmissiveModePbr), StripString(command.Arguments[11]));
            currentMaterial.AssumeVerticalNormal = (ToInt(command.Arguments[12]) == 1);
            currentMaterial.PrelitVertices= (ToInt(command.Arguments[13]) == 1);
            currentMaterial.DoubleSided = (ToInt(command.Arguments[14]) == 1);
            // The value is read as an integer first, so "2" gives 2.0, while "1.5" makes ToInt
            // throw a FormatException.
            currentMaterial.ZBias= Convert.ToDouble(ToInt(command.Arguments[15]));
        }

        private void ProcessDetailColor(XCommand command)
        {
            currentMaterial.DetailColor = new Color(Converter.ToDouble(command.Arguments[0], 0), Converter.ToDouble(command.Arguments[1], 0), Converter.ToDouble(command.Arguments[2], 0), Converter.ToDouble(command.Arguments[3], 0));
        }

        /// <summary>
        /// Arguments are offset U, offset V, rotation, V scale, blend mode name, blend weight and
        /// alpha-mask flag. Unlike the alpha and emissive readers, an unknown blend mode name
        /// throws here.
        /// </summary>
        private void ProcessDetailTextureParameters(XCommand command)
        {
            currentMaterial.DetailOffsetU = Converter.ToDouble(command.Arguments[0], 0);
            currentMaterial.DetailOffsetV = Converter.ToDouble(command.Arguments[1], 0);
            currentMaterial.DetailRotation = Converter.ToDouble(command.Arguments[2], 0);
            currentMaterial.DetailScaleV = Converter.ToDouble(command.Arguments[3], 0);
            currentMaterial.DetailBlendMode = (Material.EDetailBlend)Enum.Parse(typeof(Material.EDetailBlend), StripString(command.Arguments[4]));
            currentMaterial.DetailBlendWeight = Converter.ToDouble(command.Arguments[5], 0);
            currentMaterial.UseDetailAlphaAsBlendMask = (ToInt(command.Arguments[6]) == 1);
        }

        /// <summary>
        /// Adds the named animations to the current frame node. If ordering the frame's transforms
        /// and animations returns an extra node, that node is put between the frame and its parent.
        /// The frame stays on the stack, so it is still popped later by AddFrameAnimations.
        /// </summary>
        private void ProcessAnimLinkName(XCommand command)
        {
            if (command.Arguments.Count > 0)
            {
                string name = StripString(command.Arguments[0]);
                if (animDict.ContainsKey(name))
                {
                    foreach (Animation anim in animDict[name])
                    {
                        attachNodeStack.Peek().TransformItems.Add(anim);
                    }
                    SceneGraphNode node = attachNodeStack.Peek().OrderTransformationsAndAnimations();
                    if (node != null)
                    {
                        SceneGraphNode animNode = attachNodeStack.Peek();
                        animNode.Parent.AddChild(node);
                        animNode.Parent.RemoveChild(animNode);
                        node.AddChild(animNode);
                    }
                }
                else
                {
                    RaiseLogEvent("Could not find linked animation for " + name, EventLogLevel.Warning);
                }
            }
        }

        /// <summary>
        /// Pops the frame's node and, when the frame name is a key in animDict, gives it those
        /// animations. This runs after all children, so the frame's matrices are already present.
        /// </summary>
        private void AddFrameAnimations(XCommand command)
        {
            SceneGraphNode node = attachNodeStack.Pop();
            if (command.Name != null && animDict.ContainsKey(command.Name))
            {
                AddAnimationsToNode(command.Name, node);
            }
        }

        /// <summary>
        /// Adds every animation under the name to the node. A translation animation first zeroes
        /// the translation of each static Transformation on the node, so the animated position
        /// replaces it. If ordering returns an intermediate node, the node is moved under it, and
        /// that node takes its place under the old parent.
        /// </summary>
        private void AddAnimationsToNode(string name, SceneGraphNode node)
        {
            foreach (Animation anim in animDict[name])
            {
                // Only the first key decides the animation's type, so the animation must hold at
                // least one key.
                if (anim.Keys[0].Type == AnimationKey.AnimationKeyType.TRANSLATION)
                {
                    foreach (TransformItem transformItem in node.TransformItems)
                    {
                        if (transformItem is Transformation)
                        {
                            (transformItem as Transformation).SetTranslation(0, 0, 0);
                        }
                    }
                }
                node.TransformItems.Add(anim);
            }

            SceneGraphNode interNode = node.OrderTransformationsAndAnimations();
            if (interNode != null)
            {
                node.Parent.AddChild(interNode);
                node.Parent.RemoveChild(node);
                interNode.AddChild(node);
            }
        }

        /// <summary>
        /// Four arguments from index: active flag, limited flag, upper limit and lower limit. Flags
        /// count as set only when exactly 1.
        /// </summary>
        private IKJointConstraint ParseJointConstraint(XCommand command, int index)
        {
            IKJointConstraint constraint = new IKJointConstraint();
            constraint.Active = ToInt(command.Arguments[index]) == 1;
            constraint.Limited = ToInt(command.Arguments[index + 1]) == 1;
            constraint.UpperLimit = Converter.ToDouble(command.Arguments[index + 2], 0);
            constraint.LowerLimit = Converter.ToDouble(command.Arguments[index + 3], 0);
            return constraint;
        }

        /// <summary>
        /// Trims quotes and braces from both ends only: "\"{abc}\"" gives abc, and inner braces
        /// stay.
        /// </summary>
        private string StripString(string param)
        {
            char[] chars = {'"', '{', '}'};
            return param.Trim(chars);
        }

        /// <summary>
        /// Loads the decoded PartData text as XML and reads the name attribute of a Visibility
        /// element directly under the root. Finding it marks the frame's meshes for building.
        /// Malformed XML or a missing attribute logs a warning and returns null.
        /// </summary>
        private string GetVisibilityCondition(string xml)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xml);
                XmlElement root = doc.DocumentElement;
                XmlNode xpoint = root.SelectSingleNode("Visibility");
                if (xpoint != null)
                {
                    partDataReadGeometry = true;
                    return xpoint.Attributes.GetNamedItem("name").Value;
                }

            }
            catch
            {
                RaiseLogEvent("Failed to parse visibility condition XML code, skipping", EventLogLevel.Warning);
            }
            return null;
        }

        /// <summary>
        /// Same as the visibility reader but for a MouseRect element; it also marks the frame's
        /// meshes for building.
        /// </summary>
        private string GetMouseRect(string xml)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xml);
                XmlElement root = doc.DocumentElement;
                XmlNode xpoint = root.SelectSingleNode("MouseRect");
                if (xpoint != null)
                {
                    partDataReadGeometry = true;
                    return xpoint.Attributes.GetNamedItem("name").Value;
                }

            }
            catch
            {
                RaiseLogEvent("Failed to parse mouse rectangle XML code, skipping", EventLogLevel.Warning);
            }
            return null;
        }

        /// <summary>
        /// Attachpoint wins over Platform when both appear. Under an Attachpoint an Effect is
        /// checked first, then a LibraryObject, and otherwise a plain attached object is made. Any
        /// XML or attribute failure logs a warning and returns null, so nothing is attached.
        /// </summary>
        private AttachedObject CreateAttachedObject(string xml)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xml);
                XmlElement root = doc.DocumentElement;
                XmlNode xpoint = root.SelectSingleNode("Attachpoint");
                if (xpoint != null)
                {
                    string name = xpoint.Attributes.GetNamedItem("name").Value;
                    XmlNode xobj = xpoint.SelectSingleNode("AttachedObject");
                    if (xobj != null)
                    {
                        XmlNode xeff = xobj.SelectSingleNode("Effect");
                        if (xeff != null)
                        {
                            AttachedEffect effect = new AttachedEffect();
                            effect.AddTransformForYAxisUp();
                            effect.Name = name;
                            effect.EffectName = xeff.Attributes.GetNamedItem("effectName").Value;
                            effect.EffectParameters = xeff.Attributes.GetNamedItem("effectParams").Value;
                            return effect;
                        }
                        XmlNode xlib = xobj.SelectSingleNode("LibraryObject");
                        if (xlib != null)
                        {
                            AttachedLibraryObject lib = new AttachedLibraryObject();
                            lib.AddTransformForYAxisUp();
                            lib.Name = name;
                            // The library object's GUID comes from its name attribute; text that
                            // is not a GUID throws and is caught below as an attachpoint failure.
                            lib.GUID = new Guid(xlib.Attributes.GetNamedItem("name").Value);
                            lib.Scale = Converter.ToDouble(xlib.Attributes.GetNamedItem("scale").Value, 0);
                            return lib;
                        }
                    }
                    AttachedObject obj = new AttachedObject();
                    obj.AddTransformForYAxisUp();
                    obj.Name = name;
                    return obj;
                }
                XmlNode xplatform = root.SelectSingleNode("Platform");
                if (xplatform != null)
                {
                    // Marks the current frame as a platform: its meshes feed currentPlatform and
                    // are built even though the frame has PartData.
                    isAttachedPlatform = true;
                    partDataReadGeometry = true;
                    string name = xplatform.Attributes.GetNamedItem("name").Value;
                    AttachedPlatform platform = new AttachedPlatform(false);
                    platform.Name = name;
                    try
                    {
                        // An unknown surface type leaves the platform's default type.
                        platform.PlatformType = (AttachedPlatform.PlatformTypeEnum)Enum.Parse(typeof(AttachedPlatform.PlatformTypeEnum), xplatform.Attributes.GetNamedItem("surfaceType").Value);
                    }
                    catch
                    { }
                    currentPlatform = platform;
                    return platform;
                }

            }
            catch
            {
                RaiseLogEvent("Failed to parse attachpoint XML code, skipping attachpoint", EventLogLevel.Warning);
            }
            return null;
        }

        /// <summary>
        /// Lists each material index used by the mesh once. Without a material list, the single
        /// value -1 makes BuildPart produce one part with a default material.
        /// </summary>
        private IEnumerable<int> GetUsedMaterials()
        {
            if (meshMaterialArray != null)
            {
                return meshMaterialArray.Distinct();
            }
            return new List<int> { -1 };
        }

        /// <summary>
        /// Index -1, or an empty list, gives a new default material. An index past the end uses the
        /// last material with a warning: index 5 with three materials picks the third.
        /// </summary>
        private Material GetMeshMaterial(int materialIndex)
        {
            if (materialIndex == -1 || materialList.Count == 0)
            {
                return new Material();
            }
            if (materialIndex >= materialList.Count)
            {
                RaiseLogEvent("Invalid material index specified, using last defined material instead", EventLogLevel.Warning);
                return materialList[materialList.Count - 1];
            }
            return materialList[materialIndex];
        }

        /// <summary>
        /// Equals 3*(n-2) summed over all polygons, and sizes every expanded vertex array.
        /// </summary>
        private int NumberOfMeshIndices => meshTriangulatedIndexList.Count;

        /// <summary>
        /// Collects the slots of the expanded vertex arrays that belong to faces using this
        /// material. Each n-sided face owns 3*(n-2) consecutive slots, and they are written in
        /// reverse order. Without a material array, every face counts as material -1.
        /// </summary>
        private uint[] GetIndicesMaterial(int materialIndex)
        {
            int index = 0;
            int totalIndex = 0;
            uint[] materialIndexList = new uint[NumberOfMeshIndices];
            for (int i = 0; i < (meshMaterialArray != null ? meshMaterialArray.Length : meshIndexList.Count); i++)
            {
                int numPolygonVertices = meshIndexList[i].Length;
                int numVertexIndices = 3 * (numPolygonVertices - 2);
                if ((meshMaterialArray != null ? meshMaterialArray[i] : -1) == materialIndex)
                {
                    for (int index2 = 0; index2 < numVertexIndices; index2++)
                    {
                        // Face 0 is a triangle with material 0 and face 1 a quad with material 1.
                        // For material 1, face 0 only moves totalIndex to 3, then face 1 writes 8,
                        // 7, 6, 5, 4, 3.
                        materialIndexList[index + index2] = Convert.ToUInt32(totalIndex + numVertexIndices - 1 - index2);
                    }
                    index += numVertexIndices;
                    totalIndex += numVertexIndices;
                }
                else
                {
                    totalIndex += numVertexIndices;
                }
            }
            // The array was sized for all slots; it is cut down to those actually written.
            Array.Resize(ref materialIndexList, index);
            return materialIndexList;
        }

        /// <summary>
        /// Expands UVs to one pair per triangulated index. The first channel is always returned,
        /// filled with zeros when the mesh had no coordinates. The second channel returns null when
        /// absent.
        /// </summary>
        private float[] ConstructTexCoords(float[] texCoordArray, bool isSecond)
        {
            float[] result = new float[2 * NumberOfMeshIndices];
            if (texCoordArray != null)
            {
                int newIndex = 0;
                foreach (uint i in meshTriangulatedIndexList)
                {
                    result[2 * newIndex + 0] = texCoordArray[2 * i + 0];
                    result[2 * newIndex + 1] = texCoordArray[2 * i + 1];
                    newIndex++;
                }
            }
            else
            {
                if (isSecond)
                {
                    return null;
                }
            }
            return result;
        }

        /// <summary>
        /// Copies one position per triangulated index, so shared vertices repeat: [0,1,2,0,2,3]
        /// gives six positions.
        /// </summary>
        private float[] ConstructPositions()
        {
            float[] result = new float[3 * NumberOfMeshIndices];
            int newIndex = 0;
            foreach(uint i in meshTriangulatedIndexList)
            {
                result[3 * newIndex + 0] = meshPositionArray[3 * i + 0];
                result[3 * newIndex + 1] = meshPositionArray[3 * i + 1];
                result[3 * newIndex + 2] = meshPositionArray[3 * i + 2];
                newIndex++;
            }
            return result;
        }

        /// <summary>
        /// Walks normal faces alongside mesh faces. For each slot it finds where the slot's vertex
        /// sits in the mesh face, then uses the normal index at that spot. If a normal face's
        /// vertex count differs from its mesh face, later slots shift.
        /// </summary>
        private float[] ConstructNormals()
        {
            float[] result = new float[3 * NumberOfMeshIndices];
            int newIndex = 0;
            int totalIndex = 0;
            for (int faceIndex = 0; faceIndex < (meshNormalIndexList != null ? meshNormalIndexList.Count : 0); faceIndex++)
            {
                var indexList = meshIndexList[faceIndex].ToList();
                uint[] normalIndexList = meshNormalIndexList[faceIndex];
                int numVertexIndices = 3 * (normalIndexList.Length - 2);

                for (int polygonFaceIndex = 0; polygonFaceIndex < numVertexIndices; polygonFaceIndex++)
                {
                    var vertexIndex = meshTriangulatedIndexList[totalIndex + polygonFaceIndex];
                    // With mesh face [4,5,6,7] and normal indices [10,11,12,13], a slot holding
                    // vertex 6 finds position 2 and takes normal 12. A padding zero not in the
                    // face gets a zero normal.
                    var normalFaceIndex = indexList.IndexOf(vertexIndex);
                    if (normalFaceIndex != -1)
                    {
                        result[3 * newIndex + 0] = meshNormalArray[3 * normalIndexList[normalFaceIndex] + 0];
                        result[3 * newIndex + 1] = meshNormalArray[3 * normalIndexList[normalFaceIndex] + 1];
                        result[3 * newIndex + 2] = meshNormalArray[3 * normalIndexList[normalFaceIndex] + 2];
                    }
                    else
                    {
                        result[3 * newIndex + 0] = 0;
                        result[3 * newIndex + 1] = 0;
                        result[3 * newIndex + 2] = 0;
                    }
                    newIndex++;
                }
                totalIndex += numVertexIndices;
            }
            return result;
        }

        /// <summary>
        /// Expands four weights per triangulated index, or returns null when the mesh had no skin
        /// weights.
        /// </summary>
        private float[] ConstructWeights()
        {
            if (meshWeightArray != null)
            {
                float[] result = new float[4 * NumberOfMeshIndices];
                int newIndex = 0;
                foreach (uint i in meshTriangulatedIndexList)
                {
                    result[4 * newIndex + 0] = meshWeightArray[4 * i + 0];
                    result[4 * newIndex + 1] = meshWeightArray[4 * i + 1];
                    result[4 * newIndex + 2] = meshWeightArray[4 * i + 2];
                    result[4 * newIndex + 3] = meshWeightArray[4 * i + 3];
                    newIndex++;
                }
                return result;
            }
            return null;
        }

        /// <summary>
        /// Expands four bone indices per triangulated index in step with ConstructWeights, or
        /// returns null without skin data.
        /// </summary>
        private int[] ConstructBoneIndices()
        {
            if (meshBoneIndexArray != null)
            {
                int[] result = new int[4 * NumberOfMeshIndices];
                int newIndex = 0;
                foreach (uint i in meshTriangulatedIndexList)
                {
                    result[4 * newIndex + 0] = meshBoneIndexArray[4 * i + 0];
                    result[4 * newIndex + 1] = meshBoneIndexArray[4 * i + 1];
                    result[4 * newIndex + 2] = meshBoneIndexArray[4 * i + 2];
                    result[4 * newIndex + 3] = meshBoneIndexArray[4 * i + 3];
                    newIndex++;
                }
                return result;
            }
            return null;
        }

        /// <summary>
        /// For platforms a detached part is returned, used only to collect triangles. Otherwise the
        /// model gives the part for this node, material and LOD.
        /// </summary>
        private ModelPart GetMeshPart(SceneGraphNode attach, Material mat)
        {
            if (isAttachedPlatform)
            {
                return new ModelPart();
            }
            return obj.GetPart(attach, mat, attach.LOD, false);
        }

        /// <summary>
        /// Builds the expanded vertex arrays once, then adds one geometry batch per used material.
        /// Every batch gets the full arrays together with its own slot list. For platforms the
        /// resulting triangles go to the current platform instead of the model.
        /// </summary>
        private void BuildPart()
        {
            var attach = attachNodeStack.Peek();


            float[] positions = ConstructPositions();
            float[] normals = ConstructNormals();
            float[] texCoord1 = ConstructTexCoords(meshTexCoordArray, false);
            float[] texCoord2 = ConstructTexCoords(meshTexCoord2Array, true);
            float[] weights = ConstructWeights();
            int[] boneIndices = ConstructBoneIndices();


            foreach (int materialIndex in GetUsedMaterials())
            {
                var mat = GetMeshMaterial(materialIndex);
                var mesh = GetMeshPart(attach, mat);
                uint[] materialPolygons = GetIndicesMaterial(materialIndex);

                // The material slot list selects which entries of the shared arrays become
                // triangles; the last argument is passed as null.
                mesh.AppendGeometry(materialPolygons, positions, normals, texCoord1, weights, boneIndices, texCoord2, null);
                mesh.OptimizeVertices();

                if (isAttachedPlatform)
                {
                    currentPlatform.TriangleList.AddRange(mesh.GetTriangles());
                }
            }
        }
        #endregion
        #region Interface methods
        /// <summary>
        /// Extensions are given without the dot.
        /// </summary>
        public string[] GetExtension()
        {
            return new string[] {"x"};
        }

        public string[] GetDescription()
        {
            return new string[] {"DirectX X file"};
        }

        /// <summary>
        /// Accepts only files whose extension is .x, in any case, and whose first line contains
        /// both "xof" and "txt". Other .x files log a warning that only text encoding is supported.
        /// </summary>
        public bool CanRead(string filename)
        {
            if (Path.GetExtension(filename.ToLower()) == ".x")
            {
                using (System.IO.StreamReader file = new System.IO.StreamReader(filename))
                {
                    string line = file.ReadLine();
                    file.Close();
                    if (line.Contains("xof") && line.Contains("txt"))
                    {
                        return true;
                    }
                    else
                    {
                        this.RaiseLogEvent("Only X files using text encoding are supported", EventLogLevel.Warning);
                        return false;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Drops the reader's references to the model and mesh data after a read. Read rebuilds
        /// them on its next call; animDict and boneList are kept until then.
        /// </summary>
        public void CleanUp()
        {
            ResetMeshData();
            attachNodeStack = null;
            obj = null;
            materialList = null;
            globalMaterialList = null;
            currentMaterial = null;
        }
        #endregion
    }
}
