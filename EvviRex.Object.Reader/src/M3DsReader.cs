/*
 * Loads a 3DS file through lib3ds into one ObjectModel wrapped in a new Scenery. ReadFormat opens
 * and evaluates the file, copies its materials into materialList, and walks the node tree from
 * each root node. ReadNode mirrors every node as a SceneGraphNode and uses attachToStack to decide
 * where transforms, animations and mesh parts belong. ReadMesh turns each mesh into triangles
 * grouped by material and level of detail. The fields are filled only during a read and are
 * released by CleanUp.
 */
using EvviRex.Utils;
using lib3ds.Net;
using System;
using System.Collections.Generic;
using System.IO;
using EvviRex.Geometry;
using EvviRex.Object.DataModel;

namespace EvviRex.Object.Reader;

public class M3DsReader : ObjectReader
{
    private Lib3dsFile m3dsFile = null!;
    /// <summary>
    /// The top of the stack is the scene node that new content attaches to; it starts as the model
    /// root.
    /// </summary>
    private Stack<SceneGraphNode> attachToStack = null!;
    /// <summary>
    /// Indexed by the faces' material numbers, so it has to keep the lib3ds material order.
    /// </summary>
    private List<Material> materialList = null!;
    private ObjectModel currentObject = null!;

    internal M3DsReader() : base(false, ["3ds"], ["3DS Max object"],
        [Interfaces.Interfaces.ShortFormat.M3DS], [DataModel.Interfaces.ObjectProcessorType.SetAlphaTextures], false, TextureLayoutStyle.NotSpecified)
    { }

    internal override Scenery ReadFormat(string filename, List<string>? liveries = null)
    {
        currentObject = new ObjectModel(ObjectReaderSettings.Default.UpAxisDefaultZ);
        attachToStack = [];
        attachToStack.Push(currentObject.RootNode);

        try
        {
            m3dsFile = LIB3DS.lib3ds_file_open(filename, FileIOLog);
            // Files without a node hierarchy get nodes created from their meshes, so the walk
            // below still reaches every mesh.
            if (m3dsFile.nodes == null || m3dsFile.nodes.Count == 0) LIB3DS.lib3ds_file_create_nodes_for_meshes(m3dsFile);
            // Evaluates the node tracks at frame 0 before any node is read.
            LIB3DS.lib3ds_file_eval(m3dsFile, 0);
            ReadMaterials();

            foreach (Lib3dsNode node in m3dsFile.nodes)
            {
                // Progress is the node's index over the node count; for example, the third of four
                // nodes reports 2 / 4 = 0.5.
                RaiseProgressEvent(Convert.ToDouble(m3dsFile.nodes.IndexOf(node) / Convert.ToDouble(m3dsFile.nodes.Count)));
                // Only root nodes start a walk, and ReadNode reaches their children recursively.
                if (node.parent == null) ReadNode(node);
            }
            LIB3DS.lib3ds_file_free(m3dsFile);
        }
        catch { RaiseLogEvent("Failed to read file: " + Path.GetFileName(filename), Interfaces.Events.EventLogLevel.Error); }
        // If any step throws, the error is logged and the model built so far is still returned.
        Scenery scenery = [];
        scenery.AddItem(currentObject);
        return scenery;
    }

    private void ReadMaterials()
    {
        materialList = [];
        foreach (Lib3dsMaterial? lib3DsMaterial in m3dsFile.materials)
        {
            Material material = new();
            materialList.Add(material);
            // An empty map name means that map is absent.
            if (lib3DsMaterial.texture1_map.name != string.Empty) material.DiffuseTexture = lib3DsMaterial.texture1_map.name;
            if (lib3DsMaterial.bump_map.name != string.Empty) { material.BumpTexture = lib3DsMaterial.bump_map.name; material.BumpMapScale = lib3DsMaterial.bump_map.scale[0]; }
            if (lib3DsMaterial.self_illum_map.name != string.Empty) material.EmissiveTexture = lib3DsMaterial.self_illum_map.name;
            if (lib3DsMaterial.specular_map.name != string.Empty) material.SpecularTexture = lib3DsMaterial.specular_map.name;
            if (lib3DsMaterial.reflection_map.name != string.Empty) material.EnvironmentTexture = lib3DsMaterial.reflection_map.name;
            // Alpha is one minus transparency, so a transparency of 0.25 gives an alpha of 0.75.
            material.DiffuseColor = new(lib3DsMaterial.diffuse[0], lib3DsMaterial.diffuse[1], lib3DsMaterial.diffuse[2], 1 - lib3DsMaterial.transparency);
            material.AmbientColor = new(lib3DsMaterial.ambient[0], lib3DsMaterial.ambient[1], lib3DsMaterial.ambient[2]);
            material.SpecularColor = new(lib3DsMaterial.specular[0], lib3DsMaterial.specular[1], lib3DsMaterial.specular[2]);
            // Shininess is scaled by 256, so 0.5 becomes a power of 128.
            material.SpecularPower = lib3DsMaterial.shininess * 256;
            material.DoubleSided=lib3DsMaterial.two_sided;
            // Clamping is forced when the diffuse map carries the no-tile flag.
            material.ForceTextureClamp = (lib3DsMaterial.texture1_map.flags & Lib3dsTextureMapFlags.LIB3DS_TEXTURE_NO_TILE) == Lib3dsTextureMapFlags.LIB3DS_TEXTURE_NO_TILE;
        }
    }

