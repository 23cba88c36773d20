// Stand-in for AssimpNet: AssimpContext imports a file with aiImportFile and copies the aiScene into
// the managed Scene, and exports a managed Scene by building an aiScene in unmanaged memory for
// aiExportScene.
using System.Numerics;
using System.Runtime.InteropServices;
using System.Text;
using static Assimp.Native;

namespace Assimp
{
    /// <summary>
    /// This stub covers only part of AssimpNet's AssimpContext: the scene's embedded textures,
    /// lights and cameras are neither read on import nor written on export, whereas AssimpNet's
    /// Scene carries all three.
    /// </summary>
    public class AssimpContext
    {
        /// <summary>Throws when assimp cannot read the file, with assimp's error text.</summary>
        public Scene ImportFile(string file, PostProcessSteps postProcessFlags = PostProcessSteps.None)
        {
            IntPtr scene = aiImportFile(file, (uint)postProcessFlags);
            // A failed import throws InvalidDataException in this stub, whereas AssimpNet throws
            // AssimpException carrying assimp's error text.
            if (scene == IntPtr.Zero)
                throw new InvalidDataException("Error importing file: " + ErrorString());
            try
            {
                return ReadScene(scene);
            }
            finally
            {
                aiReleaseImport(scene);
            }
        }

        /// <summary>exportFormatId is an assimp exporter id such as "collada", "obj" or "fbx"; false when assimp fails.</summary>
        public bool ExportFile(Scene scene, string fileName, string exportFormatId)
        {
            var builder = new SceneBuilder();
            try
            {
                return aiExportScene(builder.Build(scene), exportFormatId, fileName, 0) == 0;
            }
            finally
            {
                builder.Free();
            }
        }

        #region Reading an aiScene

        private static Scene ReadScene(IntPtr p)
        {
            var scene = new Scene();
            foreach (IntPtr m in ReadPointers(p, SceneNumMaterials, SceneMaterials))
                scene.Materials.Add(ReadMaterial(m));
            foreach (IntPtr m in ReadPointers(p, SceneNumMeshes, SceneMeshes))
                scene.Meshes.Add(ReadMesh(m));
            foreach (IntPtr a in ReadPointers(p, SceneNumAnimations, SceneAnimations))
                scene.Animations.Add(ReadAnimation(a));
            IntPtr root = Marshal.ReadIntPtr(p + SceneRootNode);
            scene.RootNode = root == IntPtr.Zero ? null : ReadNode(root);
            return scene;
        }

        private static IEnumerable<IntPtr> ReadPointers(IntPtr p, int countOffset, int arrayOffset)
        {
            int count = Marshal.ReadInt32(p + countOffset);
            IntPtr array = Marshal.ReadIntPtr(p + arrayOffset);
            for (int i = 0; i < count; i++)
                yield return Marshal.ReadIntPtr(array + i * IntPtr.Size);
        }

        private static Matrix4x4 ReadMatrix(IntPtr p)
        {
            float[] m = ReadFloats(p, 16);
            return new Matrix4x4(m[0], m[1], m[2], m[3], m[4], m[5], m[6], m[7],
                                 m[8], m[9], m[10], m[11], m[12], m[13], m[14], m[15]);
        }

        private static Node ReadNode(IntPtr p)
        {
            var node = new Node { Name = ReadString(p), Transform = ReadMatrix(p + NodeTransform) };
            int meshCount = Marshal.ReadInt32(p + NodeNumMeshes);
            IntPtr meshes = Marshal.ReadIntPtr(p + NodeMeshes);
            for (int i = 0; i < meshCount; i++)
                node.MeshIndices.Add(Marshal.ReadInt32(meshes + 4 * i));
            foreach (IntPtr child in ReadPointers(p, NodeNumChildren, NodeChildren))
                node.Children.Add(ReadNode(child));
            return node;
        }

        private static List<Vector3> ReadVectors3(IntPtr p, int count)
        {
            float[] f = ReadFloats(p, 3 * count);
            var list = new List<Vector3>(count);
            for (int i = 0; i < count; i++)
                list.Add(new Vector3(f[3 * i], f[3 * i + 1], f[3 * i + 2]));
            return list;
        }

