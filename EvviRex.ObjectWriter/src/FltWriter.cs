using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;

using EvviRex.Interfaces;
using EvviRex.ObjectModel3D;
using EvviRex.TextureObject;
using EvviRex.Geometry;
using EvviRex.Utils;

namespace EvviRex.ObjectWriter
{
	/// <summary>
	/// Writes an ObjectModel into a OpenFlight file (*.FLT)
	/// </summary>
	public class FltWriter : IObjectWriter, TransmitEventLogMessage, TransmitProgressMessage
	{
		#region Events
		public event EvviRex.Interfaces.EventLogMessage      EventLogMessage;
		public event EvviRex.Interfaces.ProgressMessage ProgressMessage;

		private void RaiseLogEvent(string message, EvviRex.Interfaces.EventLogLevel level)
		{
			if (EventLogMessage != null)
				EventLogMessage(message, "FLTWriter", System.DateTime.Now, level);
		}

		private void RaiseProgressEvent(double progress)
		{
			if (ProgressMessage != null)
				ProgressMessage(progress, "Writing FLT");
		}
		#endregion

		#region Variables
		/// <summary>
		/// This BinaryWriter is used for writing at the very low level, it allows for
		/// Big Endian writing into the OpenFlight file
		/// </summary>
		private BigEndianBinaryWriter fltFile;

		private string outputFolder;

		/// <summary>
		/// Allows to add the vertex-offset when writing indices to a file
		/// </summary>
		private Dictionary<ModelPart, Int32> vertexArrayOffset;

		private List<String> textureList;

		private List<Material> materialList;

		/// <summary>
		/// Counter for the number of objects in the model
		/// </summary>
		private Int32 objectCount  = 0;
		/// <summary>
		/// Counter for the number of groups in the model
		/// </summary>
		private Int32 groupCount   = 0;
		/// <summary>
		/// Counter for the number of faces in the model
		/// </summary>
		private Int32 faceCount    = 0;

		private ObjectModel currentObject;
		#endregion

		#region Constructor/Destructor
		public FltWriter()
		{
			// Registers for event distribution. The finalizer undoes this, but only when the
			// garbage collector runs it.
			EvviRex.Interfaces.EventDistributor.Instance.RegisterComponent(this);
		}

		~FltWriter()
		{
			EvviRex.Interfaces.EventDistributor.Instance.UnRegisterComponent(this);
		}
		#endregion

		#region Methods

		#region IObjectWriter implementation
		public bool CheckSettingsCorrectForUsage(bool giveVisualFeedback, int subWriterIndex)
		{
			return true; //for simplicity...
		}

		public void Write(string fileName, ObjectModel objectModel, int subWriterIndex)
		{
			this.currentObject = objectModel;

			// Returns without writing when the target is locked. The only sign of failure is the
			// error log event.
			if (FileLocked.IsFileLocked(fileName, FileAccess.ReadWrite))
			{
				RaiseLogEvent("The file is in use by another process and can't be written now: " + fileName,
					EvviRex.Interfaces.EventLogLevel.Error);
				return;
			}

			RaiseLogEvent("Starting writing of file " + fileName,
				EvviRex.Interfaces.EventLogLevel.Info);

			RaiseProgressEvent(0);

			this.outputFolder = Path.GetDirectoryName(fileName);

			//get our BinaryWriter object
			string newFileName = Path.ChangeExtension(fileName, ".flt");
			FileInfo fInfo = new FileInfo(newFileName);
			fltFile = new BigEndianBinaryWriter(
				fInfo.Open(FileMode.Create), 
				Encoding.ASCII);

			WriteHeader();

			this.WriteObjectModel();

			// Close is not reached if writing throws, so the file handle stays open in that case.
			fltFile.Close();

			RaiseLogEvent("Finished writing of file " + fileName,
				EvviRex.Interfaces.EventLogLevel.Info);
			RaiseProgressEvent(1);
		}
		#endregion

		/// <summary>
		/// Gathers all vertices together and constructs one packed array that then can be written into the
		/// FLT file
		/// </summary>
		/// <returns></returns>
		private List<Vertex> GenerateVertexList()
		{
			List<Vertex> vertexList = new List<Vertex>();

			vertexArrayOffset = new Dictionary<ModelPart, int>();

			foreach (ModelPart mp in currentObject.ModelPartList)
			{
				// Records where this part's vertices begin in the packed list so that its local
				// indices can be shifted into global ones. Add throws if the same ModelPart
				// appears twice in ModelPartList.
				vertexArrayOffset.Add(mp, vertexList.Count);

				int count = mp.NumberOfVertices;
				for (uint i=0; i < count; i++)
				{
					vertexList.Add(mp.GetVertex(i));
				}
			}
			return vertexList;
		}