    private void ReadNode(Lib3dsNode node)
    {
        // Each lib3ds node gets its own scene node under the current top. That node stays on the
        // stack while its mesh and children are read, so their transforms and parts attach beneath
        // it.
        SceneGraphNode transformationNode = new();
        attachToStack.Peek().AddChild(transformationNode);
        attachToStack.Push(transformationNode);
        if (node.type == Lib3dsNodeType.LIB3DS_NODE_MESH_INSTANCE) ReadMesh(node as Lib3dsMeshInstanceNode);
        foreach (Lib3dsNode childNode in node.childs) ReadNode(childNode);
        attachToStack.Pop();
    }

    private void ProcessTransformationsAndAnimations(Lib3dsMeshInstanceNode node)
    {
        // A track becomes an animation only with at least two keys. Key values are stored relative
        // to node.pos because the static translation is added afterwards; for example, pos
        // (10,0,0) and key (12,0,0) give (2,0,0).
        if (node.pos_track.keys.Count > 1)
        {
            Animation animation = new();
            attachToStack.Peek().TransformItems.Add(animation);
            foreach (Lib3dsKey key in node.pos_track.keys)
            {
                AnimationKeyTranslation translationKey = new(key.frame, key.value[0] - node.pos[0], key.value[1] - node.pos[1], key.value[2] - node.pos[2]);
                animation.AddKey(translationKey);
            }
            animation.EnsureZeroTimeKey();
        }
        // Items are appended in this order: position animation, translation, rotation animation,
        // rotation, scale. Each static part is skipped when it has no effect.
        if (node.pos[0] != 0 || node.pos[1] != 0 || node.pos[2] != 0)
        {
            Transformation transformation = new();
            transformation.SetTranslation(node.pos[0], node.pos[1], node.pos[2]);
            attachToStack.Peek().TransformItems.Add(transformation);
        }

        if (node.rot_track.keys.Count > 1)
        {
            Animation animation = new();
            attachToStack.Peek().TransformItems.Add(animation);
            double angle = 0;
            foreach (Lib3dsKey key in node.rot_track.keys)
            {
                // Key angles are radians whose sign is flipped, converted to degrees and summed,
                // so each key holds the running total; two keys of 0.5 give about -28.65 and then
                // -57.30 degrees.
                angle += -key.value[3] * 180 / Math.PI;
                AnimationKeyRotation rotationKey = new(key.frame, new(key.value[0], key.value[1], key.value[2]), angle);
                animation.AddKey(rotationKey);
            }
            animation.EnsureZeroTimeKey();
        }
        // Only x, y and z are checked, since the identity quaternion has only w set.
        if (node.rot[0] != 0 || node.rot[1] != 0 || node.rot[2] != 0)
        {
            Transformation transformation = new();
            transformation.SetRotation(new Quaternion(node.rot[0], node.rot[1], node.rot[2], node.rot[3]));
            attachToStack.Peek().TransformItems.Add(transformation);
        }

        if (node.scl[0] != 1 || node.scl[1] != 1 || node.scl[2] != 1)
        {
            Transformation transformation = new();
            transformation.SetScale(node.scl[0], node.scl[1], node.scl[2]);
            attachToStack.Peek().TransformItems.Add(transformation);
        }
    }