        /// <summary>
        /// Tangents, bitangents and mesh animation attachments are not read here, unlike AssimpNet,
        /// whose Mesh keeps them.
        /// </summary>
        private static Mesh ReadMesh(IntPtr p)
        {
            var mesh = new Mesh((PrimitiveType)Marshal.ReadInt32(p + MeshPrimitiveTypes))
            {
                Name = ReadString(p + MeshName),
                MaterialIndex = Marshal.ReadInt32(p + MeshMaterialIndex)
            };
            int vertexCount = Marshal.ReadInt32(p + MeshNumVertices);
            mesh.Vertices.AddRange(ReadVectors3(Marshal.ReadIntPtr(p + MeshVertices), vertexCount));
            IntPtr normals = Marshal.ReadIntPtr(p + MeshNormals);
            if (normals != IntPtr.Zero)
                mesh.Normals.AddRange(ReadVectors3(normals, vertexCount));
            for (int c = 0; c < Mesh.MaxChannels; c++)
            {
                IntPtr colors = Marshal.ReadIntPtr(p + MeshColors + c * IntPtr.Size);
                if (colors != IntPtr.Zero)
                {
                    float[] f = ReadFloats(colors, 4 * vertexCount);
                    for (int i = 0; i < vertexCount; i++)
                        mesh.VertexColorChannels[c].Add(new Vector4(f[4 * i], f[4 * i + 1], f[4 * i + 2], f[4 * i + 3]));
                }
                IntPtr uvs = Marshal.ReadIntPtr(p + MeshTextureCoords + c * IntPtr.Size);
                if (uvs != IntPtr.Zero)
                {
                    mesh.TextureCoordinateChannels[c].AddRange(ReadVectors3(uvs, vertexCount));
                    mesh.UVComponentCount[c] = Marshal.ReadInt32(p + MeshNumUVComponents + 4 * c);
                }
            }
            int faceCount = Marshal.ReadInt32(p + MeshNumFaces);
            IntPtr faces = Marshal.ReadIntPtr(p + MeshFaces);
            for (int i = 0; i < faceCount; i++)
            {
                IntPtr f = faces + i * FaceSize;
                var indices = new int[Marshal.ReadInt32(f)];
                Marshal.Copy(Marshal.ReadIntPtr(f + FaceIndices), indices, 0, indices.Length);
                var face = new Face();
                face.Indices.AddRange(indices);
                mesh.Faces.Add(face);
            }
            foreach (IntPtr b in ReadPointers(p, MeshNumBones, MeshBones))
            {
                var bone = new Bone { Name = ReadString(b), OffsetMatrix = ReadMatrix(b + BoneOffsetMatrix) };
                int weightCount = Marshal.ReadInt32(b + BoneNumWeights);
                IntPtr weights = Marshal.ReadIntPtr(b + BoneWeights);
                for (int i = 0; i < weightCount; i++)
                    bone.VertexWeights.Add(new VertexWeight(Marshal.ReadInt32(weights + 8 * i), ReadFloats(weights + 8 * i + 4, 1)[0]));
                mesh.Bones.Add(bone);
            }
            return mesh;
        }

        private static Animation ReadAnimation(IntPtr p)
        {
            var animation = new Animation
            {
                Name = ReadString(p),
                DurationInTicks = ReadDouble(p + AnimationDuration),
                TicksPerSecond = ReadDouble(p + AnimationTicksPerSecond)
            };
            foreach (IntPtr c in ReadPointers(p, AnimationNumChannels, AnimationChannels))
            {
                var channel = new NodeAnimationChannel
                {
                    NodeName = ReadString(c),
                    PreState = (AnimationBehaviour)Marshal.ReadInt32(c + NodeAnimPreState),
                    PostState = (AnimationBehaviour)Marshal.ReadInt32(c + NodeAnimPostState)
                };
                channel.PositionKeys.AddRange(ReadVectorKeys(c, NodeAnimNumPositionKeys, NodeAnimPositionKeys));
                channel.ScalingKeys.AddRange(ReadVectorKeys(c, NodeAnimNumScalingKeys, NodeAnimScalingKeys));
                int rotationCount = Marshal.ReadInt32(c + NodeAnimNumRotationKeys);
                IntPtr rotations = Marshal.ReadIntPtr(c + NodeAnimRotationKeys);
                for (int i = 0; i < rotationCount; i++)
                {
                    IntPtr k = rotations + i * KeySize;
                    float[] q = ReadFloats(k + KeyValue, 4); // aiQuaternion is w, x, y, z
                    channel.RotationKeys.Add(new QuaternionKey(ReadDouble(k), new Quaternion(q[1], q[2], q[3], q[0])));
                }
                animation.NodeAnimationChannels.Add(channel);
            }
            return animation;
        }