		/// <summary>
		/// Generated the list of texture images in the order
		/// that is expected by the OpenFlight file
		/// </summary>
		/// <returns></returns>
		private List<String> GenerateTextureList()
		{
			List<String> textureList = new List<string>();

			foreach (ModelPart mp in currentObject.ModelPartList)
			{
				// Keeps each diffuse texture once in first-seen order; this order defines the
				// texture indices used by faces.
				if (mp.Material != null && mp.Material.DiffuseTexture != string.Empty &&
					!textureList.Contains(mp.Material.DiffuseTexture))
					textureList.Add(mp.Material.DiffuseTexture);
			}

			return textureList;
		}

		#region Recursive methods
		/// <summary>
		/// Recursively writes out the scene graph at the requested lod-level
		/// </summary>
		/// <param name="node"></param>
		/// <param name="lod"></param>
		private void WriteSceneGraphNode(SceneGraphNode node, Int32 lod)
		{
			//write sceneGraphNode as group
			WriteGroup("g" + groupCount.ToString());

			//add transformation belonging to that group
			if (node.TransformItems.Count > 0)
			{
				Transformation t = node.GetTransformation(0, false);
				WriteTransformationMatrix(t.Matrix);
			}

			// Any transformation record must come right after the group record and before the
			// push, so that it attaches to that group.
			WritePushLevel();

			//if has modelPart associated. write object and object geometry 
			if (node is ModelPart && node.LOD == lod)
				WriteModelPart((ModelPart)node);

			//recursion needed - go through all children of node
			foreach (SceneGraphNode child in node.Children)
			{
				//if sceneGraphNode as 0..n children
				WriteSceneGraphNode(child, lod);
			}

			WritePopLevel();
		}

		/// <summary>
		/// Writes a modelpart (=object). Currently only the geometry
		/// </summary>
		/// <param name="part"></param>
		private void WriteModelPart(ModelPart part)
		{
			// Throws if the part was not in ModelPartList when GenerateVertexList ran, so the
			// vertex list must be built before the scene graph is walked.
			Int32 offset = vertexArrayOffset[part];
			Int32 colorIndex = -1;
			Int32 texIndex   = -1;

			if (part.Material != null)
				colorIndex = materialList.IndexOf(part.Material);
			if (part.Material != null && part.Material.HasTextures())
				texIndex   = textureList.IndexOf(part.Material.DiffuseTexture);

			//write model part as object
			WriteObject("o"+objectCount.ToString());
			WritePushLevel();

			//and write the geometry as faces into the object
			uint[] indices = part.IndexArray;

			// Faces are read as consecutive triples, so the index array length must be a multiple
			// of three. A trailing one or two indices would read past the end of the array.
			for (int i=0; i< indices.Length; i+=3)
			{
				//write Face for each 3 indices
				WriteFace("f" + faceCount.ToString(), colorIndex, texIndex, colorIndex, part.Material);

				WritePushLevel();

				List<Int32> newIndex = new List<Int32>();
				for (int j=0; j<3; j++)
				{
					// Local indices are shifted by the part's start in the packed vertex list. For
					// example, an offset of 120 and a local index of 5 give 125.
					newIndex.Add(Convert.ToInt32(offset + indices[i+j]));
				}
				WriteVertexList(newIndex);

				WritePopLevel();
			}

			WritePopLevel();
		}
		#endregion

		//this is the main writer function. It sequentially writes the flt's contents
		private void WriteObjectModel()
		{
			// Palettes must be written before any node records, because faces refer to colour,
			// material, texture and vertex entries by index or offset. The vertex list also has to
			// exist before WriteModelPart, since it fills vertexArrayOffset.
			List<Vertex> vertexList = this.GenerateVertexList();
			textureList = GenerateTextureList();
			materialList = currentObject.MaterialList;

			//color palette
			this.WriteColorPalette(materialList);

			//material palette
			this.WriteMaterialPalette(materialList);

			this.WriteTexturePalette(textureList);

			//vertex palette
			this.WriteVertexPalette(vertexList);

			//we need a tree using push/pop operations with nested LODs inside
			WritePushLevel();
			WriteGroup("topgrp");
			WritePushLevel();

			//for every LOD level call write root node
			foreach (int lodIndex in currentObject.GetLODs(true))
			{
				//Write LOD node here
				WriteLOD(lodIndex);

				WritePushLevel();
				//then recursively call lod+root node
				WriteSceneGraphNode(currentObject.RootNode, lodIndex);
				WritePopLevel();
			}

			WritePopLevel();
			WritePopLevel();
		}

