// Stand-in for AssimpNet: P/Invoke declarations of the libassimp C API (cimport.h, cexport.h,
// material.h) and the x86_64 layout of the aiScene structures that AssimpContext reads and builds.
using System.Runtime.InteropServices;
using System.Text;

namespace Assimp
{
    internal static class Native
    {
        /// <summary>
        /// Only this Linux library name is bound here; AssimpNet loads the native library that fits
        /// the running platform itself.
        /// </summary>
        private const string Lib = "libassimp.so.5";

        [DllImport(Lib)] public static extern IntPtr aiImportFile([MarshalAs(UnmanagedType.LPUTF8Str)] string file, uint flags);
        [DllImport(Lib)] public static extern void aiReleaseImport(IntPtr scene);
        [DllImport(Lib)] private static extern IntPtr aiGetErrorString();
        [DllImport(Lib)] public static extern int aiExportScene(IntPtr scene, string formatId,
            [MarshalAs(UnmanagedType.LPUTF8Str)] string fileName, uint preprocessing);
        [DllImport(Lib)] public static extern int aiGetMaterialColor(IntPtr mat, string key, uint type, uint index, [Out] float[] color);
        [DllImport(Lib)] public static extern int aiGetMaterialFloatArray(IntPtr mat, string key, uint type, uint index, [Out] float[] values, ref uint max);
        [DllImport(Lib)] public static extern int aiGetMaterialIntegerArray(IntPtr mat, string key, uint type, uint index, [Out] int[] values, ref uint max);
        [DllImport(Lib)] public static extern int aiGetMaterialString(IntPtr mat, string key, uint type, uint index, IntPtr aiString);
        [DllImport(Lib)] public static extern uint aiGetMaterialTextureCount(IntPtr mat, int type);
        [DllImport(Lib)] public static extern int aiGetMaterialTexture(IntPtr mat, int type, uint index, IntPtr path, out int mapping,
            out uint uvIndex, IntPtr blend, IntPtr op, IntPtr mapMode, IntPtr flags);

        public static string ErrorString() => Marshal.PtrToStringAnsi(aiGetErrorString());

        // Sizes and field offsets (bytes) of the structures, as laid out by the installed headers.
        public const int StringSize = 1028, MaxStringLength = 1023;
        public const int SceneSize = 1168, SceneRootNode = 8, SceneNumMeshes = 16, SceneMeshes = 24, SceneNumMaterials = 32,
            SceneMaterials = 40, SceneNumAnimations = 48, SceneAnimations = 56;
        public const int NodeSize = 1144, NodeTransform = 1028, NodeParent = 1096, NodeNumChildren = 1104, NodeChildren = 1112,
            NodeNumMeshes = 1120, NodeMeshes = 1128;
        public const int MeshSize = 1320, MeshPrimitiveTypes = 0, MeshNumVertices = 4, MeshNumFaces = 8, MeshVertices = 16,
            MeshNormals = 24, MeshColors = 48, MeshTextureCoords = 112, MeshNumUVComponents = 176, MeshFaces = 208,
            MeshNumBones = 216, MeshBones = 224, MeshMaterialIndex = 232, MeshName = 236;
        public const int FaceSize = 16, FaceIndices = 8;
        public const int BoneSize = 1120, BoneNumWeights = 1028, BoneWeights = 1048, BoneOffsetMatrix = 1056;
        public const int AnimationSize = 1096, AnimationDuration = 1032, AnimationTicksPerSecond = 1040,
            AnimationNumChannels = 1048, AnimationChannels = 1056;
        public const int NodeAnimSize = 1080, NodeAnimNumPositionKeys = 1028, NodeAnimPositionKeys = 1032,
            NodeAnimNumRotationKeys = 1040, NodeAnimRotationKeys = 1048, NodeAnimNumScalingKeys = 1056,
            NodeAnimScalingKeys = 1064, NodeAnimPreState = 1072, NodeAnimPostState = 1076;
        public const int KeySize = 24, KeyValue = 8;
        public const int MaterialSize = 16, MaterialNumProperties = 8, MaterialNumAllocated = 12;
        public const int PropertySize = 1056, PropertySemantic = 1028, PropertyIndex = 1032, PropertyDataLength = 1036,
            PropertyType = 1040, PropertyData = 1048;
        public const int TypeFloat = 1, TypeString = 3, TypeInteger = 4;

        public static string ReadString(IntPtr aiString)
        {
            int length = Math.Min(Marshal.ReadInt32(aiString), MaxStringLength);
            var bytes = new byte[length];
            Marshal.Copy(aiString + 4, bytes, 0, length);
            return Encoding.UTF8.GetString(bytes);
        }

        public static void WriteString(IntPtr aiString, string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value ?? string.Empty);
            int length = Math.Min(bytes.Length, MaxStringLength);
            Marshal.WriteInt32(aiString, length);
            Marshal.Copy(bytes, 0, aiString + 4, length);
            Marshal.WriteByte(aiString + 4 + length, 0);
        }

        public static float[] ReadFloats(IntPtr p, int count)
        {
            var values = new float[count];
            if (count > 0) Marshal.Copy(p, values, 0, count);
            return values;
        }
    }
}