        private static IEnumerable<VectorKey> ReadVectorKeys(IntPtr channel, int countOffset, int arrayOffset)
        {
            int count = Marshal.ReadInt32(channel + countOffset);
            IntPtr keys = Marshal.ReadIntPtr(channel + arrayOffset);
            for (int i = 0; i < count; i++)
            {
                IntPtr k = keys + i * KeySize;
                float[] v = ReadFloats(k + KeyValue, 3);
                yield return new VectorKey(ReadDouble(k), new Vector3(v[0], v[1], v[2]));
            }
        }

        private static double ReadDouble(IntPtr p) => BitConverter.Int64BitsToDouble(Marshal.ReadInt64(p));

        /// <summary>
        /// Only the name, the four colours, opacity, bump scaling, two-sided and shading mode are
        /// read, and only texture index 0 of each texture type. AssimpNet's Material, by contrast,
        /// keeps every material property and every texture of a type.
        /// </summary>
        private static Material ReadMaterial(IntPtr p)
        {
            var material = new Material();
            IntPtr buffer = Marshal.AllocHGlobal(StringSize);
            try
            {
                if (aiGetMaterialString(p, "?mat.name", 0, 0, buffer) == 0)
                    material.Name = ReadString(buffer);
                var color = new float[4];
                if (aiGetMaterialColor(p, "$clr.diffuse", 0, 0, color) == 0) material.ColorDiffuse = ToVector(color);
                if (aiGetMaterialColor(p, "$clr.ambient", 0, 0, color) == 0) material.ColorAmbient = ToVector(color);
                if (aiGetMaterialColor(p, "$clr.specular", 0, 0, color) == 0) material.ColorSpecular = ToVector(color);
                if (aiGetMaterialColor(p, "$clr.emissive", 0, 0, color) == 0) material.ColorEmissive = ToVector(color);
                var value = new float[1];
                uint max = 1;
                if (aiGetMaterialFloatArray(p, "$mat.opacity", 0, 0, value, ref max) == 0) material.Opacity = value[0];
                max = 1;
                if (aiGetMaterialFloatArray(p, "$mat.bumpscaling", 0, 0, value, ref max) == 0) material.BumpScaling = value[0];
                var integer = new int[1];
                max = 1;
                if (aiGetMaterialIntegerArray(p, "$mat.twosided", 0, 0, integer, ref max) == 0) material.IsTwoSided = integer[0] != 0;
                max = 1;
                if (aiGetMaterialIntegerArray(p, "$mat.shadingm", 0, 0, integer, ref max) == 0) material.ShadingMode = integer[0];
                for (var type = TextureType.Diffuse; type <= TextureType.Transmission; type++)
                {
                    if (aiGetMaterialTextureCount(p, (int)type) == 0 ||
                        aiGetMaterialTexture(p, (int)type, 0, buffer, out int mapping, out uint uvIndex,
                                             IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero) != 0)
                        continue;
                    material.SetTexture(type, new TextureSlot
                    {
                        FilePath = ReadString(buffer), Mapping = (TextureMapping)mapping, UVIndex = (int)uvIndex
                    });
                }
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
            return material;
        }

        private static Vector4 ToVector(float[] c) => new Vector4(c[0], c[1], c[2], c[3]);

        #endregion

        /// <summary>Builds an aiScene in unmanaged memory; Free releases every block it allocated.</summary>
        private sealed class SceneBuilder
        {
            private readonly List<IntPtr> _blocks = new List<IntPtr>();

            public void Free()
            {
                foreach (IntPtr block in _blocks)
                    Marshal.FreeHGlobal(block);
                _blocks.Clear();
            }

            private IntPtr Alloc(int size)
            {
                IntPtr p = Marshal.AllocHGlobal(Math.Max(size, 1));
                _blocks.Add(p);
                Marshal.Copy(new byte[Math.Max(size, 1)], 0, p, Math.Max(size, 1));
                return p;
            }

            private IntPtr PointerArray<T>(IList<T> items, Func<T, IntPtr> build)
            {
                if (items.Count == 0) return IntPtr.Zero;
                IntPtr array = Alloc(items.Count * IntPtr.Size);
                for (int i = 0; i < items.Count; i++)
                    Marshal.WriteIntPtr(array + i * IntPtr.Size, build(items[i]));
                return array;
            }

            private IntPtr Floats(IEnumerable<float> values)
            {
                float[] array = values.ToArray();
                IntPtr p = Alloc(array.Length * 4);
                Marshal.Copy(array, 0, p, array.Length);
                return p;
            }

            private static void WriteMatrix(IntPtr p, Matrix4x4 m)
            {
                float[] f = { m.M11, m.M12, m.M13, m.M14, m.M21, m.M22, m.M23, m.M24,
                              m.M31, m.M32, m.M33, m.M34, m.M41, m.M42, m.M43, m.M44 };
                Marshal.Copy(f, 0, p, 16);
            }

            public IntPtr Build(Scene scene)
            {
                IntPtr p = Alloc(SceneSize);
                Marshal.WriteIntPtr(p + SceneRootNode, BuildNode(scene.RootNode ?? new Node(), IntPtr.Zero));
                Marshal.WriteInt32(p + SceneNumMeshes, scene.Meshes.Count);
                Marshal.WriteIntPtr(p + SceneMeshes, PointerArray(scene.Meshes, BuildMesh));
                Marshal.WriteInt32(p + SceneNumMaterials, scene.Materials.Count);
                Marshal.WriteIntPtr(p + SceneMaterials, PointerArray(scene.Materials, BuildMaterial));
                Marshal.WriteInt32(p + SceneNumAnimations, scene.Animations.Count);
                Marshal.WriteIntPtr(p + SceneAnimations, PointerArray(scene.Animations, BuildAnimation));
                return p;
            }

            private IntPtr BuildNode(Node node, IntPtr parent)
            {
                IntPtr p = Alloc(NodeSize);
                WriteString(p, node.Name);
                WriteMatrix(p + NodeTransform, node.Transform);
                Marshal.WriteIntPtr(p + NodeParent, parent);
                Marshal.WriteInt32(p + NodeNumChildren, node.Children.Count);
                Marshal.WriteIntPtr(p + NodeChildren, PointerArray(node.Children, child => BuildNode(child, p)));
                Marshal.WriteInt32(p + NodeNumMeshes, node.MeshIndices.Count);
                if (node.MeshIndices.Count > 0)
                {
                    IntPtr meshes = Alloc(4 * node.MeshIndices.Count);
                    Marshal.Copy(node.MeshIndices.ToArray(), 0, meshes, node.MeshIndices.Count);
                    Marshal.WriteIntPtr(p + NodeMeshes, meshes);
                }
                return p;
            }

            private IntPtr BuildMesh(Mesh mesh)
            {
                IntPtr p = Alloc(MeshSize);
                Marshal.WriteInt32(p + MeshPrimitiveTypes, (int)mesh.PrimitiveType);
                Marshal.WriteInt32(p + MeshNumVertices, mesh.VertexCount);
                Marshal.WriteIntPtr(p + MeshVertices, Floats(mesh.Vertices.SelectMany(v => new[] { v.X, v.Y, v.Z })));
                if (mesh.Normals.Count > 0)
                    Marshal.WriteIntPtr(p + MeshNormals, Floats(mesh.Normals.SelectMany(v => new[] { v.X, v.Y, v.Z })));
                for (int c = 0; c < Mesh.MaxChannels; c++)
                {
                    if (mesh.VertexColorChannels[c].Count > 0)
                        Marshal.WriteIntPtr(p + MeshColors + c * IntPtr.Size,
                            Floats(mesh.VertexColorChannels[c].SelectMany(v => new[] { v.X, v.Y, v.Z, v.W })));
                    if (mesh.TextureCoordinateChannels[c].Count > 0)
                    {
                        Marshal.WriteIntPtr(p + MeshTextureCoords + c * IntPtr.Size,
                            Floats(mesh.TextureCoordinateChannels[c].SelectMany(v => new[] { v.X, v.Y, v.Z })));
                        Marshal.WriteInt32(p + MeshNumUVComponents + 4 * c, mesh.UVComponentCount[c] > 0 ? mesh.UVComponentCount[c] : 2);
                    }
                }
                Marshal.WriteInt32(p + MeshNumFaces, mesh.Faces.Count);
                if (mesh.Faces.Count > 0)
                {
                    IntPtr faces = Alloc(FaceSize * mesh.Faces.Count);
                    for (int i = 0; i < mesh.Faces.Count; i++)
                    {
                        int[] indices = mesh.Faces[i].Indices.ToArray();
                        IntPtr array = Alloc(4 * indices.Length);
                        Marshal.Copy(indices, 0, array, indices.Length);
                        Marshal.WriteInt32(faces + i * FaceSize, indices.Length);
                        Marshal.WriteIntPtr(faces + i * FaceSize + FaceIndices, array);
                    }
                    Marshal.WriteIntPtr(p + MeshFaces, faces);
                }
                Marshal.WriteInt32(p + MeshNumBones, mesh.Bones.Count);
                Marshal.WriteIntPtr(p + MeshBones, PointerArray(mesh.Bones, BuildBone));
                Marshal.WriteInt32(p + MeshMaterialIndex, mesh.MaterialIndex);
                WriteString(p + MeshName, mesh.Name);
                return p;
            }

            private IntPtr BuildBone(Bone bone)
            {
                IntPtr p = Alloc(BoneSize);
                WriteString(p, bone.Name);
                Marshal.WriteInt32(p + BoneNumWeights, bone.VertexWeights.Count);
                IntPtr weights = Alloc(8 * bone.VertexWeights.Count);
                for (int i = 0; i < bone.VertexWeights.Count; i++)
                {
                    Marshal.WriteInt32(weights + 8 * i, bone.VertexWeights[i].VertexID);
                    Marshal.Copy(new[] { bone.VertexWeights[i].Weight }, 0, weights + 8 * i + 4, 1);
                }
                Marshal.WriteIntPtr(p + BoneWeights, weights);
                WriteMatrix(p + BoneOffsetMatrix, bone.OffsetMatrix);
                return p;
            }

            private IntPtr BuildAnimation(Animation animation)
            {
                IntPtr p = Alloc(AnimationSize);
                WriteString(p, animation.Name);
                Marshal.WriteInt64(p + AnimationDuration, BitConverter.DoubleToInt64Bits(animation.DurationInTicks));
                Marshal.WriteInt64(p + AnimationTicksPerSecond, BitConverter.DoubleToInt64Bits(animation.TicksPerSecond));
                Marshal.WriteInt32(p + AnimationNumChannels, animation.NodeAnimationChannels.Count);
                Marshal.WriteIntPtr(p + AnimationChannels, PointerArray(animation.NodeAnimationChannels, BuildChannel));
                return p;
            }

            private IntPtr BuildChannel(NodeAnimationChannel channel)
            {
                IntPtr p = Alloc(NodeAnimSize);
                WriteString(p, channel.NodeName);
                Marshal.WriteInt32(p + NodeAnimNumPositionKeys, channel.PositionKeys.Count);
                Marshal.WriteIntPtr(p + NodeAnimPositionKeys, Keys(channel.PositionKeys, k => (k.Time, new[] { k.Value.X, k.Value.Y, k.Value.Z })));
                Marshal.WriteInt32(p + NodeAnimNumRotationKeys, channel.RotationKeys.Count);
                Marshal.WriteIntPtr(p + NodeAnimRotationKeys, Keys(channel.RotationKeys, k => (k.Time, new[] { k.Value.W, k.Value.X, k.Value.Y, k.Value.Z })));
                Marshal.WriteInt32(p + NodeAnimNumScalingKeys, channel.ScalingKeys.Count);
                Marshal.WriteIntPtr(p + NodeAnimScalingKeys, Keys(channel.ScalingKeys, k => (k.Time, new[] { k.Value.X, k.Value.Y, k.Value.Z })));
                Marshal.WriteInt32(p + NodeAnimPreState, (int)channel.PreState);
                Marshal.WriteInt32(p + NodeAnimPostState, (int)channel.PostState);
                return p;
            }

            private IntPtr Keys<T>(List<T> keys, Func<T, (double Time, float[] Value)> split)
            {
                IntPtr array = Alloc(KeySize * keys.Count);
                for (int i = 0; i < keys.Count; i++)
                {
                    var (time, value) = split(keys[i]);
                    Marshal.WriteInt64(array + i * KeySize, BitConverter.DoubleToInt64Bits(time));
                    Marshal.Copy(value, 0, array + i * KeySize + KeyValue, value.Length);
                }
                return array;
            }

            /// <summary>
            /// Export writes only this same subset of properties, with $mat.twosided always added.
            /// AssimpNet instead writes every property the Material holds.
            /// </summary>
            private IntPtr BuildMaterial(Material material)
            {
                var properties = new List<IntPtr>();
                if (material.Name != null)
                    properties.Add(StringProperty("?mat.name", 0, material.Name));
                AddColor(properties, "$clr.diffuse", material.HasColorDiffuse, material.ColorDiffuse);
                AddColor(properties, "$clr.ambient", material.HasColorAmbient, material.ColorAmbient);
                AddColor(properties, "$clr.specular", material.HasColorSpecular, material.ColorSpecular);
                AddColor(properties, "$clr.emissive", material.HasColorEmissive, material.ColorEmissive);
                if (material.HasOpacity)
                    properties.Add(Property("$mat.opacity", 0, TypeFloat, BitConverter.GetBytes(material.Opacity)));
                if (material.HasBumpScaling)
                    properties.Add(Property("$mat.bumpscaling", 0, TypeFloat, BitConverter.GetBytes(material.BumpScaling)));
                properties.Add(Property("$mat.twosided", 0, TypeInteger, BitConverter.GetBytes(material.IsTwoSided ? 1 : 0)));
                if (material.ShadingMode.HasValue)
                    properties.Add(Property("$mat.shadingm", 0, TypeInteger, BitConverter.GetBytes(material.ShadingMode.Value)));
                foreach (TextureSlot slot in material.Textures.Values)
                {
                    uint type = (uint)slot.TextureType;
                    properties.Add(StringProperty("$tex.file", type, slot.FilePath));
                    properties.Add(Property("$tex.uvwsrc", type, TypeInteger, BitConverter.GetBytes(slot.UVIndex)));
                    properties.Add(Property("$tex.mapping", type, TypeInteger, BitConverter.GetBytes((int)slot.Mapping)));
                }

                IntPtr p = Alloc(MaterialSize);
                Marshal.WriteIntPtr(p, PointerArray(properties, x => x));
                Marshal.WriteInt32(p + MaterialNumProperties, properties.Count);
                Marshal.WriteInt32(p + MaterialNumAllocated, properties.Count);
                return p;
            }

            private void AddColor(List<IntPtr> properties, string key, bool has, Vector4 c)
            {
                if (has)
                    properties.Add(Property(key, 0, TypeFloat, new[] { c.X, c.Y, c.Z, c.W }.SelectMany(BitConverter.GetBytes).ToArray()));
            }

            /// <summary>A string property holds the aiString as assimp stores it: 32-bit length, the bytes, a terminating zero.</summary>
            private IntPtr StringProperty(string key, uint semantic, string value)
            {
                byte[] text = Encoding.UTF8.GetBytes(value ?? string.Empty);
                byte[] data = BitConverter.GetBytes(text.Length).Concat(text).Concat(new byte[1]).ToArray();
                return Property(key, semantic, TypeString, data);
            }

            private IntPtr Property(string key, uint semantic, int type, byte[] data)
            {
                IntPtr p = Alloc(PropertySize);
                WriteString(p, key);
                Marshal.WriteInt32(p + PropertySemantic, (int)semantic);
                Marshal.WriteInt32(p + PropertyIndex, 0);
                Marshal.WriteInt32(p + PropertyDataLength, data.Length);
                Marshal.WriteInt32(p + PropertyType, type);
                IntPtr d = Alloc(data.Length);
                Marshal.Copy(data, 0, d, data.Length);
                Marshal.WriteIntPtr(p + PropertyData, d);
                return p;
            }
        }
    }
}