		#region Low level FLT-specific writing methods
		/// <summary>
		/// Given a text and a length, limits the text to the given length
		/// and adds a zero termination at the required place.
		/// </summary>
		/// <param name="s">Length includes a '\0' character!</param>
		/// <returns></returns>
		private char[] LimitString(String s, Int32 len)
		{
			// len counts the terminating zero. For example, "abcdefghij" with len 8 becomes
			// "abcdefg\0". Shorter text is zero-terminated and then space-padded to exactly len
			// chars.
			if (s.Length > len -1)
			{
				s = s.Substring(0, len -1);
			}
			s += "\0";
			if (s.Length < len)
				s = s.PadRight(len);

			return s.ToCharArray();
		}

		private void WritePushLevel()
		{
			fltFile.Write(Convert.ToInt16 (10)); //push
			fltFile.Write(Convert.ToUInt16(4));
		}

		private void WritePopLevel()
		{
			fltFile.Write(Convert.ToInt16 (11)); //pop
			fltFile.Write(Convert.ToUInt16(4)); 
		}

		/// <summary>
		/// Write a OpenFlight header
		/// </summary>
		private void WriteHeader()
		{
			fltFile.Write(Convert.ToInt16 (1));    //Opcode=1 => Record Type
			fltFile.Write(Convert.ToUInt16(324));  //length=324
			fltFile.Write(this.LimitString("db", 8));//ID
			fltFile.Write(Convert.ToInt32 (1620)); //Format Revision
			fltFile.Write(Convert.ToInt32 (1));    //Edit Revision
			fltFile.Write(this.LimitString(DateTime.Now.ToLongDateString() + " " + DateTime.Now.ToShortTimeString(), 32));
			fltFile.Write(Convert.ToInt16 (0));    //Next Group Node ID
			fltFile.Write(Convert.ToInt16 (0));    //Next LOD Node ID
			fltFile.Write(Convert.ToInt16 (0));    //Next Object Node ID
			fltFile.Write(Convert.ToInt16 (0));    //Next Face Node ID
			fltFile.Write(Convert.ToInt16 (1));    //Unit Multiplier
			fltFile.Write(Convert.ToByte  (0));    //Position coordinate = meters
			fltFile.Write(Convert.ToByte  (1));    //Flags = Don't want tiebacks.
			fltFile.Write(Convert.ToUInt32(0x80000000)); //Flags
			fltFile.Write(Convert.ToInt32 (0));    //projection type
			fltFile.Write(Convert.ToInt32 (0));    //next DOF ID number
			fltFile.Write(Convert.ToInt32 (0));    //number of vertices
			fltFile.Write(Convert.ToInt32 (0));    //number of morph vertices
			fltFile.Write(Convert.ToInt32 (0));    //number of matrices
			fltFile.Write(Convert.ToInt32 (0));    //SCI
			fltFile.Write(Convert.ToInt32 (0));    //next CAT ID number
			fltFile.Write(Convert.ToInt32 (0));    //unused
			fltFile.Write(Convert.ToInt32 (0));    //unused
			fltFile.Write(Convert.ToInt32 (0));    //unused
			fltFile.Write(Convert.ToInt32 (0));    //unused
			fltFile.Write(Convert.ToInt32 (0));    //unused
			fltFile.Write(Convert.ToInt32 (0));
			fltFile.Write(Convert.ToInt32 (0));
			fltFile.Write(Convert.ToInt16 (0));    //Database origin: 0 is Creator
			fltFile.Write(Convert.ToInt16 (1));    //number of sub database ID + versions
			fltFile.Write(Convert.ToInt32 (100));  //Sub database ID
			fltFile.Write(Convert.ToDouble(0));    //SW Area X
			fltFile.Write(Convert.ToDouble(0));    //SW Area Y
			fltFile.Write(Convert.ToDouble(0));    //NE Area X
			fltFile.Write(Convert.ToDouble(0));    //NE Area Y
			fltFile.Write(Convert.ToInt16 (0));    //datum type
			fltFile.Write(Convert.ToInt16 (0));    //ellipsoid model
			fltFile.Write(Convert.ToInt32 (0));    //UTM zone
			fltFile.Write(Convert.ToInt32 (0));    //first morph vertex number RESERVED
			fltFile.Write(Convert.ToInt16 (0));    //coordinate location of database origin 0=cen of cell
			fltFile.Write(Convert.ToInt16 (0));    //angle side flag
			fltFile.Write(Convert.ToInt16 (0));    //which of the 4 sides of the tile the originis on
			fltFile.Write(Convert.ToInt16 (0));    //elevation flag
			fltFile.Write(Convert.ToInt32 (0));    //unused
			fltFile.Write(Convert.ToDouble(0));    //DZ the origin offset from the middle of the cell
			fltFile.Write(Convert.ToDouble(0));
			fltFile.Write(Convert.ToDouble(0));
			fltFile.Write(Convert.ToDouble(0));
			fltFile.Write(Convert.ToDouble(0));    //DX the origin offset from the middle of the cell
			fltFile.Write(Convert.ToDouble(0));
			fltFile.Write(Convert.ToDouble(0));
			fltFile.Write(Convert.ToDouble(0));
			fltFile.Write(Convert.ToInt16 (0));
			fltFile.Write(Convert.ToInt16 (0));
			fltFile.Write(Convert.ToInt16 (0));
			fltFile.Write(Convert.ToInt16 (0));
			fltFile.Write(Convert.ToInt16 (0));
			fltFile.Write(Convert.ToInt16 (0));
			fltFile.Write(Convert.ToInt16 (0));
			fltFile.Write(Convert.ToInt16 (0));
			fltFile.Write(Convert.ToInt32 (0));
			fltFile.Write(Convert.ToInt16 (0));
			fltFile.Write(Convert.ToInt16 (0));
			fltFile.Write(Convert.ToInt16 (0));
			fltFile.Write(this.LimitString(" ", 6));
			fltFile.Write(Convert.ToDouble(0));   //2D lateral cultural line segment X vertex
			fltFile.Write(Convert.ToDouble(0));   //2D lateral cultural line segment Y vertex
			fltFile.Write(Convert.ToUInt16(0));   //texel size X
			fltFile.Write(Convert.ToUInt16(0));   //texel size Y
			fltFile.Write(Convert.ToInt32 (0));    //creator terrain database ID
			fltFile.Write(Convert.ToDouble(0));
			fltFile.Write(Convert.ToDouble(0));
		}

