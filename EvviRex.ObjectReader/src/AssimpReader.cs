/*
 * Imports a model file through Assimp and turns its node tree, meshes, materials and node
 * animations into one ObjectModel inside a Scenery. Read imports with the real-time
 * maximum-quality preset and converts all materials into materialList first, so meshes can pick
 * theirs by index. It then walks the node tree recursively with ProcessNode, which moves
 * currentParent down and back up as it goes. The fields obj, currentParent, scene and materialList
 * carry state through that walk, so one instance should read one file at a time, and CleanUp
 * clears them afterwards.
 */
using Assimp;
using EvviRex.Geometry;
using EvviRex.Interfaces;
using EvviRex.ObjectModel3D;
using System.Collections.Generic;
using System;
using System.IO;
using Material = EvviRex.ObjectModel3D.Material;
using Animation = EvviRex.Geometry.Animation;

namespace EvviRex.ObjectReader
{
	/// <summary>
	/// Reader for various 3D model formats using Assimp library
	/// For Assimp supporting all input formats please see https://github.com/assimp/assimp
	/// </summary>
	public class AssimpReader : ISceneryReader, TransmitEventLogMessage, TransmitProgressMessage
	{
		private ObjectModel? obj;
		/// <summary>
		/// Scene graph node that new nodes and mesh parts attach to; ProcessNode points it at each
		/// new node while handling that node's meshes and children, then restores it.
		/// </summary>
		private SceneGraphNode? currentParent;
		private Scene? scene;
		/// <summary>
		/// Converted materials in the same order as scene.Materials, so an Assimp mesh's
		/// MaterialIndex selects the matching entry.
		/// </summary>
		private List<Material>? materialList;

		public event EventLogMessage? EventLogMessage;
		public event ProgressMessage? ProgressMessage;

		private void RaiseLogEvent(string message, EventLogLevel level)
		{
			if (EventLogMessage != null)
			{
				EventLogMessage.Invoke(message, "AssimpReader", DateTime.Now, level);
			}
		}

