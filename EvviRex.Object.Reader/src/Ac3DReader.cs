/*
 * Reads an AC3D text file into an ObjectModel scene graph wrapped in a Scenery. ReadFormat sets up
 * fresh state and a rotated root node. ProcessACFile then reads the file line by line and passes
 * each line to a handler chosen by its first token. The handlers share mutable fields (current
 * material, texture, name, surface flags, vertex list and node stacks), so the file's order
 * matters: SURF and name come before mat, and numvert comes before refs. After parsing, parts
 * marked smooth are smooth-shaded and the model is cleaned; CleanUp later nulls the shared state.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using EvviRex.Object.DataModel;
using EvviRex.Geometry;
using EvviRex.Utils;
using EvviRex.Interfaces.Events;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel.Interfaces;

namespace EvviRex.Object.Reader
{
	/// <summary>
	/// Class to read AC3D object files
	/// </summary>
	public class Ac3DReader : ObjectReader
	{
		private StreamReader acFile;
		private ObjectModel currentObject;
		/// <summary>
		/// The top of this stack is the node that OBJECT children, loc, rot and mat attach to;
		/// numberChildStack holds how many children each open parent still expects.
		/// </summary>
		private Stack<SceneGraphNode> attachNodeStack;
		private Stack<int> numberChildStack;
		/// <summary>
		/// Each mat line yields a flat and a smooth part for the same material; ProcessRefs picks
		/// between them using the shaded flag.
		/// </summary>
		private ModelPart currentPart, currentPartSmooth;
		/// <summary>
		/// Indexed by mat lines in file order; both MATERIAL and MAT append to it.
		/// </summary>
		private List<Material> materialList;
		private List<Vector3D> vertexList;
		private Vector3D textureOffset, textureRepeat;
		private string currentTexture;
		private string currentName;
		private bool shaded, doubleSided;
		/// <summary>
		/// Low nibble of the SURF flags; only type 0 (polygon) is triangulated.
		/// </summary>
		private int surfaceType;
		private Material currentMaterial;
		private int lineCount = 0;

		internal Ac3DReader() : base(false, ["ac"], ["AC3D object"], [ShortFormat.AC3D],
			[ObjectProcessorType.SetAlphaTextures], false, TextureLayoutStyle.XPlane)
		{
		}

		#region ISceneryReader Members

		/// <summary>
		/// "nan" becomes 0; other values parse with invariant culture, so "0.5" reads the same
		/// under any locale.
		/// </summary>
		private static double ToDouble(string arg)
		{
			if (arg == "nan")
				return 0;
			else
				return Convert.ToDouble(arg, NumberFormatInfo.InvariantInfo);
		}

		/// <summary>
		/// Return the contents of the next line
		/// the line is split on spaces and tabs, items between quotes are kept together
		/// </summary>
		/// <returns>List of strings</returns>
		public List<string> ReadNextLine(bool skipEmpty = false)
		{
			lineCount++;
			string s = acFile.ReadLine();
			// With skipEmpty, blank lines are consumed so vertex and ref rows are still found
			// after empty lines.
			while (s.Trim().Length == 0 & skipEmpty)
				s = acFile.ReadLine();
			List<string> a = new List<string>();
			if (s != null)
			{
				// Runs of separators give empty items, which the Length check below drops.
				string[] b = s.Split(new char[] { ' ', '\t' });
				// Go thru all items to group those between quotes into one string

				string helpstring = string.Empty;
				bool inupper = false; // State of quote
				foreach (string sel in b)
					if (sel.Length > 0)
					{
						// Example: name "my box" splits into name, "my and box"; name is added as
						// is, "my opens a group, and box" closes it, giving the single item "my
						// box" with its quotes. A token like "a" is kept whole, but a lone quote
						// is not.
						if (!inupper && !sel.Contains('\"') || sel.StartsWith("\"") && sel.EndsWith("\"") && sel != "\"")
						{
							a.Add(sel);
						}
						else if (sel.EndsWith("\""))
						{
							// Last element to be read
							inupper = false;
							helpstring = helpstring + " " + sel;
							// The grouped item keeps its quote characters; callers such as
							// ProcessTexture trim them.
							a.Add(helpstring);
						}
						else if (sel.StartsWith("\""))
						{
							// First element to be read
							inupper = true;
							helpstring = sel;
						}
						else // In between elements
							helpstring = helpstring + " " + sel;
					}
			}
			return a;
		}

		/// <summary>
		/// Create the root node with the axis rotation
		/// </summary>
		private void SetupRootNode()
		{
			SceneGraphNode rootNode = new SceneGraphNode();
			Transformation trans = new Transformation();
			trans.SetRotation(0, 0, -1,
				-1, 0, 0,
				0, 1, 0);
			// Every object hangs below this node, so this fixed rotation applies to the whole
			// model.
			rootNode.TransformItems.Add(trans);
			currentObject.RootNode = rootNode;
			// Pushed first, so the top-level OBJECT becomes the root's child.
			attachNodeStack.Push(rootNode);
		}

		private void InitializeObjectss()
		{
			currentObject = new ObjectModel(ObjectReaderSettings.Default.UpAxisDefaultY, -999);

			vertexList = new List<Vector3D>();
			attachNodeStack = new Stack<SceneGraphNode>();
			numberChildStack = new Stack<int>();

			materialList = new List<Material>();

			// Zero offset and unit repeat leave texture coordinates unchanged until texoff or
			// texrep set them.
			textureOffset = new Vector3D();
			textureRepeat = new Vector3D(1, 1, 0);
		}

		internal override void CleanUp()
		{
			vertexList = null;
			attachNodeStack = null;
			numberChildStack = null;
			currentObject = null;
			materialList = null;
			currentPart = null;
			currentPartSmooth = null;
			currentTexture = string.Empty;
			textureRepeat = null;
			textureOffset = null;
		}

		private void SetObjectPathAndName(string filename)
		{
			currentObject.Name = Path.GetFileNameWithoutExtension(filename);
			currentObject.FilePath = filename;
		}

		private Scenery ReturnCurrentObject()
		{
			Scenery scenery = new Scenery();
			scenery.AddItem(currentObject);
			return scenery;
		}

		private void ProcessMaterial(List<string> s)
		{
			Material m = new Material();
			// Token positions follow MATERIAL name rgb r g b amb r g b emis r g b spec r g b shi n
			// trans t; transparency sits at index 21, so trans 0.25 gives alpha 0.75. The name
			// must be a single (quoted) token for these indices to hold.
			m.DiffuseColor = new Color(ToDouble(s[3]), ToDouble(s[4]), ToDouble(s[5]), 1 - ToDouble(s[21]));
			m.AmbientColor = new Color(ToDouble(s[7]), ToDouble(s[8]), ToDouble(s[9]));
			m.EmissiveColor = new Color(ToDouble(s[11]), ToDouble(s[12]), ToDouble(s[13]));
			m.SpecularColor = new Color(ToDouble(s[15]), ToDouble(s[16]), ToDouble(s[17]));
			materialList.Add(m);
		}

		private void ProcessMatDefinition(List<string> s)
		{
			// Starts a material whose colours are filled by the following rgb, amb, emis and spec
			// lines through currentMaterial; ENDMAT is skipped by the main loop.
			Material m = new Material();
			currentMaterial = m;
			materialList.Add(m);
		}

		private void ProcessVertices(List<string> s)
		{
			// Cleared per numvert block, so refs always index the most recently read vertex block.
			vertexList.Clear();

			int numVert = Convert.ToInt32(s[1]);
			for (int indexVert = 0; indexVert < numVert; indexVert++)
			{
				List<string> vertLine = ReadNextLine(true);
				vertexList.Add(new Vector3D(ToDouble(vertLine[0]), ToDouble(vertLine[1]), ToDouble(vertLine[2])));
			}
		}

		private void ProcessTexture(List<string> s)
		{
			textureOffset = new Vector3D();
			textureRepeat = new Vector3D(1, 1, 0);
			// Resets offset and repeat, so texrep and texoff only take effect when they follow the
			// texture line.
			currentTexture = s[1].Trim('\"');
		}

		private void ProcessColor(List<string> s, Color col)
		{
			col.r = ToDouble(s[1]);
			col.g = ToDouble(s[2]);
			col.b = ToDouble(s[3]);
		}

		private void ProcessMat(List<string> s)
		{
			// The index refers to materialList order; the double-sided flag and texture are set on
			// the clone for this object.
			int index = Convert.ToInt32(s[1]);
			Material newMaterial = materialList[index].Clone();
			// Taken from the last SURF line, so SURF must come before mat.
			newMaterial.DoubleSided = doubleSided;
			if (currentTexture != null && currentTexture != string.Empty)
			{
				newMaterial.DiffuseTexture = currentTexture;
			}

			int lod = 100; // LOD = 100 means no LOD
			if (this.currentName != null && this.currentName.Contains("_lod_"))
			{
				// Example: name "wall_lod_3_x" leaves 3_x" after "_lod_", which is cut at "_" to
				// give 3; "wall_lod_2" leaves 2", whose quote is trimmed to give 2.
				string s2 = this.currentName.Substring(this.currentName.IndexOf("_lod_") + 5);
				if (s2.Contains("_"))
					s2 = s2.Substring(0, s2.IndexOf("_"));
				lod = Convert.ToInt32(s2.Trim('\"'));
			}

			// Both parts hang under the current OBJECT node and share the material and LOD; only
			// the smoothing flag differs.
			currentPart = ObjectModel.GetPart(this.attachNodeStack.Peek(), newMaterial, lod, NodeRepresentation.External, false);
			currentPartSmooth = ObjectModel.GetPart(this.attachNodeStack.Peek(), newMaterial, lod, NodeRepresentation.External, true);
		}

		private void ProcessRefs(List<string> s)
		{
			int numRefs = Convert.ToInt32(s[1]);
			Polygon polygon = new Polygon();

			for (int indexRef = 0; indexRef < numRefs; indexRef++)
			{
				List<string> lineRef = ReadNextLine(true);
				// Each ref row is vertexIndex u v.
				int indexVert = Convert.ToInt32(lineRef[0]);
				Vertex vertex = new Vertex(vertexList[indexVert]);
				vertex.TexCoor = new Vector2D();
				// Example: offset 0.5, repeat 2 and u 0.25 give 0.5 + 0.25 * 2 = 1.0.
				vertex.TexCoor.X = textureOffset.X + ToDouble(lineRef[1]) * textureRepeat.X;
				vertex.TexCoor.Y = textureOffset.Y + ToDouble(lineRef[2]) * textureRepeat.Y;
				polygon.AddVertex(vertex);
			}

			// Create the triangles, ignore vertex normals
			if (surfaceType == 0)
			{
				// The polygon normal is taken from its first three vertices, so a surface needs at
				// least three refs.
				Triangle t = new Triangle(polygon.GetVertex(0), polygon.GetVertex(1), polygon.GetVertex(2));
				polygon.SetNormalAndPerformScasmChecks(t.GetNormal(), false);

				// Reverse triangles
				List<Triangle> newTriangles = new List<Triangle>();
				foreach (Triangle tri in Triangulator.TriangulatePolygon(polygon))
				{
					// Each triangle's winding is reversed before it is stored.
					tri.Flip();
					newTriangles.Add(tri);
				}
				if (shaded)
					((MeshPart)currentPartSmooth).AddTriangles(newTriangles);
				else
					((MeshPart)currentPart).AddTriangles(newTriangles);
			}
			else
				RaiseLogEvent("Ignoring non-polygon surface", EventLogLevel.Warning);
		}

		private void ProcessData()
		{
			// Skips only the single line that follows "data", i.e. the data payload.
			acFile.ReadLine();
		}

		private void ProcessName(List<string> s)
		{
			// Stored with its quotes; ProcessMat reads it for "_lod_", so name must come before
			// mat.
			currentName = s[1];
		}

		private void ProcessObject()
		{
			SceneGraphNode me = new SceneGraphNode();
			// Attached under the current node and then pushed, so later loc, rot, mat and kids
			// lines apply to it.
			attachNodeStack.Peek().AddChild(me);
			attachNodeStack.Push(me);
			// Cleared so an object without a texture line does not inherit the previous object's
			// texture.
			currentTexture = string.Empty;
		}

		private void ProcessKids(List<string> s)
		{
			// Manage children
			int numChildren = Convert.ToInt32(s[1]);
			if (numChildren == 0)
			{
				attachNodeStack.Pop();

				// Example: world has kids 2, so 2 is pushed. Child A has kids 0: A is popped, 2
				// drops to 1 and is pushed back. Child B has kids 0: B is popped, 1 drops to 0, so
				// the world node is popped too and the loop ends with the root left.
				int childrenMissing = 0;
				while (childrenMissing == 0 && numberChildStack.Count > 0)
				{
					childrenMissing = numberChildStack.Pop();
					childrenMissing--;
					if (childrenMissing == 0)
						attachNodeStack.Pop();
					else
						numberChildStack.Push(childrenMissing);
				}
			}
			else
				numberChildStack.Push(numChildren);
		}

		private void ProcessSurf(List<string> s)
		{
			// The flags are hexadecimal; e.g. 0x30 gives type 0, shaded (bit 4) and double-sided
			// (bit 5), while 0x20 gives flat and double-sided.
			int sur = Convert.ToInt32(s[1], 16);
			surfaceType = sur & 0xF;
			shaded = ((sur >> 4) & 0x1) == 1;
			doubleSided = ((sur >> 5) & 0x1) == 1;
		}

		private void ProcessLoc(List<string> s)
		{
			// Set translation transform
			Transformation t = new Transformation();
			t.SetTranslation(ToDouble(s[1]), ToDouble(s[2]), ToDouble(s[3]));
			// Transforms go to the node on top of the stack, i.e. the current OBJECT.
			attachNodeStack.Peek().TransformItems.Add(t);
		}

		private void ProcessRot(List<string> s)
		{
			// Set rotation transform
			Transformation t = new Transformation();
			t.SetRotation(ToDouble(s[1]), ToDouble(s[2]), ToDouble(s[3]),
				ToDouble(s[4]), ToDouble(s[5]), ToDouble(s[6]),
				ToDouble(s[7]), ToDouble(s[8]), ToDouble(s[9]));
			attachNodeStack.Peek().TransformItems.Add(t);
		}

		private void ProcessTexRef(List<string> s)
		{
			textureRepeat = new Vector3D(ToDouble(s[1]), ToDouble(s[2]), 0);
		}

		private void ProcessTexOff(List<string> s)
		{
			textureOffset = new Vector3D(ToDouble(s[1]), ToDouble(s[2]), 0);
		}

		/// <summary>
		/// Process each element of the AC3D file
		/// </summary>
		private void ProcessACFile(string filename)
		{
			acFile = new StreamReader(filename);
			// Consumes the header line so the loop starts at the first element.
			IsAC3D();

			// Progress is raised about every twentieth of the file; for a 1000-byte file that is
			// every 50 bytes.
			long stepSize = acFile.BaseStream.Length / 20;
			long stepCurrent = stepSize;

			while (!acFile.EndOfStream)
			{
				List<string> s = ReadNextLine();

				if (stepCurrent < acFile.BaseStream.Position)
				{
					stepCurrent = stepCurrent + stepSize;
					RaiseProgressEvent((double)acFile.BaseStream.Position / (double)acFile.BaseStream.Length);
				}

				// Blank lines and these tokens carry nothing the reader uses.
				if (s.Count == 0 || s[0] == "numsurf" || s[0] == "crease" || s[0] == "ENDMAT")
					continue;

				if (s[0] == "MATERIAL")
					ProcessMaterial(s);
				else if (s[0] == "MAT")
					ProcessMatDefinition(s);
				else if (s[0] == "rgb")
					ProcessColor(s, currentMaterial.DiffuseColor);
				else if (s[0] == "amb")
					ProcessColor(s, currentMaterial.AmbientColor);
				else if (s[0] == "emis")
					ProcessColor(s, currentMaterial.EmissiveColor);
				else if (s[0] == "spec")
					ProcessColor(s, currentMaterial.SpecularColor);

				// Check for object definition
				else if (s[0] == "OBJECT")
					ProcessObject();
				else if (s[0] == "name")
					ProcessName(s);
				else if (s[0] == "numvert")
					ProcessVertices(s);
				else if (s[0] == "mat")
					ProcessMat(s);
				else if (s[0] == "refs")
					ProcessRefs(s);
				else if (s[0] == "texture")
					ProcessTexture(s);
				else if (s[0] == "data")
					ProcessData();

				// Manage children
				else if (s[0] == "kids")
					ProcessKids(s);
				else if (s[0] == "SURF")
					ProcessSurf(s);
				else if (s[0] == "loc")
					ProcessLoc(s);
				else if (s[0] == "rot")
					ProcessRot(s);
				else if (s[0] == "texrep")
					ProcessTexRef(s);
				else if (s[0] == "texoff")
					ProcessTexOff(s);
				else
					RaiseLogEvent("Unsupported element " + s[0], EventLogLevel.Warning);
			}
			acFile.Close();
		}

		private void ProcessSmoothing()
		{
			// Runs after parsing, so smoothing sees all triangles of each part.
			foreach (ModelPart pa in currentObject.ModelPartList)
			{
				if (pa.SmoothShaded)
					((MeshPart)pa).SmoothShade();
			}
		}

		/// <summary>
		/// Read a AC3D object from a given filename
		/// </summary>
		/// <param name="filename">name of the file</param>
		/// <returns>Scenery holding the object, never null</returns>
		internal override Scenery ReadFormat(string filename, List<string> liveries = null)
		{
			// Order matters: currentObject must exist before it is named, and the root must be on
			// the stack before any OBJECT line.
			InitializeObjectss();

			SetObjectPathAndName(filename);

			SetupRootNode();
			ProcessACFile(filename);
			ProcessSmoothing();
			currentObject.CleanUp();
			return ReturnCurrentObject();
		}

		/// <summary>
		/// Read the next line, strip a trailing comment, and return the rest
		/// </summary>
		/// <returns></returns>
		private string ReadLine()
		{
			string s = acFile.ReadLine();
			if (s.Contains("#"))
				return s.Substring(0, s.IndexOf("#") - 1).Trim();
			else
				return s;
		}

		/// <summary>
		/// Checks whether the file is a AC3D object
		/// </summary>
		/// <returns>true if it is an AC3D object</returns>
		private bool IsAC3D()
		{
			try
			{
				string s = ReadLine();
				if (s.StartsWith("AC3D"))
					return true;
				else
					return false;
			}
			catch
			{
				// Any failure while reading the first line counts as not AC3D.
				return false;
			}
		}

		/// <summary>
		/// Check whether it can read an AC3D object
		/// </summary>
		/// <param name="filename"></param>
		/// <returns></returns>
		public override bool CanRead(string filename)
		{
			// The extension is compared in lower case, then the header line is checked.
			if (Path.GetExtension(filename.ToLower()) == ".ac")
			{
				acFile = new StreamReader(filename);
				bool use = IsAC3D();
				acFile.Close();
				return use;
			}
			else
				return false;
		}

		#endregion
	}
}