		/// <summary>
		/// Write a OpenFlight Group-specific record
		/// </summary>
		/// <param name="name">ID of group, may be up to 8 chars/bytes long</param>
		private void WriteGroup(String name)
		{
			this.groupCount++;
			fltFile.Write(Convert.ToInt16 (2));    //Opcode=2 => Record Type
			fltFile.Write(Convert.ToUInt16(44));   //Length
			fltFile.Write(this.LimitString(name, 8));  //ID
			fltFile.Write(Convert.ToInt16 (0));    //priority is not set
			fltFile.Write(Convert.ToInt16 (0));    //reserved
			fltFile.Write(Convert.ToInt32 (0));    //spare
			fltFile.Write(Convert.ToInt16 (0));    //group flags: forward animation, swing, bounding box
			fltFile.Write(Convert.ToInt16 (0));    //special effects ID
			fltFile.Write(Convert.ToInt16 (0));    //significance flag
			fltFile.Write(Convert.ToByte  (0));    //layer code in layered database
			fltFile.Write(Convert.ToByte  (0));    //reserved
			fltFile.Write(Convert.ToInt32 (0));    //only forward animation
			fltFile.Write(Convert.ToInt32 (0));    //swing in degrees
			fltFile.Write(Convert.ToInt32 (0));    //bounding box color index
			fltFile.Write(Convert.ToInt32 (0));    //bounding box color alternate index

			// IDs longer than seven characters do not fit the 8-byte field with its terminator, so
			// the full name follows in a long ID record after the node.
			if (name.Length > 7)
				WriteLongID(name);
		}

		/// <summary>
		/// Write a OpenFlight Object-specific record
		/// </summary>
		/// <param name="name"></param>
		private void WriteObject(String name)
		{
			this.objectCount++;
			fltFile.Write(Convert.ToInt16 (4));   //Opcode=4 => OBJECT
			fltFile.Write(Convert.ToUInt16(28));  //Length
			fltFile.Write(this.LimitString(name, 8));  //ID
			fltFile.Write(Convert.ToInt32 (0));   //flags = none
			fltFile.Write(Convert.ToInt16 (0));   //relative priority
			fltFile.Write(Convert.ToUInt16(0));   //transparency = none
			fltFile.Write(Convert.ToInt16 (0));   //effect identifier
			fltFile.Write(Convert.ToInt16 (0));   //significance flag
			fltFile.Write(Convert.ToInt16 (0));   //layer code
			fltFile.Write(Convert.ToInt16 (0));   //reserved

			if (name.Length > 7)
				WriteLongID(name);
		}

