/*
 * Exports an ObjectModel through Assimp as COLLADA, Wavefront OBJ or FBX. WriteFormat picks the
 * format and calls BuildScene, which clones the model and then fills the shared _scene in a fixed
 * order: materials, meshes, animations if allowed, and finally the node hierarchy. Meshes and
 * materials are referenced by their position in the model's lists, so scene lists must be appended
 * in that same order. Meshes, bones and animation channels are tied to nodes by the names
 * GetNodeName builds. The fields _scene, _objectModel and _animations carry state between these
 * steps and are rebuilt on each export.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;
using Assimp;
using EvviRex.Geometry;
using EvviRex.Coordinates;
using EvviRex.Interfaces.Events;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.LicenseHelper;
using Animation = EvviRex.Geometry.Animation;
using Bone = EvviRex.Object.DataModel.Bone;
using Material = EvviRex.Object.DataModel.Material;
using Quaternion = EvviRex.Geometry.Quaternion;
using TextureType = Assimp.TextureType;

namespace EvviRex.Object.Writer
{
    /// <summary>
    ///     This class wraps the Assimp library to make it easy to export object models to any of the file formats that Assimp
    ///     supports. This includes COLLADA, FBX, and OBJ, among many other formats.
    /// </summary>
    public class AssimpWriter : ObjectWriter
    {
        /// <summary>
        /// Built by BuildScene and handed to Assimp by WriteFormat; replaced on every export.
        /// </summary>
        private Scene _scene;
        /// <summary>
        /// Clone of the caller's model; every build step reads this copy, so the caller's model is
        /// left untouched.
        /// </summary>
        private ObjectModel _objectModel;
        /// <summary>
        /// Maps each first-seen source animation to its Assimp animation; recreated by
        /// BuildAnimations and matched by name and length in FindAnimation.
        /// </summary>
        private Dictionary<Animation, Assimp.Animation> _animations;

        #region Constructor

        /// <summary>
        /// The first three arrays are parallel: entry i of each describes the same format. The last
        /// array holds three elements with the enum's default value.
        /// </summary>
        public AssimpWriter() : base(
            new[] { "dae", "obj", "fbx" },
            new[] { "COLLADA", "Wavefront OBJ", "Autodesk FBX" },
            new[] { ShortFormat.DAE, ShortFormat.OBJ, ShortFormat.FBX },
            new MultipleRepresentationSupport[3])
        {
        }

        #endregion

        #region Protected Methods

        /// <inheritdoc />
        protected override List<string> GetAllFiles(string filename, ShortFormat format, int lodCount = 1)
        {
            // An OBJ export also produces a material library next to it, e.g. "out/model.obj" adds
            // "out/model.mtl".
            List<string> filenames = [filename];
            if (format is ShortFormat.OBJ)
            {
                //get materials
                filenames.Add(Path.ChangeExtension(filename, "mtl"));
            }

            return filenames;
        }

        /// <inheritdoc />
        protected override void WriteFormat(string filename, ObjectModel objectModel, ShortFormat format)
        {
            // Evaluated for every format, but only the FBX branch passes the result on; DAE and
            // OBJ are built without animations.
            bool includeAnimations = CheckExportAnimations(objectModel);

            var context = new AssimpContext();
            // A format value other than these three writes nothing.
            switch (format)
            {
                case ShortFormat.DAE:
                    // COLLADA gets a Y-up root transform; OBJ and FBX use the default Z-up, which
                    // adds no extra node.
                    BuildScene(objectModel, false, UpAxis.RightHandedYUp);
                    context.ExportFile(_scene, filename, "collada");
                    break;
                case ShortFormat.OBJ:
                    BuildScene(objectModel, false);
                    context.ExportFile(_scene, filename, "obj");
                    break;
                case ShortFormat.FBX:
                    BuildScene(objectModel, includeAnimations);
                    context.ExportFile(_scene, filename, "fbx");
                    break;
            }
        }

        #endregion

        #region Private Methods

        private bool CheckExportAnimations(ObjectModel objectModel)
        {
            // Animations are allowed unless the model disallows them; even then, a license with
            // the ExportAnimations feature allows them.
            bool includeAnimations = !objectModel.DisallowAnimationExport ||
                                     LicenseValidator.Instance.ContainsProductFeature(ProductFeatures.ExportAnimations);
            // The warning appears only when there is something to drop, i.e. the model is animated
            // and export is blocked.
            if (objectModel.HasAnimation() && includeAnimations == false)
            {
                RaiseLogEvent(
                    "Exporting of animations is disabled because the model was imported from a MDL or BGL file.",
                    EventLogLevel.Warning);
            }

            return includeAnimations;
        }

        /// <summary>
        /// With the default Z-up, the cloned hierarchy is used as is.
        /// </summary>
        private void BuildScene(ObjectModel objectModel, bool includeAnimations, UpAxis up = UpAxis.RightHandedZUp)
        {
            // Create a cloned object model for export, so we can manipulate it when needed
            _objectModel = objectModel.Clone();

            // Check if we need to transform the scene
            if (up != UpAxis.RightHandedZUp)
            {
                // The new root becomes the parent of the old root, so its axis transform applies
                // to the whole model.
                SceneGraphNode rootNode = new SceneGraphNode();

                // Add a transform to the scene.
                rootNode.AddTransform(up);
                rootNode.AddChild(_objectModel.RootNode);
                _objectModel.RootNode = rootNode;
            }


            // The Assimp root is a plain holder node; ProcessNode attaches the model's root
            // beneath it.
            _scene = new Scene
            {
                RootNode = new Node()
            };

            // Materials and meshes are appended in list order, so the IndexOf values used for
            // MaterialIndex and MeshIndices match positions in _scene.Materials and _scene.Meshes.
            BuildMaterials();
            BuildMeshes();

            if (includeAnimations)
            {
                // AddAnimationsToScene reads _animations, so it must run after BuildAnimations has
                // filled it.
                BuildAnimations();
                AddAnimationsToScene();
            }

            ProcessNode(_objectModel.RootNode, _scene.RootNode);
        }

        /// <summary>
        /// Copies Data[row, column] into the matching Mrc element without transposing, converting
        /// each value to float.
        /// </summary>
        private static Matrix4x4 ConvertMatrix(Matrix mat)
        {
            return new Matrix4x4
            {
                M11 = Convert.ToSingle(mat.Data[0, 0]),
                M12 = Convert.ToSingle(mat.Data[0, 1]),
                M13 = Convert.ToSingle(mat.Data[0, 2]),
                M14 = Convert.ToSingle(mat.Data[0, 3]),
                M21 = Convert.ToSingle(mat.Data[1, 0]),
                M22 = Convert.ToSingle(mat.Data[1, 1]),
                M23 = Convert.ToSingle(mat.Data[1, 2]),
                M24 = Convert.ToSingle(mat.Data[1, 3]),
                M31 = Convert.ToSingle(mat.Data[2, 0]),
                M32 = Convert.ToSingle(mat.Data[2, 1]),
                M33 = Convert.ToSingle(mat.Data[2, 2]),
                M34 = Convert.ToSingle(mat.Data[2, 3]),
                M41 = Convert.ToSingle(mat.Data[3, 0]),
                M42 = Convert.ToSingle(mat.Data[3, 1]),
                M43 = Convert.ToSingle(mat.Data[3, 2]),
                M44 = Convert.ToSingle(mat.Data[3, 3])
            };
        }

        /// <summary>
        /// Depth-first walk; a node rejected by NeedToExport is not added, and its children are not
        /// visited either.
        /// </summary>
        private void ProcessNode(SceneGraphNode node, Node assimpParent)
        {            
            if (!NeedToExport(node.Lod))
            {
                return;
            }
            var assimpNode = new Node
            {
                Name = GetNodeName(node)
            };

            // Only transform items of type Transformation are used; other kinds are ignored.
            var transformations = node.TransformItems.OfType<Transformation>().ToList();

            // We can only handle max one transformation.
            foreach (Transformation transformation in transformations)
            {
                assimpNode.Transform = ConvertMatrix(transformation.Matrix);
            }

            // The node is attached before recursion so that children are added beneath it.
            assimpParent.Children.Add(assimpNode);

            if (node is ModelPart part)
            {
                // The mesh index is the part's position in ModelPartList, which equals its
                // position in _scene.Meshes because BuildMeshes adds one mesh per part in that
                // order.
                assimpNode.MeshIndices.Add(_objectModel.ModelPartList.IndexOf(part));
            }

            foreach (SceneGraphNode child in node.Children)
            {
                ProcessNode(child, assimpNode);
            }
        }

        private string GetNodeName(SceneGraphNode node)
        {
            // Example: the node at NodeList index 4 with Lod 2, in a model with three LODs,
            // becomes "node4_lod_2"; with a single LOD or Lod -1 it is just "node4". BuildMeshes
            // builds mesh names the same way, and bones and animation channels reuse these names.
            string name = "node" + _objectModel.NodeList.IndexOf(node);
            if (_objectModel.GetLods().Count > 1 && node.Lod != -1)
            {
                name += "_lod_" + node.Lod;
            }

            return name;
        }
        
        /// <summary>
        /// Matches by Name and Length rather than by reference, so equal animations on different
        /// nodes share one Assimp animation and its channels accumulate. A new one is created with
        /// 18 ticks per second and a duration equal to Length.
        /// </summary>
        private Assimp.Animation FindAnimation(Animation animation)
        {
            foreach (Animation key in _animations.Keys)
            {
                if (key.Name == animation.Name && key.Length == animation.Length)
                {
                    return _animations[key];
                }
            }

            var assimpAnim = new Assimp.Animation
            {
                Name = animation.Name,
                DurationInTicks = animation.Length,
                TicksPerSecond = 18.0
            };
            // Stored under the first instance seen; later matches return this entry.
            _animations.Add(animation, assimpAnim);
            return assimpAnim;
        }

        private void BuildAnimations()
        {
            _animations = new Dictionary<Animation, Assimp.Animation>();
            // Only animated nodes produce channels. Each animation on a node adds one channel
            // named after that node.
            foreach (SceneGraphNode node in _objectModel.NodeList.Where(node => node.HasAnimation()))
            {
                string nodeName = GetNodeName(node);
                foreach (Animation animation in node.GetAnimations())
                {
                    Assimp.Animation assimpAnimation = FindAnimation(animation);

                    var animChannel = new NodeAnimationChannel
                    {
                        NodeName = nodeName,
                        PreState = AnimationBehaviour.Default,
                        PostState = AnimationBehaviour.Default
                    };

                    // The node's static transform is decomposed so that the keys, which are
                    // relative, can be combined with it.
                    Transformation transformation = node.GetTransformation();
                    Vector3D translation = transformation.GetTranslation();
                    Quaternion rotation = transformation.GetRotationAsQuaternion();
                    Vector3D scale = transformation.GetScales();

                    AddAnimationKeys(animChannel, animation, ConvertVector(translation), rotation, ConvertVector(scale));

                    assimpAnimation.NodeAnimationChannels.Add(animChannel);
                }
            }
        }

        private void AddAnimationsToScene()
        {
            _scene.Animations.AddRange(_animations.Values);
        }

        private static Vector3 ConvertVector(Vector3D vector)
        {
            return new Vector3
            {
                X = Convert.ToSingle(vector.X),
                Y = Convert.ToSingle(vector.Y),
                Z = Convert.ToSingle(vector.Z)
            };
        }

        /// <summary>
        /// The animated component gets the animation's keys. The other two each get one key at time
        /// 0: identity rotation (x, y, z, w = 0, 0, 0, 1), unit scale, or the node's static
        /// translation. Animation types not listed here get no keys.
        /// </summary>
        private static void AddAnimationKeys(NodeAnimationChannel animChannel, Animation animation, Vector3 translation, Quaternion rotation, Vector3 scale)
        {
            switch (animation.Type)
            {
                case AnimationType.Position:
                    animChannel.PositionKeys.AddRange(GetPositionKeys(animation, translation));
                    animChannel.RotationKeys.Add(new QuaternionKey(0, new System.Numerics.Quaternion(0, 0, 0, 1)));
                    animChannel.ScalingKeys.Add(new VectorKey(0, new Vector3(1)));
                    break;
                case AnimationType.Rotation:
                    animChannel.PositionKeys.Add(new VectorKey(0, new Vector3(translation.X, translation.Y, translation.Z)));
                    animChannel.RotationKeys.AddRange(GetRotationKeys(animation, rotation));
                    animChannel.ScalingKeys.Add(new VectorKey(0, new Vector3(1)));
                    break;
                case AnimationType.Scale:
                    // This fallback uses the node's translation as it is.
                    animChannel.PositionKeys.Add(new VectorKey(0, new Vector3(translation.X, translation.Y, translation.Z)));
                    animChannel.RotationKeys.Add(new QuaternionKey(0, new System.Numerics.Quaternion(0, 0, 0, 1)));
                    animChannel.ScalingKeys.AddRange(GetScaleKeys(animation, scale));
                    break;
            }
        }

        private static List<VectorKey> GetPositionKeys(Animation animation, Vector3 translation)
        {
            var result = new List<VectorKey>();

            // Obtain all the translation keys, and add to the result list.
            foreach (AnimationKeyTranslation key in animation.Keys.OfType<AnimationKeyTranslation>())
            {
                // Key offsets are added to the base translation, e.g. base (1, 0, 0) plus key (0,
                // 2, 0) gives (1, 2, 0). Key time is used directly as the tick.
                result.Add(new VectorKey(key.Time, new Vector3(Convert.ToSingle(key.X) + translation.X, Convert.ToSingle(key.Y) + translation.Y, Convert.ToSingle(key.Z) + translation.Z)));
            }

            return result;
        }

        private static List<QuaternionKey> GetRotationKeys(Animation animation, Quaternion rotation)
        {
            var result = new List<QuaternionKey>();

            // Obtain all the rotation keys, and add to the result list.
            foreach (AnimationKeyRotation key in animation.Keys.OfType<AnimationKeyRotation>())
            {
                Quaternion keyQuaternion = key.Quaternion;

                // The node's rotation is the left operand, and quaternion products depend on
                // order. Normalizing keeps the result a unit quaternion.
                Quaternion totalQuaternion = Quaternion.Multiply(rotation, keyQuaternion).Normalize();

                // Components are passed to System.Numerics.Quaternion in x, y, z, w order.
                result.Add(new QuaternionKey(key.Time, new System.Numerics.Quaternion(Convert.ToSingle(totalQuaternion.X), Convert.ToSingle
                    (totalQuaternion.Y), Convert.ToSingle(totalQuaternion.Z), Convert.ToSingle(totalQuaternion.W))));
            }

            return result;
        }
        
        private static List<VectorKey> GetScaleKeys(Animation animation, Vector3 scale)
        {
            var result = new List<VectorKey>();

            foreach (AnimationKeyScale key in animation.Keys.OfType<AnimationKeyScale>())
            {
                // Multiplied component by component, e.g. base (2, 2, 2) times key (1, 0.5, 1)
                // gives (2, 1, 2).
                result.Add(new VectorKey(key.Time, new Vector3(scale.X * Convert.ToSingle(key.X), scale.Y * Convert.ToSingle(key.Y), scale.Z * Convert.ToSingle(key.Z))));
            }

            return result;
        }

        private void BuildMaterials()
        {
            foreach (Material material in _objectModel.MaterialList)
            {
                var newMaterial = new Assimp.Material();
                // A null or empty name leaves Assimp's default material name in place.
                if (string.IsNullOrEmpty(material.Name) == false)
                {
                    newMaterial.Name = material.Name;
                }

                // Color channels r, g, b, a map to X, Y, Z, W.
                newMaterial.ColorDiffuse = ConvertColor(material.DiffuseColor);
                newMaterial.ColorAmbient = ConvertColor(material.AmbientColor);
                newMaterial.ColorSpecular = ConvertColor(material.SpecularColor);
                newMaterial.ColorEmissive = ConvertColor(material.EmissiveColor);

                // Once a material has textures, the diffuse slot is always set; the other slots
                // are set only when their paths are non-empty.
                if (material.HasTextures())
                {
                    newMaterial.TextureDiffuse = ConvertTexture(material.DiffuseTexture, TextureType.Diffuse);
                    if (material.SpecularTexture.Length > 0)
                    {
                        newMaterial.TextureSpecular = ConvertTexture(material.SpecularTexture, TextureType.Specular);
                    }
                    if (material.BumpTexture.Length > 0)
                    {
                        newMaterial.TextureNormal = ConvertTexture(material.BumpTexture, TextureType.Normals);
                    }
                    if (material.EmissiveTexture.Length > 0)
                    {
                        newMaterial.TextureEmissive = ConvertTexture(material.EmissiveTexture, TextureType.Emissive);
                    }
                }

                // This is set for every material, whether or not it has textures.
                newMaterial.IsTwoSided = material.DoubleSided;

                _scene.Materials.Add(newMaterial);
            }
        }

        private static Vector4 ConvertColor(Color color)
        {
            return new Vector4
            {
                X = Convert.ToSingle(color.r),
                Y = Convert.ToSingle(color.g),
                Z = Convert.ToSingle(color.b),
                W = Convert.ToSingle(color.a)
            };
        }

        /// <summary>
        /// Every slot uses UV channel 0, which is the only texture coordinate channel FillMeshData
        /// fills.
        /// </summary>
        private static TextureSlot ConvertTexture(string texture, TextureType type)
        {
            return new TextureSlot
            {
                FilePath = texture,
                TextureType = type,
                UVIndex = 0,
                Mapping = TextureMapping.FromUV,
            };
        }

        private bool NeedToExport(int lod)
        {
            // With ExportHighestLOD off, every node is exported. With it on, only LOD-independent
            // nodes (-1) and nodes whose LOD equals GetHighestLod() are exported.
            return !ObjectWriterSettings.Default.ExportHighestLOD || lod == -1 || lod == _objectModel.GetHighestLod();
        }
        
        /// <summary>
        /// Every part becomes a mesh, including parts under nodes that ProcessNode skips. This
        /// keeps mesh positions equal to ModelPartList indices.
        /// </summary>
        private void BuildMeshes()
        {
            foreach (ModelPart part in _objectModel.ModelPartList)
            {
                // Triangle primitives match the three indices per face passed to SetIndices.
                var mesh = new Mesh(PrimitiveType.Triangle)
                {
                    MaterialIndex = _objectModel.MaterialList.IndexOf(part.Material),
                    Name = "node" + _objectModel.NodeList.IndexOf(part)
                };

                // The suffix follows GetNodeName so that a mesh carries the same name as its node.
                if (_objectModel.GetLods().Count > 1 && part.Lod != -1)
                {
                    mesh.Name += "_lod_" + part.Lod;
                }
                
                FillMeshData(part, mesh);
                AddMeshBones(part, mesh);

                _scene.Meshes.Add(mesh);
            }
        }

        /// <summary>
        /// Parts without bone weights get no bones. Otherwise there is one Assimp bone per pose
        /// index the part reports.
        /// </summary>
        private void AddMeshBones(ModelPart part, Mesh mesh)
        {
            if (part.HasBoneWeight == false)
            {
                return;
            }
            
            List<int> boneIndices = part.GetBonePoseIndices();
            foreach (int boneIndex in boneIndices)
            {
                Bone modelBone = _objectModel.GetBone(boneIndex);
                // The bone is named after its node, so it links to the node ProcessNode creates;
                // its offset matrix is the part's pose transform for that bone.
                var bone = new Assimp.Bone
                {
                    Name = GetNodeName(modelBone),
                    OffsetMatrix = ConvertMatrix(part.GetBonePoseTransformation(boneIndex).Matrix)
                };
                
                AddBoneWeights(bone, boneIndex, part);
                
                mesh.Bones.Add(bone);
            }
        }

        private static void AddBoneWeights(Assimp.Bone bone, int boneIndex, ModelPart part)
        {
            // Scans every vertex and every influence for each bone, so the cost grows with
            // vertices times bones. Zero weights are dropped.
            for (int vertexIndex = 0; vertexIndex < part.NumberOfVertices; vertexIndex++)
            {
                part.GetBoneIndicesWeights(vertexIndex, out int[] boneIndices, out float[] boneWeights);
                
                for (int i = 0; i < boneIndices.Length; i++)
                {
                    if (boneIndices[i] == boneIndex && boneWeights[i] > 0.0)
                    {
                        bone.VertexWeights.Add(new VertexWeight(vertexIndex, boneWeights[i]));
                    }
                }
            }
        }
        
        /// <summary>
        /// The source arrays are flat, holding 3 floats per position or normal, 2 per UV and 4 per
        /// color. The vertex count comes from positions, e.g. 12 position floats give 4 vertices,
        /// reading normals 0–11, UVs 0–7 and colors 0–15.
        /// </summary>
        private static void FillMeshData(ModelPart part, Mesh mesh)
        {
            // Holds the vertices, normals and texture coords.
            var vertices = new List<Vector3>();
            var normals = new List<Vector3>();
            var texcoords = new List<Vector3>();
            var vertexColors = new List<Vector4>();

            // Add all the vertices, normals, texture coords and indices from the part to the temporary lists
            float[] posArray = part.PositionArray;
            float[] normalArray = part.NormalArray;
            float[] texcoordsArray = part.TextureCoordinateArray;
            float[] vertexColorsArray = part.ColorArray;

            for (int i = 0; i < posArray.Length / 3; i++)
            {
                var vertex = new Vector3(posArray[(i * 3)], posArray[(i * 3) + 1], posArray[(i * 3) + 2]);
                var normal = new Vector3(normalArray[(i * 3)], normalArray[(i * 3) + 1], normalArray[(i * 3) + 2]);
                // The UV is padded to a Vector3 with Z = 0; UVComponentCount below marks only two
                // components as used.
                var texcoord = new Vector3(texcoordsArray[(i * 2)], texcoordsArray[(i * 2) + 1], 0);

                vertices.Add(vertex);
                normals.Add(normal);
                texcoords.Add(texcoord);

                // A null ColorArray leaves the mesh without a vertex color channel.
                if (vertexColorsArray != null)
                {
                    var vertexColor = new Vector4(vertexColorsArray[(i * 4)], vertexColorsArray[(i * 4) + 1], vertexColorsArray[(i * 4) + 2], vertexColorsArray[(i * 4) + 3]);
                    vertexColors.Add(vertexColor);
                }
            }

            // Add all the vertices and normals to the assimp mesh.
            mesh.Vertices.AddRange(vertices);
            mesh.Normals.AddRange(normals);

            // Add all the indices and tex coords to the assimp mesh.
            mesh.TextureCoordinateChannels[0].AddRange(texcoords);
            mesh.UVComponentCount[0] = 2;

            if (vertexColors.Count > 0)
            {
                mesh.VertexColorChannels[0].AddRange(vertexColors);
            }

            uint[] indexData = part.IndexArray;
            int numIndices = indexData.Length;
            var integerIndexArray = new int[numIndices];
            for (int i = 0; i < numIndices; i++)
            {
                // Convert.ToInt32 throws OverflowException for any index above int.MaxValue.
                integerIndexArray[i] = Convert.ToInt32(indexData[i]);
            }

            // Groups indices three per face, e.g. 6 indices give 2 triangles.
            mesh.SetIndices(integerIndexArray, 3);
        }

        #endregion
    }
}
