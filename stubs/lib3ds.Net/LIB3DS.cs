// Stand-in for lib3ds.Net: the LIB3DS functions the 3DS reader calls, handed on to Debian's lib3ds
// 1.3 (lib3ds-1.so.3). Its structures are read at their x86_64 offsets into the managed types.
using System.Runtime.InteropServices;
using System.Text;

namespace lib3ds.Net
{
    public static class LIB3DS
    {
        private const string Lib = "lib3ds-1.so.3";

        [DllImport(Lib, EntryPoint = "lib3ds_file_load")] private static extern IntPtr FileLoad([MarshalAs(UnmanagedType.LPUTF8Str)] string filename);
        [DllImport(Lib, EntryPoint = "lib3ds_file_free")] private static extern void FileFree(IntPtr file);
        [DllImport(Lib, EntryPoint = "lib3ds_file_eval")] private static extern void FileEval(IntPtr file, float t);
        [DllImport(Lib, EntryPoint = "lib3ds_file_insert_node")] private static extern void FileInsertNode(IntPtr file, IntPtr node);
        [DllImport(Lib, EntryPoint = "lib3ds_file_mesh_by_name")] private static extern IntPtr FileMeshByName(IntPtr file, byte[] name);
        [DllImport(Lib, EntryPoint = "lib3ds_node_new_object")] private static extern IntPtr NodeNewObject();
        [DllImport(Lib, EntryPoint = "lib3ds_mesh_calculate_normals")] private static extern void MeshCalculateNormals(IntPtr mesh, [Out] float[] normals);
        [DllImport(Lib, EntryPoint = "lib3ds_matrix_copy")] private static extern void MatrixCopy([Out] float[,] dest, float[,] src);
        [DllImport(Lib, EntryPoint = "lib3ds_matrix_inv")] private static extern int MatrixInv([In, Out] float[,] m);
        [DllImport(Lib, EntryPoint = "lib3ds_vector_transform")] private static extern void VectorTransform([Out] float[] c, float[,] m, float[] a);

        // Offsets of the lib3ds 1.3 structures (file.h, material.h, node.h, tracks.h, mesh.h).
        private const int FileMaterials = 568, FileMeshes = 576, FileNodes = 600;
        private const int MaterialNext = 8, MaterialName = 16, MaterialAmbient = 80, MaterialDiffuse = 96, MaterialSpecular = 112,
            MaterialShininess = 128, MaterialTransparency = 144, MaterialTwoSided = 180, MaterialTexture1 = 200,
            MaterialBump = 1208, MaterialSpecularMap = 1544, MaterialSelfIllum = 2216, MaterialReflection = 2552;
        private const int MapName = 8, MapFlags = 72, MapScale = 84;
        private const int NodeNext = 8, NodeChilds = 16, NodeType = 32, NodeId = 36, NodeName = 38, NodeParentId = 106, NodeData = 176;
        private const int ObjectPivot = 0, ObjectPos = 100, ObjectPosTrack = 112, ObjectRot = 128, ObjectRotTrack = 144,
            ObjectScl = 160, ObjectSclTrack = 176, TrackKeys = 8, KeyNext = 32, KeyValue = 40;
        private const int MeshNext = 8, MeshName = 16, MeshMatrix = 88, MeshPoints = 152, MeshPointList = 160, MeshTexels = 184,
            MeshTexelList = 192, MeshFaces = 200, MeshFaceList = 208, FaceSize = 96, FaceMaterial = 8, FacePoints = 72;
        private const int ObjectNode = 2, NoParent = 0xFFFF, NameLength = 64;

        /// <summary>Null when lib3ds cannot load the file; the log hears of that failure.</summary>
        public static Lib3dsFile lib3ds_file_open(string filename, Lib3dsLogFunc log = null)
        {
            IntPtr native = File.Exists(filename) ? FileLoad(filename) : IntPtr.Zero;
            if (native == IntPtr.Zero)
            {
                log?.Invoke(null, Lib3dsLogLevel.LIB3DS_LOG_ERROR, 0, "lib3ds could not load " + filename);
                return null;
            }
            var file = new Lib3dsFile { native = native };
            for (IntPtr m = Marshal.ReadIntPtr(native + FileMaterials); m != IntPtr.Zero; m = Marshal.ReadIntPtr(m + MaterialNext))
                file.materials.Add(ReadMaterial(m));
            ReadNodes(file);
            return file;
        }

        public static void lib3ds_file_free(Lib3dsFile file)
        {
            if (file == null || file.native == IntPtr.Zero)
                return;
            FileFree(file.native);
            file.native = IntPtr.Zero;
        }