		/// <summary>
		/// Write a OpenFlight Face-specific record
		/// </summary>
		/// <param name="name"></param>
		/// <param name="color"></param>
		/// <param name="material"></param>
		/// <param name="texture"></param>
		private void WriteFace(String name, Int32 color, Int32 texture, Int32 material, Material mat)
		{
			this.faceCount++;
			fltFile.Write(Convert.ToInt16 (5));    //Opcode=5  => FACE
			fltFile.Write(Convert.ToUInt16(80));   //Length
			fltFile.Write(this.LimitString(name, 8));  //ID
			fltFile.Write(Convert.ToInt32 (0));    //flags = none
			// mat may be null for parts without a Material; defaults are written then.
			fltFile.Write(Convert.ToInt16 (mat != null ? mat.ZBias : 0)); //Priority

			if (mat != null && mat.DoubleSided)
				fltFile.Write(Convert.ToByte (1)); //Draw Type = 1, i.e. draw solid, double sided
			else
				fltFile.Write(Convert.ToByte (0)); //Draw Type = 0, i.e. draw solid with backface culling

			fltFile.Write(Convert.ToByte (1));    //draw Textured = Yes
			fltFile.Write(Convert.ToUInt16(0));   //Color Name Index = unused
			fltFile.Write(Convert.ToUInt16(0));   //Alt Color Name Index = unused
			fltFile.Write(Convert.ToByte (0));    //reserved

			if (mat != null && mat.HasTransparency())
				fltFile.Write(Convert.ToByte (1));    //2=transparent, 0=opaque, 1=blend
			else
				fltFile.Write(Convert.ToByte (0));    //2=transparent, 0=opaque, 1=blend

			fltFile.Write(Convert.ToInt16 (-1));   //UV1 Tex Coordinate Index for DetailTexure = unused
			fltFile.Write(Convert.ToInt16 (texture));   //TexturePatternIndex
			fltFile.Write(Convert.ToInt16 (material)); //Material Index
			fltFile.Write(Convert.ToInt16 (5));   //Surface Material Code = Snow
			fltFile.Write(Convert.ToInt16 (901)); //Featured ID Number
			fltFile.Write(Convert.ToInt32 (0));   //unused
			fltFile.Write(Convert.ToUInt16(0));   //IR Material Code
			fltFile.Write(Convert.ToByte (0));    //LOD Generation Control = 0 (LOD center)
			fltFile.Write(Convert.ToByte (0));    //line style index
			fltFile.Write(Convert.ToInt32 (0));   //Flags
			fltFile.Write(Convert.ToByte (3));    //Light Mode = 3 (From material + color)
			fltFile.Write(this.LimitString(" ", 7));
			fltFile.Write(Convert.ToUInt32(0));   //Red
			fltFile.Write(Convert.ToUInt32(0));   //Green
			fltFile.Write(Convert.ToInt16 (-1));  //12   Red  represented as bytes
			fltFile.Write(Convert.ToInt16 (0));  //13   Green
			// For example, colour index 2 gives 2 * 128 + 127 = 383; index -1 gives -1.
			fltFile.Write(Convert.ToInt32 (color * 128 + 127)); //IR Coloration Code
			fltFile.Write(Convert.ToInt32 (-1));  //Relative Priority = None
			fltFile.Write(Convert.ToInt16 (0));   //Draw Type = 0, draw solid with lines
			fltFile.Write(Convert.ToInt16 (-1));  //Texture mapping index

			if (name.Length > 7)
				WriteLongID(name);
		}

		/// <summary>
		/// Write a list of vertices as index offsets from the ordered list of vertices that are written
		/// in the global header.
		/// </summary>
		/// <param name="offsets"></param>
		private void WriteVertexList(List<Int32> offsets)
		{
			fltFile.Write(Convert.ToInt16 (72));
			fltFile.Write(Convert.ToUInt16(4 + 4 * offsets.Count));

			foreach (Int32 offset in offsets)
				fltFile.Write(Convert.ToInt32(8 + offset * 64));
		}

