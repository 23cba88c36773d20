// Stand-in for AssimpNet: the managed scene graph (scene, nodes, meshes, bones, animations) that
// AssimpContext fills from an imported aiScene and turns back into one for export.
using System.Numerics;

namespace Assimp
{
    [Flags]
    public enum PostProcessSteps
    {
        // The aiProcess_* flags of postprocess.h that the preset below combines.
        None = 0,
        CalcTangentSpace = 0x1,
        JoinIdenticalVertices = 0x2,
        Triangulate = 0x8,
        GenSmoothNormals = 0x40,
        SplitLargeMeshes = 0x80,
        LimitBoneWeights = 0x200,
        ValidateDataStructure = 0x400,
        ImproveCacheLocality = 0x800,
        RemoveRedundantMaterials = 0x1000,
        SortByPType = 0x8000,
        FindDegenerates = 0x10000,
        FindInvalidData = 0x20000,
        GenUVCoords = 0x40000,
        FindInstances = 0x100000,
        OptimizeMeshes = 0x200000,
    }

    /// <summary>The preset combinations of postprocess.h (aiProcessPreset_TargetRealtime_MaxQuality).</summary>
    public static class PostProcessPreset
    {
        public const PostProcessSteps TargetRealTimeMaximumQuality =
            PostProcessSteps.CalcTangentSpace | PostProcessSteps.GenSmoothNormals | PostProcessSteps.JoinIdenticalVertices |
            PostProcessSteps.ImproveCacheLocality | PostProcessSteps.LimitBoneWeights | PostProcessSteps.RemoveRedundantMaterials |
            PostProcessSteps.SplitLargeMeshes | PostProcessSteps.Triangulate | PostProcessSteps.GenUVCoords |
            PostProcessSteps.SortByPType | PostProcessSteps.FindDegenerates | PostProcessSteps.FindInvalidData |
            PostProcessSteps.FindInstances | PostProcessSteps.ValidateDataStructure | PostProcessSteps.OptimizeMeshes;
    }

    public enum PrimitiveType { Point = 1, Line = 2, Triangle = 4, Polygon = 8 }

    public enum AnimationBehaviour { Default = 0, Constant = 1, Linear = 2, Repeat = 3 }

    /// <summary>
    /// AssimpNet's Scene also holds cameras, lights and embedded textures; this stub keeps only the
    /// root node, meshes, materials and animations, so anything else in an imported file is not
    /// carried over.
    /// </summary>
    public class Scene
    {
        public Node RootNode { get; set; }
        public List<Mesh> Meshes { get; } = new List<Mesh>();
        public List<Material> Materials { get; } = new List<Material>();
        public List<Animation> Animations { get; } = new List<Animation>();
        public bool HasAnimations => Animations.Count > 0;
    }

    public class Node
    {
        public string Name { get; set; } = string.Empty;
        /// <summary>aiMatrix4x4 a1..d4 in M11..M44, row by row (translation in M14, M24, M34).</summary>
        public Matrix4x4 Transform { get; set; } = Matrix4x4.Identity;
        public List<int> MeshIndices { get; } = new List<int>();
        /// <summary>
        /// In AssimpNet, Children is a NodeCollection that sets each added child's Parent; this
        /// stub has no Parent property, and this plain list links nothing back.
        /// </summary>
        public List<Node> Children { get; } = new List<Node>();
    }

    public class Face
    {
        public List<int> Indices { get; } = new List<int>();
        public int IndexCount => Indices.Count;
    }

    public class Mesh
    {
        public const int MaxChannels = 8;

        public string Name { get; set; } = string.Empty;
        public PrimitiveType PrimitiveType { get; set; }
        public int MaterialIndex { get; set; }
        /// <summary>
        /// AssimpNet's Mesh also carries Tangents and BiTangents, which CalcTangentSpace in the
        /// preset fills; this stub has no such lists, so tangent data is not kept.
        /// </summary>
        public List<Vector3> Vertices { get; } = new List<Vector3>();
        public List<Vector3> Normals { get; } = new List<Vector3>();
        public List<Vector3>[] TextureCoordinateChannels { get; } = NewChannels<Vector3>();
        public int[] UVComponentCount { get; } = new int[MaxChannels];
        public List<Vector4>[] VertexColorChannels { get; } = NewChannels<Vector4>();
        public List<Face> Faces { get; } = new List<Face>();
        public List<Bone> Bones { get; } = new List<Bone>();

        public Mesh() : this(PrimitiveType.Triangle) { }
        public Mesh(PrimitiveType primitiveType) { PrimitiveType = primitiveType; }

        public int VertexCount => Vertices.Count;
        public bool HasBones => Bones.Count > 0;
        public bool HasVertexColors(int channel) =>
            channel >= 0 && channel < MaxChannels && VertexColorChannels[channel].Count > 0;

        /// <summary>All face indices one after the other.</summary>
        public uint[] GetUnsignedIndices() => Faces.SelectMany(f => f.Indices).Select(i => (uint)i).ToArray();

        /// <summary>Replaces the faces with faces of indicesPerFace indices each; false if the count does not divide.</summary>
        public bool SetIndices(int[] indices, int indicesPerFace)
        {
            if (indices == null || indicesPerFace <= 0 || indices.Length % indicesPerFace != 0)
                return false;
            Faces.Clear();
            for (int i = 0; i < indices.Length; i += indicesPerFace)
            {
                var face = new Face();
                for (int j = 0; j < indicesPerFace; j++)
                    face.Indices.Add(indices[i + j]);
                Faces.Add(face);
            }
            return true;
        }

        private static List<T>[] NewChannels<T>()
        {
            var channels = new List<T>[MaxChannels];
            for (int i = 0; i < MaxChannels; i++)
                channels[i] = new List<T>();
            return channels;
        }
    }

    public struct VertexWeight
    {
        public int VertexID;
        public float Weight;
        public VertexWeight(int vertexID, float weight) { VertexID = vertexID; Weight = weight; }
    }

    public class Bone
    {
        public string Name { get; set; } = string.Empty;
        public Matrix4x4 OffsetMatrix { get; set; } = Matrix4x4.Identity;
        public List<VertexWeight> VertexWeights { get; } = new List<VertexWeight>();
    }

    public struct VectorKey
    {
        public double Time;
        public Vector3 Value;
        public VectorKey(double time, Vector3 value) { Time = time; Value = value; }
    }

    public struct QuaternionKey
    {
        public double Time;
        public Quaternion Value;
        public QuaternionKey(double time, Quaternion value) { Time = time; Value = value; }
    }

    public class NodeAnimationChannel
    {
        public string NodeName { get; set; } = string.Empty;
        public AnimationBehaviour PreState { get; set; }
        public AnimationBehaviour PostState { get; set; }
        public List<VectorKey> PositionKeys { get; } = new List<VectorKey>();
        public List<QuaternionKey> RotationKeys { get; } = new List<QuaternionKey>();
        public List<VectorKey> ScalingKeys { get; } = new List<VectorKey>();
        public bool HasPositionKeys => PositionKeys.Count > 0;
        public bool HasRotationKeys => RotationKeys.Count > 0;
        public bool HasScalingKeys => ScalingKeys.Count > 0;
    }

    public class Animation
    {
        public string Name { get; set; } = string.Empty;
        public double DurationInTicks { get; set; }
        public double TicksPerSecond { get; set; }
        public List<NodeAnimationChannel> NodeAnimationChannels { get; } = new List<NodeAnimationChannel>();
    }
}
