// Stand-in for lib3ds.Net: managed copies of the lib3ds file, material, node, track and mesh data
// that LIB3DS fills from the structures of the native lib3ds 1.3.
namespace lib3ds.Net
{
    public enum Lib3dsLogLevel { LIB3DS_LOG_ERROR = 0, LIB3DS_LOG_WARN = 1, LIB3DS_LOG_INFO = 2, LIB3DS_LOG_DEBUG = 3 }

    public delegate void Lib3dsLogFunc(object self, Lib3dsLogLevel level, int indent, string msg);

    public enum Lib3dsNodeType
    {
        LIB3DS_NODE_AMBIENT_COLOR = 0, LIB3DS_NODE_MESH_INSTANCE = 1, LIB3DS_NODE_CAMERA = 2, LIB3DS_NODE_CAMERA_TARGET = 3,
        LIB3DS_NODE_OMNILIGHT = 4, LIB3DS_NODE_SPOTLIGHT = 5, LIB3DS_NODE_SPOTLIGHT_TARGET = 6
    }

    [Flags]
    public enum Lib3dsTextureMapFlags { LIB3DS_TEXTURE_NO_TILE = 0x10 }

    public class Lib3dsTextureMap
    {
        public string name = string.Empty;
        public Lib3dsTextureMapFlags flags;
        public float[] scale = { 1, 1 };
    }

    public class Lib3dsMaterial
    {
        public string name = string.Empty;
        public float[] ambient = new float[4];
        public float[] diffuse = new float[4];
        public float[] specular = new float[4];
        public float shininess;
        public float transparency;
        public bool two_sided;
        public Lib3dsTextureMap texture1_map = new Lib3dsTextureMap();
        public Lib3dsTextureMap bump_map = new Lib3dsTextureMap();
        public Lib3dsTextureMap specular_map = new Lib3dsTextureMap();
        public Lib3dsTextureMap self_illum_map = new Lib3dsTextureMap();
        public Lib3dsTextureMap reflection_map = new Lib3dsTextureMap();
    }

    /// <summary>A key's frame and value: x, y, z for position and scale; axis x, y, z and angle (radians) for rotation.</summary>
    public class Lib3dsKey
    {
        public int frame;
        public float[] value;
    }

    public class Lib3dsTrack
    {
        public List<Lib3dsKey> keys = new List<Lib3dsKey>();
    }

    public class Lib3dsNode
    {
        internal IntPtr native;
        public Lib3dsNodeType type;
        public string name = string.Empty;
        public Lib3dsNode parent;
        public List<Lib3dsNode> childs = new List<Lib3dsNode>();
    }

    /// <summary>pos, rot (quaternion x, y, z, w) and scl hold the values of the last lib3ds_file_eval.</summary>
    public class Lib3dsMeshInstanceNode : Lib3dsNode
    {
        public float[] pivot = new float[3];
        public float[] pos = new float[3];
        public float[] rot = { 0, 0, 0, 1 };
        public float[] scl = { 1, 1, 1 };
        public Lib3dsTrack pos_track = new Lib3dsTrack();
        public Lib3dsTrack rot_track = new Lib3dsTrack();
        public Lib3dsTrack scl_track = new Lib3dsTrack();
    }

    public struct Lib3dsVertex
    {
        public float x, y, z;
    }

    public struct Lib3dsTexcoord
    {
        public float s, t;
    }

    /// <summary>material is the index into Lib3dsFile.materials, -1 for none.</summary>
    public class Lib3dsFace
    {
        public int material;
        public ushort[] index = new ushort[3];
    }

    public class Lib3dsMesh
    {
        internal IntPtr native;
        public string name = string.Empty;
        public float[,] matrix = new float[4, 4];
        public List<Lib3dsVertex> vertices = new List<Lib3dsVertex>();
        public List<Lib3dsTexcoord> texcos = new List<Lib3dsTexcoord>();
        public int nfaces;
        public Lib3dsFace[] faces = new Lib3dsFace[0];
    }

    public class Lib3dsFile
    {
        internal IntPtr native;
        public List<Lib3dsMaterial> materials = new List<Lib3dsMaterial>();
        /// <summary>Every node of the hierarchy, parents before their children.</summary>
        public List<Lib3dsNode> nodes = new List<Lib3dsNode>();
    }
}