		/// <summary>
		/// Write a LOD-node
		/// </summary>
		/// <param name="lod"></param>
		private void WriteLOD(Int32 lod)
		{
			LODCalculator lc = new LODCalculator(currentObject);
			BoundingBox bb   = currentObject.GetBoundingBox(false);

			// Scales the bounding diameter by the ratio of the lowest LOD to this one. For
			// example, radius 5, lowest LOD 4 and lod 2 give 2 * 5 * 4 / 2 = 20. A lod of 0
			// divides by zero as a double and yields infinity or NaN.
			Double radiusLowestLOD = 2 * bb.Radius * System.Convert.ToDouble(currentObject.GetLowestLOD()) / System.Convert.ToDouble(lod);

			fltFile.Write(Convert.ToInt16 (73));
			fltFile.Write(Convert.ToUInt16(80));
			fltFile.Write(this.LimitString(String.Format("LOD{0}", lod.ToString()), 8));
			fltFile.Write(Convert.ToInt32 (0)); // Flags
			fltFile.Write(Convert.ToDouble(lc.GetSwitchInDistance (lod)*ObjectWriterSettings.Default.LODMultiplier)); // Switch In Distance (meters)
			fltFile.Write(Convert.ToDouble(lc.GetSwitchOutDistance(lod)*ObjectWriterSettings.Default.LODMultiplier)); // Switch Out Distance (meters)
			fltFile.Write(Convert.ToInt16 (0)); // Special Effect ID 1
			fltFile.Write(Convert.ToInt16 (0)); // Special Effect ID 2
			fltFile.Write(Convert.ToInt32 (0)); // Significance
			fltFile.Write(Convert.ToDouble(bb.Center.x));//Center of Distance-based LOD switching
			fltFile.Write(Convert.ToDouble(bb.Center.y));
			fltFile.Write(Convert.ToDouble(bb.Center.z));
			fltFile.Write(Convert.ToDouble(0));
			fltFile.Write(Convert.ToDouble(radiusLowestLOD));
		}

		/// <summary>
		/// Write a Transformation Matrix
		/// </summary>
		/// <param name="mat"></param>
		private void WriteTransformationMatrix(Matrix mat)
		{
			fltFile.Write(Convert.ToInt16 (49));
			fltFile.Write(Convert.ToUInt16 (68));

			for (int j=0; j < 4; j++) //column
			{
				for (int i=0; i < 4; i++) //row
				{
					// The matrix is written column by column, i from 0 to 3 within each j, which
					// transposes Data relative to row-major order.
					fltFile.Write(Convert.ToSingle(mat.Data[i,j]));
				}
			}
		}

		/// <summary>
		/// Writes a record that stores a long ID (>7 chars) for the previous node.
		/// </summary>
		private void WriteLongID(String name)
		{
			int strLen;
			// Rounds the name length up to a multiple of four. For example, 9 becomes 12, so the
			// record length is 16.
			if ((name.Length % 4) == 0)
				strLen = name.Length;
			else
				strLen = name.Length + (4-name.Length % 4);

			fltFile.Write(Convert.ToInt16 (33)); //Opcode=33  = LongID
			fltFile.Write(Convert.ToUInt16(strLen + 4));

			// LimitString keeps only strLen - 1 characters, so a name whose length is already a
			// multiple of four loses its last character.
			fltFile.Write(LimitString(name, strLen));
		}

		private void WriteVertexPalette(List<Vertex> vertices)
		{
			fltFile.Write(Convert.ToInt16 (67));
			fltFile.Write(Convert.ToUInt16(8));

			// The palette header carries the total byte length of header plus all vertex records.
			// For example, 10 vertices give 8 + 640 = 648.
			fltFile.Write(Convert.ToInt32(8 + vertices.Count * 64));

			foreach(Vertex v in vertices)
				WriteVertex(v);
		}

		private void WriteVertex(Vertex v)
		{
			//opcode & length
			fltFile.Write(Convert.ToInt16 (70));
			// Each vertex record is exactly 64 bytes, which is what the offset arithmetic in
			// WriteVertexList and WriteVertexPalette relies on; changing the fields below without
			// updating 64 there breaks every face reference.
			fltFile.Write(Convert.ToUInt16(64));
			fltFile.Write(Convert.ToUInt16(0x0000)); // no colors per vertex - would need 66 record for that

			//"vertex primary color index", "vertex color NameIndex","pad to 64 bits".
			fltFile.Write(Convert.ToUInt16(0x2000));

			fltFile.Write(Convert.ToDouble(v.Coor.x));
			fltFile.Write(Convert.ToDouble(v.Coor.y));
			fltFile.Write(Convert.ToDouble(v.Coor.z));
			fltFile.Write(Convert.ToSingle(v.Normal.x));
			fltFile.Write(Convert.ToSingle(v.Normal.y));
			fltFile.Write(Convert.ToSingle(v.Normal.z));
			fltFile.Write(Convert.ToSingle(v.TexCoor.x));
			fltFile.Write(Convert.ToSingle(v.TexCoor.y));
			fltFile.Write(Convert.ToInt32(0));
			fltFile.Write(Convert.ToUInt32(0)); //No colors per vertex
			fltFile.Write(Convert.ToInt32(0));
		}