        /// <summary>Evaluates every node's tracks at frame t and refreshes the nodes' pos, rot and scl.</summary>
        public static void lib3ds_file_eval(Lib3dsFile file, float t)
        {
            FileEval(file.native, t);
            // Only mesh instance nodes get fresh pos, rot and scl here, and camera and light nodes
            // carry no evaluated values at all in this stub, whereas lib3ds.Net's evaluation
            // updates the nodes of every type.
            foreach (Lib3dsMeshInstanceNode node in file.nodes.OfType<Lib3dsMeshInstanceNode>())
            {
                IntPtr data = node.native + NodeData;
                node.pos = Floats(data + ObjectPos, 3);
                node.rot = Floats(data + ObjectRot, 4);
                node.scl = Floats(data + ObjectScl, 3);
            }
        }

        /// <summary>Adds one top-level mesh instance node, named after its mesh, for every mesh.</summary>
        public static void lib3ds_file_create_nodes_for_meshes(Lib3dsFile file)
        {
            ushort id = 0;
            for (IntPtr m = Marshal.ReadIntPtr(file.native + FileMeshes); m != IntPtr.Zero; m = Marshal.ReadIntPtr(m + MeshNext))
            {
                IntPtr node = NodeNewObject();
                Marshal.WriteInt16(node + NodeId, (short)id++);
                Marshal.WriteInt16(node + NodeParentId, unchecked((short)NoParent));
                byte[] name = new byte[NameLength];
                Marshal.Copy(m + MeshName, name, 0, NameLength);
                Marshal.Copy(name, 0, node + NodeName, NameLength);
                FileInsertNode(file.native, node);
            }
            ReadNodes(file);
        }

        /// <summary>The mesh that the node instances (same name), or null.</summary>
        public static Lib3dsMesh lib3ds_file_mesh_for_node(Lib3dsFile file, Lib3dsNode node)
        {
            // Each call builds a new Lib3dsMesh copied out of native memory and does not look at
            // the node's type, unlike lib3ds.Net, which gives null for a node that is not a mesh
            // instance and otherwise returns the file's own mesh object.
            byte[] name = Encoding.UTF8.GetBytes(node.name + "\0");
            IntPtr m = FileMeshByName(file.native, name);
            if (m == IntPtr.Zero)
                return null;
            var mesh = new Lib3dsMesh { native = m, name = ReadName(m + MeshName) };
            float[] matrix = Floats(m + MeshMatrix, 16);
            Buffer.BlockCopy(matrix, 0, mesh.matrix, 0, 64);
            float[] points = Floats(Marshal.ReadIntPtr(m + MeshPointList), 3 * Marshal.ReadInt32(m + MeshPoints));
            for (int i = 0; i < points.Length; i += 3)
                mesh.vertices.Add(new Lib3dsVertex { x = points[i], y = points[i + 1], z = points[i + 2] });
            float[] texels = Floats(Marshal.ReadIntPtr(m + MeshTexelList), 2 * Marshal.ReadInt32(m + MeshTexels));
            for (int i = 0; i < texels.Length; i += 2)
                mesh.texcos.Add(new Lib3dsTexcoord { s = texels[i], t = texels[i + 1] });
            mesh.nfaces = Marshal.ReadInt32(m + MeshFaces);
            mesh.faces = new Lib3dsFace[mesh.nfaces];
            IntPtr faces = Marshal.ReadIntPtr(m + MeshFaceList);
            for (int i = 0; i < mesh.nfaces; i++)
            {
                IntPtr f = faces + i * FaceSize;
                string material = ReadName(f + FaceMaterial);
                mesh.faces[i] = new Lib3dsFace { material = file.materials.FindIndex(x => x.name == material && material.Length > 0) };
                for (int j = 0; j < 3; j++)
                    mesh.faces[i].index[j] = (ushort)Marshal.ReadInt16(f + FacePoints + 2 * j);
            }
            return mesh;
        }

        /// <summary>One normal per face corner (3 * nfaces), smoothed across faces that share a smoothing group.</summary>
        public static void lib3ds_mesh_calculate_vertex_normals(Lib3dsMesh mesh, float[][] normals)
        {
            var flat = new float[9 * mesh.nfaces];
            MeshCalculateNormals(mesh.native, flat);
            for (int i = 0; i < 3 * mesh.nfaces; i++)
                Array.Copy(flat, 3 * i, normals[i], 0, 3);
        }

        public static void lib3ds_matrix_copy(float[,] dest, float[,] src) => MatrixCopy(dest, src);

        public static bool lib3ds_matrix_inv(float[,] m) => MatrixInv(m) != 0;

        public static void lib3ds_vector_transform(float[] c, float[,] m, Lib3dsVertex a) => VectorTransform(c, m, new[] { a.x, a.y, a.z });

        private static void ReadNodes(Lib3dsFile file)
        {
            file.nodes.Clear();
            AddNodes(file, Marshal.ReadIntPtr(file.native + FileNodes), null);
        }

