/*
 * Imports model files through the Assimp library and turns the imported scene into one ObjectModel
 * inside a Scenery. ReadFormat imports the file and converts the materials into a list in Assimp's
 * order. It then gives every bone name found in any mesh an index and walks the node tree
 * recursively, creating scene graph nodes, animation tracks and mesh parts. Finally it attaches
 * bone offset matrices to the mesh parts created during the walk. These steps share their working
 * state through instance fields, so they must run in this order, and CleanUp clears that state
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EvviRex.Geometry;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Object.DataModel.Interfaces;
using Assimp;
using Bone = EvviRex.Object.DataModel.Bone;
using Color = EvviRex.Object.DataModel.Color;
using Matrix = EvviRex.Geometry.Matrix;
using Material = EvviRex.Object.DataModel.Material;
using Quaternion = EvviRex.Geometry.Quaternion;
using Matrix4x4 = System.Numerics.Matrix4x4;
using Vector3 = System.Numerics.Vector3;
using Vector4 = System.Numerics.Vector4;

namespace EvviRex.Object.Reader;

public class AssimpReader : ObjectReader
{
  private ObjectModel _objectModel;
  /// <summary>
  /// Parent that ProcessNode attaches new nodes to; it is saved and restored around each recursion
  /// so that siblings share the same parent.
  /// </summary>
  private SceneGraphNode _currentParent;
  private Scene _scene;
  /// <summary>
  /// Converted materials in the same order as the scene's material list, so an Assimp mesh's
  /// MaterialIndex selects its converted material directly.
  /// </summary>
  private List<Material> _materials;
  /// <summary>
  /// Bone name to a dense index in first-seen order. The same index is used for Bone nodes,
  /// per-vertex bone indices and bone pose transformations.
  /// </summary>
  private Dictionary<string, int> _boneIndices;
  /// <summary>
  /// Each Assimp mesh mapped to the model part its geometry was appended to; AddMesh fills it and
  /// AddBonePoseTransformations reads it.
  /// </summary>
  private Dictionary<Assimp.Mesh, ModelPart> _meshModelPartMapping;

  internal AssimpReader() : base(false, ["fbx", "dae", "stl", "dxf", "blend"],
    ["AutoDesk FBX", "COLLADA", "Stereolithography", "AutoCad DXF", "Blender project"],
    [ShortFormat.FBX, ShortFormat.DAE, ShortFormat.STL, ShortFormat.DXF, ShortFormat.BLEND], [], false, TextureLayoutStyle.NotSpecified)
  {
  }
  
  internal override Scenery ReadFormat(string filename, List<string> liveries = null)
  {
    var scenery = new Scenery();
    // An import failure is logged and an empty Scenery is returned, so callers get no object model
    // rather than an exception.
    try
    {
      var ctx = new AssimpContext();
      _scene = ctx.ImportFile(filename, PostProcessPreset.TargetRealTimeMaximumQuality);
    }
    catch (Exception e)
    {
      RaiseLogEvent(e.Message, Interfaces.Events.EventLogLevel.Error);
      return new Scenery();
    }

    if (_scene != null)
    {
      // The up axis comes from the settings unless the extension is .dae or .3ds, which are forced
      // to right-handed Y-up.
      var upAxis = ObjectReaderSettings.Default.UpAxisDefaultZ;
      if (string.Equals(Path.GetExtension(filename), ".dae", StringComparison.OrdinalIgnoreCase) ||
          string.Equals(Path.GetExtension(filename), ".3ds", StringComparison.OrdinalIgnoreCase))
      {
        upAxis = UpAxis.RightHandedYUp;
      }
      // Materials and bone indices must exist before ProcessNode, which looks them up. The pose
      // step runs last because it needs the mesh-to-part mapping filled during the walk.
      ProcessMaterials(_scene.Materials);
      _objectModel = new ObjectModel(upAxis, -999);
      _currentParent = _objectModel.RootNode;
      ScanBones();
      ProcessNode(_scene.RootNode);
      AddBonePoseTransformations();
      scenery.AddItem(_objectModel);
    }
    else
    {
      RaiseLogEvent("Failed to read file " + filename, Interfaces.Events.EventLogLevel.Error);
    }
    return scenery;
  }
  
  private void AddBonePoseTransformations()
  {
    // Meshes that AddMesh skipped have no mapping and get no pose transformations. Each bone's
    // offset matrix is stored under its global bone index.
    foreach (var mesh in _scene.Meshes)
    {
      if (_meshModelPartMapping.TryGetValue(mesh, out var meshOnceRen))
      {
        foreach (var bone in mesh.Bones)
        {
          var t = new Transformation()
          {
            Matrix = GetMatrix(bone.OffsetMatrix)
          };
          ((MeshPart)meshOnceRen).SetBonePoseTransformation(_boneIndices[bone.Name], t);
        }
      }
    }
  }
  
  /// <summary>
  /// Indices are dense, starting at 0, and a bone shared by several meshes gets one index. For
  /// example, mesh A with "hip","knee" and mesh B with "knee","foot" give hip 0, knee 1, foot 2.
  /// The mesh-to-part mapping is also reset here, so this must run before ProcessNode.
  /// </summary>
  private void ScanBones()
  {
    _boneIndices = new Dictionary<string, int>();
    _meshModelPartMapping = new Dictionary<Assimp.Mesh, ModelPart>();
    foreach (var mesh in _scene.Meshes)
    {
      if (mesh.HasBones)
      {
        foreach (var bone in mesh.Bones)
        {
          if (!_boneIndices.ContainsKey(bone.Name))
          {
            var index = _boneIndices.Count;
            _boneIndices.Add(bone.Name, index);
          }
        }
      }
    }
  }
  
  private void ProcessMaterials(List<Assimp.Material> matList)
  {
    _materials = [];
    foreach (var assimpMat in matList)
    {
      var mat = ConvertMaterial(assimpMat);
      _materials.Add(mat);
    }
  }
  
  private void ProcessNode(Node node)
  {
    // create Node
    var newNode = new SceneGraphNode();
    // A node whose name matches a bone becomes a Bone carrying that index; any other node stays a
    // plain SceneGraphNode.
    if (_boneIndices.TryGetValue(node.Name, out var value))
    {
      newNode = new Bone(value);
    }
    var lod = DetermineLod(node.Name);
    newNode.Lod = lod;
    newNode.Name = node.Name;
    
    // The node's local transform is always the first transform item; AddAnimation reads the rest
    // pose from index 0.
    var t = new Transformation()
    {
      Matrix = GetMatrix(node.Transform)
    };
    newNode.TransformItems.Add(t);
    
    AddAnimations(node.Name, newNode);

    // The node is attached to the current parent and then becomes the parent for its own meshes
    // and children. The previous parent is restored after the children are done.
    _currentParent.AddChild(newNode);
    var lastParent = _currentParent;
    _currentParent = newNode;

    foreach (var meshIndex in node.MeshIndices)
    {
      var mesh = _scene.Meshes[meshIndex];
      // Meshes inherit the LOD parsed from the owning node's name.
      AddMesh(mesh, lod);
    }

    foreach (var child in node.Children)
    {
      ProcessNode(child);
    }

    _currentParent = lastParent;
  }
  
  /// <summary>
  /// Names without "_lod_" get level 100. Otherwise the digits right after the marker are the
  /// level, e.g. "wheel_lod_2_left" gives 2. If no digit follows, the level stays 100.
  /// </summary>
  private static int DetermineLod(string name)
  {
    var lod = 100;

    if (name.Contains("_lod_"))
    {
      // Adding 5 skips the marker itself, and IndexOf takes the first occurrence. For "body_lod_"
      // the remainder is empty, so the level stays 100.
      var lodString = name.Substring(name.IndexOf("_lod_", StringComparison.Ordinal) + 5);
  
      for (var i = 0; i < lodString.Length; i++)
      {
        if (!char.IsNumber(lodString[i]))
        {
          lodString = lodString.Substring(0, i);
          break;
        }
      }
      if (lodString.Length > 0)
      {
        lod = Convert.ToInt32(lodString);
      }
    }
    return lod;
  }
  
  private void AddAnimations(string name, SceneGraphNode newNode)
  {
    if (!_scene.HasAnimations)
    {
      return;
    }

    // Every animation contributes the channels whose NodeName equals this node's name. With
    // OnlyImportFirstAnimation the loop stops after the first animation even if it had no channel
    // for this node.
    foreach (var nodeAnimation in _scene.Animations)
    {
      foreach (var animChan in nodeAnimation.NodeAnimationChannels.Where(animChan => animChan.NodeName == name))
      {
        AddAnimation(newNode, animChan, nodeAnimation.Name);
      }
      if (ObjectReaderSettings.Default.OnlyImportFirstAnimation)
      {
        break;
      }
    }
  }
  
  /// <summary>
  /// Each key type present adds its own Animation item after the rest transform. The keys are
  /// stored relative to the rest pose taken from TransformItems[0].
  /// </summary>
  private static void AddAnimation(SceneGraphNode newNode, NodeAnimationChannel animChan, string animationName)
  {
    if (animChan.HasPositionKeys)
    {
      var translation = ((Transformation)newNode.TransformItems[0]).GetTranslation();
      newNode.TransformItems.Add(GetPositionAnimation(animChan.PositionKeys, animationName, translation));
    }
    if (animChan.HasRotationKeys)
    {
      var rotation = ((Transformation)newNode.TransformItems[0]).GetRotationAsQuaternion();
      newNode.TransformItems.Add(GetRotationAnimation(animChan.RotationKeys, animationName, rotation));
    }
    if (animChan.HasScalingKeys)
    {
      var scale = ((Transformation)newNode.TransformItems[0]).GetScales();
      newNode.TransformItems.Add(GetScalingAnimation(animChan.ScalingKeys, animationName, scale));
    }
  }
  
  private static Geometry.Animation NewAnimation(string animationName) => new() { Name = animationName };

  /// <summary>
  /// Called once after all keys are added, so the sorting, the track length and the zero-time key
  /// cover the whole track.
  /// </summary>
  private static Geometry.Animation PostProcessAnimation(Geometry.Animation animation)
  {
    animation.SortKeysAndSetLength();
    animation.EnsureZeroTimeKey();
    return animation;
  }

  private static Geometry.Animation GetPositionAnimation(List<VectorKey> keys, string animationName, Vector3D translation)
  {
    var animation = NewAnimation(animationName);

    foreach (var vectorKey in keys)
    {
      // Key times are multiplied by AnimationScaling, and positions are stored as offsets from the
      // rest translation. For example, rest (1,0,0) with a key (3,0,0) at time 2 and scaling 0.5
      // gives a key at time 1 with offset (2,0,0).
      var keyTranslation = new AnimationKeyTranslation(vectorKey.Time * ObjectReaderSettings.Default.AnimationScaling,
                                                      vectorKey.Value.X - translation.X,
                                                      vectorKey.Value.Y - translation.Y,
                                                      vectorKey.Value.Z - translation.Z);
      animation.AddKey(keyTranslation, false);
    }

    return PostProcessAnimation(animation);
  }

  private static Geometry.Animation GetRotationAnimation(List<QuaternionKey> keys, string animationName,
                                                       Quaternion rotation)
  {
    var animation = NewAnimation(animationName);

    foreach (var vectorKey in keys)
    {
      var q = new Quaternion(vectorKey.Value.X, vectorKey.Value.Y, vectorKey.Value.Z, vectorKey.Value.W);
      // The key is multiplied by the inverse of the rest rotation, so a key equal to the rest
      // rotation yields the identity rotation.
      var animationRotation = Quaternion.Multiply(rotation.Inverse(), q);
      var keyRotation = new AnimationKeyRotation(vectorKey.Time * ObjectReaderSettings.Default.AnimationScaling,
                                               animationRotation.X, animationRotation.Y, animationRotation.Z,
                                               animationRotation.W);
      animation.AddKey(keyRotation, false);
    }

    return PostProcessAnimation(animation);
  }

  private static Geometry.Animation GetScalingAnimation(List<VectorKey> keys, string animationName,
                                                      Vector3D scale)
  {
    var animation = NewAnimation(animationName);

    foreach (var vectorKey in keys)
    {
      // Scales are stored as ratios to the rest scale; for example, rest X scale 2 with a key X of
      // 4 gives 2.
      var keyScale = new AnimationKeyScale(vectorKey.Time * ObjectReaderSettings.Default.AnimationScaling,
                                          vectorKey.Value.X / scale.X, vectorKey.Value.Y / scale.Y,
                                          vectorKey.Value.Z / scale.Z);
      animation.AddKey(keyScale, false);
    }

    return PostProcessAnimation(animation);
  }
  
  private void AddMesh(Assimp.Mesh mesh, int lod)
  {
    // Only the first face is checked. A mesh rejected here gets no part and no mapping entry.
    if (mesh.Faces[0].IndexCount != 3)
      return; // only allow triangles
    
    // The part is chosen by current parent node, the mesh's material and the LOD.
    var newMeshPart = ObjectModel.GetPart(_currentParent, _materials[mesh.MaterialIndex], lod, NodeRepresentation.External, false);
    // TryAdd keeps the first entry, so a mesh referenced by several nodes stays mapped to the
    // first node's part.
    _meshModelPartMapping.TryAdd(mesh, newMeshPart);

    var indices = mesh.GetUnsignedIndices().ToArray();
    var vertices = VectorToFloatArray(mesh.Vertices);
    var normals = VectorToFloatArray(mesh.Normals);
    // Only the first UV channel is used, and numElem 2 keeps U and V while dropping the third
    // component.
    var texCoords = VectorToFloatArray(mesh.TextureCoordinateChannels[0], 2);
    int[] boneIndices = null;
    float[] boneWeights = null;
    if (mesh.HasBones)
    {
      // Four influence slots per vertex: vertex i uses entries 4i to 4i+3 in both arrays.
      boneWeights = new float[4*mesh.VertexCount]; // 4 muss Anzahl in shader sein ...
      boneIndices = new int[4 * mesh.VertexCount]; 
      ProcessBoneWeights(boneWeights, boneIndices, mesh.Bones);
      // Normalization runs after all bones have filled their slots, so each vertex's weight sum
      // becomes 1.
      NormalizeWeights(boneWeights);
      newMeshPart.Material.SkinnedMesh = true;
    }
    float[] colors = null;
    if (mesh.HasVertexColors(0))
    {
      // Vertex colors come only from the first channel, as four floats (RGBA) per vertex.
      colors = VectorToFloatArray(mesh.VertexColorChannels[0]);
    }
    ((MeshPart)newMeshPart).AppendGeometry(indices, vertices, normals, texCoords, boneWeights, boneIndices, null, colors);
  }
  
  /// <summary>
  /// Example: weights 0.6, 0.6, 0, 0 become 0.5, 0.5, 0, 0. A vertex whose weights are all zero is
  /// left untouched.
  /// </summary>
  private static void NormalizeWeights(float[] weights)
  {
    var vertexCount = weights.Length / 4;
    for (var i = 0; i < vertexCount; i++)
    {
      var sum = weights[4 * i] + weights[4 * i + 1] + weights[4 * i + 2] + weights[4 * i + 3];
      if (sum > 0f)
      {
        for (var j = 0; j < 4; j++)
        {
          if (weights[4 * i + j] > 0)
          {
            weights[4 * i + j] /= sum;
          }
        } 
      }
    }
  }
  
  private void ProcessBoneWeights(float[] weights, int[] indices, List<Assimp.Bone> bones)
  {
    foreach (var bone in bones)
    {
      var boneIndex = _boneIndices[bone.Name];
      foreach (var vertexWeight in bone.VertexWeights)
      {
        var vertexId = vertexWeight.VertexID;
        for (var i = 0; i < 4; i++)
        {
          // A weight goes into the first slot whose weight is still zero. A fifth nonzero
          // influence finds no free slot and is dropped, and a weight of exactly 0 leaves the slot
          // free for the next one.
          if (!(weights[4 * vertexId + i] == 0)) continue;
          weights[4 * vertexId + i] = vertexWeight.Weight;
          indices[4 * vertexId + i] = boneIndex;
          break;
        }
      }
    }
  }
  
  /// <summary>
  /// Flattens the vectors as X, Y, Z, W per element.
  /// </summary>
  private static float[] VectorToFloatArray(List<Vector4> vector)
  {
    var vertexCount = vector.Count;
    var arr = new float[vertexCount * 4];
    for (var i = 0; i < vertexCount; i++)
    {
      for (var j = 0; j < 4; j++)
      {
        arr[4 * i + j] = j switch { 0 => vector[i].X, 1 => vector[i].Y, 2 => vector[i].Z, _ => vector[i].W };
      }
    }
    return arr;
  }
  
  /// <summary>
  /// numElem limits how many components are kept per element: 2 keeps X and Y, 3 keeps X, Y and Z.
  /// </summary>
  private static float[] VectorToFloatArray(List<Vector3> vector, int numElem = 3)
  {
    var vertexCount = vector.Count;
    var arr = new float[vertexCount * numElem];
    for (var i = 0; i < vertexCount; i++)
    {
      for (var j = 0; j < numElem; j++)
      {
        arr[numElem * i + j] = j switch { 0 => vector[i].X, 1 => vector[i].Y, _ => vector[i].Z };
      }
    }
    return arr;
  }
  
  private Material ConvertMaterial(Assimp.Material m)
  {
    var  mat = new Material();
    if (m.HasName)
    {
      mat.Name = m.Name;
    }
    mat.DoubleSided = m.IsTwoSided;
    // PBR materials take only the PBR texture branch; the classic colors and textures are not read
    // for them.
    if (!m.IsPBRMaterial)
    {
      ConvertNormalMaterial(m, mat);
    }
    else
    {
      ConvertPbrMaterial(m, mat);
    }
    return mat;
  }
  
  private static void ConvertNormalMaterial(Assimp.Material m, Material mat)
  {
    if (m.HasColorDiffuse)
    {
      mat.DiffuseColor = ConvertColor(m.ColorDiffuse);
      if (m.HasOpacity)
      {
        // Opacity changes the diffuse alpha and transparency only when it is strictly between 0
        // and 1. Values of 0 or 1 leave the diffuse color as read.
        if (m.Opacity is > 0 and < 1)
        {
          mat.DiffuseColor.a = m.Opacity;
          mat.SetDefaultTransparent(mat.DiffuseColor.A);
        }
      }
    }
    if (m.HasColorSpecular)
    {
      mat.SpecularColor = ConvertColor(m.ColorSpecular);
    }
    if (m.HasColorAmbient)
    {
      mat.AmbientColor = ConvertColor(m.ColorAmbient);
    }
    if (m.HasColorEmissive)
    {
      mat.EmissiveColor = ConvertColor(m.ColorEmissive);
    }
    if (m.HasTextureDiffuse)
    { 
      mat.DiffuseTexture =  MakeRelativePath(m.TextureDiffuse.FilePath);
    }
    if (m.HasTextureSpecular)
    {
      mat.SpecularTexture =  MakeRelativePath(m.TextureSpecular.FilePath);
    }
    if (m.HasTextureNormal)
    {
      mat.BumpTexture =  MakeRelativePath(m.TextureNormal.FilePath);
      // The bump scale is copied only together with a normal texture.
      mat.BumpMapScale = m.BumpScaling;
    }
    if (m.HasTextureEmissive)
    {
      mat.EmissiveTexture =  MakeRelativePath(m.TextureEmissive.FilePath);
    }
  }
  
  private static void ConvertPbrMaterial(Assimp.Material m, Material mat)
  {
    mat.IsPbrMaterial = true;
    if (m.PBR.HasTextureBaseColor)
    {
      mat.DiffuseTexture =  MakeRelativePath(m.PBR.TextureBaseColor.FilePath);
    }
    if (m.PBR.HasTextureNormalCamera)
    {
      mat.BumpTexture =  MakeRelativePath(m.PBR.TextureNormalCamera.FilePath);
    }
    if (m.PBR.HasTextureMetalness)
    {
      // The metalness texture is stored in the combined metallic/smoothness/AO slot, and no PBR
      // colors are copied.
      mat.MetallicSmoothAoTexture =  MakeRelativePath(m.PBR.TextureMetalness.FilePath);
    }
  }
  
  private static string MakeRelativePath(string filePath)
  {
    // A path with a colon, such as one with a drive letter, is reduced to its file name, so
    // "C:\tex\wood.png" becomes "wood.png". Paths like "tex/wood.png" are returned unchanged.
    if (!filePath.Contains(':'))
    {
      return filePath;
    }
    return Path.GetFileName(filePath);
  }
  
  private static Color ConvertColor(Vector4 color)
  {
    return new Color(color.X, color.Y, color.Z, color.W);
  }
  
  private static Matrix GetMatrix(Matrix4x4 matrix)
  {
    // Copies the elements row by row (M11 to M14 form the first row) without transposing, widening
    // float to double.
    double[,] array = new double[,] { { matrix.M11, matrix.M12, matrix.M13, matrix.M14 },
                                      { matrix.M21, matrix.M22, matrix.M23, matrix.M24 },
                                      { matrix.M31, matrix.M32, matrix.M33, matrix.M34 },
                                      { matrix.M41, matrix.M42, matrix.M43, matrix.M44 } };
    return new Matrix(array);
  }

  public override bool CanRead(string filename)
  {
    // The extension check uses the lower-cased name and accepts the same five extensions the
    // constructor registers.
    return Path.GetExtension(filename.ToLower()) == ".fbx" ||
           Path.GetExtension(filename.ToLower()) == ".dae" ||
           Path.GetExtension(filename.ToLower()) == ".stl" ||
           Path.GetExtension(filename.ToLower()) == ".dxf" ||
           Path.GetExtension(filename.ToLower()) == ".blend";
  }
  
  internal override void CleanUp()
  {
    // Drops all per-read state; ReadFormat and ScanBones recreate every field on the next read.
    _objectModel = null;
    _currentParent = null;
    _scene = null;
    _materials = null;
    _boneIndices = null;
    _meshModelPartMapping = null;
  }
}