		/// <summary>
		/// Writes the Color pallete.
		/// </summary>
		private void WriteColorPalette(List<Material> colors)
		{
			fltFile.Write(Convert.ToInt16 (32));
			// Fixed length: a 4-byte record header, 128 reserved bytes and 1024 packed colours of
			// 4 bytes each, so 4 + 128 + 4096 = 4228.
			fltFile.Write(Convert.ToUInt16(4228));
			fltFile.Write(LimitString(" ", 128));

			foreach(Material m in colors)
			{
				Color co;

				// When this setting is on, textured materials are written white here and in the
				// material palette, so the texture is not tinted.
				if (ObjectWriterSettings.Default.TexturedPolygonsWhite && m.HasTextures())
					co = new Color(1, 1, 1);
				else
					co = m.DiffuseColor;

				fltFile.Write(co.PackedColor());
			}

			//fill up the rest with "White"
			Color c = new Color(1.0, 1.0, 1.0);
			// Pads the palette to exactly 1024 entries. With more than 1024 materials nothing is
			// padded and the record grows beyond its declared length.
			for (int i=0; i < 1024-colors.Count; i++)
				fltFile.Write(c.PackedColor());
		}

		private void WriteMaterialPalette(List<Material> materials)
		{
			Int32 counter = 0;
			foreach(Material m in materials)
			{
				WriteMaterialPalette(m, counter);
				counter ++;
			}
		}

		private void WriteMaterialPalette(Material material, Int32 index)
		{
			Color diffuse  = material.DiffuseColor;
			Color ambient  = material.AmbientColor;
			Color specular = material.SpecularColor;
			Color emissive = material.EmissiveColor;


			// The material index is written both as a number and as the record name.
			fltFile.Write(Convert.ToUInt16(113));
			fltFile.Write(Convert.ToUInt16(84));
			fltFile.Write(Convert.ToInt32(index));
			fltFile.Write(LimitString(index.ToString(), 12));
			fltFile.Write(Convert.ToInt32(1));
			if (ObjectWriterSettings.Default.TexturedPolygonsWhite && material.HasTextures())
			{
				fltFile.Write(Convert.ToSingle(1.0f));
				fltFile.Write(Convert.ToSingle(1.0f));
				fltFile.Write(Convert.ToSingle(1.0f));
				fltFile.Write(Convert.ToSingle(1.0f));
				fltFile.Write(Convert.ToSingle(1.0f));
				fltFile.Write(Convert.ToSingle(1.0f));
			}
			else
			{
				fltFile.Write(Convert.ToSingle(ambient.r));
				fltFile.Write(Convert.ToSingle(ambient.g));
				fltFile.Write(Convert.ToSingle(ambient.b));
				fltFile.Write(Convert.ToSingle(diffuse.r));
				fltFile.Write(Convert.ToSingle(diffuse.g));
				fltFile.Write(Convert.ToSingle(diffuse.b));
			}
			if (ObjectWriterSettings.Default.IgnoreSpecularColor)
			{
				fltFile.Write(Convert.ToSingle(0.0f));
				fltFile.Write(Convert.ToSingle(0.0f));
				fltFile.Write(Convert.ToSingle(0.0f));
			}
			else
			{
				fltFile.Write(Convert.ToSingle(specular.r));
				fltFile.Write(Convert.ToSingle(specular.g));
				fltFile.Write(Convert.ToSingle(specular.b));
			}
			fltFile.Write(Convert.ToSingle(emissive.r));
			fltFile.Write(Convert.ToSingle(emissive.g));
			fltFile.Write(Convert.ToSingle(emissive.b));
			fltFile.Write(Convert.ToSingle(0.0f));
			fltFile.Write(Convert.ToSingle(diffuse.a));
			fltFile.Write(Convert.ToInt32(0));
		}

		/// <summary>
		/// Writes out the texture palette.
		/// </summary>
		private void WriteTexturePalette(List<String> textures)
		{
			int index = 0;
			foreach(String tex in textures)
			{
				// index still advances for null entries so that later textures keep their list
				// positions.
				if (tex != null)
					WriteTexturePalette(tex, index);
				index++;
			}
		}