        private static void AddNodes(Lib3dsFile file, IntPtr first, Lib3dsNode parent)
        {
            for (IntPtr n = first; n != IntPtr.Zero; n = Marshal.ReadIntPtr(n + NodeNext))
            {
                Lib3dsNode node = Marshal.ReadInt32(n + NodeType) == ObjectNode ? ReadObjectNode(n + NodeData) : new Lib3dsNode();
                node.native = n;
                // Native light nodes come out as LIB3DS_NODE_OMNILIGHT, unknown types as
                // LIB3DS_NODE_AMBIENT_COLOR, and no node ever gets LIB3DS_NODE_SPOTLIGHT here,
                // whereas lib3ds.Net gives spotlight nodes that type of their own.
                node.type = NodeTypeOf(Marshal.ReadInt32(n + NodeType));
                node.name = ReadName(n + NodeName);
                node.parent = parent;
                parent?.childs.Add(node);
                file.nodes.Add(node);
                AddNodes(file, Marshal.ReadIntPtr(n + NodeChilds), node);
            }
        }

        /// <summary>lib3ds 1.3 node types (ambient 1, object 2, camera 3, target 4, light 5, spot target 6) in lib3ds.Net's names.</summary>
        private static Lib3dsNodeType NodeTypeOf(int nativeType) => nativeType switch
        {
            2 => Lib3dsNodeType.LIB3DS_NODE_MESH_INSTANCE,
            3 => Lib3dsNodeType.LIB3DS_NODE_CAMERA,
            4 => Lib3dsNodeType.LIB3DS_NODE_CAMERA_TARGET,
            5 => Lib3dsNodeType.LIB3DS_NODE_OMNILIGHT,
            6 => Lib3dsNodeType.LIB3DS_NODE_SPOTLIGHT_TARGET,
            _ => Lib3dsNodeType.LIB3DS_NODE_AMBIENT_COLOR
        };

        private static Lib3dsMeshInstanceNode ReadObjectNode(IntPtr data) => new Lib3dsMeshInstanceNode
        {
            pivot = Floats(data + ObjectPivot, 3),
            pos = Floats(data + ObjectPos, 3),
            rot = Floats(data + ObjectRot, 4),
            scl = Floats(data + ObjectScl, 3),
            pos_track = ReadTrack(data + ObjectPosTrack, 3),
            rot_track = ReadTrack(data + ObjectRotTrack, 4),
            scl_track = ReadTrack(data + ObjectSclTrack, 3)
        };

        /// <summary>Position and scale keys hold a vector; rotation keys hold axis and angle, which follow each other.</summary>
        private static Lib3dsTrack ReadTrack(IntPtr track, int size)
        {
            var result = new Lib3dsTrack();
            for (IntPtr k = Marshal.ReadIntPtr(track + TrackKeys); k != IntPtr.Zero; k = Marshal.ReadIntPtr(k + KeyNext))
                result.keys.Add(new Lib3dsKey { frame = Marshal.ReadInt32(k), value = Floats(k + KeyValue, size) });
            return result;
        }

        private static Lib3dsMaterial ReadMaterial(IntPtr m) => new Lib3dsMaterial
        {
            name = ReadName(m + MaterialName),
            ambient = Floats(m + MaterialAmbient, 4),
            diffuse = Floats(m + MaterialDiffuse, 4),
            specular = Floats(m + MaterialSpecular, 4),
            shininess = Floats(m + MaterialShininess, 1)[0],
            transparency = Floats(m + MaterialTransparency, 1)[0],
            two_sided = Marshal.ReadInt32(m + MaterialTwoSided) != 0,
            texture1_map = ReadMap(m + MaterialTexture1),
            bump_map = ReadMap(m + MaterialBump),
            specular_map = ReadMap(m + MaterialSpecularMap),
            self_illum_map = ReadMap(m + MaterialSelfIllum),
            reflection_map = ReadMap(m + MaterialReflection)
        };

        private static Lib3dsTextureMap ReadMap(IntPtr map) => new Lib3dsTextureMap
        {
            name = ReadName(map + MapName),
            flags = (Lib3dsTextureMapFlags)Marshal.ReadInt32(map + MapFlags),
            scale = Floats(map + MapScale, 2)
        };

        private static string ReadName(IntPtr p)
        {
            var bytes = new byte[NameLength];
            Marshal.Copy(p, bytes, 0, NameLength);
            int end = Array.IndexOf(bytes, (byte)0);
            return Encoding.UTF8.GetString(bytes, 0, end < 0 ? NameLength : end);
        }

        private static float[] Floats(IntPtr p, int count)
        {
            var values = new float[count];
            if (count > 0 && p != IntPtr.Zero)
                Marshal.Copy(p, values, 0, count);
            return values;
        }
    }
}
