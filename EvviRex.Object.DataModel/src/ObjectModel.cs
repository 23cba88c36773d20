/*
 * Holds one 3D object as a scene graph rooted at RootNode, together with model-wide settings such
 * as the active LOD and representation, liveries, tags and radius or bounding-box overrides.
 * Material, part, bone, texture and LOD queries are rebuilt from NodeList on every call, so they
 * always match the current graph. Scale, Move and Rotate wrap the root in a new node that carries
 * one Transformation, then usually run OptimizeSceneGraph. That method applies a fixed sequence of
 * collapse passes, driven by ObjectModel3DSettings.Default. The extraction methods
 * RemoveRepresentation, GetOnlyRepresentation and GetOnlyLOD work on a Clone. They swap unwanted
 * content nodes for plain nodes that keep their children, then prune with RemoveEmptyNodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRex.Utils;
using EvviRex.Utils.FS;
using EvviRex.Geometry;

namespace EvviRex.Object.DataModel
{
	/// <summary>
	/// The main model of object data.
	/// </summary>
	public class ObjectModel : ISceneryItem
	{
		#region Class members

		/// <summary>
		/// Backing field for Name; the constructor sets it to an empty string, so the getter's
		/// null-forgiving access is non-null after construction.
		/// </summary>
		private string? _name;
		/// <summary>
		/// Fixed at construction; GetPart(parent, mat, representation) gives it to newly created
		/// parts, and Clone passes it on to the copy.
		/// </summary>
		private readonly int _defaultLod;
		/// <summary>
		/// One value per tag: AddTag overwrites, while CopyTags uses Dictionary.Add and so throws
		/// if a key is already present.
		/// </summary>
		private readonly Dictionary<ObjectTag, string> _tags = new();

		/// <summary>
		/// Active Level-of-Detail.
		/// </summary>
		public int ActiveLod { get; set; }

		/// <summary>
		/// Active representation.
		/// </summary>
		public NodeRepresentation ActiveRepresentation { get; set; }

		/// <summary>
		/// Root of the scene graph hierarchy.
		/// </summary>
		[McxObjIgnore]
		public SceneGraphNode RootNode { get; set; } = null!;

		/// <summary>
		/// Unique identifier for this model instance.
		/// </summary>
		public Guid Guid { get; set; }

		/// <summary>
		/// File path of the loaded model.
		/// </summary>
		public string FilePath { get; set; } = string.Empty;

		/// <summary>Inverse kinematics chain list.</summary>
		public List<IKChain> IkChainList { get; set; } = null!;

		/// <summary>Season-related rendering settings.</summary>
		public SeasonSettings SeasonSettings { get; set; } = null!;

		/// <summary>Texture layout style.</summary>
		public TextureLayoutStyle TextureLayoutStyle { get; set; }

		/// <summary>When true, animation export is disabled for this model.</summary>
		public bool DisallowAnimationExport { get; set; }

		/// <summary>When true, a custom bounding-sphere radius override is applied.</summary>
		public bool DoRadiusOverride { get; set; }

		/// <summary>Custom bounding-sphere override radius.</summary>
		public double OverrideRadius { get; set; }

		/// <summary>When true, the bounding-box is overridden by <see cref="OverrideBoundingBox"/>.</summary>
		public bool DoOverrideBoundingBox { get; set; }

		/// <summary>Custom bounding-box used when <see cref="DoOverrideBoundingBox"/> is true.</summary>
		public BoundingBox OverrideBoundingBox { get; set; } = new BoundingBox();

		/// <summary>When true, a vertical flip is performed for DDS textures.</summary>
		public bool PerformDdsVerticalFlip { get; set; }
		#endregion

		/// <summary>
		/// Initializes a new <see cref="ObjectModel"/> with the given up-axis orientation.
		/// </summary>
		/// <param name="upAxis">The model's native up axis.</param>
		/// <param name="lod">Default LOD index; <c>-999</c> reads from
		/// <see cref="ObjectModel3DSettings.Default"/>.</param>
		public ObjectModel(UpAxis upAxis, int lod = -999)
		{
			// The root must exist before the up-axis transform is added to it.
			RootNode = new SceneGraphNode();

			// UpAxis.FS gets the dedicated Y-up transform; every other axis goes through
			// AddTransform with the axis value.
			if (upAxis == UpAxis.FS)
				RootNode.AddTransformForYAxisUp();
			else
				RootNode.AddTransform(upAxis, false);

			// A fresh identity each time; Clone overwrites it with the source model's Guid.
			Guid = Guid.NewGuid();
			Name = string.Empty;
			// Liveries has no setter, so the constructor is the only place it can be initialised.
			Liveries = [];
			ActiveRepresentation = NodeRepresentation.External;
			// 100 matches the LOD that GetLods reports for a model with no parts.
			ActiveLod = 100;
			IkChainList = [];
			SeasonSettings = new SeasonSettings(ObjectModel3DSettings.Default.DefaultSeason);
			TextureLayoutStyle = TextureLayoutStyle.NotSpecified;

			// -999 is a sentinel: new ObjectModel(axis) takes DefaultLod from settings, while new
			// ObjectModel(axis, 50) stores 50.
			_defaultLod = lod == -999 ? ObjectModel3DSettings.Default.DefaultLod : lod;
		}

		/// <summary>
		/// GetLods sorts ascending, so the last entry is the highest LOD. If that entry equals
		/// excludeLod and another LOD exists, the next one down is returned instead. Example: LODs
		/// [50, 100, 200] with excludeLod 200 gives 100. A single LOD is returned even if it is
		/// excluded. A model without parts yields [100], so indexing never fails.
		/// </summary>
		public int GetHighestLod(int excludeLod = -1)
		{
			var lods = GetLods();

			if (lods.Count > 1 && lods[^1] == excludeLod)
				return lods[^2];

			return lods[^1];
		}

		/// <summary>
		/// Mirror of GetHighestLod at the low end. Example: LODs [50, 100] with excludeLod 50 gives
		/// 100; RemoveLod uses this to choose a LOD other than the one being removed.
		/// </summary>
		public int GetLowestLod(int excludeLod = -1)
		{
			var lods = GetLods();

			if (lods.Count > 1 && lods[0] == excludeLod)
				return lods[1];

			return lods[0];
		}

		/// <summary>
		/// Compares two <see cref="ObjectModel"/> instances by name using ordinal string comparison.
		/// </summary>
		public static readonly Comparison<ObjectModel> NameComparison = (o1, o2) => String.CompareOrdinal(o1.Name, o2.Name);

		/// <summary>
		/// Rebuilt on every access from ModelPartList. Null materials are dropped, duplicates are
		/// removed by the materials' own equality, and the result is sorted with
		/// MaterialComparison. Loops that read it repeatedly, such as ContainsMaterials inside a
		/// while loop, walk the whole graph each time.
		/// </summary>
		[McxObjIgnore]
		public List<Material> MaterialList
		{
			get
			{
				var list = ModelPartList.Select(mp => mp.Material).Where(m => m != null).Distinct().ToList();
				list.Sort(Material.MaterialComparison);
				return list;
			}
		}

		/// <summary>
		/// Delegates to the current RootNode, so any method that replaces RootNode changes what
		/// later calls see.
		/// </summary>
		[McxObjIgnore]
		public List<SceneGraphNode> NodeList => RootNode.NodeList;

		[McxObjIgnore]
		public List<Bone> BoneList => NodeList.OfType<Bone>().ToList();

		/// <summary>
		/// Linear search of a freshly built bone list by Bone.Index; returns null when no bone has
		/// that index.
		/// </summary>
		public Bone? GetBone(int index) => BoneList.FirstOrDefault(bone => bone.Index == index);

		[McxObjIgnore]
		public List<CfgPoint> CfgPointList => NodeList.OfType<CfgPoint>().ToList();

		/// <summary>
		/// Contains only ModelPart nodes; passes that must also reach collision parts use
		/// NodeList.OfType&lt;MeshPart&gt;() instead.
		/// </summary>
		[McxObjIgnore]
		public List<ModelPart> ModelPartList => NodeList.OfType<ModelPart>().ToList();

		public bool HasEffects()
		{
			// True as soon as any attached object is an effect or a light.
			return AttachedObjectList.Any(obj => obj is AttachedEffect or AttachedLight);
		}

		[McxObjIgnore]
		public List<AttachedObject> AttachedObjectList => NodeList.OfType<AttachedObject>().ToList();

		public void RemoveTextureType(TextureType textureType)
		{
			foreach (var material in MaterialList)
				material.RemoveTexture(textureType);
		}

		/// <summary>
		/// For each distinct texture name, takes the type reported by the first material that knows
		/// it. NumberOfTextures, GetTextureType's "not found" value, is itself added to the list if
		/// no material claims a name.
		/// </summary>
		public List<TextureType> GetUsedTextureTypes()
		{
			var returnList = new List<TextureType>();
			foreach (var tex in TextureList)
			{
				var type = GetTextureType(tex);
				if (!returnList.Contains(type))
					returnList.Add(type);
			}
			return returnList;
		}

		/// <summary>
		/// Materials are checked in MaterialList's sorted order; the first one reporting a type
		/// other than NumberOfTextures wins, and NumberOfTextures means none did.
		/// </summary>
		public TextureType GetTextureType(string texture)
		{
			foreach (var material in MaterialList)
			{
				var type = material.GetTextureType(texture);
				if (type != TextureType.NumberOfTextures)
					return type;
			}
			return TextureType.NumberOfTextures;
		}

		/// <summary>
		/// One texture of the requested type per material, with empty names and duplicates removed;
		/// unlike TextureList, the result is not sorted.
		/// </summary>
		public List<string> GetTextures(TextureType textureType)
		{
			return MaterialList
				.Select(material => material.GetTexture(textureType))
				.Where(texture => !string.IsNullOrEmpty(texture))
				.Distinct()
				.ToList();
		}

		[McxObjIgnore]
		public List<string> TextureList
		{
			get
			{
				// Covers every texture slot of every material, deduplicated before the default
				// string sort on the next step.
				var returnList = MaterialList
					.SelectMany(mat => mat.GetTextures())
					.Distinct()
					.ToList();
				returnList.Sort();
				return returnList;
			}
		}

		[McxObjIgnore]
		public List<string> DiffuseTextureList
		{
			get
			{
				// Only diffuse slots, with empty names skipped, so untextured materials contribute
				// nothing.
				var list = MaterialList
					.Select(mat => mat.DiffuseTexture)
					.Where(s => !string.IsNullOrEmpty(s))
					.Distinct()
					.ToList();
				list.Sort();
				return list;
			}
		}

		public string Name
		{
			get => _name!;
			set
			{
				// The setter stores the value trimmed of NUL and space characters at both ends: "
				// Cube\0" becomes "Cube".
				_name = value;
				_name = _name.Trim('\u0000', ' ');
			}
		}

		public string GetCleanedObjectName()
		{
			return RemoveIllegalChars.FromString(Name, false);
		}

		public List<ModelPart> GetParts(Material material)
		{
			// Comparison uses the == operator of Material, across all ModelParts in the graph.
			var partList = new List<ModelPart>();
			foreach (var part in ModelPartList)
			{
				if (part.Material == material)
					partList.Add(part);
			}
			return partList;
		}

		/// <summary>
		/// Finds a direct child ModelPart that can take merged geometry. It must have the same
		/// non-null material, LOD, visibility condition, mouse rectangle and representation, must
		/// not be an EmptyLod part and must have no bones. Otherwise a new part is created and
		/// attached, so one part is kept per combination. Only direct children of parent are
		/// searched.
		/// </summary>
		private static ModelPart GetPart(SceneGraphNode parent, Material mat, int lod, string visibilityCondition, string mouseRectangle,
			NodeRepresentation representation = NodeRepresentation.External)
		{
			foreach (var child in parent.Children.OfType<ModelPart>())
			{
				if (child.Material != null && child.Material == mat && child.Lod == lod && !child.EmptyLod && child.VisibilityCondition == visibilityCondition
				    && child.MouseRectangle == mouseRectangle && child.GetBones().Count == 0 && child.Representation == representation)
					return child;
			}

			var part = new ModelPart(mat, lod, visibilityCondition, mouseRectangle, representation);
			parent.AddChild(part);
			return part;
		}

		/// <summary>
		/// Collision-part counterpart of the overload above, matched on the same keys minus the
		/// material.
		/// </summary>
		private static CollisionPart GetPart(SceneGraphNode parent, int lod, string visibilityCondition, string mouseRectangle,
			NodeRepresentation representation = NodeRepresentation.External)
		{
			foreach (var child in parent.Children.OfType<CollisionPart>())
			{
				if (child.Lod == lod && !child.EmptyLod && child.VisibilityCondition == visibilityCondition
				    && child.MouseRectangle == mouseRectangle && child.GetBones().Count == 0 && child.Representation == representation)
					return child;
			}

			var part = new CollisionPart(lod, visibilityCondition, mouseRectangle, representation);
			parent.AddChild(part);
			return part;
		}

		/// <summary>
		/// Matches material, LOD, representation and SmoothShaded, but ignores visibility
		/// condition, mouse rectangle and bones. A new part is created and attached when nothing
		/// matches, so despite the nullable return type a part is always returned.
		/// </summary>
		public static ModelPart? GetPart(SceneGraphNode parent, Material? mat, int lod, NodeRepresentation representation = NodeRepresentation.External,
			bool smoothShaded = false)
		{
			foreach (var child in parent.Children.OfType<ModelPart>())
			{
				if (child.Material != null && child.Material == mat && child.Lod == lod && child.Representation == representation && !child.EmptyLod && child.SmoothShaded == smoothShaded)
					return child;
			}

			var part = new ModelPart(mat, lod) { SmoothShaded = smoothShaded, Representation = representation };
			parent.AddChild(part);
			return part;
		}

		/// <summary>
		/// LOD is not part of the match, so an existing child with this material at any LOD is
		/// reused; only newly created parts take _defaultLod.
		/// </summary>
		public ModelPart? GetPart(SceneGraphNode parent, Material mat, NodeRepresentation representation = NodeRepresentation.External)
		{
			foreach (var child in parent.Children.OfType<ModelPart>())
			{
				if (child.Material == mat && child.Representation == representation && !child.EmptyLod)
					return child;
			}

			var part = new ModelPart(mat) { Lod = _defaultLod, Representation = representation };
			parent.AddChild(part);
			return part;
		}

		public ModelPart? GetPart(SceneGraphNode parent, Color diffuse, Color ambient, Color specular, Color emissive, NodeRepresentation representation = NodeRepresentation.External)
		{
			// FindMaterial matches only untextured materials with all four colours equal. A new
			// Material created here enters MaterialList only after the part holding it is
			// attached.
			var material = FindMaterial(diffuse, ambient, specular, emissive) ?? new Material(diffuse, ambient, specular, emissive);

			return GetPart(parent, material, representation);
		}

		public ModelPart? GetPart(SceneGraphNode parent, Color diffuse, Color ambient, Color specular, Color emissive, int lod, NodeRepresentation representation = NodeRepresentation.External)
		{
			// Same lookup as the overload above, but the part is resolved through the static
			// overload so the explicit LOD is matched and assigned.
			var material = FindMaterial(diffuse, ambient, specular, emissive) ?? new Material(diffuse, ambient, specular, emissive);

			return GetPart(parent, material, lod, representation);
		}

		public void Scale(double s, bool optimize = true)
		{
			// scaleLod stays false, so a uniform scale never changes LOD values.
			Scale(s, s, s, false, optimize);
		}

		/// <summary>
		/// Wraps the current root in a new parent whose single Transformation is the scale. When
		/// scaleLod is true, each ModelPart LOD is multiplied by x alone and rounded by
		/// Convert.ToInt32, which rounds halves to even. Example: LOD 100 with x 1.5 becomes 150,
		/// and LOD 25 with x 0.5 gives 12.5, which becomes 12.
		/// </summary>
		public void Scale(double x, double y, double z, bool scaleLod = false, bool optimize = true)
		{
			var t = new Transformation();
			t.SetScale(x, y, z);

			var newRoot = new SceneGraphNode();
			newRoot.TransformItems.Add(t);
			newRoot.AddChild(RootNode);
			RootNode = newRoot;

			if (optimize) OptimizeSceneGraph();

			// The LOD scaling runs after optimisation, so parts that collapsing created or merged
			// are scaled as well.
			if (scaleLod)
			{
				foreach (var p in ModelPartList)
					p.Lod = Convert.ToInt32(p.Lod * x);
			}
		}

		/// <summary>
		/// Same root-wrapping as Scale, but with a translation, and it always optimises afterwards.
		/// </summary>
		public void Move(double x, double y, double z)
		{
			var t = new Transformation();
			t.SetTranslation(x, y, z);

			var newRoot = new SceneGraphNode();
			newRoot.TransformItems.Add(t);
			newRoot.AddChild(RootNode);
			RootNode = newRoot;

			OptimizeSceneGraph();
		}

		public void Rotate(double x, double y, double z, AxisRotationOrder order, bool optimize = true)
		{
			var t = new Transformation();
			// The rotation order argument decides how the three angles combine into one matrix.
			t.SetRotation(x, y, z, order);

			var newRoot = new SceneGraphNode();
			newRoot.TransformItems.Add(t);
			newRoot.AddChild(RootNode);
			RootNode = newRoot;

			if (optimize) OptimizeSceneGraph();
		}

		public ObjectStatistics GetStatistics()
		{
			var statistics = new ObjectStatistics();

			foreach (var part in ModelPartList)
			{
				// GetStatisticsLod groups parts by their LOD value; the texture entry is filled
				// only when the part has a material.
				var statisticsLod = statistics.GetStatisticsLod(part.Lod);
				var statisticsPart = new StatisticsPart { Triangles = part.NumberOfTriangles, Vertices = part.NumberOfVertices };

				if (part.Material != null)
					statisticsPart.Texture = part.Material.DiffuseTexture;
				statisticsLod.PartList.Add(statisticsPart);
			}

			return statistics;
		}

		/// <summary>
		/// Returns the bounding box of the scene graph.
		/// </summary>
		public BoundingBox GetBoundingBox(double time = 0, bool ignoreCfgPoints = false)
		{
			return RootNode.GetBoundingBox(time, ignoreCfgPoints, true);
		}

		/// <summary>
		/// Returns the bounding sphere radius of the model.
		/// The rotation around the center of the model is ignored,
		/// so a dynamic radius presumably can not be calculated by Fsx.
		/// </summary>
		public double GetRadius()
		{
			// Largest distance from the origin of any ModelPart vertex after its full
			// transformation at time 0. Collision parts are skipped, and a model with no parts
			// returns 0. Example: a vertex at (3, 4, 0) under an identity transform gives radius
			// 5.
			var radius = 0.0;

			foreach (var part in ModelPartList)
			{
				var trans = RootNode.GetTotalTransformation(part, 0, false, false);

				var vertexCount = part.NumberOfVertices;
				for (uint i = 0; i < vertexCount; i++)
				{
					var pos = part.GetPosition(i);
					radius = Math.Max(radius, trans.Apply(pos).Length());
				}
			}

			return radius;
		}

		/// <summary>
		/// Removes empty scene graph nodes, merges the transformations of nodes with single children and re-arranges the scene graph hierarchy,
		/// collapses the model parts into a single model part for each material/lod combination, if collapseModelParts is true.
		/// </summary>
		public void OptimizeSceneGraph(bool collapseModelParts, bool removeMirrorTransform, bool preserveNodeNames)
		{
			// With optimisation disabled, no pass runs. A non-identity root only gets a fresh
			// empty parent above it, and an identity root is left unchanged.
			if (ObjectModel3DSettings.Default.DisableOptimize)
			{
				if (RootNode.GetTransformation().Matrix.IsIdentityMatrix())
					return;

				var newRoot = new SceneGraphNode();
				newRoot.AddChild(RootNode);
				RootNode = newRoot;
				return;
			}

			// The extra parent lets later passes, which treat RootNode specially, work on the
			// former root like any other node.
			var newRoot2 = new SceneGraphNode();
			newRoot2.AddChild(RootNode);
			RootNode = newRoot2;

			// Adjacent static matrices are merged first, so the animation and collapse tests that
			// follow see one matrix per run.
			CollapseTransformations();
			RemoveEmptyAnimations();
			// Gives the graph a new root holding every CfgPoint, with the old root as a child.
			CollapseCfgPoints();
			CollapseMouseRectangles();
			// Each pass moves an attribute down only from nodes whose children lack it; the
			// repeated call gives attributes moved by the first pass another chance to move
			// further.
			CollapseMouseRectangles();
			// Runs before the visibility conditions are pushed down, while they still sit on the
			// parent or grandparent it inspects.
			MatchVisibilityConditionAnimation();
			CollapseVisibilityConditions();
			CollapseVisibilityConditions();
			CollapseNodes(preserveNodeNames);
			// CollapseNodes may have replaced RootNode with its only child, so a fresh root is
			// added before parts and attached objects are gathered under the root.
			var rootNodeTransformation = new SceneGraphNode();
			rootNodeTransformation.AddChild(RootNode);
			RootNode = rootNodeTransformation;
			RootNode.MergeDuplicateChildren();
			CollapseModelParts(collapseModelParts, preserveNodeNames);
			CollapseAttachedObjects();
			RemoveEmptyNodes();
			CollapseMouseRectangles();
			CollapseMouseRectangles();
			CollapseVisibilityConditions();
			CollapseVisibilityConditions();
			CollapseNodes(preserveNodeNames);
			// Scale removal comes after collapsing, so it is applied to the already merged
			// matrices and folded into geometry.
			RemoveScaling();
			if (removeMirrorTransform)
				RemoveMirrorTransformations();
			// Scale and mirror removal can leave identity nodes behind, which this final pass
			// collapses.
			CollapseNodes(preserveNodeNames);
		}

		public void OptimizeSceneGraph()
		{
			OptimizeSceneGraph(ObjectModel3DSettings.Default.CollapseModelParts,
							   ObjectModel3DSettings.Default.RemoveMirrorTransform,
							   ObjectModel3DSettings.Default.PreserveNodeNames);
		}

		private void RemoveMirrorTransformations()
		{
			foreach (var node in NodeList)
			{
				for (var i = 0; i < node.TransformItems.Count; i++)
				{
					// Only Transformation items that are not right-handed are handled; animation
					// items and attached objects keep their mirroring.
					if (node.TransformItems[i] is Transformation t && !t.IsRightHanded && node is not AttachedObject)
						RemoveMirrorTransformation(node, t, i);
				}
			}
		}

		private static void RemoveMirrorTransformation(SceneGraphNode node, Transformation trans, int transIndex)
		{
			// Extract a mirror transformation out of the node transformation.
			var mirrorTrans = trans.ExtractMirrorTransformation();

			// We now need to pre-apply the mirror transformation to all children of this node
			node.ApplyTransformationNodeChildren(mirrorTrans, transIndex);
		}

		private void RemoveScaling()
		{
			foreach (var node in NodeList)
			{
				for (var i = 0; i < node.TransformItems.Count; i++)
				{
					if (node.TransformItems[i] is Transformation t)
						RemoveScaling(node, t, i);
				}
			}
		}

		private void RemoveScaling(SceneGraphNode node, Transformation transformation, int index)
		{
			// GetScale gives one factor, and its absolute value is used, so a negative (mirroring)
			// sign stays in the matrix. A factor of 1 needs no work, and 0 is skipped because the
			// divisions below would divide by zero.
			var scale = Math.Abs(transformation.GetScale());

			if (scale == 1 || scale == 0)
				return;

			var scaleTrans = new Transformation();
			scaleTrans.SetScale(scale);

			// Scale model parts geometry
			if (node is MeshPart meshPart)
				meshPart.Scale((float)scale);

			// Apply scale transformation to all child node transformations (similar to ApplyTransformationToChildren)
			foreach (var child in node.Children)
				child.ScaleNode(scale);

			// Apply scale directly to translation of next transformation
			if (node.TransformItems.Count > index + 1)
				node.TransformItems[index + 1].ApplyTransformation(scaleTrans);

			// Bone poses in every ModelPart that refer to this bone's index are rescaled to stay
			// consistent with the rescaled geometry.
			if (node is Bone bone)
				ScaleBonePoseTransformation(bone.Index, scaleTrans);

			// Take scaling directly out of the transformation
			transformation.Matrix.Data[0, 0] /= scale;
			// Only the upper-left 3x3 block is divided. Example: a uniform scale of 2 times a
			// rotation becomes the pure rotation, while the entries outside that block, including
			// translation, are untouched.
			transformation.Matrix.Data[1, 0] /= scale;
			transformation.Matrix.Data[2, 0] /= scale;

			transformation.Matrix.Data[0, 1] /= scale;
			transformation.Matrix.Data[1, 1] /= scale;
			transformation.Matrix.Data[2, 1] /= scale;

			transformation.Matrix.Data[0, 2] /= scale;
			transformation.Matrix.Data[1, 2] /= scale;
			transformation.Matrix.Data[2, 2] /= scale;
		}

		private void ScaleBonePoseTransformation(int boneIndex, Transformation scaleTrans)
		{
			foreach (var part in ModelPartList)
				part.ScaleBonePoseTransformation(boneIndex, scaleTrans);
		}

		/// <summary>
		/// Covers collision parts as well as ModelParts. The target root is the part's parent when
		/// node names are preserved and the parent is named. Otherwise it is the nearest
		/// animation/condition root, or RootNode. A part collapses only when it does not already
		/// sit directly under that root, is not an EmptyLod part, and has no children with mouse
		/// rectangles or visibility conditions.
		/// </summary>
		private void CollapseModelParts(bool collapseIntoOnePart, bool preserveNodeNames)
		{
			foreach (var part in NodeList.OfType<MeshPart>())
			{
				var partRoot = part.Parent;
				if (!preserveNodeNames || !partRoot!.HasName)
					partRoot = GetNodeRoot(part);

				if (part.Parent != null && partRoot != part.Parent && partRoot != part && !part.EmptyLod
					&& !part.ChildrenHaveMouseRectangle() && !part.ChildrenHaveVisibilityCondition())
					CollapseModelPart(part, partRoot!, collapseIntoOnePart);
			}
		}

		/// <summary>
		/// Parts without bones, when collapsing into one part is enabled, are merged into an
		/// existing matching part under partRoot. Otherwise each source part gets its own new part
		/// there. The geometry is re-expressed in the new part's frame, and the old part is
		/// replaced by a plain node that keeps its transforms, conditions and children.
		/// </summary>
		private static void CollapseModelPart(MeshPart p, SceneGraphNode partRoot, bool collapseIntoOnePart)
		{
			MeshPart newPart;
			if (p.GetBones().Count == 0 && collapseIntoOnePart)
			{
				if (p is ModelPart mp)
					newPart = GetPart(partRoot, mp.Material, mp.Lod, mp.VisibilityCondition!, mp.MouseRectangle!, mp.Representation)!;
				else
					newPart = GetPart(partRoot, p.Lod, p.VisibilityCondition!, p.MouseRectangle!, p.Representation);
			}
			else
			{
				if (p is ModelPart mp)
					newPart = new ModelPart(mp.Material, mp.Lod, mp.VisibilityCondition!, mp.MouseRectangle!, mp.Representation);
				else
					newPart = new CollisionPart(p.Lod, p.VisibilityCondition!, p.MouseRectangle!, p.Representation);
				newPart.Representation = p.Representation;
				partRoot.AddChild(newPart);
			}

			var partPosition = newPart.GetTransformation(0);
			var totalPartTransformation = partRoot.GetTotalTransformation(p, 0, true, false);
			// Removes the new part's own time-0 transform from the total, so geometry lands
			// correctly relative to the new part. Example: new part at translation (0, 0, 5) and
			// source total (0, 0, 7) moves the vertices by (0, 0, 2).
			totalPartTransformation = partPosition.Inverse().Multiply(totalPartTransformation);

			// Bone poses are multiplied by the inverse before the geometry moves, so skinned
			// vertices keep resolving to the same place.
			p.MultiplyBonePoseTransformation(totalPartTransformation.Inverse());
			p.ApplyTransformationToModelPart(totalPartTransformation);
			newPart.AppendGeometry(p.IndexArray, p.PositionArray, p.NormalArray, p.TextureCoordinateArray, p.WeightArray, p.BoneIndexArray, p.TextureCoordinate2Array, p.ColorArray);
			p.CopyBonePoseTransformations(newPart);

			var dummyNode = new SceneGraphNode { VisibilityCondition = p.VisibilityCondition, MouseRectangle = p.MouseRectangle };
			dummyNode.TransformItems.AddRange(p.TransformItems);
			foreach (var child in p.Children)
				dummyNode.AddChild(child);
			p.Parent!.AddChild(dummyNode);
			p.Parent.RemoveChild(p);
		}

		private static void CopyChildrenToDummyNode(SceneGraphNode node)
		{
			// When a node with children is moved elsewhere, a plain node takes over its
			// attributes, transforms and children under the original parent, so the children do
			// not move with it.
			if (node.Children.Count > 0)
			{
				var preRenameGraphNode = new SceneGraphNode();
				node.CopyAttributesChildrenTransforms(preRenameGraphNode, true, true);
				node.Parent!.AddChild(preRenameGraphNode);
				node.RemoveChildren();
			}
		}

		/// <summary>
		/// AttachedModel entries are left alone. Other attached objects whose parent has no
		/// visibility condition or mouse rectangle are moved to their node root with their whole
		/// transformation baked in. Platforms bake it into their triangles and end with no
		/// transform items. Objects that are not moved, have no animation and have several
		/// transform items get those items merged into one.
		/// </summary>
		public void CollapseAttachedObjects()
		{
			foreach (var attObj in AttachedObjectList)
			{
				if (attObj is AttachedModel)
					continue;

				var partRoot = GetNodeRoot(attObj);
				var oldParent = attObj.Parent;
				if (oldParent != null && oldParent != partRoot && partRoot != attObj && oldParent.VisibilityCondition == null && oldParent.MouseRectangle == null)
				{
					CopyChildrenToDummyNode(attObj);

					// The total is taken before the object is detached, because it is measured
					// along the path from partRoot down to the object.
					var totalObjTransformation = partRoot.GetTotalTransformation(attObj, 0, true, false);
					oldParent.RemoveChild(attObj);
					partRoot.AddChild(attObj);
					attObj.TransformItems.Clear();

					if (attObj is AttachedPlatform platform)
					{
						var transformedTriangles = new List<Triangle>();
						foreach (var triangle in platform.TriangleList)
							transformedTriangles.Add(totalObjTransformation.Apply(triangle));

						platform.TriangleList.Clear();
						platform.TriangleList.AddRange(transformedTriangles);
					}
					else
						attObj.TransformItems.Add(totalObjTransformation);
				}
				else if (!attObj.HasAnimation() && attObj.TransformItems.Count > 1)
				{
					// Remove unneeded transformations of AttachedObjects
					var trans = attObj.GetTotalTransformation(attObj, 0, false, false);
					attObj.TransformItems.Clear();
					attObj.TransformItems.Add(trans);
				}
			}
		}

		/// <summary>
		/// Nodes that are neither animated nor conditioned belong to RootNode; the others belong to
		/// the animation or condition root that GetAnimationOrConditionRoot finds below RootNode.
		/// </summary>
		private SceneGraphNode GetNodeRoot(SceneGraphNode a)
		{
			if (!a.IsAnimatedOrCondition(RootNode))
				return RootNode;

			return a.GetAnimationOrConditionRoot(RootNode);
		}

		/// <summary>
		/// Collapses CFG points to single CFG points at the root of the scene graph for export.
		/// </summary>
		private void CollapseCfgPoints()
		{
			var rootNode = new SceneGraphNode();

			foreach (var point in NodeList.OfType<CfgPoint>())
			{
				// Only the time-0 placement is kept, so a CfgPoint under an animated node is
				// frozen at that pose when it is hoisted.
				var totalTransformation = RootNode.GetTotalTransformation(point, 0, false, false);
				point.TransformItems.Clear();
				point.TransformItems.Add(totalTransformation);
				point.Parent!.RemoveChild(point);
				rootNode.AddChild(point);
			}
			rootNode.AddChild(RootNode);
			RootNode = rootNode;
		}

		private void RemoveEmptyAnimations()
		{
			foreach (var child in NodeList)
			{
				// Get post transformation scale factor for this node
				var postTransformationScale = RootNode.GetTotalTransformation(child, 0, false, false).GetScales();

				var threshold = ObjectModel3DSettings.Default.EmptyAnimationThreshold;
				var thresholdVector = threshold;

				// Rotation animations get thresholdVector, which differs from the plain threshold
				// only for an External mesh part or a node with External children; all other
				// animation types use the plain threshold.
				if (child is MeshPart mp && mp.Representation == NodeRepresentation.External ||
				    child.HasChildrenWithRepresentation(NodeRepresentation.External, false))
					thresholdVector = ObjectModel3DSettings.Default.EmptyAnimationThresholdVector;

				foreach (var anim in child.GetAnimations().Where(an =>
							 an.IsEmptyAnimation(postTransformationScale.X, an.Type == AnimationType.Rotation ? thresholdVector : threshold)))
				{
					// Create transformation from first key if it has a value
					if (anim.Keys.Count > 0)
					{
						var key = anim.Keys[0];
						// If the empty animation's first key holds a non-identity pose, that pose
						// is inserted as a static transformation where the animation stood, so the
						// node keeps its rest position.
						if (key.NonZeroKey())
						{
							var trans = key.GetTransformation();
							if (!trans.Matrix.IsIdentityMatrix())
							{
								var animIndex = child.TransformItems.IndexOf(anim);
								child.TransformItems.Insert(animIndex, trans);
							}
						}
					}

					child.TransformItems.Remove(anim);

					// While other animations remain, the item order is left as it is.
					if (child.HasAnimation())
						continue;

					// We need to add the node transformation (if there is one) because all animations were removed
					var transformation = child.GetTransformation();
					child.TransformItems.Clear();
					child.TransformItems.Add(transformation);
				}
			}
		}

		private void CollapseMouseRectangles()
		{
			// Move node mouse rectangle attribute to child nodes
			foreach (var node in NodeList)
			{
				// Only applies to nodes with Lod -1 that are neither model parts nor attached
				// objects, have children, and none of those children already carry a mouse
				// rectangle; the attribute is copied to every child and cleared here.
				if (node.Lod == -1 && node.MouseRectangle != null && node is not ModelPart && node is not AttachedObject && node.Children.Count > 0 && !node.ChildrenHaveMouseRectangle())
				{
					foreach (var child in node.Children)
						child.MouseRectangle = node.MouseRectangle;
					node.MouseRectangle = null;
				}
			}
		}

		private void MatchVisibilityConditionAnimation()
		{
			// Match of visibility condition of .ani_ files to the creation of FSX
			foreach (var node in NodeList.Where(node => node.HasAnimation()))
			{
				// Only the first animation on each node is considered. The visibility condition
				// comes from the parent if the node is its only child, otherwise from the
				// grandparent if both levels have a single child.
				var anim = node.GetAnimations()[0];
				var visCondition = string.Empty;

				if (node.Parent!.Children.Count == 1 && !string.IsNullOrEmpty(node.Parent.VisibilityCondition))
					visCondition = node.Parent.VisibilityCondition;
				else if (node.Parent.Children.Count == 1 && node.Parent.Parent!.Children.Count == 1 && !string.IsNullOrEmpty(node.Parent.Parent.VisibilityCondition))
					visCondition = node.Parent.Parent.VisibilityCondition;

				// Renames only when both names share one of the four prefixes: an animation
				// "prop_still" under condition "prop_slow" becomes "prop_slow".
				if (anim.Name.StartsWith("prop") && visCondition.StartsWith("prop") ||
					anim.Name.StartsWith("l_tire") && visCondition.StartsWith("l_tire") ||
					anim.Name.StartsWith("r_tire") && visCondition.StartsWith("r_tire") ||
					anim.Name.StartsWith("c_tire") && visCondition.StartsWith("c_tire"))
					anim.Name = visCondition;
			}
		}

		private void CollapseVisibilityConditions()
		{
			// Move node visibility condition attribute to child nodes
			foreach (var node in NodeList)
			{
				// Same rule as CollapseMouseRectangles, applied to visibility conditions.
				if (node.Lod == -1 && node.VisibilityCondition != null && node is not ModelPart && node is not AttachedObject && node.Children.Count > 0 && !node.ChildrenHaveVisibilityCondition())
				{
					foreach (var child in node.Children)
						child.VisibilityCondition = node.VisibilityCondition;
					node.VisibilityCondition = null;
				}
			}
		}

		public void CollapseTransformations()
		{
			foreach (var node in NodeList)
			{
				// Merges each adjacent pair of Transformation items; stepping i back lets runs of
				// three or more fold into one. Example: [T1, T2, A, T3, T4] becomes [T1·T2, A,
				// T3·T4], since an animation breaks a run.
				for (var i = 1; i < node.TransformItems.Count; i++)
				{
					if (node.TransformItems[i - 1] is Transformation t1 && node.TransformItems[i] is Transformation t2)
					{
						var trans = t1.Multiply(t2);
						node.TransformItems.RemoveAt(i);
						node.TransformItems.RemoveAt(i - 1);
						node.TransformItems.Insert(i - 1, trans);
						i--;
					}
				}
			}
		}

		/// <summary>
		/// Combine scene graph nodes having just one child into a single scene graph node with two transformations
		/// Scene graph nodes with no transformation and just one child will be completely removed
		/// </summary>
		/// <param name="preserveNodeNames">Whether to keep node names</param>
		public void CollapseNodes(bool preserveNodeNames)
		{
			// Passes repeat until a whole pass collapses nothing; each pass walks the node list
			// that was current when it started.
			bool collapsed;
			do
			{
				collapsed = false;
				foreach (var node in NodeList)
				{
					collapsed |= CheckCollapseNode(node, preserveNodeNames);
				}
			} while (collapsed);
		}

		/// <summary>
		/// Three rules are tried in order and the first that applies changes the graph and returns
		/// true. First, an empty, non-animated, non-root node with no or identity transform and no
		/// conditions, that is unnamed or not name-preserved, is removed and its children lifted to
		/// its parent. Second, a single-child node is merged into that child. Third, a bone with no
		/// transforms is lifted out of a single-child parent.
		/// </summary>
		private bool CheckCollapseNode(SceneGraphNode node, bool preserveNodeNames)
		{
			// Remove scene graph nodes having no transformation or content attributes, animations or lod/visibility/mouse rectangle conditions
			// removing empty scene graph nodes
			if (node != RootNode && !node.HasAnimation())
				if (node.TransformItems.Count == 0 || (node.TransformItems.Count == 1 && node.TransformItems[0].GetTransformation(0).Matrix.IsIdentityMatrix()))
					if (!node.HasContent() &&
						node.VisibilityCondition == null && node.MouseRectangle == null)
						if (!preserveNodeNames || !node.HasName)
						{
							var parent = node.Parent;
							parent!.RemoveChild(node);
							parent.AddChild(node.Children);
							return true;
						}

			// remove scene graph nodes having just one child node without content (except root scene graph node)
			if (node.Children.Count == 1 && !node.HasAnimation() &&
				!(node.FirstChild.HasAnimation() && node.FirstChild.HasTransformation() && !node.FirstChild.GetTransformation(0, true, null).Matrix.IsIdentityMatrix()))
				if (!node.HasContent())
					if (node.Children.Count == 1 || (node.Children.Count > 1 && (!node.FirstChild.HasContent())))
						if (node.VisibilityCondition == null && node.MouseRectangle == null)
							if (node != RootNode || (node == RootNode && !node.ChildrenHaveContent()))
								if (node != RootNode || (node == RootNode && !node.ChildrenHaveMouseRectangle()))
									if (node != RootNode || (node == RootNode && !node.ChildrenHaveVisibilityCondition()))
									{
										CollapseNode(node);
										return true;
									}

			// collapse bones without transformations one level below into parent's parent if parent's parent is not root
			if (node is Bone && node.TransformItems.Count == 0 && node.Parent!.Children.Count == 1 && node.Parent != RootNode &&
				node.Parent is not MeshPart && node.Parent is not Bone && node.Parent.Parent != RootNode)
			{
				CollapseBone(node);
				return true;
			}

			return false;
		}

		private void CollapseNode(SceneGraphNode node)
		{
			// The child's items become one merged time-0 transformation from this node down,
			// followed by the child's animations. The child inherits this node's name if it has
			// none, and the child takes this node's place, becoming RootNode if this node was the
			// root.
			var totalTransformation = node.GetTotalTransformation(node.FirstChild, 0, false, true);
			var animations = node.FirstChild.GetAnimations();
			node.FirstChild.TransformItems.Clear();
			node.FirstChild.TransformItems.Add(totalTransformation);
			node.FirstChild.TransformItems.AddRange(animations);

			if (!node.FirstChild.HasName && node.HasName)
				node.FirstChild.Name = node.Name;

			if (node == RootNode)
				RootNode = RootNode.FirstChild!;
			else
			{
				var nodeParent = node.Parent;
				nodeParent!.RemoveChild(node);
				nodeParent.AddChild(node.FirstChild);
			}
		}

		private static void CollapseBone(SceneGraphNode node)
		{
			// The parent's transform items are appended to the bone, which had none, so the bone
			// keeps its placement once the parent is dropped and the bone is re-attached one level
			// up.
			node.Parent!.RemoveChild(node);
			node.TransformItems.AddRange(node.Parent.TransformItems);
			node.Parent.Parent!.RemoveChild(node.Parent);
			node.Parent.Parent.AddChild(node);
		}

		/// <summary>
		/// Removes scenegraph branches without content.
		/// Only needs to be called when connecting two scenegraphs, OptimizeSceneGraph will also remove empty nodes.
		/// </summary>
		public void RemoveEmptyNodes()
		{
			foreach (var node in NodeList)
			{
				// EmptyLod nodes are kept even with no content in their subtree; the Parent check
				// skips nodes already detached along with an ancestor earlier in this loop.
				if (!node.HasContentTree() && node != RootNode && !node.EmptyLod && node.Parent != null)
					node.Parent.RemoveChild(node);
			}
		}

		private bool ContainsMaterials(Material mat)
		{
			// Compares with Material's == against a freshly rebuilt MaterialList on every call.
			foreach (var material in MaterialList)
				if (material == mat)
					return true;
			return false;
		}

		private void AlterSpecularColor(Material newMaterial)
		{
			// Steps the specular red channel by one, upward from 0 and downward otherwise, for as
			// long as ContainsMaterials still finds a material in the model equal to newMaterial.
			var specularColor = newMaterial.SpecularColor;
			if (specularColor.R == 0)
				while (ContainsMaterials(newMaterial))
					specularColor.R++;
			else
				while (ContainsMaterials(newMaterial))
					specularColor.R--;
		}

		private void AlterDiffuseColor(Material newMaterial)
		{
			// Same stepping search as AlterSpecularColor, on the diffuse red channel.
			var diffuseColor = newMaterial.DiffuseColor;
			if (diffuseColor.R == 0)
				while (ContainsMaterials(newMaterial))
					diffuseColor.R++;
			else
				while (ContainsMaterials(newMaterial))
					diffuseColor.R--;
		}

		public void UpdateMaterial(Material fromMat, Material toMat)
		{
			// Reassigns every ModelPart whose material equals fromMat; the LOD overload below
			// limits this to parts at one LOD.
			foreach (var part in ModelPartList.Where(part => part.Material == fromMat))
				part.Material = toMat;
		}

		public void UpdateMaterial(Material fromMat, Material toMat, int lod)
		{
			foreach (var part in ModelPartList.Where(part => part.Lod == lod && part.Material == fromMat))
				part.Material = toMat;
		}

		/// <summary>
		/// Returns a clone that differs from every material already in the model. In FSX mode,
		/// textured materials get their diffuse red changed; every other case changes specular red.
		/// The clone is not attached, so callers typically pass it to UpdateMaterial.
		/// </summary>
		public Material AlterMaterial(Material mat, MaterialChangeMode materialChangeMode = MaterialChangeMode.FSX)
		{
			var newMat = mat.Clone();
			if (mat.HasTextures() && materialChangeMode == MaterialChangeMode.FSX)
				AlterDiffuseColor(newMat);
			else
				AlterSpecularColor(newMat);
			return newMat;
		}

		public void SplitSmoothShadedPolygons()
		{
			foreach (var part in ModelPartList)
			{
				// Each split part is added as a sibling only if it holds triangles; ModelPartList
				// is a copy, so the new parts are not split again in this call.
				var splitPart = part.SplitSmoothShaded(ObjectModel3DSettings.Default.SplitSmoothPolygonsThreshold);
				if (splitPart.NumberOfTriangles > 0)
					part.Parent!.AddChild(splitPart);
			}
		}

		public List<string> CleanUp(bool optimize = true)
		{
			return CleanUp(ObjectModel3DSettings.Default.SmallTriangleThreshold,
						   ObjectModel3DSettings.Default.CollapseModelParts,
						   ObjectModel3DSettings.Default.RemoveMirrorTransform,
						   ObjectModel3DSettings.Default.PreserveNodeNames, optimize);
		}

		/// <summary>
		/// Steps in order: unify material instances, drop small triangles, delete parts left empty,
		/// round vertices, then optionally optimise. Unused vertices are removed only from parts
		/// where no triangle was dropped. Example: parts losing 3 and 4 triangles report "Removed 7
		/// triangles with small area".
		/// </summary>
		private List<string> CleanUp(double smallTriangleLimit, bool collapseModelPart, bool removeMirrorTransform, bool preserveNodeNames, bool optimize)
		{
			var cleanupReportList = new List<string>();

			RemoveDuplicateMaterials();

			var count = 0;
			foreach (var part in ModelPartList)
			{
				var removedSmallTriangles = part.RemoveSmallTriangles(smallTriangleLimit);
				count += removedSmallTriangles;
				if (removedSmallTriangles == 0)
					part.RemoveUnusedVertices();
			}
			if (count > 0)
				cleanupReportList.Add($"Removed {count} triangles with small area");

			foreach (var part in ModelPartList)
			{
				// Parts with children or the EmptyLod flag are kept even with zero triangles.
				if (part.Children.Count == 0 && part.NumberOfTriangles == 0 && !part.EmptyLod)
				{
					part.Parent!.RemoveChild(part);
					cleanupReportList.Add("Cleanup: Removed empty model part");
				}
			}

			foreach (var part in ModelPartList) part.RoundVertices(5);

			if (optimize)
				OptimizeSceneGraph(collapseModelPart, removeMirrorTransform, preserveNodeNames);

			return cleanupReportList;
		}

		private void RemoveDuplicateMaterials()
		{
			// Each part whose material equals, by ==, an entry of the distinct list is pointed at
			// that entry. Where == compares by value, separate but equal material objects end up
			// shared as one instance.
			foreach (var mat in MaterialList)
			{
				foreach (var part in ModelPartList)
				{
					if (part.Material != null && part.Material == mat)
						part.Material = mat;
				}
			}
		}

		/// <summary>
		/// Animations are gathered from every node, so entries with the same name appear once per
		/// node.
		/// </summary>
		public List<Animation> GetAnimations()
		{
			var animList = new List<Animation>();

			foreach (var node in NodeList)
			{
				animList.AddRange(node.GetAnimations());
			}
			return animList;
		}

		public int GetNumberOfAnimations()
		{
			return GetAnimationNames().Count;
		}

		/// <summary>
		/// Returns a list of all animation names in the scene graph,
		/// where animations with the same name will be removed.
		/// </summary>
		public List<string> GetAnimationNames()
		{
			// The Where clause is evaluated lazily, so Contains sees names already added during
			// this same loop; each name is kept once, then sorted.
			var animList = new List<string>();
			foreach (var anim in NodeList.Where(node => node.HasAnimation())
				.SelectMany(node => node.GetAnimations().Where(anim => !animList.Contains(anim.Name))))
				animList.Add(anim.Name);

			animList.Sort();

			return animList;
		}

		/// <summary>
		/// Returns a list of all mouse rectangle names of this object.
		/// </summary>
		public List<string> GetMouseRectangleNames()
		{
			var mouseList = new List<string>();
			// Empty and repeated names are skipped while iterating, and the result is sorted;
			// GetVisibilityConditionNames below works the same way.
			foreach (var node in NodeList.Where(node => !string.IsNullOrEmpty(node.MouseRectangle) && !mouseList.Contains(node.MouseRectangle)))
				mouseList.Add(node.MouseRectangle!);

			mouseList.Sort();

			return mouseList;
		}

		/// <summary>
		/// Returns a list of all visibility condition names of this object.
		/// </summary>
		public List<string> GetVisibilityConditionNames()
		{
			var visList = new List<string>();
			foreach (var node in NodeList.Where(node => !string.IsNullOrEmpty(node.VisibilityCondition) && !visList.Contains(node.VisibilityCondition)))
				visList.Add(node.VisibilityCondition!);

			visList.Sort();

			return visList;
		}

		/// <summary>
		/// Collects the distinct LODs of ModelParts, optionally limited to one material and one
		/// representation, sorted ascending or reversed. Example: parts at 200, 50 and 200 give
		/// [50, 200], or [200, 50] when lowToHigh is false. When no part matches, the result is
		/// [100], even under a filter.
		/// </summary>
		public List<int> GetLods(bool lowToHigh = true, Material? material = null, bool checkRepresentation = false,
			NodeRepresentation representation = NodeRepresentation.External)
		{
			var lodList = new List<int>();

			foreach (var part in ModelPartList)
				if ((material == null || part.Material == material) && (!checkRepresentation || part.Representation == representation))
					if (!lodList.Contains(part.Lod))
						lodList.Add(part.Lod);

			if (lodList.Count == 0)
				lodList.Add(100);
			else
			{
				lodList.Sort();
				if (!lowToHigh)
					lodList.Reverse();
			}

			return lodList;
		}

		public void SetLivery(string livery)
		{
			// The lookup uses the lowercased name, so only lowercase entries in Liveries can
			// match; an unknown livery leaves ActiveLiveryIndex unchanged.
			if (Liveries.Contains(livery.ToLower()))
				ActiveLiveryIndex = Liveries.IndexOf(livery.ToLower());
		}

		public List<string> Liveries { get; }

		[McxObjIgnore]
		public string ActiveLivery
		{
			// Returns empty text when there are no liveries; otherwise ActiveLiveryIndex must be a
			// valid index into Liveries.
			get
			{
				if (Liveries.Count == 0)
					return string.Empty;

				return Liveries[ActiveLiveryIndex];
			}
		}

		public int ActiveLiveryIndex { get; set; }

		public bool ContainsEmptyLod()
		{
			return ModelPartList.Any(part => part.EmptyLod);
		}

		public int GetNumberOfLods()
		{
			// Counts GetLods, so a model without parts reports 1.
			return GetLods().Count;
		}

		public void RemoveLod(int lod)
		{
			// Every node at this LOD that has a parent is removed. If it has children, a
			// replacement node keeps its attributes, transforms and children. For a ModelPart, the
			// replacement is a ModelPart at the lowest remaining LOD with an all-zero material and
			// one tiny triangle.
			foreach (var node in NodeList.Where(sn => sn.Lod == lod && sn.Parent != null))
			{
				if (node.Children.Count > 0)
				{
					var emptyNode = new SceneGraphNode();
					if (node is ModelPart)
					{
						emptyNode = new ModelPart { Lod = GetLowestLod(lod), Material = new Material(0, 0, 0, 0) };

						// add tiny triangle to make lld collimator lights work
						((ModelPart)emptyNode).AddTriangles([ObjectCreator.TinyTriangle()]);
					}
					node.CopyAttributesChildrenTransforms(emptyNode, false, false);
					emptyNode.AddChild(node.Children);
					node.Parent!.AddChild(emptyNode);
				}
				node.Parent!.RemoveChild(node);
			}
		}

		/// <summary>
		/// Move all objects from from lod to to lod.
		/// </summary>
		public void MoveLod(int from, int to)
		{
			// Changes the LOD of every node of any type that is at from.
			foreach (var node in NodeList)
				if (node.Lod == from)
					node.Lod = to;
		}

		/// <summary>
		/// Copy all objects from one lod to another.
		/// </summary>
		public void CopyLod(int from, int to)
		{
			// Clones ModelParts and AttachedObjects at from as siblings at to; attach-point names
			// are copied as they are, unlike CloneLod.
			foreach (var node in NodeList)
				if (node is ModelPart or AttachedObject && node.Lod == from)
				{
					var newNode = node.Clone();
					newNode.Lod = to;
					node.Parent!.AddChild(newNode);
				}
		}

		/// <summary>
		/// Clone all model parts one lod into another (copies model parts only, not objects, otherwise duplicate attach points occur).
		/// </summary>
		public void CloneLod(int from, int to)
		{
			// Copies ModelParts only, then renames duplicate attached-object names with
			// MakeAttachpointNamesUnique.
			foreach (var part in ModelPartList)
				if (part.Lod == from)
				{
					var newNode = part.Clone(false);
					newNode.Lod = to;
					part.Parent!.AddChild(newNode);
				}

			MakeAttachpointNamesUnique();
		}

		public double GetAnimationLength(string? animName = null)
		{
			// Longest length among all animations, or among those named animName; 0 when none
			// match.
			var length = 0.0;
			foreach (var node in NodeList)
				foreach (var anim in node.GetAnimations())
					if (animName == null || animName == anim.Name)
						if (anim.GetLength() > length)
							length = anim.GetLength();
			return length;
		}

		public bool HasComplexAnimations()
		{
			// Returns true at the first animation whose lowercased name starts with neither
			// "ambient" nor "nonrandomambient", or when more than five ambient ones exist.
			// Example: six ambient animations give true and five give false.
			var count = 0;
			foreach (var node in NodeList)
				foreach (var anim in node.GetAnimations())
				{
					var name = anim.Name.ToLower();
					if (name.StartsWith("ambient") || name.StartsWith("nonrandomambient"))
						count++;
					else
						return true;
				}
			if (count > 5) return true;
			return false;
		}

		public bool HasBoneWeight() => ModelPartList.Any(part => part.HasBoneWeight);

		public bool HasVertexColor() => ModelPartList.Any(part => part.HasColor);

		public bool HasTexCoord2() => ModelPartList.Any(part => part.HasTextureCoordinate2);

		public bool HasAnimation(AnimationType animType = AnimationType.Any,
			bool allowZeroLength = false)
		{
			// True for the first animation of the requested type, or any type, with a length above
			// 0; zero-length animations count only when allowZeroLength is set.
			foreach (var node in NodeList)
				foreach (var anim in node.GetAnimations())
					if (animType == AnimationType.Any || anim.Type == animType)
						if (allowZeroLength || anim.GetLength() > 0)
							return true;
			return false;
		}

		public bool HasVisibilityConditions()
		{
			return NodeList.Any(node => node.VisibilityCondition != null);
		}

		public bool HasMouseRectangles()
		{
			return NodeList.Any(node => node.MouseRectangle != null);
		}

		private Material? FindMaterial(Color diffuse, Color ambient, Color specular, Color emissive)
		{
			// Matches only untextured materials with all four colours equal.
			return MaterialList.FirstOrDefault(material => !material.HasTextures() &&
				material.DiffuseColor == diffuse && material.AmbientColor == ambient && material.SpecularColor == specular && material.EmissiveColor == emissive);
		}

		public Material? FindMaterial(string tex, Color diffuse, Color ambient, Color specular, Color emissive)
		{
			// Textured variant: matches the diffuse texture name plus all four colours.
			return MaterialList.FirstOrDefault(material => material.DiffuseTexture == tex &&
				material.DiffuseColor == diffuse && material.AmbientColor == ambient && material.SpecularColor == specular && material.EmissiveColor == emissive);
		}

		public string GetUniqueAttachPointName(string start)
		{
			var number = 0;
			while (true)
			{
				// Appends a counter of at least two digits: "light" gives "light00", then
				// "light01" if that is taken, and three digits from 100 on.
				var name = start + number.ToString("00");
				var unique = true;
				foreach (var attach in AttachedObjectList)
					if (attach.Name == name)
						unique = false;
				if (unique)
					return name;
				number++;
			}
		}

		public void FlipTriangles()
		{
			foreach (var part in ModelPartList)
				part.FlipTriangles();
		}

		public void FlipInverseNormals()
		{
			foreach (var part in ModelPartList)
				part.FlipInverseNormals();
		}

		public void RemoveMaterial(Material mat)
		{
			// ModelPartList is rebuilt at every access, and walking backwards keeps indices not
			// yet visited valid as parts are removed. Children of a removed part are kept under a
			// plain node that copies its attributes and transforms.
			for (var i = ModelPartList.Count - 1; i >= 0; i--)
			{
				var p = ModelPartList[i];
				if (p.Material == mat)
				{
					if (p.Parent != null)
					{
						if (p.Children.Count > 0)
						{
							var emptyNode = new SceneGraphNode();
							p.CopyAttributesChildrenTransforms(emptyNode, false, false);
							emptyNode.AddChild(p.Children);
							p.Parent.AddChild(emptyNode);
						}
						p.Parent.RemoveChild(p);
					}
				}
			}
		}

		public ObjectModel Clone()
		{
			// The up axis given here only shapes the constructor's root, which RootNode =
			// RootNode.Clone() replaces straight away; the Guid is copied, so clone and source
			// share one identity.
			var newModel = new ObjectModel(UpAxis.RightHandedZUp, _defaultLod) {
				RootNode = RootNode.Clone(),
				Guid = Guid,
				FilePath = FilePath,
				ActiveLiveryIndex = ActiveLiveryIndex,
				ActiveLod = ActiveLod,
				ActiveRepresentation = ActiveRepresentation
			};
			if (Name != null)
				newModel.Name = Name;
			newModel.Liveries.AddRange(Liveries);
			foreach (var chain in IkChainList)
				newModel.IkChainList.Add(chain.Clone());
			// AddTag is used, which overwrites, and the new model starts with no tags.
			foreach (var kvp in _tags)
				newModel.AddTag(kvp.Key, kvp.Value);
			newModel.SeasonSettings = SeasonSettings.Clone();
			newModel.TextureLayoutStyle = TextureLayoutStyle;
			newModel.DisallowAnimationExport = DisallowAnimationExport;
			newModel.DoRadiusOverride = DoRadiusOverride;
			newModel.OverrideRadius = OverrideRadius;
			newModel.DoOverrideBoundingBox = DoOverrideBoundingBox;
			newModel.OverrideBoundingBox = OverrideBoundingBox.Clone();
			newModel.PerformDdsVerticalFlip = PerformDdsVerticalFlip;
			return newModel;
		}

		public int HighestTriangleCountPart()
		{
			// Returns a count, not a part; the leading 0 keeps Max from throwing when there are no
			// parts.
			return new[] { 0 }.Concat(ModelPartList.Select(part => part.NumberOfTriangles)).Max();
		}

		public void MakeAttachpointNamesUnique()
		{
			var attList = AttachedObjectList;
			// Each later duplicate loses its last two characters and gets the next free two-digit
			// suffix. Example: two "light00" entries turn the second into "light01". Every
			// duplicated name needs at least two characters.
			for (var j = 1; j < attList.Count; j++)
				for (var i = 0; i < j; i++)
					if (attList[i].Name == attList[j].Name)
					{
						var name1 = attList[j].Name;
						var name2 = name1[..^2];
						attList[j].Name = GetUniqueAttachPointName(name2);
					}
		}

		public void MakeAttachpointNamesUnique(List<AttachedObject> attList, ObjectPlacement place)
		{
			// Each own attached object keeps its name unless attList has it; it then tries name_0,
			// name_1 and so on until no entry in attList matches. Example: "light" taken becomes
			// "light_0", or "light_1" if that is taken too. Placement references are renamed to
			// match.
			foreach (var attObj in AttachedObjectList)
			{
				var newName = attObj.Name;
				var foundUniqueName = false;
				var i = 0;
				while (!foundUniqueName)
				{
					var foundName = false;
					foreach (var att in attList)
						if (att.Name == newName)
						{
							newName = $"{attObj.Name}_{i}";
							foundName = true;
							i++;
						}
					if (!foundName)
						foundUniqueName = true;
				}
				RenameBglXAttachedObjects(place, attObj.Name, newName);
				attObj.Name = newName;
			}
		}

		private static void RenameBglXAttachedObjects(ObjectPlacement place, string oldName, string newName)
		{
			// Updates every attach-point reference in the placement that used the old name.
			foreach (var bglAo in place.AttachedObjects)
				if (bglAo.AttachPointName == oldName)
					bglAo.AttachPointName = newName;
		}

		public List<string> GetIkChains(Bone bone)
		{
			var list = new List<string>();
			// A bone belongs to a chain if it is the chain's start or end bone, or if it has the
			// end bone below it and the start bone above it.
			foreach (var chain in IkChainList)
				if (bone.Index == chain.StartBone || bone.Index == chain.EndBone || bone.HasChildBone(chain.EndBone) && SceneGraphNode.HasParentBone(bone, chain.StartBone))
					list.Add(chain.Name);

			return list;
		}

		public void NormalizeTextureCoordinates()
		{
			foreach (var part in ModelPartList)
				part.NormalizeTextureCoordinates(false);
		}

		public void ReplaceEffectsByLights()
		{
			// Only effects whose file name is recognised as a light effect and yields a light are
			// replaced. The light takes the effect's name, attributes, transforms and children,
			// and is placed under the same parent.
			foreach (var effect in AttachedObjectList.OfType<AttachedEffect>())
				if (effect.EffectName != null)
					if (AttachedLight.IsLightFx(effect.EffectName))
					{
						var light = AttachedLight.CreateFromFilename(effect.EffectName);
						if (light != null)
						{
							light.Name = effect.Name;
							effect.CopyAttributesChildrenTransforms(light, true, true);
							effect.Parent!.AddChild(light);
							effect.Parent.RemoveChild(effect);
						}
					}
		}

		/// <summary>
		/// Removes duplicate attach points.
		/// </summary>
		public void RemoveDuplicateAttachPoints()
		{
			// Walks backwards, comparing each attached object with earlier ones that share its
			// parent and visibility condition. Clones with blanked names are compared, so names
			// never affect equality. A later duplicate is removed; platforms are never removed or
			// used as a match. As i stays below j, a removed entry is never used again as the
			// earlier match.
			var attList = AttachedObjectList;
			for (var j = attList.Count - 1; j >= 0; j--)
			{
				var first = attList[j];
				var firstClone = (AttachedObject)first.Clone();
				firstClone.Name = string.Empty;
				var firstParent = first.Parent;
				if (first is not AttachedPlatform)
					for (var i = 0; i < j; i++)
					{
						var second = attList[i];
						var secondClone = (AttachedObject)second.Clone();
						secondClone.Name = string.Empty;
						var secondParent = second.Parent;
						if (second is not AttachedPlatform && firstParent == secondParent && first.VisibilityCondition == second.VisibilityCondition)
						{
							// Lights, effects and library objects each use the equality of their
							// own type; any other kind falls back to comparing the two clones with
							// ==.
							if (firstClone is AttachedLight firstLight)
							{
								if (firstLight == secondClone as AttachedLight)
									firstParent.RemoveChild(first);
								else
									continue;
							}
							else if (firstClone is AttachedEffect firstEffect)
							{
								if (firstEffect == secondClone as AttachedEffect)
									firstParent.RemoveChild(first);
								else
									continue;
							}
							else if (firstClone is AttachedLibraryObject firstObject)
							{
								if (firstObject == secondClone as AttachedLibraryObject)
									firstParent.RemoveChild(first);
								else
									continue;
							}
							else if (firstClone == secondClone)
								firstParent.RemoveChild(first);
							else
								continue;
							break;
						}
					}
			}
		}

		public ObjectModel RemoveRepresentation(NodeRepresentation representation)
		{
			// Returns this same instance, not a copy, when the representation is absent.
			if (!HasRepresentation(representation))
				return this;

			var newModel = Clone();

			// On the clone, each content node of the removed representation becomes a plain node
			// keeping its children and transforms, then RemoveEmptyNodes prunes branches left
			// empty.
			var nodeList = newModel.NodeList.OfType<SceneGraphNodeContent>().ToList();

			for (var i = nodeList.Count - 1; i >= 0; i--)
			{
				var node = nodeList[i];
				if (node.Representation == representation)
				{
					var emptyNode = new SceneGraphNode();
					node.CopyAttributesChildrenTransforms(emptyNode, true, false);
					node.Parent!.ReplaceChild(node, emptyNode);
				}
			}

			newModel.RemoveEmptyNodes();
			return newModel;
		}

		public ObjectModel? GetOnlyActiveRepresentation()
		{
			return GetOnlyRepresentation(ActiveRepresentation);
		}

		public ObjectModel? GetOnlyRepresentation(NodeRepresentation representation)
		{
			// Null when absent; otherwise the inverse of RemoveRepresentation on a clone: content
			// of every other representation is replaced, then empty branches are pruned.
			if (!HasRepresentation(representation))
				return null;

			var newModel = Clone();

			var nodeList = newModel.NodeList.OfType<SceneGraphNodeContent>().ToList();

			for (var i = nodeList.Count - 1; i >= 0; i--)
			{
				var node = nodeList[i];
				if (node.Representation != representation)
				{
					var emptyNode = new SceneGraphNode();
					node.CopyAttributesChildrenTransforms(emptyNode, true, false);
					node.Parent!.ReplaceChild(node, emptyNode);
				}
			}

			newModel.RemoveEmptyNodes();
			return newModel;
		}

		public ObjectModel? GetOnlyLOD(int lod)
		{
			// With a single LOD, the same instance is returned whatever LOD was asked for.
			if (GetNumberOfLods() == 1)
				return this;

			var newModel = Clone();
			bool changed;
			do
			{
				changed = false;

				// Nodes at Lod -1 are kept in every extracted LOD. Replacements continue in full
				// passes until one makes no change, after which empty branches are pruned.
				foreach (var node in newModel.NodeList)
				{
					if (node.Lod != lod && node.Lod != -1)
					{
						var emptyNode = new SceneGraphNode();
						node.CopyAttributesChildrenTransforms(emptyNode, true, false);
						node.Parent!.ReplaceChild(node, emptyNode);
						changed = true;
					}
				}
			} while (changed);

			newModel.RemoveEmptyNodes();
			return newModel;
		}

		private int NumberOfNodesWithName(string name, int lod)
		{
			return NodeList.Count(node => node.Name == name && node.Lod == lod);
		}

		public List<SceneGraphNode> GetNodesWithName(string name)
		{
			return NodeList.Where(node => node.Name == name).ToList();
		}

		public List<SceneGraphNode> GetNodesWithName(string name, int lod)
		{
			return NodeList.Where(node => node.Name == name && node.Lod == lod).ToList();
		}

		public bool NameIsUnique(string name, int lod)
		{
			// True only for exactly one node with that name at that LOD; zero matches give false.
			return NumberOfNodesWithName(name, lod) == 1;
		}

		public void CorrectAttachPointOrientationFs(bool flip)
		{
			// Each non-platform attached object's transforms move to a new parent node, and the
			// object gets a fixed matrix. With flip true that matrix is (1,0,0, 0,0,1, 0,-1,0),
			// and with false the two off-diagonal signs swap. Both keep the first axis fixed and
			// turn a quarter turn about it in opposite directions. Each call adds one more wrapper
			// node per object.
			foreach (var attachedObject in AttachedObjectList)
				if (attachedObject is not AttachedPlatform)
				{
					var newNode = new SceneGraphNode();
					newNode.TransformItems.AddRange(attachedObject.TransformItems);
					attachedObject.Parent!.AddChild(newNode);
					attachedObject.Parent.RemoveChild(attachedObject);
					newNode.AddChild(attachedObject);
					attachedObject.TransformItems.Clear();
					var trans = new Transformation();
					trans.SetRotation(1, 0, 0, 0, 0, (flip ? 1 : -1), 0, (flip ? -1 : 1), 0);
					attachedObject.TransformItems.Add(trans);
				}
		}

		public bool HasRepresentation(NodeRepresentation representation)
		{
			return NodeList.OfType<SceneGraphNodeContent>().Any(node => node.Representation == representation);
		}

		public void SetRepresentation(NodeRepresentation representation)
		{
			foreach (var node in NodeList.OfType<SceneGraphNodeContent>())
				node.Representation = representation;
		}

		public List<NodeRepresentation> GetRepresentations()
		{
			// Representations of content nodes only, in first-seen order without duplicates.
			return NodeList.OfType<SceneGraphNodeContent>().Select(node => node.Representation).Distinct().ToList();
		}

		public int GetNumberOfRepresentations()
		{
			return GetRepresentations().Count;
		}

		public void SeparateTransformationAnimationNodes()
		{
			// An animated node that also has static Transformation items gets a new parent holding
			// those items in their original order. Example: [T1, A, T2] becomes parent [T1, T2]
			// and node [A].
			foreach (var node in NodeList)
				if (node.HasAnimation() && node.HasTransformation())
				{
					//Remove transformations and insert a dummy node
					var dummy = new SceneGraphNode();
					node.Parent!.AddChild(dummy);
					node.Parent.RemoveChild(node);
					dummy.AddChild(node);

					for (var i = node.TransformItems.Count - 1; i >= 0; i--)
					{
						var transform = node.TransformItems[i];

						if (transform is Transformation)
						{
							dummy.TransformItems.Insert(0, transform);
							node.TransformItems.RemoveAt(i);
						}
					}
				}
		}

		public void SeparateMultipleAnimationNodes()
		{
			// Items up to and including the first animation move to a new parent node in order.
			// Example: [T, A1, A2] becomes parent [T, A1] and node [A2]. With three or more
			// animations, the node still has several after one call.
			foreach (var node in NodeList)
				if (node.GetAnimationCount() > 1)
				{
					var animations = node.GetAnimations();

					var pos = node.TransformItems.IndexOf(animations[0]);

					var dummy = new SceneGraphNode();
					node.Parent!.AddChild(dummy);
					node.Parent.RemoveChild(node);
					dummy.AddChild(node);

					for (var i = pos; i >= 0; i--)
					{
						dummy.TransformItems.Insert(0, node.TransformItems[i]);
						node.TransformItems.RemoveAt(i);
					}
				}
		}

		public void RemoveAllVisibilityConditions()
		{
			foreach (var node in NodeList)
				node.VisibilityCondition = null;
		}

		public void RemoveAllMouseRectangles()
		{
			// Sets an empty string rather than null. GetMouseRectangleNames skips empty names,
			// while HasMouseRectangles tests only for null.
			foreach (var node in NodeList)
				node.MouseRectangle = string.Empty;
		}

		public void CalculateBonePoseMatrices()
		{
			foreach (var part in ModelPartList)
				part.CalculateBonePoseMatrices();
		}

		public void ApplyBonePoseToGeometry()
		{
			foreach (var part in ModelPartList)
				part.ApplyBonePoseToGeometry();
		}

		public SceneGraphNode? FindNamedNode(string name)
		{
			// First node in NodeList order with the exact name, or null.
			return NodeList.FirstOrDefault(node => node.Name == name);
		}

		public void AddTag(ObjectTag tag, string value)
		{
			_tags[tag] = value;
		}

		public bool HasTag(ObjectTag tag)
		{
			return _tags.ContainsKey(tag);
		}

		public string GetTag(ObjectTag tag)
		{
			// An absent tag and a tag stored with empty text both give an empty result; HasTag
			// tells them apart.
			if (HasTag(tag))
				return _tags[tag];
			else
				return string.Empty;
		}

		public void RemoveTag(ObjectTag tag)
		{
			_tags.Remove(tag);
		}

		public int NumberOfTags()
		{
			return _tags.Count;
		}

		public void CopyTags(ObjectModel fromObjectModel)
		{
			foreach (var kvp in fromObjectModel._tags)
				_tags.Add(kvp.Key, kvp.Value);
		}
	}
}