    private void ReadMesh(Lib3dsMeshInstanceNode node)
    {
        ProcessTransformationsAndAnimations(node);
        // Transforms were attached before this check, so a node with a missing or empty mesh still
        // keeps them.
        Lib3dsMesh mesh = LIB3DS.lib3ds_file_mesh_for_node(m3dsFile, node); if (mesh == null || mesh.vertices == null || mesh.vertices.Count == 0) return;
        List<Vertex> vertices = [];
        float[,] matrix = new float[4, 4];
        LIB3DS.lib3ds_matrix_copy(matrix, mesh.matrix);
        // Vertices are multiplied by the inverse of the mesh matrix and then shifted by the node
        // pivot.
        LIB3DS.lib3ds_matrix_inv(matrix);
        foreach (Lib3dsVertex vertex in mesh.vertices)
        {
            float[] transformed = new float[3]; LIB3DS.lib3ds_vector_transform(transformed, matrix, vertex);
            Vector3D vector = new(transformed); Vector3D nodePivot = new(node.pivot); vertices.Add(new(vector - nodePivot));
        }
        // Texture coordinates are matched to vertices by index.
        if (mesh.texcos != null) for (int i = 0; i < mesh.texcos.Count; i++) vertices[i].TexCoor = new Vector2D(mesh.texcos[i].s, mesh.texcos[i].t);
        // One normal per face corner, stored at index face * 3 + corner.
        float[][] normals = new float[3 * mesh.nfaces][]; for (int i = 0; i < 3 * mesh.nfaces; i++) normals[i] = new float[3];
        LIB3DS.lib3ds_mesh_calculate_vertex_normals(mesh, normals);
        int lod = 100;
        // A name containing _lod_ takes its level of detail from the text up to the next
        // underscore; for example, wheel_lod_50_left gives 50. Other names use 100, and
        // non-numeric text throws into ReadFormat's catch.
        if (node.name.Contains("_lod_")) { string lodString = node.name.Substring(node.name.IndexOf("_lod_") + 5); if (lodString.Contains('_')) lodString = lodString.Substring(0, lodString.IndexOf('_')); lod = Convert.ToInt32(lodString); }
        // The starting part has a default material; the first face with a material index of 0 or
        // more replaces it.
        int currentMaterial = -1; ModelPart part = ObjectModel.GetPart(attachToStack.Peek(), new Material(), lod); List<Triangle> triangles = [];
        for (int i = 0; i < mesh.nfaces; i++)
        {
            // Consecutive faces that share a material are batched, and the batch is flushed
            // whenever the material changes. A face without a material (index -1) gets a default
            // material.
            if (currentMaterial != mesh.faces[i].material) { if (triangles.Count > 0) { part.AddTriangles(triangles); triangles = []; } 
                currentMaterial = mesh.faces[i].material;
                part = ObjectModel.GetPart(attachToStack.Peek(), currentMaterial < 0 ? new Material() : materialList[currentMaterial], lod); }
            Triangle triangle = new();
            triangles.Add(triangle);
            // Vertices are cloned so that every triangle corner can carry its own normal.
            for (int j = 0; j < 3; j++) { triangle.Vertices[j] = vertices[(int)mesh.faces[i].index[j]].Clone();
                triangle.Vertices[j].Normal = new((double)normals[i * 3 + j][0], (double)normals[i * 3 + j][1], (double)normals[i * 3 + j][2], Vector3D.VectorType.Normal); }
        }
        // Flushes the last batch.
        part.AddTriangles(triangles);
    }

    public override bool CanRead(string filename)
    {
        // A file counts as readable when lib3ds can open it; the opened file is freed at once.
        Lib3dsFile? file = LIB3DS.lib3ds_file_open(filename);
        if (file == null) return false;
        LIB3DS.lib3ds_file_free(file);
        return true;
    }

    private void FileIOLog(object self, Lib3dsLogLevel level, int indent, string msg)
    {
        // Errors and warnings are always forwarded, while other messages are forwarded only in
        // debug mode.
        if (level == Lib3dsLogLevel.LIB3DS_LOG_ERROR) RaiseLogEvent(msg, Interfaces.Events.EventLogLevel.Error);
        else if (level == Lib3dsLogLevel.LIB3DS_LOG_WARN) RaiseLogEvent(msg, Interfaces.Events.EventLogLevel.Warning);
        else if (ObjectReaderSettings.Default.DebugMode) RaiseLogEvent(msg, Interfaces.Events.EventLogLevel.Information);
    }

    internal override void CleanUp()
    {
        // Drops the references held from the last read.
        m3dsFile = null!; currentObject = null!; materialList = null!; attachToStack = null!;
    }
}
