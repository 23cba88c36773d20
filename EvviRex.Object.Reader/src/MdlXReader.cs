/*
 * Parses a RIFF-structured MDL model, whose bytes at offset 8 hold MDLX, PV20 or PV44, into an
 * ObjectModel. ReadMDL copies the outer RIFF body into memory and walks it section by section,
 * handing each four-character id to a Read method. Those methods fill shared fields: vertex and
 * index buffers, textures, materials, transformations, animations, per-node scene maps, attach
 * points, platforms, visibility conditions and mouse rectangles. Sections are handled in file
 * order, so a section that looks up another one's results (materials reading textureList, parts
 * reading buffers and materials, skin reading the bone map) needs the other one earlier in the
 * file. Once every section is read, PostProcessSceneGraph builds the node tree from the maps, and
 * CleanUp clears all state so the instance can read another model.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using EvviRex.FSUtils;
using EvviRex.Geometry;
using EvviRex.Interfaces;
using EvviRex.Object.DataModel;
using AttachedEffect = EvviRex.Object.DataModel.AttachedEffect;
using Transformation = EvviRex.Geometry.Transformation;

namespace EvviRex.Object.Reader
{
	public class MdlXReader : ObjectReader
	{
		/// <summary>
		/// Reader over the in-memory copy of the RIFF body that every section reader consumes;
		/// CanRead and ValidateStream also borrow this field for a short signature check.
		/// </summary>
		private BinaryReader binReader;
		/// <summary>
		/// Reader over the caller's stream or opened file; ReadMDL only takes the RIFF header and
		/// body bytes from it.
		/// </summary>
		private BinaryReader mdlReader;
		/// <summary>
		/// Consulted only for section ids without a dedicated case: it decides whether the whole
		/// section or just its own data part is skipped.
		/// </summary>
		private readonly Dictionary<string, RiffSectionInfo> sectionInfoDict;

		/// <summary>
		/// One array per VERT, UVST, VCLR or SKIN section; the list position is the buffer slot
		/// that LODE parts select, so slots must line up across these lists. Strides are 3 floats
		/// for positions and normals, 2 for UVs, 4 for weights and colors.
		/// </summary>
		private List<float[]> 
			positionBuffer, 
			normalBuffer, 
			texCoordBuffer, 
			texCoord2Buffer,
			weightBuffer,
			colorBuffer;

		/// <summary>
		/// Parallel to weightBuffer: four bone ids per vertex, already translated through
		/// boneMapping.
		/// </summary>
		private List<int[]> boneIndexBuffer;

		/// <summary>
		/// Triangle indices from INDE or IND3/INDX with each triangle's winding reversed; LODE
		/// parts copy slices out of it.
		/// </summary>
		private int[] indexList;

		private List<string> textureList;
		private List<Material> materialList;
		private List<SceneGraphNode> partList;
		/// <summary>
		/// Maps a position in the BMAP table to a bone id; SKIN translates its per-vertex byte
		/// indices through it.
		/// </summary>
		private Dictionary<int, int> boneMapping;
		private List<IKConstraints> ikConstraintList;
		private List<IKChain> ikChainList;
		/// <summary>
		/// Parallel to partList: the scene-graph index each LODE part hangs under.
		/// </summary>
		private List<int> partSceneRefList;
		private List<Transformation> transformationList;
		/// <summary>
		/// Animations grouped by the reference point read in XANS; SGAL entries are keys into this
		/// dictionary.
		/// </summary>
		private Dictionary<int, List<Animation>> animationList;

		/// <summary>
		/// Per scene-graph index maps from AMAP, SGAL, SCEN, SGVL, SGBR and SGJC; -1 in any of them
		/// means the node has no such item.
		/// </summary>
		private List<int> transMap, animMap, childMap, peerMap, 
			visCondMap, boneMap, jointConstraintMap;

		/// <summary>
		/// Each platform with the scene-graph index read beside it in PLAT.
		/// </summary>
		private Dictionary<AttachedPlatform, int> platformSceneGraphDict;
		private ObjectModel obj;

		/// <summary>
		/// Set by ReadXani and copied into every animation that ReadXANS creates afterwards.
		/// </summary>
		private string activeAnimationName;
		/// <summary>
		/// The animation that XANK keys are added to; ReadXANS replaces it for each XANS
		/// subsection.
		/// </summary>
		private Animation currentAnimation;
		/// <summary>
		/// Scene-graph index to attach point name; REFL creates it and REFP fills it, so REFP must
		/// come after REFL.
		/// </summary>
		private Dictionary<int, string> refpSceneDict;
		/// <summary>
		/// Attach point objects by name from ATTO; post-processing matches REFP names against it.
		/// </summary>
		private Dictionary<string, AttachedObject> attoDict;
		private CrashTree crashTree;

		/// <summary>
		/// Condition names in VISL order; SGVL values are indices into this list.
		/// </summary>
		private List<string> conditionList;
		/// <summary>
		/// Mouse rectangle names in MREI order; the mouse rectangle index in a LODE part points
		/// into this list.
		/// </summary>
		private List<string> mouseRectangleList;
		/// <summary>
		/// Holds a copy of the MREC data; the offsets listed in MREI are positions in this stream.
		/// </summary>
		private BinaryReader rectReader;

		/// <summary>
		/// Set by UVST and VCLR; LODE only copies second UVs or colors for a part when the matching
		/// flag is true.
		/// </summary>
		private bool hasTexCoor2 = false;
		private bool hasColor = false;
        /// <summary>
        /// Model parsed from a SHAM section; it is added under the root only after the main tree is
        /// optimized.
        /// </summary>
        private ObjectModel _shadowModel;

		/// <summary>
		/// Runs the full check, so a model that has a parent cfg file is rejected here.
		/// </summary>
		public override bool CanRead(string filename)
		{
			return CanRead(filename, false);
		}

		/// <summary>
		/// Returns true only for a .mdl file that passes the cfg check and carries MDLX, PV20 or
		/// PV44 at offset 8, just after the RIFF id and its size. If ignoreCfgCheck is false and a
		/// parent cfg file exists, the file is rejected without being opened. A file starting
		/// "RIFF", then four size bytes, then "MDLX" passes.
		/// </summary>
		public bool CanRead(string filename, bool ignoreCfgCheck)
		{
			// The name is lower-cased first, so ".MDL" and ".Mdl" match as well.
			if (Path.GetExtension(filename.ToLower()) == ".mdl")
			{
				string parent;
				if (ignoreCfgCheck || !CfgReader.HasParentCfgFile(filename, out parent))
				{
					// FileShare.ReadWrite lets the check open a file that another process still
					// has open for writing.
					binReader = new BinaryReader(new FileInfo(filename).Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.ASCII);
					binReader.BaseStream.Position = 8;
					string mid = new string(binReader.ReadChars(4));
					// The stream is closed at once; only the four signature bytes were needed.
					binReader.Close();

					if (mid == "MDLX" || mid == "PV20" || mid == "PV44")
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Peeks at the signature without consuming it: the stream goes back to its start position
		/// so ReadStream can parse from the same place. The caller's reader is stored in binReader,
		/// so CleanUp closes it if ReadStream has not replaced it in between.
		/// </summary>
		public bool ValidateStream(BinaryReader read)
		{
			binReader = read;
			long start = binReader.BaseStream.Position;
			// Skips the 'RIFF' id and the size field to reach the form type.
			binReader.BaseStream.Position += 8;
			string mid = new string(binReader.ReadChars(4));
			binReader.BaseStream.Position = start;

			if (mid == "MDLX" || mid == "PV20" || mid == "PV44")
				return true;
			else
				return false;
		}

		/// <summary>
		/// Closes any open readers and drops every parsed item so a following read starts with
		/// empty state.
		/// </summary>
		public override void CleanUp()
		{
			if (binReader != null)
				binReader.Close();
			if (mdlReader != null)
				mdlReader.Close();

            // The flags must be cleared, or LODE would look for second UVs or colors in a model
            // that has none.
            hasTexCoor2 = false;
	        hasColor = false;
			binReader = null;
			mdlReader = null;
			positionBuffer = null;
			normalBuffer = null;
			texCoordBuffer = null;
            texCoord2Buffer = null;
			weightBuffer = null;
			boneIndexBuffer = null;
			boneMapping = null;
			ikConstraintList = null;
			ikChainList = null;
			indexList = null;
			materialList = null;
			textureList = null;
			partList = null;
			transformationList = null;
			animationList = null;
			transMap = null;
			animMap = null;
			childMap = null;
			peerMap = null;
			boneMap = null;
			visCondMap = null;
			obj = null;
			refpSceneDict = null;
			attoDict = null;
			crashTree = null;
			conditionList = null;
            partSceneRefList = null;
			platformSceneGraphDict = null;
			currentAnimation = null;
		    mouseRectangleList = null;
            _shadowModel = null;
            // The MREC copy is a separate stream and is closed on its own.
            if (rectReader != null)
		        rectReader.Close();
		    rectReader = null;
		}

		/// <summary>
		/// The reader must sit at a RIFF header. len bounds the section loop and counts positions
		/// from the start of the RIFF body that ReadMDL copies, not from the start of the caller's
		/// stream.
		/// </summary>
		public ObjectModel ReadStream(BinaryReader read, uint len)
		{
			mdlReader = read;
			return ReadMDL(len, new List<string>());
		}

        /// <summary>
        /// Returns the parsed model, or null when the form type is unsupported or a section length
        /// overruns the body; the second failure also closes both readers.
        /// </summary>
        private ObjectModel ReadMDL(long len, List<string> liveries)
		{
			// Every read builds a new model object; liveries given by the caller are copied onto
			// it.
			obj = new ObjectModel(UpAxis.Y_UP, -999);
		    if (liveries != null)
		        obj.Liveries.AddRange(liveries);

			// These collections are rebuilt on every read, while the remaining fields are only
			// created when their section appears and otherwise keep what CleanUp left.
			positionBuffer = new List<float[]>();
			normalBuffer = new List<float[]>();
			texCoordBuffer = new List<float[]>();
			texCoord2Buffer = new List<float[]>();
			colorBuffer = new List<float[]>();
			weightBuffer = new List<float[]>();
			boneIndexBuffer = new List<int[]>();
			animationList = new Dictionary<int, List<Animation>>();
		    partList = new List<SceneGraphNode>();
		    materialList = new List<Material>();
            partSceneRefList = new List<int>();
            platformSceneGraphDict = new Dictionary<AttachedPlatform, int>();
		    conditionList = new List<string>();
		    mouseRectangleList = new List<string>();
            _shadowModel = null;

			// Outer chunk id and size; the size is clamped to the bytes left, so a truncated file
			// with size 5000 but 3000 bytes remaining yields a 3000-byte body.
			string mid = new string(mdlReader.ReadChars(4));
			int size = mdlReader.ReadInt32();
			long available = mdlReader.BaseStream.Length - mdlReader.BaseStream.Position;
			if (size > available)
				size = (int)available;
			
			// Copying the body into memory means every position below starts at 0 on the form
			// type, right after the 8-byte RIFF header.
			binReader = new BinaryReader(new MemoryStream(mdlReader.ReadBytes(size)));
				
			string filetype = new string(binReader.ReadChars(4));
			// When the outer id is not RIFF, no section is parsed, but post-processing still runs
			// and an empty model is returned.
			if (mid == "RIFF")
			{
				if (filetype != "MDLX" && filetype != "PV20" && filetype != "PV44")
				{
					RaiseLogEvent("This is not a supported MDL file, file is of type " + filetype, EventLogLevel.ERROR);
					return null;
				}
				else
				{
					// len counts from the body start, so for a whole file it is 8 bytes past the
					// body end; the loop then stops through the short-remainder check below rather
					// than through this condition.
					while (binReader.BaseStream.Position < len)
					{
						// Zero bytes between sections are padding and are skipped; PeekChar
						// returns -1 at the end of the stream, which ends this inner loop.
						while (binReader.PeekChar() == '\0')
							binReader.BaseStream.Position++;

						mid = new string(binReader.ReadChars(4));
						// A section id with fewer than 4 bytes after it has no room for a length
						// field, so parsing stops there.
						if (binReader.BaseStream.Length - binReader.BaseStream.Position < 4)
							break;

						int length = binReader.ReadInt32();

						// A negative length or one running past the body makes the whole model
						// unusable: both readers are closed and null is returned.
						if (length < 0 || length > binReader.BaseStream.Length - binReader.BaseStream.Position)
						{
							RaiseLogEvent("Invalid section length for section " + mid, EventLogLevel.ERROR);
							binReader.Close();
							mdlReader.Close();
							return null;
						}
						
						if(ObjectReaderSettings.Default.DebugMode)
							RaiseLogEvent("Found section " + mid, EventLogLevel.INFO);

                        // Progress is the fraction of the in-memory body consumed so far.
                        RaiseProgressEvent((double)binReader.BaseStream.Position / (double)binReader.BaseStream.Length);
					    // Most handlers get a record count worked out from fixed record sizes, for
					    // example 64 bytes per TEXT name, so a 640-byte TEXT section yields 10
					    // textures, and 32 bytes per VERT vertex, so 320 bytes yield 10 vertices.
					    switch(mid)
					    {
						    case "MDLG":
							    // The Guid constructor requires exactly 16 bytes, so any other
							    // section length throws.
							    obj.GUID = new Guid(binReader.ReadBytes(length));
							    break;
						    case "MDLN":
							    // Trailing NUL padding is dropped from the name.
							    obj.Name = new string(binReader.ReadChars(length)).TrimEnd('\0');
							    break;
                            case "RADI":
                                // Only one float is read whatever the section length says.
                                obj.OverrideRadius = binReader.ReadSingle();
                                break;
                            case "BBOX":
                                // Always reads 24 bytes; see ReadBbox for the axis order.
                                ReadBbox();
                                break;
					        case "CRAS":
						        ReadCras(length);
						        break;
						    case "TEXT":
							    ReadText(length / 64);
							    break;
						    case "MATE":
							    // MATE records are 120 bytes; MAT3 records add a 4-byte z-bias to
							    // make 124.
							    ReadMate(length / 120, false);
							    break;
						    case "MAT3":
							    ReadMate(length / 124, true);
							    break;
						    case "EMT1":
							    ReadEmt1(length / 124);
							    break;
					        case "PBRM":
						        ReadPbrm(length / 184);
					            break;
						    case "VERT":
							    ReadVert(length / 32);
							    break;
						    case "VCLR":
							    ReadVclr(length);
							    break;
						    case "UVST":
							    ReadUvst(length);
							    break;
						    case "INDE":
							    // INDE holds 16-bit indices, IND3 and INDX 32-bit ones, hence the
							    // divisors 2 and 4.
							    ReadInde(length / 2);
							    break;
						    case "IND3":
						    case "INDX":
							    ReadInd3(length / 4);
							    break;
						    case "LODE":
							    // The first 4 bytes hold the LOD number that ReadLode reads
							    // itself, so only the rest is handed over as the PART budget.
							    ReadLode(length - 4);
							    break;
						    case "TRAN":
							    ReadTran(length / 64);
							    break;
						    case "AMAP":
							    ReadAmap(length / 8);
							    break;
						    case "SCEN":
							    ReadScen(length / 8);
							    break;
						    case "SGAL":
							    ReadSgal(length / 2);
							    break;
						    case "SGVL":
							    ReadSgvl(length / 2);
							    break;
						    case "SGJC":
							    ReadSgjc(length / 2);
							    break;
						    case "SGBR":
							    ReadSgbr(length / 2);
							    break;
						    case "XANH":
							    // Only the 4-byte header value is consumed and discarded; the rest
							    // of the body is read as ordinary sections.
							    binReader.ReadSingle();
							    break;
						    case "XANI":
							    ReadXani(length);
							    break;
						    case "REFL":
							    // REFL only starts a new name table; its REFP children come next
							    // in the stream and are parsed by this loop as ordinary sections.
							    refpSceneDict = new Dictionary<int, string>();
							    break;
						    case "REFP":
							    ReadRefp();
							    break;
						    case "ATTO":
							    ReadAtto(length);
							    break;
                            case "PLAT":
                                ReadPlat();
                                break;
                            case "SHAM":
                                ReadSham(length);
                                break;
                            case "VISL":
                                ReadVisl(length);
                                break;
					        case "MREC":
					        case "MRE2":
					            ReadMrec(length);
					            break;
					        case "MREI":
					            ReadMrei(length, false);
					            break;
					        case "MRI2":
					            ReadMrei(length, true);
					            break;
						    case "BMAP":
							    ReadBmap(length / 4);
							    break;
						    case "SKIN":
							    ReadSkin(length);
							    break;
						    case "IKJC":
							    ReadIkjc(length);
							    break;
						    case "IKCL":
							    ReadIkcl(length);
							    break;
						    case "SCRP":
							    ReadScrp(length);
							    break;
                            default:
                                // Ids listed in sectionInfoDict without a dedicated case are
                                // skipped: leaf sections in full, container sections only for
                                // their own DataLength, so that their nested sections are then
                                // visited by this loop.
                                if (sectionInfoDict.ContainsKey(mid))
                                {
                                    RiffSectionInfo section = sectionInfoDict[mid];
                                    if (!section.HasChild)
                                    {
                                        byte[] data = new byte[length];
                                        binReader.Read(data, 0, length);
                                    }
                                    else
                                    {
                                        byte[] data = new byte[section.DataLength];
                                        binReader.Read(data, 0, section.DataLength);
                                    }
                                }
                                else
                                {
                                    // Unknown ids are logged and skipped in full so parsing
                                    // continues at the next section.
                                    RaiseLogEvent("Unsupported RIFF section: " + mid, EventLogLevel.WARNING);
                                    byte[] data = new byte[length];
                                    binReader.Read(data, 0, length);
                                }
                                break;
					    }
					}
				}
			}
				
			// The scene graph is built only after every section is read, because it needs the
			// maps, parts, bones, attach points and platforms together.
			PostProcessSceneGraph();
			// Attach point orientation is corrected before optimizing, while the tree still has
			// the shape built above.
			obj.CorrectAttachPointOrientationFs(true);
			obj.OptimizeSceneGraph();
            // The shadow model was already post-processed and optimized by its own reader, so its
            // root is attached unchanged.
            if (_shadowModel != null)
                obj.RootNode.AddChild(_shadowModel.RootNode);
			return obj;
		}

        /// <summary>
        /// Reads minimum then maximum corners as x, y, z and stores them with y and z swapped,
        /// matching the model's Y-up axis. A minimum of (1, 2, 3) in the file becomes Vector3D(1,
        /// 3, 2).
        /// </summary>
        private void ReadBbox()
        {
            float minx = binReader.ReadSingle();
            float miny = binReader.ReadSingle();
            float minz = binReader.ReadSingle();
            float maxx = binReader.ReadSingle();
            float maxy = binReader.ReadSingle();
            float maxz = binReader.ReadSingle();
            BoundingBox b = new BoundingBox
            {
                min = new Vector3D(minx, minz, miny),
                max = new Vector3D(maxx, maxz, maxy)
            };
            obj.OverrideBoundingBox = b;
        }

        /// <summary>
        /// Wraps the raw SHAM payload in a fake RIFF header so that a separate MdlXReader can parse
        /// it as a whole model. For a 100-byte payload the header is "RIFF", size 112, "MDLX", then
        /// an MDLD section of length 100; the 112 counts the form id, the MDLD id, its length field
        /// and the payload.
        /// </summary>
        private void ReadSham(int length)
        {
            using (MemoryStream ms = new MemoryStream())
                {
                    BinaryWriter write = new BinaryWriter(ms);
                    write.Write("RIFF".ToCharArray());
                    write.Write(length + 12);
                    write.Write("MDLX".ToCharArray());
                    write.Write("MDLD".ToCharArray());
                    write.Write(length);
                    // The payload is appended straight after the synthetic header bytes, so the
                    // buffer is one complete RIFF image.
                    ms.Write(binReader.ReadBytes(length), 0, length);

                    BinaryReader read = new BinaryReader(ms);
                    // The writer leaves the position at the end; ReadMDL must start at the 'RIFF'
                    // id.
                    read.BaseStream.Position = 0;

                    MdlXReader r = new MdlXReader();
                    // A fresh reader is used so that parsing the shadow data leaves this reader's
                    // buffers and maps untouched.
                    _shadowModel = r.ReadStream(read, Convert.ToUInt32(length));
                    // The whole shadow tree is marked with the SHADOW representation; a failed
                    // nested read leaves _shadowModel null and nothing is attached.
                    if (_shadowModel != null)
                        _shadowModel.SetRepresentation(NodeRepresentation.SHADOW);
                }
        }

	    /// <summary>
	    /// Builds the crash tree: two header ints, a position vector, a size vector and a node
	    /// count, 36 bytes in all, followed by nodes of eight ints each. A zero length leaves
	    /// crashTree null, so no crash node is added later.
	    /// </summary>
	    private void ReadCras(int length)
		{
		    if (length > 0)
		    {
		        crashTree = new CrashTree();

                binReader.ReadInt32(); // always 5
                binReader.ReadInt32(); // always 36

				crashTree.Position = new Vector3D(
					binReader.ReadSingle(),
					binReader.ReadSingle(),
					binReader.ReadSingle()
				);

				crashTree.Size = new Vector3D(
					binReader.ReadSingle(),
					binReader.ReadSingle(),
					binReader.ReadSingle()
				);

                int nodeCount = binReader.ReadInt32();
                // Each node takes 32 bytes, so ten nodes need 320 bytes; the product is taken as
                // long so a huge count cannot overflow int. The check compares against what is
                // left of the whole body, not just this section.
                if (nodeCount >= 0 && ((long)nodeCount * 8 * 4) < (binReader.BaseStream.Length - binReader.BaseStream.Position))
                {
                    for (int i = 0; i < nodeCount; i++)
                    {
                        crashTree.AddNode(new[]
                        {
                            binReader.ReadInt32(), binReader.ReadInt32(),
                            binReader.ReadInt32(), binReader.ReadInt32(),
                            binReader.ReadInt32(), binReader.ReadInt32(),
                            binReader.ReadInt32(), binReader.ReadInt32()
                        });
                    }
                }
                else
                {
                    RaiseLogEvent("CRAS section node count doesn't match file length, skipping reading of crashbox", EventLogLevel.WARNING);
                    // The 36 header bytes are already consumed, so only the rest of the section is
                    // skipped.
                    binReader.ReadBytes(length - 36);
                }
		        // Geometry is generated even when no nodes were read, from the position and size
		        // alone.
		        crashTree.GenerateGeometry();
            }
		}

        /// <summary>
        /// Reads one platform outline: a type id, a scene-graph index and a vertex list, which is
        /// triangulated into the platform's triangles.
        /// </summary>
        private void ReadPlat()
		{
			int platId = binReader.ReadInt32();
			int sceneRef = binReader.ReadInt32();
			int numVert = binReader.ReadInt32();

			Polygon r = new Polygon();
			for (int j = 0; j < numVert; j++)
				r.AddVertex(new Vertex(binReader.ReadSingle(), binReader.ReadSingle(), binReader.ReadSingle()));
			// The polygon normal comes from its first three vertices, which sets the winding used
			// for triangulation.
			r.SetNormal(AutoNormalOptions.FIRST_THREE_DOT, false);

			AttachedPlatform platform = new AttachedPlatform(true);
			// Names are numbered in reading order with two digits: platform00, platform01 and so
			// on.
			platform.Name = "platform" + platformSceneGraphDict.Count.ToString("00");
			platform.PlatformType = (PlatformType) platId;
			platform.TriangleList.AddRange(Triangulator.TriangulatePolygon(r));
			// The scene index is kept beside the platform; post-processing hangs it under that
			// node and drops platforms that produced no triangles.
			platformSceneGraphDict.Add(platform, sceneRef);
		}

	    /// <summary>
	    /// Each record is a 4-byte lead, then type, total length and data length as 16-bit values,
	    /// 18 more header bytes, a payload of totalLength - 24 bytes and a 4-byte tail. Type 2 is a
	    /// library object and type 4 an effect; other types are skipped.
	    /// </summary>
	    private void ReadAtto(int length)
		{
			// A new dictionary is started for every ATTO section, so a later ATTO section replaces
			// the names of an earlier one.
			attoDict = new Dictionary<string, AttachedObject>();

			long end = binReader.BaseStream.Position + length;
			while (binReader.BaseStream.Position < end)
			{
				binReader.BaseStream.Position += 4;
				int propType = binReader.ReadUInt16();
				int totalLength = binReader.ReadUInt16();
				int dataLength = binReader.ReadUInt16();
				binReader.BaseStream.Position += 18; //skip reserved & flags

				if (propType == 2)
				{
					AttachedLibraryObject namedObject = new AttachedLibraryObject();

					// The name occupies the payload bytes beyond the data part.
					int nameLength = totalLength - dataLength;

					namedObject.GUID = new Guid(binReader.ReadBytes(16));
					namedObject.Scale = binReader.ReadSingle();
					string name = new string(binReader.ReadChars(nameLength)).Trim('\0');
					namedObject.Name = name;

                    if (!attoDict.ContainsKey(name))
						attoDict.Add(name, namedObject);
                    else
                        RaiseLogEvent("Attachpoint with duplicate name found, this one skipped: " + name, EventLogLevel.WARNING);
				}
				else if (propType == 4)
				{
					AttachedEffect namedEffect = new AttachedEffect();

					int nameLength = totalLength - dataLength;
					// The payload is parameters followed by name. For totalLength 124 and
					// dataLength 100 the name takes 24 chars and the parameters (124 - 24) - 24 =
					// 76, together the 100-byte payload.
					int paramLength = (totalLength - nameLength) - 24;

					string parameters = new string(binReader.ReadChars(paramLength)).Trim('\0');
					string name = new string(binReader.ReadChars(nameLength)).Trim('\0');
					// The parameter text is NUL-separated: the first part is the effect name and
					// the second its parameter string, which defaults to "0" when absent.
					string[] paramParts = parameters.Split(new[] { '\0' }, StringSplitOptions.RemoveEmptyEntries);
					if (paramParts.Length > 0)
						namedEffect.EffectName = paramParts[0];
					if (paramParts.Length > 1)
						namedEffect.EffectParameters = paramParts[1];
					else
						namedEffect.EffectParameters = "0";
					namedEffect.Name = name;

                    // On a duplicate name the first attach point wins and later ones are only
                    // logged.
                    if (!attoDict.ContainsKey(name))
						attoDict.Add(name, namedEffect);
                    else
                        RaiseLogEvent("Attachpoint with duplicate name found, this one skipped: " + name, EventLogLevel.WARNING);
                }
				else
					binReader.BaseStream.Position += (totalLength - 24);
                
				// Skips the 4-byte tail so the next record starts on its lead.
				binReader.BaseStream.Position += 4;
			}
		}

        /// <summary>
        /// The count is the number of ints in the section; the first int is read and set aside and
        /// each following one is stored under its zero-based position. A 12-byte section gives a
        /// count of 3, the leading int, and two entries with keys 0 and 1.
        /// </summary>
        private void ReadBmap(int length)
		{
			int size = binReader.ReadInt32();
			boneMapping = new Dictionary<int, int>();
			for (int i = 0; i < length - 1; i++)
			{
				int data = binReader.ReadInt32();
				boneMapping.Add(i, data);
			}
		}

        /// <summary>
        /// Starts with the vertex buffer slot, then 8 bytes per vertex: four bone index bytes and
        /// four weight bytes. A section of length 84 holds (84 - 4) / 8 = 10 vertices. BMAP must
        /// come first, since every index is translated through boneMapping.
        /// </summary>
        private void ReadSkin(int length)
		{
			int bufferput = binReader.ReadInt32();
            int numWeights = (length - 4) / 8; // 2 times size of each

            float[] normalWeights = new float[4 * numWeights];
            int[] normalInds = new int[4 * numWeights];

            for (int i = 0; i < numWeights; i++)
            {
                byte[] inds = binReader.ReadBytes(4);
                byte[] weights = binReader.ReadBytes(4);

                for (int j = 0; j < 4; j++)
                {
                    // Zero weights leave weight and bone id at 0 and skip the map lookup, so an
                    // unmapped index with no weight is harmless.
                    if (weights[j] > 0)
                    {
                        // Byte weights scale to 0..1, so 255 gives 1.0 and 128 about 0.502.
                        normalWeights[4 * i + j] = Convert.ToSingle(weights[j]) / Convert.ToSingle(255);
                        normalInds[4 * i + j] = boneMapping[inds[j]];
                    }
                }
            }

            // Slots without skin data are padded with null so that list positions match the VERT
            // buffer slots; a slot of 2 on empty lists gives null, null, then this data.
            while (weightBuffer.Count < bufferput)
            {
                weightBuffer.Add(null);
                boneIndexBuffer.Add(null);
            }

            weightBuffer.Add(normalWeights);
            boneIndexBuffer.Add(normalInds);
		}

        /// <summary>
        /// Reads a scene-graph index, a name length and the attach point name. The table from REFL
        /// must already exist, and Dictionary.Add throws when an index repeats.
        /// </summary>
        private void ReadRefp()
		{
			int sceneRef = binReader.ReadInt32();
			int length = binReader.ReadInt32();
			string refp = new string(binReader.ReadChars(length)).Trim('\0');
			refpSceneDict.Add(sceneRef, refp);
		}

		/// <summary>
		/// Parses a whole file with the file length as the loop bound, closes both readers and
		/// wraps the model in a Scenery; when parsing returns null the Scenery is returned empty.
		/// </summary>
		internal override Scenery ReadFormat(string filename, List<string> liveries = null)
		{
			mdlReader = new BinaryReader(new FileInfo(filename).Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.ASCII);
			ObjectModel obj = ReadMDL(mdlReader.BaseStream.Length, liveries);
			binReader.Close();
			mdlReader.Close();
			Scenery scn = new Scenery();
			if (obj != null)
				scn.AddItem(obj);

			return scn;
		}

        /// <summary>
        /// After the LOD number, the section is a run of PART records; the budget goes down by each
        /// part's length plus its 8-byte header. With a budget of 200 and parts of 92 bytes, two
        /// parts are read. Each part picks a vertex buffer slot (named boneIndex here), a vertex
        /// range, an index range, a material and a mouse rectangle.
        /// </summary>
        private void ReadLode(int length)
        {
            int lod = binReader.ReadInt32();
            int positer = length;
            while(positer > 0)
            {
                string seg = new string(binReader.ReadChars(4));
                if (seg == "PART")
                {
                    int bufferlength = binReader.ReadInt32();
                    positer -= bufferlength + 8;
                    
                    // One header int of the part is not used.
                    binReader.ReadInt32();

                    int sceneRef = binReader.ReadInt32();
                    int matIndex = binReader.ReadInt32();

                    int boneIndex = binReader.ReadInt32();
                    int vertIndex = binReader.ReadInt32();
                    int vertLength = binReader.ReadInt32();
                    int faceIndex = binReader.ReadInt32();
                    int faceLength = binReader.ReadInt32();

                    int mouseRectIndex = binReader.ReadInt32();

                    // Every range must lie inside the buffers it points to; the first bad part
                    // stops the whole LODE section, so later parts in it are never read.
                    if (indexList == null || faceIndex < 0 || faceLength < 0 || faceLength > indexList.Length - faceIndex ||
                        boneIndex < 0 || boneIndex >= positionBuffer.Count || boneIndex >= normalBuffer.Count || boneIndex >= texCoordBuffer.Count ||
                        vertIndex < 0 || vertLength < 0 || vertLength > positionBuffer[boneIndex].Length / 3 - vertIndex)
                    {
                        RaiseLogEvent("Invalid geometry reference in LODE part", EventLogLevel.ERROR);
                        return;
                    }

                    ModelPart part = new ModelPart();

                    // The part is listed together with its scene index so post-processing can find
                    // it.
                    partList.Add(part);
                    partSceneRefList.Add(sceneRef);
                    part.LOD = lod;

			        // A material index past the list leaves the part's default material in place.
			        if (matIndex < materialList.Count)
				        part.Material = materialList[matIndex];
			        else
				        RaiseLogEvent("Invalid material index for part, default material will be set", EventLogLevel.WARNING);

                    // A negative or out-of-range index means the part has no mouse rectangle.
                    if (mouseRectIndex > -1 && mouseRectangleList.Count > mouseRectIndex)
                        part.MouseRectangle = mouseRectangleList[mouseRectIndex];

                    uint[] inbetween = new uint[faceLength];
                    float[] positmp = new float[vertLength * 3];
                    float[] normtmp = new float[vertLength * 3];
                    float[] texmp = new float[vertLength * 2];
                    float[] textmp2 = null;
					float[] colortmp = null;
                    float[] weightstmp = null;
                    int[] indtmp = null;

                    // Buffer.BlockCopy works in bytes, so every offset and length is multiplied by
                    // 4. With vertIndex 10 and vertLength 5, positions are copied from byte 120 to
                    // byte 180. Index ints are copied bit for bit into uint.
                    Buffer.BlockCopy(indexList, faceIndex * 4, inbetween, 0, faceLength * 4);
                    Buffer.BlockCopy(positionBuffer[boneIndex], vertIndex * 3 * 4, positmp, 0, vertLength * 3 * 4);
                    Buffer.BlockCopy(normalBuffer[boneIndex], vertIndex * 3 * 4, normtmp, 0, vertLength * 3 * 4);
                    Buffer.BlockCopy(texCoordBuffer[boneIndex], vertIndex * 2 * 4, texmp, 0, vertLength * 2 * 4);

                    // Second UVs and colors are copied only when such a section was seen and it
                    // filled this slot; otherwise null is passed on.
                    if (hasTexCoor2 && texCoord2Buffer.Count > boneIndex && texCoord2Buffer[boneIndex] != null)
                    {
                        textmp2 = new float[vertLength * 2];
                        Buffer.BlockCopy(texCoord2Buffer[boneIndex], vertIndex * 2 * 4, textmp2, 0, vertLength * 2 * 4);
                    }
		            if (hasColor && colorBuffer.Count > boneIndex && colorBuffer[boneIndex] != null)
		            {
			            colortmp = new float[vertLength * 4];
			            Buffer.BlockCopy(colorBuffer[boneIndex], vertIndex * 4 * 4, colortmp, 0, vertLength * 4 * 4);
		            }
                    // Skinning data is optional per slot; an empty or null slot leaves weights and
                    // bone ids null.
                    if (weightBuffer.Count > boneIndex && weightBuffer[boneIndex] != null)
                    {
                        weightstmp = new float[vertLength * 4];
                        indtmp = new int[vertLength * 4];

                        Buffer.BlockCopy(weightBuffer[boneIndex], vertIndex * 4 * 4, weightstmp, 0, vertLength * 4 * 4);
                        Buffer.BlockCopy(boneIndexBuffer[boneIndex], vertIndex * 4 * 4, indtmp, 0, vertLength * 4 * 4);
                    }
                    part.SetGeometry(inbetween, positmp, normtmp, texmp, weightstmp, indtmp, textmp2, colortmp);
                    // Vertices are optimized per part, after its geometry is set.
                    part.OptimizeVertices();
                }
                else
                {
                    // Anything but PART inside LODE ends the section early.
                    RaiseLogEvent(string.Format("Unexpected section {0} instead LODE", seg), EventLogLevel.ERROR);
                    return;
                }
            }
        }

	    /// <summary>
	    /// The first byte selects the key form: 4 means five floats (21 bytes with the type byte),
	    /// anything else four floats (17 bytes). Bytes beyond that are skipped, so a type-4 key
	    /// with length 25 skips 4.
	    /// </summary>
	    private void ReadXANK(int length)
		{
            if (binReader.ReadByte() == 4)
            {
                AnimationKey key = new AnimationKey(
                    binReader.ReadSingle(), binReader.ReadSingle(), binReader.ReadSingle(),
                    binReader.ReadSingle(), binReader.ReadSingle());
                currentAnimation.AddKey(key, true);
                if (length > 21)
                    binReader.ReadBytes(length - 21);
            }
            else
            {
                AnimationKey key = new AnimationKey(
                    binReader.ReadSingle(), binReader.ReadSingle(), binReader.ReadSingle(), binReader.ReadSingle());
                currentAnimation.AddKey(key, true);
                if (length > 17)
                    binReader.ReadBytes(length - 17);
            }
		}

		/// <summary>
		/// Creates one animation from type, reference point and length, names it after the active
		/// animation, and groups it under its reference point. It then reads the XANK keys that
		/// follow directly.
		/// </summary>
		private void ReadXANS()
		{
			currentAnimation = new Animation();
			currentAnimation.Type = (AnimationType) binReader.ReadInt32();
			int refPoint = binReader.ReadInt32();
			currentAnimation.Length = binReader.ReadSingle();
			currentAnimation.Name = activeAnimationName;

			if (animationList.ContainsKey(refPoint))
				animationList[refPoint].Add(currentAnimation);
			else
			{
				List<Animation> animList = new List<Animation>();
				animList.Add(currentAnimation);
				animationList.Add(refPoint, animList);
			}

			string subid = new string(binReader.ReadChars(4));
			int subLength = binReader.ReadInt32();
			bool readerror = false;
			// Keys are read while the next subsection header says XANK and more than 8 bytes
			// remain.
			while (!readerror && subid == "XANK")
			{
				ReadXANK(subLength);
				if (binReader.BaseStream.Length - binReader.BaseStream.Position > 8)
				{
					subid = new string(binReader.ReadChars(4));
					subLength = binReader.ReadInt32();
				}
				else
					readerror = true;
			}
			// The last header read belongs to the next subsection, so the position steps back 8
			// bytes for the caller to read it again; at the end of the stream there is nothing to
			// step back to.
			if (!readerror)
				binReader.BaseStream.Position -= 8;
		}

	    /// <summary>
	    /// Reads one named animation: a GUID looked up for its name, a time, a 16-char name and a
	    /// NUL-terminated extra string, then XAPC, XAPS and XANS subsections. An animation named
	    /// "unknown" is identified by its condition text and registered when no match exists; a
	    /// known one has its definition updated.
	    /// </summary>
	    private void ReadXani(int length)
		{
			bool has_data = length != 0;
			long end = binReader.BaseStream.Position + length;
			Guid guid = new Guid(binReader.ReadBytes(16));
			// The name looked up here becomes the name of each animation created by the XANS
			// subsections below.
			activeAnimationName = ModelDef.Instance.FindAnimationName(guid);
			double time = binReader.ReadSingle();
			string name = new string(binReader.ReadChars(16)).Trim('\0');
			string extra = "";
			char bin;
			// The extra string has no length field and ends at its first NUL character.
			while ((bin = binReader.ReadChar()) != '\0')
			{
				extra += bin;
			}

			if (ObjectReaderSettings.Default.DebugMode)
				RaiseLogEvent("Processing animation: " + activeAnimationName, EventLogLevel.INFO);
			string subid = new string(binReader.ReadChars(4));
			int subLength = binReader.ReadInt32();
			bool reederror = false;
			// XAPC and XAPS can rename the active animation, so they must come before the XANS
			// they apply to.
			while (!reederror && (subid == "XANS" || subid == "XAPS" || subid == "XAPC"))
			{
				if (subid == "XAPC")
				{
					string apconditions = new string(binReader.ReadChars(subLength)).Trim('\0');
                    if (activeAnimationName == "unknown")
                    {
                        activeAnimationName = ModelDef.Instance.FindAnimationCode(apconditions);
                        if (activeAnimationName == null)
                        {
                            activeAnimationName = ModelDef.Instance.AddAnimationCode(guid, time, name, extra, apconditions);
                            if (ObjectReaderSettings.Default.DebugMode)
                                RaiseLogEvent("Animation defined as: " + activeAnimationName, EventLogLevel.INFO);
                        }
                    }
                    else
                    {
                        if (!ModelDef.Instance.UpdateAnimationCode(guid, time, name, extra, apconditions))
                            RaiseLogEvent("Unexpected number of animation condition elements encountered", EventLogLevel.WARNING);
                    }
				}
				else if (subid == "XAPS")
				{
					string simcond = new string(binReader.ReadChars(subLength)).Trim('\0');
                    if (activeAnimationName == "unknown")
                    {
                        activeAnimationName = ModelDef.Instance.FindAnimationSim(simcond);
                        if (activeAnimationName == null)
                        {
                            activeAnimationName = ModelDef.Instance.AddAnimationSim(guid, time, name, extra, simcond);
                            if (ObjectReaderSettings.Default.DebugMode)
                                RaiseLogEvent("Animation defined as: " + activeAnimationName, EventLogLevel.INFO);
                        }
                    }
                    else
                    {
                        ModelDef.Instance.UpdateAnimationSim(guid, time, name, extra, simcond);
                    }
				}
				else if (subid == "XANS")
				{
					ReadXANS();
				}
				else
					binReader.BaseStream.Position += subLength;

				if (binReader.BaseStream.Length - binReader.BaseStream.Position > 8)
				{
					subid = new string(binReader.ReadChars(4));
					subLength = binReader.ReadInt32();
				}
				else
					reederror = true;
			}
			// The header that ended the loop belongs to the next section and is pushed back.
			if (!reederror)
				binReader.BaseStream.Position -= 8;
			// A section with a non-zero length always resumes at its declared end, so unread bytes
			// cannot shift the main loop; a zero-length section resumes where its subsections
			// ended.
			if(has_data && binReader.BaseStream.Position != end)
				binReader.BaseStream.Position = end;
		}

	    /// <summary>
	    /// Each 80-byte record holds an owner id, a material index, 8 skipped bytes and a 64-char
	    /// script. Materials must already be read, since the index goes straight into materialList.
	    /// </summary>
	    private void ReadScrp(int len)
		{
			for (int i = 0; i < len / 80; i++)
			{
				int ownerId = binReader.ReadInt32();
				int materialId = binReader.ReadInt32();
				binReader.ReadChars(8);
				string data = new string(binReader.ReadChars(64)).Trim('\0');
				materialList[materialId].Script = data;
			}
		}

		/// <summary>
		/// Each 72-byte record is six constraints of 12 bytes: two shorts tested against 1 and two
		/// floats. Initializer arguments are evaluated left to right, so the reads happen in the
		/// order written: X, Y, Z rotation, then X, Y, Z translation.
		/// </summary>
		private void ReadIkjc(int count)
		{
			int constraints = count / 72;
			ikConstraintList = new List<IKConstraints>();

			for(int i = 0; i < constraints; i++)
			{
			    IKConstraints cons = new IKConstraints
			    {
			        XRot =
			            new IKJointConstraint(binReader.ReadInt16() == 1, binReader.ReadInt16() == 1, binReader.ReadSingle(),
			                binReader.ReadSingle()),
			        YRot =
			            new IKJointConstraint(binReader.ReadInt16() == 1, binReader.ReadInt16() == 1, binReader.ReadSingle(),
			                binReader.ReadSingle()),
			        ZRot =
			            new IKJointConstraint(binReader.ReadInt16() == 1, binReader.ReadInt16() == 1, binReader.ReadSingle(),
			                binReader.ReadSingle()),
			        XTrans =
			            new IKJointConstraint(binReader.ReadInt16() == 1, binReader.ReadInt16() == 1, binReader.ReadSingle(),
			                binReader.ReadSingle()),
			        YTrans =
			            new IKJointConstraint(binReader.ReadInt16() == 1, binReader.ReadInt16() == 1, binReader.ReadSingle(),
			                binReader.ReadSingle()),
			        ZTrans =
			            new IKJointConstraint(binReader.ReadInt16() == 1, binReader.ReadInt16() == 1, binReader.ReadSingle(),
			                binReader.ReadSingle())
			    };
			    ikConstraintList.Add(cons);
			}
		}

		/// <summary>
		/// Each 68-byte record is a 64-char name and two 16-bit scene indices; post-processing
		/// turns these into bone ids through boneMap.
		/// </summary>
		private void ReadIkcl(int count)
		{
			int chains = count / 68;
			ikChainList = new List<IKChain>();

			for (int i = 0; i < chains; i++)
			{
				IKChain chain = new IKChain();
				chain.Name = new string(binReader.ReadChars(64)).Trim('\0');
				chain.StartBone = binReader.ReadInt16();
				chain.EndBone = binReader.ReadInt16();
				ikChainList.Add(chain);
			}
		}

	    /// <summary>
	    /// One short per scene node: an index into ikConstraintList, or -1.
	    /// </summary>
	    private void ReadSgjc(int count)
		{
			jointConstraintMap = new List<int>();
			
			for(int i = 0; i < count; i++)
			{
				short index = binReader.ReadInt16();
				jointConstraintMap.Add(index);
			}
		}

        /// <summary>
        /// One short per scene node: a key into animationList, or -1.
        /// </summary>
        private void ReadSgal(int count)
		{
			animMap = new List<int>();

			for (int i = 0; i < count; i++)
			{
				short index = binReader.ReadInt16();
				animMap.Add(index);
			}
		}

        /// <summary>
        /// Each 8-byte entry holds a child index, a peer index and two unused shorts; the node's
        /// own index is its position.
        /// </summary>
        private void ReadScen(int count)
		{
			childMap = new List<int>();
			peerMap = new List<int>();

			for (int i = 0; i < count; i++)
			{
				short childindex = binReader.ReadInt16();
				short peerindex = binReader.ReadInt16();
				binReader.ReadInt16();
				binReader.ReadInt16();
				childMap.Add(childindex);
				peerMap.Add(peerindex);
			}
		}

        /// <summary>
        /// One short per scene node: the bone id placed there, or -1.
        /// </summary>
        private void ReadSgbr(int count)
		{
			boneMap = new List<int>();

			for (int i = 0; i < count; i++)
			{
				short boneid = binReader.ReadInt16();
				boneMap.Add(boneid);
			}
		}

        /// <summary>
        /// One short per scene node: an index into conditionList, or -1.
        /// </summary>
        private void ReadSgvl(int count)
		{
			visCondMap = new List<int>();

			for (int i = 0; i < count; i++)
			{
				short visCond = binReader.ReadInt16();
				visCondMap.Add(visCond);
			}
		}

        /// <summary>
        /// A run of subrecords, each with an id, a length and text: VISS holds a sim expression and
        /// VISC a code expression. Each is matched to a named condition in ModelDef, which
        /// registers unseen ones. Subrecords of any other type are skipped and add nothing to
        /// conditionList.
        /// </summary>
        private void ReadVisl(int length)
        {
            int pos = 0;
            while (pos < length)
            {
                string cType = new string(binReader.ReadChars(4));
                int cLength = binReader.ReadInt32();
                // The counter includes each subrecord's 8-byte header, so a 20-byte VISS adds 28.
                pos += cLength + 8;
                if (cType == "VISS")
                {
                    string sim = new string(binReader.ReadChars(cLength));
                    sim = sim.Trim('\0');
                    string conditionName = ModelDef.Instance.FindVisibilitySim(sim);
                    if (conditionName == null)
                    {
                        conditionName = ModelDef.Instance.AddNewVisibilitySim(sim);
                    }
                    conditionList.Add(conditionName);
                }
                else if (cType == "VISC")
                {
                    string cod = new string(binReader.ReadChars(cLength));
                    cod = cod.Trim('\0');
                    string conditionName = ModelDef.Instance.FindVisibilityCode(cod);
                    if (conditionName == null)
                    {
                        conditionName = ModelDef.Instance.AddNewVisibilityCode(cod);
                    }
                    conditionList.Add(conditionName);
                }
                else
                {
                    binReader.ReadBytes(cLength);
                }
            }
        }

        /// <summary>
        /// The rectangle data is kept in its own stream because MREI gives offsets into it rather
        /// than a running sequence.
        /// </summary>
        private void ReadMrec(int length)
	    {
            MemoryStream rectStream = new MemoryStream();
            rectStream.Write(binReader.ReadBytes(length), 0, length);
            rectReader = new BinaryReader(rectStream);
	    }

        /// <summary>
        /// Each int is an offset into the MREC data; the rectangle there is read in the layout
        /// chosen by p3dv2. Names are shared through ModelDef, and a list position here is what a
        /// LODE part refers to, so MREC and MREI must come before LODE.
        /// </summary>
        private void ReadMrei(int length, bool p3dv2)
	    {
            for (int i = 0; i < length / 4; i++)
            {
                int posi = binReader.ReadInt32();
                
                rectReader.BaseStream.Position = posi;
                MouseRect rect = new MouseRect();
                rect.Read(rectReader, p3dv2);

                string rectName = ModelDef.Instance.FindMouseRect(rect);
                if (rectName == null)
                {
                    rectName = ModelDef.Instance.AddNewMouseRect(rect);
                }
                mouseRectangleList.Add(rectName);
            }
	    }

        /// <summary>
        /// Each 8-byte entry has an int that is read and dropped, then an index into
        /// transformationList or -1, one entry per scene node.
        /// </summary>
        private void ReadAmap(int count)
		{
			transMap = new List<int>();

			for (int i = 0; i < count; i++)
			{
                binReader.ReadInt32();
                int tran = binReader.ReadInt32();
				transMap.Add(tran);
			}
		}

        /// <summary>
        /// Each 64-byte record is 16 floats.
        /// </summary>
        private void ReadTran(int count)
		{
            transformationList = new List<Transformation>();

			for (int i = 0; i < count; i++)
			{
				Transformation trans = new Transformation();
                double[,] mtx = new double[4, 4];

                // Column k is filled from floats 4k to 4k+3, so each group of four floats in the
                // file becomes a matrix column; the file's layout is transposed on reading.
                for (int k = 0; k < 4; k++)
                {
                    for (int l = 0; l < 4; l++)
                    {
                        mtx[l, k] = binReader.ReadSingle();
                    }
                }
				trans.Matrix = new Matrix(mtx);
				transformationList.Add(trans);
			}
		}

        /// <summary>
        /// Every three 16-bit indices form a triangle stored in reverse, so (0, 1, 2) becomes (2,
        /// 1, 0) and the winding flips. The section is expected to hold whole triangles of 6 bytes.
        /// </summary>
        private void ReadInde(int count)
		{
			indexList = new int[count];
            for (int i = 0; i < count; i += 3)
            {
                int index0 = binReader.ReadUInt16();
                int index1 = binReader.ReadUInt16();
                int index2 = binReader.ReadUInt16();
                indexList[i] = index2;
                indexList[i + 1] = index1;
                indexList[i + 2] = index0;
            }
		}

        /// <summary>
        /// Same as ReadInde, but with 32-bit indices, 12 bytes per triangle.
        /// </summary>
        private void ReadInd3(int count)
		{
			indexList = new int[count];
            for (int i = 0; i < count; i += 3)
            {
                int index0 = binReader.ReadInt32();
                int index1 = binReader.ReadInt32();
                int index2 = binReader.ReadInt32();
                indexList[i] = index2;
                indexList[i + 1] = index1;
                indexList[i + 2] = index0;
            }
		}

        /// <summary>
        /// A buffer slot followed by RGBA float colors, 16 bytes each; a 68-byte section gives 4
        /// colors. Missing slots are padded with null so the slot lines up with VERT.
        /// </summary>
        private void ReadVclr(int length)
		{
            int bufferPut = binReader.ReadInt32();
			int numColors = (length - 4) / 16;
			float[] colorTmp = new float[4 * numColors];
			for (int i = 0; i < numColors; i++)
			{
				colorTmp[4 * i] = binReader.ReadSingle();
				colorTmp[4 * i + 1] = binReader.ReadSingle();
				colorTmp[4 * i + 2] = binReader.ReadSingle();
				colorTmp[4 * i + 3] = binReader.ReadSingle();
			}
			while (colorBuffer.Count < bufferPut)
			{
				colorBuffer.Add(null);
			}
			colorBuffer.Add(colorTmp);
			hasColor = true;
		}

        /// <summary>
        /// A buffer slot followed by second UV pairs, 8 bytes each; a 36-byte section gives 4
        /// pairs. Padding keeps slot numbers aligned with VERT.
        /// </summary>
        private void ReadUvst(int length)
		{
            int bufferPut = binReader.ReadInt32();
            int numTex = (length - 4) / 8;
			float[] texTmp = new float[2 * numTex];
            for (int i = 0; i < numTex; i++)
            {
                texTmp[i * 2] = binReader.ReadSingle();
                texTmp[i * 2 + 1] = binReader.ReadSingle();
            }
			while (texCoord2Buffer.Count < bufferPut)
			{
				texCoord2Buffer.Add(null);
			}
			texCoord2Buffer.Add(texTmp);
			hasTexCoor2 = true;
		}

        /// <summary>
        /// Each 32-byte vertex is position, normal and UV. Every VERT section adds one buffer slot,
        /// and the order of VERT sections sets the slot numbers that UVST, VCLR, SKIN and LODE use.
        /// </summary>
        private void ReadVert(int count)
		{
			float[] positionTmp = new float[3 * count];
			float[] normalTmp = new float[3 * count];
			float[] texTmp = new float[3 * count];
			for (int i = 0; i < count; i++)
			{
			    positionTmp[3*i] = binReader.ReadSingle();
				positionTmp[3 * i + 1] = binReader.ReadSingle();
				positionTmp[3 * i + 2] = binReader.ReadSingle();
				float nx = binReader.ReadSingle();
				float ny = binReader.ReadSingle();
				float nz = binReader.ReadSingle();
                // A NaN in any normal component replaces the whole normal with the zero vector.
                if (float.IsNaN(nx) || float.IsNaN(ny) || float.IsNaN(nz))
                {
                    nx = 0.0f;
                    ny = 0.0f;
                    nz = 0.0f;
                }
				normalTmp[3 * i] = nx;
				normalTmp[3 * i + 1] = ny;
				normalTmp[3 * i + 2] = nz;
                // UVs are stored with a stride of 2, so only the first 2 * count entries are
                // filled.
                texTmp[2 * i] = binReader.ReadSingle();
                texTmp[2 * i + 1] = binReader.ReadSingle();
			}
	        positionBuffer.Add(positionTmp);
	        normalBuffer.Add(normalTmp);
	        texCoordBuffer.Add(texTmp);
		}

        /// <summary>
        /// Adds extended settings to materials already read, matching them by position, so MATE
        /// must come before this section with at least as many materials. Each 124-byte record is 6
        /// floats, a 4-float color, 5 UV channel ints and 64 skipped bytes.
        /// </summary>
        private void ReadEmt1(int count)
		{
			for (int i = 0; i < count; i++)
			{
				Material mat = materialList[i];

				mat.TemperatureScale = binReader.ReadSingle();
				mat.DetailOffsetU = binReader.ReadSingle();
				mat.DetailOffsetV = binReader.ReadSingle();
				// The rotation is stored in radians and kept in degrees; π/2 becomes 90.
				mat.DetailRotation = binReader.ReadSingle() * 180d / Math.PI;
				mat.DetailScaleV = binReader.ReadSingle();
				mat.DetailBlendWeight = binReader.ReadSingle();
				mat.DetailColor = new Color(
					binReader.ReadSingle(),
					binReader.ReadSingle(),
					binReader.ReadSingle(),
					binReader.ReadSingle());
				mat.DiffuseUVChannel = binReader.ReadInt32();
				mat.DetailUVChannel = binReader.ReadInt32();
				mat.SpecularUVChannel = binReader.ReadInt32();
				mat.BumpUVChannel = binReader.ReadInt32();
				mat.EmissiveUVChannel = binReader.ReadInt32();
				binReader.ReadChars(64); // unknown parameter
			}
		}

		/// <summary>
		/// True only when every bit of test is set in value.
		/// </summary>
		private bool MaterialFlagSet(PrimaryMaterialFlags value, PrimaryMaterialFlags test)
		{
			return (value & test) == test;
		}

		private bool MaterialFlag2Set(SecondaryMaterialFlags value, SecondaryMaterialFlags test)
		{
			return (value & test) == test;
		}

		private bool PBRMaterialFlagSet(PbrMaterialFlags value, PbrMaterialFlags test)
		{
			return (value & test) == test;
		}

		/// <summary>
		/// Bit values match the first flag word of a MATE record.
		/// </summary>
		[Flags]
		private enum PrimaryMaterialFlags : uint
		{
			IsSpecular = 0x0001,
			HasDiffuseTexture = 0x0002,
			HasBumpmapTexture = 0x0004,
			HasSpecularTexture = 0x0008,
			HasDetailTexture = 0x0010,
			HasReflectionTexture = 0x0020,
			UseGlobalEnvironmentMap = 0x0040,
			HasEmissiveTexture = 0x0080,
			HasFresnelRampTexture_Reflection = 0x0100,
			HasFresnelRampTexture_Diffuse = 0x0200,
			HasFresnelRampTexture_Specular = 0x0400,
			ApplyOffsetToPrecipitation = 0x0800,
			TakeIntoAccountPrecipitation = 0x1000,
			BlendEnvironmentByInverseDiffuseAlpha = 0x2000,
			BlendEnvironmentBySpecularAlpha = 0x4000,
			AssumeVerticalNormal = 0x8000,
			ZWriteAlpha = 0x10000,
			NoZWrite = 0x20000,
			BloomMaterialByCopying = 0x40000,
			BloomMaterialModulatingByAlpha = 0x80000,
			VolumeShadow = 0x100000,
			NoShadow = 0x200000,
			ZTestAlpha = 0x400000,
			EmissiveMode_Blend = 0x800000,
			SetFinalAlphaValueAtRenderTime = 0x1000000,
			SkinnedMesh = 0x4000000,
			AllowSpecularBloom = 0x8000000,
			AllowEmissiveBloom = 0x10000000,
			BlendDiffuseByDiffuseAlpha = 0x20000000,
			BlendDiffuseByInverseSpecularAlpha = 0x40000000,
			PrelitVertices = 0x80000000
		}

		/// <summary>
		/// Bit values match the second flag word of a MATE record.
		/// </summary>
		[Flags]
		private enum SecondaryMaterialFlags : uint
		{
			BlendConstant = 0x00001,
			ForceTextureAddressWrap = 0x00002,
			ForceTextureAddressClamp = 0x00004,
			DoubleSided = 0x00008,
			EmissiveMode_AdditiveNightOnlyUserControlled = 0x00010,
			EmissiveMode_BlendUserControlled = 0x00020,
			EmissiveMode_MultiplyBlend = 0x00040,
			EmissiveMode_MultiplyBlendUserControlled = 0x00080,
			EmissiveMode_Additive = 0x0100,
			EmissiveMode_AdditiveUserControlled = 0x00200,
			MaskFinalAlphaBlendByDetailBlendMask = 0x00400,
			UseEmissiveAlphaAsHeatMap = 0x00800,
			DetailBlendMode_Multiply = 0x01000,
			DetailBlendMode_Blend = 0x02000,
			UseDetailAlphaAsBlendMask = 0x04000,
			MaskDiffuseBlendsByDetailBlendMask = 0x8000
		}

        /// <summary>
        /// Bit values match the flag word at the start of a PBRM record.
        /// </summary>
        [Flags]
        private enum PbrMaterialFlags : uint
        {
            AlphaToCoverage = 0x01,
            MetallicHasOcclusion = 0x02,
            AssumeVerticalNormal = 0x04,
            DoubleSided = 0x08,
            PrelitVertices = 0x10,
            MetallicHasReflectance = 0x20,
            NoShadowCast = 0x40,
            ClearCoatContainsNormals = 0x80,
            VertexColorsAlbedoMultiply = 0x200,
            VertexColorsWindWeight = 0x400,
            PrecipitationEffects = 0x400,
            SnowOnVerticalSurfacesOnly = 0x1000,
            Puddles = 0x2000,
            TwoSidedThin = 0x4000,
            CameraFacingNormals = 0x8000,
            HasPixelMovement = 0x10000
        }

        /// <summary>
        /// Each 184-byte record creates a new PBR material: flags, color, numbers and modes (44
        /// bytes), five texture ids (64), five UV channels (84), z-bias (88), four scales (104),
        /// clear coat (112), emission (128), precipitation (136), two floats (144) and 40 skipped
        /// bytes.
        /// </summary>
        private void ReadPbrm(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Material mat = new Material();
                mat.IsPBRMaterial = true;
                // The material is listed before its fields are read, so its position matches the
                // record order.
                materialList.Add(mat);
                PbrMaterialFlags flags = (PbrMaterialFlags)binReader.ReadUInt32();
                
                mat.AlphaToCoverage = PBRMaterialFlagSet(flags, PbrMaterialFlags.AlphaToCoverage);
                mat.MetallicHasOcclusion = PBRMaterialFlagSet(flags, PbrMaterialFlags.MetallicHasOcclusion);
                mat.AssumeVerticalNormal = PBRMaterialFlagSet(flags, PbrMaterialFlags.AssumeVerticalNormal);
                mat.DoubleSided = PBRMaterialFlagSet(flags, PbrMaterialFlags.DoubleSided);
                mat.PrelitVertices = PBRMaterialFlagSet(flags, PbrMaterialFlags.PrelitVertices);
                mat.MetallicHasReflectance = PBRMaterialFlagSet(flags, PbrMaterialFlags.MetallicHasReflectance);
                mat.NoShadow = PBRMaterialFlagSet(flags, PbrMaterialFlags.NoShadowCast);
                mat.ClearCoatContainsNormals = PBRMaterialFlagSet(flags, PbrMaterialFlags.ClearCoatContainsNormals);
                mat.VertexColorAlbedoMultiply = PBRMaterialFlagSet(flags, PbrMaterialFlags.VertexColorsAlbedoMultiply);
                mat.VertexColorWindWeight = PBRMaterialFlagSet(flags, PbrMaterialFlags.VertexColorsWindWeight);
                mat.Precipitation = PBRMaterialFlagSet(flags, PbrMaterialFlags.VertexColorsWindWeight);
                mat.SnowOnVerticalSurfacesOnly = PBRMaterialFlagSet(flags, PbrMaterialFlags.SnowOnVerticalSurfacesOnly);
                mat.Puddles = PBRMaterialFlagSet(flags, PbrMaterialFlags.Puddles);
                mat.TwoSidedThin = PBRMaterialFlagSet(flags, PbrMaterialFlags.TwoSidedThin);
                mat.CameraFacingNormals = PBRMaterialFlagSet(flags, PbrMaterialFlags.CameraFacingNormals);
                mat.HasPixelMovement = PBRMaterialFlagSet(flags, PbrMaterialFlags.HasPixelMovement);

                mat.DiffuseColor = new Color(
                    binReader.ReadSingle(),
                    binReader.ReadSingle(),
                    binReader.ReadSingle(),
                    binReader.ReadSingle());
                mat.Metallic = binReader.ReadSingle();
                mat.Smoothness = binReader.ReadSingle();
                mat.RenderMode = (Material.ERenderMode) binReader.ReadInt32();
                mat.SmoothnessSource = (Material.ESmoothnessSource) binReader.ReadInt32();
                mat.EmissiveModePbr = (EmissiveModePbr) binReader.ReadInt32();
                mat.MaskedThreshold = binReader.ReadSingle();
                // A texture id of -1 means none; any other id goes straight into textureList, so
                // TEXT must come before this section.
                int id = binReader.ReadInt32();
                if (id != -1) mat.DiffuseTexture = textureList[id];
                int id_metalAOSmooth = binReader.ReadInt32();
                if (id_metalAOSmooth != -1) mat.MetalSmoothAOTexture = textureList[id_metalAOSmooth];
                int id_bump = binReader.ReadInt32();
                if (id_bump != -1) mat.BumpTexture = textureList[id_bump];
                int id_emiss = binReader.ReadInt32();
                if (id_emiss != -1) mat.EmissiveTexture = textureList[id_emiss];
                int id_detail = binReader.ReadInt32();
                if (id_detail != -1) mat.DetailTexture = textureList[id_detail];
                mat.DiffuseUVChannel = binReader.ReadInt32();
                mat.MetallicUVChannel = binReader.ReadInt32();
                mat.BumpUVChannel = binReader.ReadInt32();
                mat.EmissiveUVChannel = binReader.ReadInt32();
                mat.DetailUVChannel = binReader.ReadInt32();
                mat.ZBias = binReader.ReadInt32();
                mat.DetailScaleX = binReader.ReadSingle();
                mat.DetailScaleY = binReader.ReadSingle();
                mat.NormalScaleX = binReader.ReadSingle();
                mat.NormalScaleY = binReader.ReadSingle();
                int id_cc = binReader.ReadInt32();
                int cc_uv = binReader.ReadInt32();
                // The clear coat texture counts only with a real id and a non-zero UV channel.
                if (id_cc != -1 && cc_uv != 0)
                {
                    mat.ClearCoatUVChannel = cc_uv;
                    mat.ClearCoatTexture = textureList[id_cc];
                }
                float emission_r = binReader.ReadSingle();
                float emission_g = binReader.ReadSingle();
                float emission_b = binReader.ReadSingle();
                float emission_a = binReader.ReadSingle();
                // An all-zero emission leaves the material's default emissive color untouched.
                if (emission_r != 0.0 || emission_g != 0.0 || emission_b != 0.0 || emission_a != 0.0)
                {
                    mat.EmissiveColor = new Color(emission_r, emission_g, emission_b, emission_a);
                }
                int id_precipitation = binReader.ReadInt32();
                int precipitationUVChannel = binReader.ReadInt32();
                // As with clear coat, the precipitation texture needs both a real id and a
                // non-zero UV channel.
                if (id_precipitation != -1 && precipitationUVChannel != 0)
                {
                    mat.PrecipitationUVChannel = precipitationUVChannel;
                    mat.PrecipitationTexture = textureList[id_precipitation];
                }
                mat.Porousness = binReader.ReadSingle();
                mat.Snow = binReader.ReadSingle();
                binReader.ReadBytes(40);
            }
        }

	    /// <summary>
	    /// A negative index throws NotAllowedReadException; an index past the list, or no list at
	    /// all, yields an empty name, which callers treat as no texture.
	    /// </summary>
	    private string GetTexture(int index)
	    {
	        if (index < 0)
	            throw new NotAllowedReadException();

            if (textureList != null && index < textureList.Count)
                return textureList[index];
            else
                return string.Empty;
	    }

	    /// <summary>
	    /// Each record is 120 bytes, or 124 when p3dv2 adds a z-bias: two flag words, seven texture
	    /// indices, an RGBA color, an RGB color, nine floats of which the first is skipped, three
	    /// mode ints and two alpha floats.
	    /// </summary>
	    private void ReadMate(int count, bool p3dv2)
		{
            if (materialList == null)
                materialList = new List<Material>();
			for (int i = 0; i < count; i++)
			{
			    string texture = string.Empty;
                Material mat;
                PrimaryMaterialFlags flags = (PrimaryMaterialFlags)binReader.ReadUInt32();
				SecondaryMaterialFlags flags2 = (SecondaryMaterialFlags)binReader.ReadUInt32();
				int textureIndex = binReader.ReadInt32();
				int detailTextureIndex = binReader.ReadInt32();
				int bumpTextureIndex = binReader.ReadInt32();
				int specularTextureIndex = binReader.ReadInt32();
				int reflectTextureIndex = binReader.ReadInt32();
				int emissiveTextureIndex = binReader.ReadInt32();
				int fresnelTextureIndex = binReader.ReadInt32();
				Color ambience = new Color(
					binReader.ReadSingle(),
					binReader.ReadSingle(),
					binReader.ReadSingle(),
					binReader.ReadSingle());
				Color diffuseColor = new Color(
					binReader.ReadSingle(),
					binReader.ReadSingle(),
					binReader.ReadSingle(),
					1.0);
				// The specular color is a copy of the RGB of the first color read, the one named
				// ambience.
				Color specularColor = new Color(
					ambience.r,
					ambience.g,
					ambience.b);
				Color emissiveColor = new Color(0d, 0d, 0d);

                // A texture index is only used when its flag is set; an empty result picks the
                // constructor without a texture.
                if (MaterialFlagSet(flags, PrimaryMaterialFlags.HasDiffuseTexture))
					texture = GetTexture(textureIndex);
			    if (texture == string.Empty)
			        mat = new Material(ambience, specularColor, diffuseColor, emissiveColor);
			    else
                    mat = new Material(texture, ambience, specularColor, diffuseColor, emissiveColor);
                if (MaterialFlagSet(flags, PrimaryMaterialFlags.HasBumpmapTexture))
					mat.BumpTexture = GetTexture(bumpTextureIndex);
				if (MaterialFlagSet(flags, PrimaryMaterialFlags.HasDetailTexture))
					mat.DetailTexture = GetTexture(detailTextureIndex);
				if (MaterialFlagSet(flags, PrimaryMaterialFlags.HasEmissiveTexture))
					mat.EmissiveTexture = GetTexture(emissiveTextureIndex);
				// Any one of the three fresnel flags loads the fresnel ramp texture.
				if (MaterialFlagSet(flags, PrimaryMaterialFlags.HasFresnelRampTexture_Diffuse) ||
					MaterialFlagSet(flags, PrimaryMaterialFlags.HasFresnelRampTexture_Reflection) ||
					MaterialFlagSet(flags, PrimaryMaterialFlags.HasFresnelRampTexture_Specular))
					mat.FresnelTexture = GetTexture(fresnelTextureIndex);
				if (MaterialFlagSet(flags, PrimaryMaterialFlags.HasReflectionTexture))
					mat.EnvironmentTexture = GetTexture(reflectTextureIndex);
				if (MaterialFlagSet(flags, PrimaryMaterialFlags.HasSpecularTexture))
					mat.SpecularTexture = GetTexture(specularTextureIndex);
				binReader.ReadSingle();
				mat.SpecularPower = binReader.ReadSingle();
				mat.DetailMapScale = binReader.ReadSingle();
				mat.BumpMapScale = binReader.ReadSingle();
				mat.ReflectionScale = binReader.ReadSingle();
				mat.PrecipitationOffset = binReader.ReadSingle();
				mat.SpecularMapPowerScale = binReader.ReadSingle();
				mat.SpecularBloomFloor = binReader.ReadSingle();
				mat.AmbientLightScale = binReader.ReadSingle();
				mat.SourceBlend = (Material.EBlend) binReader.ReadInt32();
			    // Unknown enum values are kept as read and only logged.
			    if (!Enum.IsDefined(typeof (Material.EBlend), mat.SourceBlend))
			        RaiseLogEvent(string.Format("Unknown source blend value {0}", mat.SourceBlend), EventLogLevel.WARNING);
				mat.DestinationBlend = (Material.EBlend)binReader.ReadInt32();
                if (!Enum.IsDefined(typeof(Material.EBlend), mat.DestinationBlend))
                    RaiseLogEvent(string.Format("Unknown destination blend value {0}", mat.DestinationBlend), EventLogLevel.WARNING);
				mat.AlphaTestFunction = (Material.EAlphaTest) binReader.ReadInt32();
                if (!Enum.IsDefined(typeof(Material.EAlphaTest), mat.AlphaTestFunction))
                    RaiseLogEvent(string.Format("Unknown alpha test function value {0}", mat.AlphaTestFunction), EventLogLevel.WARNING);
				mat.AlphaTestThreshold = binReader.ReadSingle();
				mat.AlphaFinalMultiply = binReader.ReadSingle();

                if (p3dv2)
                    mat.ZBias = binReader.ReadSingle();

				// A clear IsSpecular bit means the base material has no specular.
				mat.NoBaseMaterialSpecular = !MaterialFlagSet(flags, PrimaryMaterialFlags.IsSpecular);
				mat.UseGlobalEnvironmentMap = MaterialFlagSet(flags, PrimaryMaterialFlags.UseGlobalEnvironmentMap);
				mat.FresnelDiffuse = MaterialFlagSet(flags, PrimaryMaterialFlags.HasFresnelRampTexture_Diffuse);
				mat.FresnelReflection = MaterialFlagSet(flags, PrimaryMaterialFlags.HasFresnelRampTexture_Reflection);
				mat.FresnelSpecular = MaterialFlagSet(flags, PrimaryMaterialFlags.HasFresnelRampTexture_Specular);
				mat.ApplyPrecipitationOffset = MaterialFlagSet(flags, PrimaryMaterialFlags.ApplyOffsetToPrecipitation);
				mat.Precipitation = MaterialFlagSet(flags, PrimaryMaterialFlags.TakeIntoAccountPrecipitation);
				mat.BlendEnvironmentByInverseDiffuseAlpha = MaterialFlagSet(flags, PrimaryMaterialFlags.BlendEnvironmentByInverseDiffuseAlpha);
				mat.BlendEnvironmentBySpecularAlpha = MaterialFlagSet(flags, PrimaryMaterialFlags.BlendEnvironmentBySpecularAlpha);
				mat.AssumeVerticalNormal = MaterialFlagSet(flags, PrimaryMaterialFlags.AssumeVerticalNormal);
				mat.ZWriteAlpha = MaterialFlagSet(flags, PrimaryMaterialFlags.ZWriteAlpha);
				mat.NoZWrite = MaterialFlagSet(flags, PrimaryMaterialFlags.NoZWrite);
				mat.BloomMaterialByCopying = MaterialFlagSet(flags, PrimaryMaterialFlags.BloomMaterialByCopying);
				mat.BloomMaterialModulatingByAlpha = MaterialFlagSet(flags, PrimaryMaterialFlags.BloomMaterialModulatingByAlpha);
				mat.VolumeShadow = MaterialFlagSet(flags, PrimaryMaterialFlags.VolumeShadow);
				mat.NoShadow = MaterialFlagSet(flags, PrimaryMaterialFlags.NoShadow);
				mat.ZTestAlpha = MaterialFlagSet(flags, PrimaryMaterialFlags.ZTestAlpha);
				mat.SetFinalAlphaRender = MaterialFlagSet(flags, PrimaryMaterialFlags.SetFinalAlphaValueAtRenderTime);
				mat.SkinnedMesh = MaterialFlagSet(flags, PrimaryMaterialFlags.SkinnedMesh);
				mat.AllowBloom = MaterialFlagSet(flags, PrimaryMaterialFlags.AllowSpecularBloom);
				mat.AllowEmissiveBloom = MaterialFlagSet(flags, PrimaryMaterialFlags.AllowEmissiveBloom);
				mat.BlendDiffuseByDiffuseAlpha = MaterialFlagSet(flags, PrimaryMaterialFlags.BlendDiffuseByDiffuseAlpha);
				mat.BlendDiffuseByInverseSpecularAlpha = MaterialFlagSet(flags, PrimaryMaterialFlags.BlendDiffuseByInverseSpecularAlpha);
				mat.PrelitVertices = MaterialFlagSet(flags, PrimaryMaterialFlags.PrelitVertices);
				mat.BlendConstant = MaterialFlag2Set(flags2, SecondaryMaterialFlags.BlendConstant);
				mat.ForceTextureWrap = MaterialFlag2Set(flags2, SecondaryMaterialFlags.ForceTextureAddressWrap);
				mat.ForceTextureClamp = MaterialFlag2Set(flags2, SecondaryMaterialFlags.ForceTextureAddressClamp);
				mat.DoubleSided = MaterialFlag2Set(flags2, SecondaryMaterialFlags.DoubleSided);
				mat.UseEmissiveMapAlphaAsHeatMap = MaterialFlag2Set(flags2, SecondaryMaterialFlags.UseEmissiveAlphaAsHeatMap);
				mat.MaskByDetailBlendMask = MaterialFlag2Set(flags2, SecondaryMaterialFlags.MaskFinalAlphaBlendByDetailBlendMask);
				mat.MaskDiffuseBlendsByDetailBlendMask = MaterialFlag2Set(flags2, SecondaryMaterialFlags.MaskDiffuseBlendsByDetailBlendMask);
				mat.UseDetailAlphaAsBlendMask = MaterialFlag2Set(flags2, SecondaryMaterialFlags.UseDetailAlphaAsBlendMask);
				// When both detail blend bits are set, Multiply wins; with neither, the default
				// blend mode stays.
				if(MaterialFlag2Set(flags2, SecondaryMaterialFlags.DetailBlendMode_Multiply))
					mat.DetailBlendMode = Material.EDetailBlend.MULTIPLY;
				else if (MaterialFlag2Set(flags2, SecondaryMaterialFlags.DetailBlendMode_Blend))
					mat.DetailBlendMode = Material.EDetailBlend.BLEND;

				// emission mode blending introduced in SLSFX and FSX
				// if on P3Dv1 then the Primary flag is used as 
				// no diffuse replacement existed on those flags
				if (MaterialFlagSet(flags, PrimaryMaterialFlags.EmissiveMode_Blend))
					mat.EmissiveMode = EmissiveMode.Blend;
				else if (MaterialFlag2Set(flags2, SecondaryMaterialFlags.EmissiveMode_Additive))
					mat.EmissiveMode = EmissiveMode.Additive;
				else if (MaterialFlag2Set(flags2, SecondaryMaterialFlags.EmissiveMode_AdditiveNightOnlyUserControlled))
					mat.EmissiveMode = EmissiveMode.AdditiveNightOnlyUserControlled;
				else if (MaterialFlag2Set(flags2, SecondaryMaterialFlags.EmissiveMode_AdditiveUserControlled))
					mat.EmissiveMode = EmissiveMode.AdditiveUserControlled;
				else if (MaterialFlag2Set(flags2, SecondaryMaterialFlags.EmissiveMode_BlendUserControlled))
					mat.EmissiveMode = EmissiveMode.BlendUserControlled;
				else if (MaterialFlag2Set(flags2, SecondaryMaterialFlags.EmissiveMode_MultiplyBlend))
					mat.EmissiveMode = EmissiveMode.MultiplyBlend;
				else if (MaterialFlag2Set(flags2, SecondaryMaterialFlags.EmissiveMode_MultiplyBlendUserControlled))
					mat.EmissiveMode = EmissiveMode.MultiplyBlendUserControlled;

				// The material is appended only once every field is set, including the emissive
				// mode chosen above: the primary Blend bit first, then the secondary bits in the
				// listed order, else the default. Its list position is the index used by LODE,
				// EMT1 and SCRP.
				materialList.Add(mat);
			}
		}
        /// <summary>
        /// Each name is a fixed 64-byte field decoded with Encoding.Default; its list position is
        /// the index that materials use.
        /// </summary>
        private void ReadText(int count)
		{
			textureList = new List<string>();

			for (int i = 0; i < count; i++)
			{
			    string tex = Encoding.Default.GetString(binReader.ReadBytes(64));

                // textures have another terminator than empty strings, so we're processing the textures differently
                int length = tex.IndexOf('\0');
                // Only the text before the first NUL is kept.
                tex = tex.Substring(0, length);
				textureList.Add(tex);
			}
		}

        /// <summary>
        /// Assembles the tree per scene index: sceneGraphList[i] is the parent that scene index i's
        /// nodes go under, with index 0 being the root. Each index gathers its parts, bone, attach
        /// point and platforms, puts a plain node in their place when there are none, applies
        /// visibility, transformation and animations, and attaches them. Child and peer links then
        /// set the parent for later indices. For example, node 0 with child 1 places node 1 under
        /// node 0's first node, and node 1 with peer 2 puts node 2 under the same parent as node 1.
        /// </summary>
        private void PostProcessSceneGraph()
		{
			if (peerMap != null)
			{
				// The array needs an entry for every index; entries are filled as earlier indices
				// name them, so a child or peer must come after its referrer.
				var sceneGraphList = new SceneGraphNode[peerMap.Count];
				sceneGraphList[0] = obj.RootNode;

				if (ikChainList != null)
				{
					foreach (IKChain chain in ikChainList)
					{
						// IK chain ends are converted from scene indices to bone ids; a chain with
						// a -1 end is left out of the model.
						if (chain.StartBone != -1 && chain.EndBone != -1)
						{
							chain.StartBone = boneMap[chain.StartBone];
							chain.EndBone = boneMap[chain.EndBone];
							obj.IKChainList.Add(chain);
						}
					}
				}

				for (int i = 0; i < peerMap.Count; i++)
				{
					List<SceneGraphNode> peerNodes = new List<SceneGraphNode>();

					// Every LODE part whose scene index equals i joins this group.
					for (int ind = 0; ind < partSceneRefList.Count; ind++)
					{
						if (partSceneRefList[ind] == i)
							peerNodes.Add(partList[ind]);
					}

					if (i < boneMap.Count && boneMap[i] != -1)
					{
						Bone bone = new Bone();
						bone.Index = boneMap[i];
						peerNodes.Add(bone);
						// A bone takes its constraints from the SGJC map when an index is present
						// and IKJC was read.
						if (jointConstraintMap[i] != -1 && ikConstraintList != null)
						{
							bone.IKConstraints = ikConstraintList[jointConstraintMap[i]];
						}
					}
					if (refpSceneDict != null && refpSceneDict.ContainsKey(i))
					{
						// A REFP name with no ATTO entry still yields an attach point carrying
						// only its name.
						if (attoDict != null && attoDict.ContainsKey(refpSceneDict[i]))
						{
							peerNodes.Add(attoDict[refpSceneDict[i]]);
						}
						else
						{
							AttachedObject lonley = new AttachedObject();
							lonley.Name = refpSceneDict[i];
							peerNodes.Add(lonley);
						}
					}

					foreach (var attach in platformSceneGraphDict)
					{
					    if (attach.Value == i && attach.Key.TriangleList.Count > 0)
						{
							peerNodes.Add(attach.Key);
						}
					}

					// An empty index still gets a plain node, so that children and transforms have
					// somewhere to hang.
					if (peerNodes.Count == 0)
						peerNodes.Add(new SceneGraphNode());

					SceneGraphNode addTransAnim = null;

                    // The same condition is put on every node of the group.
                    if (i < visCondMap.Count && visCondMap[i] != -1 && conditionList.Count > 0)
                    {
                        foreach (var sgn in peerNodes)
                            sgn.VisibilityCondition = conditionList[visCondMap[i]];
                    }

                    // Each node receives its own Clone of the transformation.
                    if (transMap[i] != -1)
					{
						foreach (var sgn in peerNodes)
							sgn.TransformItems.Add(transformationList[transMap[i]].Clone());
					}
					// Every animation under the SGAL key is cloned onto each node; each node then
					// orders its transforms and animations. Only the node returned for the last
					// member is kept, and when it is not null the whole group goes under it.
					if (i < animMap.Count && animMap[i] != -1 && animationList.Count > 0 && animationList.ContainsKey(animMap[i]))
					{
						foreach (var sgn in peerNodes)
							foreach (var anim in animationList[animMap[i]])
							{
								sgn.TransformItems.Add(anim.Clone());
							}
						foreach (var sgn in peerNodes)
							addTransAnim = sgn.OrderTransformationsAndAnimations();
					}

					if (addTransAnim != null)
					{
						addTransAnim.AddChild(peerNodes);
						sceneGraphList[i].AddChild(addTransAnim);
					}
					else
					{
						foreach (var node in peerNodes)
							sceneGraphList[i].AddChild(node);
					}

					// This index's first node becomes the parent for its child index.
					if(childMap[i] != -1)
						sceneGraphList[childMap[i]] = peerNodes[0];
					// The peer index shares this index's parent.
					if(peerMap[i] != -1)
						sceneGraphList[peerMap[i]] = sceneGraphList[i];
				}
			}
		    // The crash tree gets the highest LOD of the model and goes straight under the root,
		    // outside the scene-graph indices.
		    if (crashTree != null)
		    {
                crashTree.LOD = obj.GetHighestLOD();
		        obj.RootNode.AddChild(crashTree);
		    }
		}
	}
}