		private void RaiseProgressEvent(double progress)
		{
			if (ProgressMessage != null)
			{
				ProgressMessage.Invoke(progress, "Reading Assimp");
			}
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public AssimpReader()
		{
			EventDistributor.Instance.RegisterComponent(this);
		}

		/// <summary>
		/// Destructor
		/// </summary>
		~AssimpReader()
		{
			EventDistributor.Instance.UnRegisterComponent(this);
		}

		public bool HasParentReader() { return false; }

		/// <summary>
		/// Read 3d scenery file.
		/// </summary>
		/// <param name="filename">File name</param>
		/// <returns>3d scenery</returns>
		public Scenery Read(string filename)
		{
			RaiseLogEvent("Starting reading of file " + filename, EventLogLevel.Debug);
			RaiseProgressEvent(0);

			Scenery scen = new Scenery();
			try
			{
				AssimpContext importer = new AssimpContext();
				// Any exception from the import is logged as a warning and turned into an empty
				// Scenery, so callers never see it.
				scene = importer.ImportFile(filename, PostProcessPreset.TargetRealTimeMaximumQuality);
			}
			catch (Exception e)
			{
				RaiseLogEvent(e.Message, EventLogLevel.Warning);
				return new Scenery();
			}

			if (scene != null)
			{
				UpAxis upAxis = ObjectReaderSettings.Default.UpAxis;
				// The comparison is case-insensitive, and for .dae and .3ds it overrides the
				// configured up axis with Y.
				if (Path.GetExtension(filename).ToLower() == ".dae" 
					|| Path.GetExtension(filename).ToLower() == ".3ds")
				{
					// Collada is always Y-up
					upAxis = UpAxis.Y;
				}
				// Must run before ProcessNode, because AddMesh looks up materialList by each
				// mesh's material index.
				ProcessMaterials(scene.Materials);
				obj = new ObjectModel(upAxis, -999);
				// The Assimp root node is added as a child of the model's own root node.
				currentParent = obj.RootNode;
				ProcessNode(scene.RootNode);
				obj.Name = Path.GetFileNameWithoutExtension(filename);
				obj.FilePath = filename;
				obj.SetAlphaTextures();
				obj.CleanUp();
				scen.AddItem(obj);
				RaiseLogEvent("Finished reading objects", EventLogLevel.Debug);
				RaiseProgressEvent(1);
			}
			else
			{
				RaiseLogEvent("Failed to read file " + filename, EventLogLevel.Warning);
			}
			return scen;
		}

		private void ProcessMaterials(List<Assimp.Material> matList)
		{
			materialList = new List<Material>();
			foreach (Assimp.Material mat in matList)
			{
				Material material = ConvertMaterial(mat);
				materialList.Add(material);
			}
		}

		private void ProcessNode(Assimp.Node node)
		{
			// For writing XML directly, empty nodes are important to determine LOD
			SceneGraphNode newNode = new SceneGraphNode();
			newNode.Name = node.Name;
			// A node keeps LOD 100 unless its name holds "_lod_" followed by digits. For
			// "wing_lod_50b" the text after the tag is "50b", which is cut at the first non-digit
			// to "50", giving LOD 50. For "wing_lod_x" the cut leaves an empty string, TryParse
			// fails, newNode.LOD is not set, and meshes still use 100.
			int lod = 100;
			if(node.Name.Contains("_lod_"))
			{
				string lodSub = node.Name.Substring(node.Name.IndexOf("_lod_") + 5);
				for (int i = 0; i < lodSub.Length; i++)
				{
					if(!char.IsNumber(lodSub[i]))
					{
						lodSub = lodSub.Substring(0, i);
						break;
					}
				}
				if (int.TryParse(lodSub, out int parsedLod))
				{
					lod = parsedLod;
					newNode.LOD = lod;
				}
			}

			Transformation transform = new Transformation();
			transform.Matrix = GetMatrix(node.Transform);
			newNode.TransformItems.Add(transform);
			currentParent!.AddChild(newNode);

			// Saving and restoring the parent after the children are done lets sibling nodes
			// attach to the same parent rather than to each other.
			SceneGraphNode previousParent = currentParent;
			currentParent = newNode;

			// Draw all meshes assigned to this node
			foreach (int meshIndex in node.MeshIndices)
			{
				Assimp.Mesh mesh = scene!.Meshes[meshIndex];
				AddMesh(mesh, lod);
			}

			// Channels are matched to this node only by name, and each match adds its own
			// transform items after the node's static matrix.
			if (scene!.HasAnimations)
			{
				foreach (Assimp.Animation a in scene.Animations)
				{
					foreach (NodeAnimationChannel animChan in a.NodeAnimationChannels)
					{
						if(node.Name == animChan.NodeName)
						{
							// the caveat of this implementation is that currently one Node can only have one
							// animation with one duration set via the .dae file
							// as postADD, that is perfectly fine
							AddAnimation(newNode, animChan);
						}
					}
				}
			}

			// Recursively call ProcessNode on all children of the current node
			foreach (Assimp.Node child in node.Children)
			{
				ProcessNode(child);
			}

			currentParent = previousParent;
		}

		/// <summary>
		/// Linear search of obj.NodeList that returns the first node whose name matches exactly, or
		/// null.
		/// </summary>
		private SceneGraphNode? FindNode(string name)
		{
			foreach (SceneGraphNode node in obj!.NodeList)
			{
				if (node.Name == name)
				{ return node; }

			}
			return null;
		}

		private void AddAnimation(SceneGraphNode newNode, NodeAnimationChannel animChan)
		{
			// Positions become offsets from the first key, because prevKey is never advanced. Keys
			// at (2,0,0) and (5,1,0) become (0,0,0) and (3,1,0). Key times are multiplied by the
			// AnimationScaling setting.
			if(animChan.HasPositionKeys)
			{
				Animation anim = new Animation();
				// make animation relative to the first key
				VectorKey prevKey = animChan.PositionKeys[0];
				foreach (VectorKey animKey in animChan.PositionKeys)
				{
					VectorKey key = animKey;
					AnimationKey animationKey = new AnimationKey(key.Time * ObjectReaderSettings.Default.AnimationScaling,
						key.Value.X - prevKey.Value.X, key.Value.Y - prevKey.Value.Y, key.Value.Z - prevKey.Value.Z);
					anim.AddKey(animationKey, false);
				}
				anim.SortKeysAndSetLength();
				anim.EnsureZeroTimeKey();
				newNode.TransformItems.Add(anim);
			}

			// Rotation keys keep their quaternion X, Y, Z and W unchanged and go into a separate
			// Animation from the position keys.
			if(animChan.HasRotationKeys)
			{
				Animation anim = new Animation();
				foreach (QuaternionKey animKey in animChan.RotationKeys)
				{
					QuaternionKey key = animKey;
					AnimationKey animationKey = new AnimationKey(key.Time * ObjectReaderSettings.Default.AnimationScaling,
						key.Value.X, key.Value.Y, key.Value.Z, key.Value.W);
					anim.AddKey(animationKey, false);
				}
				anim.SortKeysAndSetLength();
				anim.EnsureZeroTimeKey();
				newNode.TransformItems.Add(anim);
			}
		}

		private void AddMesh(Assimp.Mesh mesh, int lod)
		{
			// Only meshes whose first face has three indices are added; all other meshes are
			// skipped.
			if(mesh.Faces[0].IndexCount == 3) // has all 3D vectors
			{
				// Parts are grouped by the current node, the material and the LOD parsed from the
				// node name.
				ModelPart modelPart = obj!.GetPart(currentParent!, materialList![mesh.MaterialIndex], lod, false);
				uint[] indeces = mesh.GetUnsignedIndices();
				float[] vertices = VectorToFloatArray(mesh.Vertices);
				float[] normals = VectorToFloatArray(mesh.Normals);
				// Only the first two components (u, v) of texture channel 0 are kept.
				float[] texCoords = VectorToFloatArray(mesh.TextureCoordinateChannels[0], 2);
				float[]? vertexColors = null;
				if(mesh.HasVertexColors(0))
				{ vertexColors = VectorToFloatArray(mesh.VertexColorChannels[0]); }
				modelPart.AppendGeometry(indeces, vertices, normals, texCoords, null, null, null, vertexColors);
			}
		}

		/// <summary>
		/// Flattens colours into RGBA order, four floats each; two colours give eight floats, r0 g0
		/// b0 a0 r1 g1 b1 a1.
		/// </summary>
		private float[] VectorToFloatArray(List<Color4D> vector)
		{
			int count = vector.Count;
			float[] newArray = new float[count * 4];
			for (int i = 0; i < count; i++)
			{
				for (int n = 0; n < 4; n++)
				{ newArray[4 * i + n] = vector[i][n]; }
			}
			return newArray;
		}

		/// <summary>
		/// Flattens vectors, keeping the first numElem components of each; with numElem 2, (0.5,
		/// 0.25, 0) becomes 0.5, 0.25.
		/// </summary>
		private float[] VectorToFloatArray(List<Vector3D> vector, int numElem = 3)
		{
			int count = vector.Count;
			float[] newArray = new float[count * numElem];
			for(int i = 0; i < count; i++)
			{
				for(int n = 0; n < numElem; n++)
				{ newArray[numElem * i + n] = vector[i][n]; }
			}
			return newArray;
		}

		private Material ConvertMaterial(Assimp.Material m)
		{
			Material mat = new Material();
			if (m.HasName)
			{ mat.Name = m.Name; }
			mat.DoubleSided = m.IsTwoSided;

			// messy, but every format is quite different and PBR (Physical Based Rendering) is fairly new
			if (m.IsPBRMaterial == false)
			{ ConvertNormalMaterial(m, mat); }
			else
			{ ConvertPbrMaterial(m, mat); }

			return mat;
		}

		private void ConvertNormalMaterial(Assimp.Material m, Material mat)
		{
			if(m.HasColorDiffuse)
			{
				mat.DiffuseColor = ConvertColor(m.ColorDiffuse);
				// Opacity is applied only when strictly between 0 and 1. At 0.4 the diffuse alpha
				// becomes 0.4 and the material is set transparent; values of 0 or 1 leave the
				// diffuse colour's own alpha.
				if (m.HasOpacity && m.Opacity > 0.0 && m.Opacity < 1.0)
				{
					mat.DiffuseColor.a = m.Opacity;
					mat.SetDefaultTransparent(mat.DiffuseColor.A);
				}
			}
			if (m.HasColorSpecular)
			{ mat.SpecularColor = ConvertColor(m.ColorSpecular); }
			if (m.HasColorAmbient)
			{ mat.AmbientColor = ConvertColor(m.ColorAmbient); }
			if (m.HasColorEmissive)
			{ mat.EmissiveColor = ConvertColor(m.ColorEmissive); }

			if (m.HasTextureDiffuse)
			{ mat.DiffuseTexture = MakeRelativePath(m.TextureDiffuse.FilePath); }
			if (m.HasTextureSpecular)
			{ mat.SpecularTexture = MakeRelativePath(m.TextureSpecular.FilePath); }
			// A normal map is stored as the bump texture along with Assimp's bump scaling.
			if (m.HasTextureNormal)
			{
				mat.BumpTexture = MakeRelativePath(m.TextureNormal.FilePath);
				mat.BumpMapScale = m.BumpScaling;
			}
			if (m.HasTextureEmissive)
			{ mat.EmissiveTexture = MakeRelativePath(m.TextureEmissive.FilePath); }
		}

		private void ConvertPbrMaterial(Assimp.Material m, Material mat)
		{
			mat.IsPBRMaterial = true;
			if(m.PBR.HasTextureBaseColor)
			{ mat.DiffuseTexture = MakeRelativePath(m.PBR.TextureBaseColor.FilePath); }
			// there doesn't seem to be a way to hand bump map scaling
			if (m.PBR.HasTextureNormalCamera)
			{ mat.BumpTexture = MakeRelativePath(m.PBR.TextureNormalCamera.FilePath); }
			if (m.PBR.HasTextureMetalness)
			{ mat.MetalSmoothAOTexture = MakeRelativePath(m.PBR.TextureMetalness.FilePath); }
		}

		/// <summary>
		/// Remove the windows file path from texture file path leaving only the filename
		/// </summary>
		/// <param name="filePath"></param>
		/// <returns>Filename without the windows file path</returns>
		private string MakeRelativePath(string filePath)
		{
			// A path holding a colon, such as a drive-letter path like C:\tex\wood.png, is cut
			// down to wood.png; a path without one, like tex/wood.png, is returned unchanged.
			if(filePath.Contains(":"))
			{ return Path.GetFileName(filePath); }
			return filePath;
		}

		private Color ConvertColor(Color4D color)
		{
			return new Color(color.R, color.G, color.B, color.A);
		}

		/// <summary>
		/// Copies the Assimp matrix row by row, A through D, into a 4x4 double array.
		/// </summary>
		private EvviRex.Geometry.Matrix GetMatrix(Assimp.Matrix4x4 matrix)
		{
			return new EvviRex.Geometry.Matrix(new double[4, 4] { {matrix.A1, matrix.A2, matrix.A3, matrix.A4 },
				{ matrix.B1, matrix.B2, matrix.B3, matrix.B4 }, { matrix.C1, matrix.C2, matrix.C3, matrix.C4 },
				{ matrix.D1, matrix.D2, matrix.D3, matrix.D4 }});
		}

		/// <summary>
		/// GetExtension and GetDescription are parallel arrays, matched by position.
		/// </summary>
		public string[] GetExtension() { return new string[] { "fbx", "dae", "stl", "dxf", "blend" }; }
		public string[] GetDescription() { return new string[] {"AutoDesk FBX", "COLLADA", "Stereolithography",
			"AutoCad DXF", "Blender project"}; }

		/// <summary>
		/// Determine if this reader can read a certain input file.
		/// </summary>
		/// <param name="filename">Filename of the file</param>
		/// <returns>True if the file can be read</returns>
		public bool CanRead(string filename)
		{
			// Accepts only these five extensions, compared in lower case.
			if (Path.GetExtension(filename.ToLower()) == ".fbx"
				|| Path.GetExtension(filename.ToLower()) == ".dae"
				|| Path.GetExtension(filename.ToLower()) == ".stl"
				|| Path.GetExtension(filename.ToLower()) == ".dxf"
				|| Path.GetExtension(filename.ToLower()) == ".blend")
			{ return true; }
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Clean up memory.
		/// </summary>
		public void CleanUp()
		{
			// Releases the imported scene and the built model so they can be collected once the
			// caller holds the Scenery.
			obj = null;
			currentParent = null;
			scene = null;
			materialList = null;
		}
	}
}