		private void WriteTexturePalette(String texture, Int32 index)
		{
			// The cleaned name is used both for the palette entry and for the .attr file name.
			texture = RemoveIllegalChars.FromString(texture, false);

			if (ObjectWriterSettings.Default.WriteATTR == true)
				WriteTextureAttributeFile(texture);

			fltFile.Write(Convert.ToInt16(64));
			fltFile.Write(Convert.ToUInt16(216));
			fltFile.Write(LimitString(texture, 200));
			fltFile.Write(Convert.ToInt32(index)); //index number
			fltFile.Write(Convert.ToInt32(0)); //x offset
			fltFile.Write(Convert.ToInt32(0)); //y offset
		}

		private void WriteTextureAttributeFile(String name)
		{
			// now write the attribute file
			BigEndianBinaryWriter attr = new BigEndianBinaryWriter(
				new FileInfo(System.IO.Path.Combine(outputFolder, name + ".attr")).Open(FileMode.Create), 
				Encoding.ASCII);
			TextureImage textureImage = currentObject.GetTextureImage(name);
			// A texture with no image still gets an attribute file, using a 256 × 256 default
			// size.
			if (textureImage == null)
				textureImage = new TextureImage( 256,  256);

			attr.Write(textureImage.Size.Width);  // width in texels
			attr.Write(textureImage.Size.Height);  // height in texels
			attr.Write(0);
			attr.Write(0);
			attr.Write(0);
			attr.Write(0);
			// Picks between 5 and 4 depending on whether the image has an alpha channel.
			attr.Write(textureImage.HasAlphaChannel() ? 5 : 4);
			attr.Write(6);
			attr.Write(1);
			attr.Write(0);
			attr.Write(0);
			attr.Write(0);
			attr.Write(0);
			attr.Write(0);
			attr.Write(0);
			attr.Write(0);
			attr.Write(0);
			for(int i=0; i<8; i++)
				attr.Write(0);
			attr.Write(0);	// wrap
			attr.Write((double)20); // SScale
			attr.Write((double)20); // TScale
			attr.Write(0);
			attr.Write(1640);	// revision
			attr.Write(0);				// file format
			attr.Write(0);
			attr.Write(0);		// minimum projection area
			attr.Write((float)0);
			attr.Write((float)0);
			attr.Write((float)0);	// clamp s
			attr.Write((float)0);		// clamp t
			attr.Write((float)0);		// min s
			attr.Write((float)0);		// min t
			attr.Write((float)0);		// max s
			attr.Write((float)0);		// max t
			attr.Write(0);
			attr.Write((float)0);
			attr.Write((float)0);
			attr.Write((float)0);
			attr.Write((float)0);
			attr.Write((float)0);
			attr.Write((float)0);
			attr.Write((float)0);
			attr.Write((float)0);
			attr.Write((float)0);
			attr.Write((float)0);
			attr.Write((float)0);
			attr.Write((float)0);
			attr.Write((float)0);
			attr.Write((float)0);
			attr.Write((float)0);
			attr.Write((float)0);
			attr.Write((float)0);
			attr.Write(2);	// Extended Magnification Filter
			attr.Write(2);	// Extended Minification Filter
			attr.Write(0);
			for(int i=0; i<8; i++)
				attr.Write(0);
			attr.Write((double)0); // SCornerS
			attr.Write((double)0); // SCornerT
			attr.Write((double)0); // ECornerS
			attr.Write((double)0); // ECornerT
			for(int i=0; i<5; i++)
				attr.Write((float)0);

			attr.Write(0);
			attr.Write(0);
			attr.Write(0);
			attr.Write(0);
			attr.Write(0);
			attr.Write(0);
			attr.Write(0);
			attr.Write((float)0);
			attr.Write((float)0);
			attr.Write((float)0);
			attr.Write((float)0);
			attr.Write(0);
			attr.Write(0);
			attr.Write(0);
			attr.Write(0);
			attr.Write(0);
			attr.Write(0);
			attr.Write(0);
			attr.Write(0);
			attr.Write(0);
			attr.Write(0);
			attr.Write(0);
			attr.Write(0);
			attr.Write(0);

			for (int i=0; i <147; i++)
				attr.Write(0);

			for (int i=0; i <512; i++)
				attr.Write(Convert.ToByte(0));
			for(int i=0; i<13; i++)
				attr.Write(0);
			attr.Write(0);
			attr.Write(1640);	// revision
			attr.Write(0);				// subformat

			attr.Close();
		}
		#endregion

		public String[] GetExtension()
		{
			return new String[] { "flt" };
		}

		public string[] GetDescription()
		{
			return new String[] { "OpenFlight" };
		}

		#endregion
	}
}
