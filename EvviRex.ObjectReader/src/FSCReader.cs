using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Text;
using System.Xml;

using EvviRex.Utils.TextureManager;
using EvviRex.Geometry;
using EvviRex.ObjectModel3D;
using EvviRex.Interfaces;

namespace EvviRex.ObjectReader
{
    /// <summary>
    /// This class converts FSC objects into the ObjectModel3D format.
    /// 
    /// Polygons with 3 or more vertices are allowed.
    /// Polygons with less than 3 vertices will not work as the diffuse color will not apply correctly.
    /// 
    /// Polylines are not supported.
    /// </summary>
    internal class FSCReader : ISceneryReader, TransmitEventLogMessage, TransmitProgressMessage
    {
        #region Events

        public event EventLogMessage EventLogMessage;
        public event ProgressMessage ProgressMessage;

        #region Event Triggers

        private void RaiseLogEvent(string message, EventLogLevel level)
        {
            // The event is null when nothing subscribes, and then no message is raised.
            if (EventLogMessage != null)
            {
                EventLogMessage(message, "FSCReader", DateTime.Now, level);
            }
        }


        private void RaiseProgressEvent(double progress)
        {
            if (ProgressMessage != null)
            {
                ProgressMessage(progress, "Reading FSC");
            }
        }
        #endregion
        #endregion


        #region Class Variables

        private BinaryReader fscReader = null;

        private ObjectModel mObj = null;
        private SceneGraphNode attachRoot = null;
        private List<SceneGraphNode> partList = null;

        private Dictionary<SceneGraphNode, string> nameDict = null;
        private Dictionary<SceneGraphNode, string> parentDict = null;

        private int activeLOD;
        private List<int> lodValues = null;

        private SceneGraphNode localRoot = null;
        private List<Vertex> vertexList = null;
        private Vector3d axisLocation = null;
        private Vector3d axisRotation = null;

        // Dictionary for smothing
        private Dictionary<int, List<Triangle>> smoothingList = null;

        #endregion


        #region Constructor and Destructor

        public FSCReader()
        {
            EventDistributor.Instance.RegisterComponent(this);
        }


        /// <summary>
        /// The finalizer unregisters the reader from the distributor it joined in the constructor.
        /// </summary>
        ~FSCReader()
        {
            EventDistributor.Instance.UnRegisterComponent(this);
        }

        #endregion


        /// <summary>
        /// This reader has no parent reader
        /// </summary>
        /// <returns></returns>
        public bool HasParentReader()
        {
            return false;
        }


        /// <summary>
        /// Get the Extension to identify the file
        /// </summary>
        /// <returns></returns>
        public string[] GetExtension()
        {
            return new string[] { "fsc" };
        }


        /// <summary>
        /// Get the description for the file type
        /// </summary>
        /// <returns></returns>
        public string[] GetDescription()
        {
            return new string[] { "FSDS object" };
        }


        /// <summary>
        /// Check if this reader can read the filetype
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public bool CanRead(string filename)
        {
            // The name is lowercased so ".FSC" also matches.
            if (Path.GetExtension(filename.ToLower()) == ".fsc")
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// Clean up
        /// </summary>
        public void CleanUp()
        {
            if (fscReader != null)
            {
                fscReader.Close();
            }

            fscReader = null;
            mObj = null;
            fscReader = null;
            attachRoot = null;

            partList = null;
            nameDict = null;
            parentDict = null;

            localRoot = null;
            vertexList = null;
            axisLocation = null;
            axisRotation = null;
            lodValues = null;
            smoothingList = null;
        }


        /// <summary>
        /// Check if the Version of this FSC is supported
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        private bool IsSupportedVersion(string filename)
        {
            bool supported = false;

            fscReader = new BinaryReader(new FileInfo(filename).Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.ASCII);
            // ReadString expects a length prefix, and a first byte of 5 is the prefix of the
            // 5-character "FSCAD" tag. Any other file is rejected before a string is read.
            if (fscReader.PeekChar() == 0x05)
            {
                // Check if we really have a FSC file
                if (fscReader.ReadString() == "FSCAD")
                {
                    // Revision is read to advance the stream but is not checked.
                    Int32 version = fscReader.ReadInt32();
                    Int32 revision = fscReader.ReadInt32();

                    if (version < 2)
                    {
                        RaiseLogEvent("FSC files prior to version 2 are not supported", EventLogLevel.Error);
                    }
                    else
                    {
                        supported = true;
                    }
                }
                else
                {
                    RaiseLogEvent("The FSC file is from a not supported version", EventLogLevel.Error);
                }
            }
            else
            {
                RaiseLogEvent("The FSC file is from a not supported version", EventLogLevel.Error);
            }

            // Close the file
            fscReader.Close();

            return supported;
        }


        /// <summary>
        /// Reads a FSC file
        /// </summary>
        /// <param name="filename"></param>
        public Scenery Read(string filename)
        {
            RaiseLogEvent("Starting reading of file " + filename, EventLogLevel.Information);
            RaiseProgressEvent(0);

            Scenery scenery = new Scenery();

            // If the version check fails, an empty Scenery is still returned after the finish
            // messages.
            if (IsSupportedVersion(filename) == true)
            {
                // IsSupportedVersion closed its stream, so the file is reopened and ReadFSCADDoc
                // reads the header again from the start.
                fscReader = new BinaryReader(new FileInfo(filename).Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.ASCII);

                ObjectModel model = ReadFSCADDoc();

                // Close the file
                fscReader.Close();

                // Pass the model
                if (model != null)
                {
                    model.Name = Path.GetFileNameWithoutExtension(filename);
                    model.FilePath = filename;
                    model.SetAlphaTextures();

                    scenery.AddItem(model);
                }
            }

            RaiseLogEvent("Finished reading objects", EventLogLevel.Information);
            RaiseProgressEvent(1);

            return scenery;
        }


        /// <summary>
        /// Read the entire FSC
        /// Note: order is important as it reads in the "same" order it wrote
        /// </summary>
        /// <returns></returns>
        private ObjectModel ReadFSCADDoc()
        {
            // Read the file version info (5)
            fscReader.ReadString();
            
            // Read the version info
            Int32 version = fscReader.ReadInt32();
            // Revision
            Int32 Revision = fscReader.ReadInt32();

            // Now read the file info
            String User = fscReader.ReadString();
            // Header fields other than Unit are read only to advance the stream in the written
            // order.
            String ModelName = fscReader.ReadString();
            String Theme = fscReader.ReadString();
            String Description = fscReader.ReadString();
            Double Frames = fscReader.ReadDouble();
            FscUnit Unit = (FscUnit)fscReader.ReadInt32();
            String Notes = fscReader.ReadString();

            // Read the Lists in order
            ReadMaterialList();
            ReadTextureList();

            // Unit decides whether the root gets a foot-to-metre scale.
            return ReadObjectList(Unit);
         }


        /// <summary>
        /// Read in the object list
        /// </summary>
        /// <returns></returns>
        private ObjectModel ReadObjectList(FscUnit unit)
        {
            // Init and prepare
            mObj = new ObjectModel(UpAxis.Z, -999);
            attachRoot = mObj.RootNode;
            partList = new List<SceneGraphNode>();

            nameDict = new Dictionary<SceneGraphNode, string>();
            parentDict = new Dictionary<SceneGraphNode, string>();

            lodValues = new List<int>();

            // Check unit and set scale if needed
            if (unit == FscUnit.FOOT)
            {
                Transformation scaleTrans = new Transformation();
                // The scale sits on the root node, so it applies to every part attached under it.
                // At 0.3048 m per foot, 10 ft becomes 3.048 m.
                scaleTrans.SetScale(0.3048, 0.3048, 0.3048);
                attachRoot.TransformItems.Add(scaleTrans);
            }

            // Parts are linked only after all objects are read, so a parent may appear after its
            // child in the file.
            Int32 count = fscReader.ReadInt32();

            for (Int32 o = 0; o < count; o++)
            {
                ReadObject();
            }

            // Read in the hierarchy after reading all objects
            BuildHierarchy();
            
            // Update the LOD levels
            UpdateLODs();

            // The done thing
            mObj.CleanUp();

            return mObj;
        }


        private void UpdateLODs()
        {
            // 2.45 times the bounding radius is the base size that the LOD ratios scale.
            double defaultSize = 2.45 * mObj.GetBoundingBox(false).Radius;

            foreach (int lodSize in lodValues)
            {
                if (lodSize > 10000)
                {
                    // Example: a bounding radius of 10 gives defaultSize 24.5, and a LOD value of
                    // 2,000,000 then moves to distance 49. Values of 10000 or less keep their
                    // index.
                    int lodDist = (int)(defaultSize * lodSize / 1000000.0);
                    mObj.MoveLOD(lodSize, lodDist);
                }
            }
        }


        private void BuildHierarchy()
        {
            foreach (SceneGraphNode parent in partList)
            {
                // Parent names are matched to part names by string, and the first match wins.
                string parent_Name = parentDict[parent];
                bool added = false;

                // This is safe as names are unique and searching an empty string is safe
                if (parent_Name != String.Empty)
                {
                    foreach (KeyValuePair<SceneGraphNode, String> parent2_Name in nameDict)
                    {
                        if (parent2_Name.Value == parent_Name)
                        {
                            parent2_Name.Key.AddChild(parent);
                            added = true;

                            break;
                        }
                    }

                    // A parent name that no part carries falls back to the root, the same as an
                    // empty one.
                    if (!added)
                    {
                        // This node has a parent but no one realized that!
                        // This happened in one model found
                        attachRoot.AddChild(parent);
                    }
                }
                else
                {
                    attachRoot.AddChild(parent);
                }
            }
        }


        private void ReadObject()
        {
            // Read basic data
            Int16 RecordSize = fscReader.ReadInt16();
            String Filename = fscReader.ReadString();
            String StatusTag = fscReader.ReadString();
            String Tail = fscReader.ReadString();
            String User = fscReader.ReadString();
            Int32 Color = fscReader.ReadInt32();
            String LOD = fscReader.ReadString();
            String Description = fscReader.ReadString();
            Double Frames = fscReader.ReadDouble();
            Int16 BaseRadiusSize = fscReader.ReadInt16();
            Int32 FaceCount = fscReader.ReadInt32();
            Int32 VertexCount = fscReader.ReadInt32();
            Int32 AnimCount = fscReader.ReadInt32();
            String PersistentData = fscReader.ReadString();
            Int32 PartCount = fscReader.ReadInt32();
            Int32 ResPolyMetric = fscReader.ReadInt32();
            Int32 ResPolyStandard = fscReader.ReadInt32();

            // Identify a LOD from the name
            if (PersistentData.Contains("LOD_"))
            {
                // The text after the last "LOD_" is used, e.g. "wing_LOD_50" gives 50.
                // Convert.ToInt32 throws FormatException if that text is not an integer.
                string[] elements = PersistentData.Split(new string[] { "LOD_" }, StringSplitOptions.RemoveEmptyEntries);
                activeLOD = Convert.ToInt32(elements[elements.Length - 1]);
            }
            // LOD 100 = 100%
            else if (ResPolyMetric != 0 && ResPolyStandard != 0)
            {
                // Example: ResPolyStandard 3 and ResPolyMetric 2 give 1,500,000, with integer
                // division truncating; the product is computed in 64-bit math. Only LODs from this
                // branch are collected for UpdateLODs.
                activeLOD = (int)((1000000L * ResPolyStandard) / ResPolyMetric);

                // Store the active LOD for Region generation later on
                // Every LOD that can have an index different from the default size is relevant, to speed up the Region creation
                if (!lodValues.Contains(activeLOD))
                {
                    lodValues.Add(activeLOD);
                }
            }
            else
            {
                // activeLOD stays in a field and applies to every polygon that ReadPolygon reads
                // for this object's parts.
                activeLOD = 100;
            }

            // This second count, not PartCount from the header above, drives the part loop.
            Int32 partcount = fscReader.ReadInt32();
            for (Int32 p = 0; p < partcount; p++)
            {
                ReadPart();
            }
        }


        private void SmoothPolygons()
        {
            // Dict for smoothling to work
            Dictionary<Vector3d, List<Triangle>> vertexTriDict = new Dictionary<Vector3d, List<Triangle>>();

            // Go through all polys:
            // 1. Cleanup and combine vertices into dictionary
            foreach(KeyValuePair<int, List<Triangle>> smoothingDict in smoothingList)
            {
                vertexTriDict.Clear();

                foreach(Triangle tri in smoothingDict.Value)
                {
                    foreach(Vertex vertex in tri.Vertices)
                    {
                        // Insert tri and vertex to struct
                        if (vertexTriDict.ContainsKey(vertex.Coor) == false)
                        {
                            vertexTriDict.Add(vertex.Coor, new List<Triangle>());
                        }

                        vertexTriDict[vertex.Coor].Add(tri);
                    }
                }

                // 2. Calculate Normal
                Dictionary<Vector3d, Vector3d> normalDict = new Dictionary<Vector3d, Vector3d>();
                
                foreach (KeyValuePair<Vector3d, List<Triangle>> triDict in vertexTriDict)
                {
                    List<Vector3d> normals = new List<Vector3d>();
                    Vector3d normSum = new Vector3d();
                    normSum.Type = Vector3d.VectorType.Direction;
                    int normCounter = 0;

                    foreach (Triangle tri in triDict.Value)
                    {
                        Vector3d normal = tri.GetNormal();

                        // Identical face normals count once, so a polygon split into several
                        // coplanar triangles does not outweigh its neighbours at a shared vertex.
                        if (normals.Contains(normal) == false)
                        {
                            // Sum all normals up
                            normSum += normal;
                            normCounter++;

                            // Add to added normal list
                            normals.Add(normal);
                        }
                    }

                    // Divide by N
                    normSum = normSum.Normalize();
                    // The sum is normalized rather than divided by normCounter, which gives the
                    // same direction. The result is then flipped.
                    normSum.Flip();

                    // Store the result
                    normalDict.Add(triDict.Key, normSum);
                }

                // 3. Set normals
                foreach (Triangle tri in smoothingDict.Value)
                {
                    foreach (Vertex vertex in tri.Vertices)
                    {
                        // Vertices are matched by coordinate, so all vertices at one position in
                        // the group get the same normal, each as its own clone.
                        vertex.Normal = normalDict[vertex.Coor].Clone();
                    }
                }
            }
        }

        /// <summary>
        /// Animation names are global; Some special names should be mapped to correct TOSS names
        /// </summary>
        /// <param name="namePart"></param>
        /// <returns></returns>
        private string MapAnimation(string namePart)
        {
            // The comparison ignores case, so "Tick18" maps as well.
            if (namePart.ToLower() == "tick18")
            {
                return "ambient";
            }

            return namePart;
        }

        /// <summary>
        /// Read in a part
        /// </summary>
        private void ReadPart()
        {
            // Smoothing groups are collected per part, so triangles in different parts are never
            // smoothed together.
            smoothingList = new Dictionary<int, List<Triangle>>();

            uint longInt = fscReader.ReadUInt32();

            axisLocation = new Vector3d(fscReader.ReadDouble(), fscReader.ReadDouble(), fscReader.ReadDouble());
            axisRotation = new Vector3d(fscReader.ReadDouble(), fscReader.ReadDouble(), fscReader.ReadDouble());

            int axisLabelH = fscReader.ReadInt32();
            byte[] axisLocationInherit = fscReader.ReadBytes(24);
            byte[] axisRotationInherit = fscReader.ReadBytes(24);

            int axisLocationDisplay = fscReader.ReadInt32();
            int axisLocationColor = fscReader.ReadInt32();
            int axisRotationDisplay = fscReader.ReadInt32();
            int axisRotationColor = fscReader.ReadInt32();

            int quiteRandom = fscReader.ReadInt32();

            double cool = fscReader.ReadDouble();

            String partName = fscReader.ReadString();
            String parentName = fscReader.ReadString();

            uint IDx = fscReader.ReadUInt32();  // Note: unsigned!

            int anotherCount = fscReader.ReadInt32();

            int anElephant = fscReader.ReadInt32();

            int heresJohnny = fscReader.ReadInt32();

            int moreRandom = fscReader.ReadInt32();

            int lightShort = fscReader.ReadInt32();  // Note: also flags?

            int partUnknown1 = fscReader.ReadInt32();  // Unknown

            int smoothFlag = fscReader.ReadInt32();

            int partUnknown2 = fscReader.ReadInt32();  // Unknown

            // Only two bytes are read here, unlike the four-byte fields around it. Reading the
            // wrong width shifts every following field.
            int partFlags = fscReader.ReadUInt16();  // Note back to unsigned! Important for NoZBias and others

            int egyptians = fscReader.ReadInt32();  // Unknown

            int turk = fscReader.ReadInt32();  // Unknown

            String resourcePath = fscReader.ReadString();

            int tok = fscReader.ReadInt32();  // Unknown

            int last = fscReader.ReadInt32();  // Unknown - Here begins the real part, first vertices, polygons, textures...

            // Each part gets a new node, registered in partList, nameDict and parentDict so
            // BuildHierarchy can link it later.
            localRoot = new SceneGraphNode();

            Transformation partTrans = new Transformation();
            partList.Add(localRoot);
            nameDict.Add(localRoot, partName);            
            parentDict.Add(localRoot, parentName);

            // Read in the data
            vertexList = new List<Vertex>();

            // Vertices are per part, and ReadPolygon indexes into this list.
            int vertexCount = fscReader.ReadInt32();
            for (int v = 0; v < vertexCount; v++)
            {
                vertexList.Add(ReadVertex());
            }

            int polygonCount = fscReader.ReadInt32();
            for (int p = 0; p < polygonCount; p++)
            {
                ReadPolygon(smoothFlag);
            }

            // Read all 7 unused texture types
            for (int t = 0; t < 7; t++)
            {
                ReadTexture();
            }

            // Airport light section
            int lightCount = fscReader.ReadInt32();

            ReadPreset();

            // Read in keys for translation and rotation seperatly
            Animation partAnimTrans = new Animation();
            partAnimTrans.Name = MapAnimation(partName);
            
            Animation partAnimRot = new Animation();
            partAnimRot.Name = MapAnimation(partName);

            // A key may yield a translation, a rotation, both or neither. Missing ones are
            // skipped.
            int keyCount = fscReader.ReadInt32();
            for (int v = 0; v < keyCount; v++)
            {
                AnimationKey akt, akr;

                ReadKey(out akt, out akr);

                if (akt != null)
                {
                    partAnimTrans.AddKey(akt, true);
                }

                if (akr != null)
                {
                    partAnimRot.AddKey(akr, true);
                }
            }

            // Set the transformations
            partTrans.SetTranslation(axisLocation);
            // Rotation keys already have axisRotation added in ReadKey, so the static rotation is
            // set only when the part has no rotation keys.
            if (partAnimRot.Keys.Count == 0)
            {
                partTrans.SetRotation(axisRotation.x, -axisRotation.y, axisRotation.z, AxisRotationOrder.YXZ);
            }
            localRoot.TransformItems.Add(partTrans);

            // Set up the part
            if (partAnimTrans.Keys.Count > 0)
            {
                partAnimTrans.EnsureZeroTimeKey();
                localRoot.TransformItems.Add(partAnimTrans);
            }

            if (partAnimRot.Keys.Count > 0)
            {
                partAnimRot.EnsureZeroTimeKey();
                localRoot.TransformItems.Add(partAnimRot);
            }

            // Read extra strings
            ReadExtra();

            // Smooth polygons after read in vertices and triangles
            SmoothPolygons();
        }

        /// <summary>
        /// Read in extra strings
        /// </summary>
        private void ReadExtra()
        {
            int extraCount = fscReader.ReadInt32();
            for (int e = 0; e < extraCount; e++)
            {
                // These strings use a one-byte length, where 255 means the real length follows as
                // a UInt16. For example, 300 characters are stored as 255 and then 300, while
                // lengths 0 to 254 are stored directly.
                int strLength = (int)fscReader.ReadByte();

                // Check for longer string
                if (strLength == 255)
                {
                    strLength = (int)fscReader.ReadUInt16();
                }

                // Read in the chars and drop them
                char[] data = fscReader.ReadChars(strLength);
            }
        }

        /// <summary>
        /// Read animation keys
        /// </summary>
        private void ReadKey(out AnimationKey animTrans, out AnimationKey animRot)
        {
            int strLength = (int)fscReader.ReadByte();

            // Check for longer string
            if (strLength == 255)
            {
                strLength = (int)fscReader.ReadUInt16();
            }

            char[] data = fscReader.ReadChars(strLength);

            // Parse out string
            XmlTextReader keyReader = new XmlTextReader(new StringReader(new string(data)));
            // A null resolver stops the XML reader from resolving external resources named in the
            // key text.
            keyReader.XmlResolver = null;

            animRot = null;
            animTrans = null;

            Double key = 0;
            while (keyReader.Read())
            {
                if (keyReader.Name == "AnimKey")
                {
                    key = Convert.ToDouble((keyReader.GetAttribute("Frame")), CultureInfo.InvariantCulture);
                }
                else if (keyReader.Name == "Coord")
                {
                    double xloc = Convert.ToDouble((keyReader.GetAttribute("X")), CultureInfo.InvariantCulture);
                    double yloc = Convert.ToDouble((keyReader.GetAttribute("Y")), CultureInfo.InvariantCulture);
                    double zloc = Convert.ToDouble((keyReader.GetAttribute("Z")), CultureInfo.InvariantCulture);
                    // Get delta to actual translation
                    Vector3d loc = new Vector3d(xloc, yloc, zloc) - axisLocation;
                    
                    animTrans = new AnimationKey(key, loc.x, loc.y, loc.z);
                }
                else if (keyReader.Name == "Rot")
                {
                    double xrot = Convert.ToDouble((keyReader.GetAttribute("X")), CultureInfo.InvariantCulture);
                    double yrot = Convert.ToDouble((keyReader.GetAttribute("Y")), CultureInfo.InvariantCulture);
                    double zrot = Convert.ToDouble((keyReader.GetAttribute("Z")), CultureInfo.InvariantCulture);
                    // Get delta to actual rotation
                    Vector3d rot = new Vector3d(xrot, yrot, zrot) + axisRotation;
                    rot.x = -rot.x;

                    animRot = new AnimationKey(key, rot);
                }
            }
        }


        /// <summary>
        /// Read in airport light presets
        /// </summary>
        private void ReadPreset()
        {
            int presetCount = fscReader.ReadInt32();
            Console.WriteLine(presetCount);
            for (int p = 0; p < presetCount; p++)
            {
                int strLength = (int)fscReader.ReadByte();

                // Check for longer string
                if (strLength == 255)
                {
                    strLength = (int)fscReader.ReadUInt16();
                }

                char[] data = fscReader.ReadChars(strLength);
            }
        }


        /// <summary>
        /// Read in a polygon
        /// </summary>
        /// <param name="smoothing"></param>
        private void ReadPolygon(int smoothing)
        {
            // Update progress bar
            RaiseProgressEvent((double)fscReader.BaseStream.Position / fscReader.BaseStream.Length);

            Polygon poly = new Polygon();

            // Read stuff we don't need yet
            ReadVertex();
            Material mat = ReadMaterial();
            int materialFlag = fscReader.ReadInt32();      // ???
            double layerDepth = fscReader.ReadDouble();
            int polyFlag = fscReader.ReadInt32();           // NoShade, NoTexturing
            int groupFlag = fscReader.ReadInt32();          // NoZBias = 16384. grp nr << 16. NonPlanar = 32768
            int smoothGroup = fscReader.ReadInt32();
            int polyUnknown = fscReader.ReadInt32();        // ???
            int polyVertexCount = fscReader.ReadInt32();

            // Read order of vertex indices
            List<Vertex> UVVertices = new List<Vertex>();

            for (int pvc = 0; pvc < polyVertexCount; pvc++)
            {
                // Indices refer to the current part's vertexList, and an out-of-range index
                // throws. Each polygon gets its own clone, so its UVs and normal do not touch the
                // shared list.
                UVVertices.Add(vertexList[fscReader.ReadInt32()].Clone());
            }

            int polyTextureCount = fscReader.ReadInt32();       // ???

            Vector3d polyNormal = ReadVector();                 // ???
            polyNormal.Type = Vector3d.VectorType.Direction;    // Fix then

            String polyTexture = ReadTexture();

            int polyTexCount = fscReader.ReadInt32();           // ???

            int texCounter = fscReader.ReadInt32();             // Here we rely on counter to be correct
            for (int i = 0; i < texCounter; i++)
            {
                // Extra UV pairs beyond the vertex count are still read to keep the stream
                // aligned. With fewer pairs, the remaining vertices keep their cloned coordinates.
                if (i < polyVertexCount)
                {
                    // Texture coordinates are fixed point with 16384 as 1.0, e.g. 8192 gives 0.5.
                    UVVertices[i].TexCoor.x = (double)fscReader.ReadInt32() / 16384.0;
                    UVVertices[i].TexCoor.y = (double)fscReader.ReadInt32() / 16384.0;
                }
                else
                {
                    // Discard
                    fscReader.ReadInt32();
                    fscReader.ReadInt32();
                }
            }

            // This is the last field of the polygon record. Everything up to here is read even for
            // a polygon without vertices, so the stream stays aligned.
            int polyTexMatrixIndicator = fscReader.ReadInt32(); // ???

            // Avoid reading polygons without vertices
            if (polyVertexCount > 0)
            {
                // Set up the polygon with vertices, texture coordinates and normal
                foreach (Vertex vertex in UVVertices)
                {
                    poly.AddVertex(vertex);
                }

                poly.SetNormal(polyNormal, false);

                // Check for texture and set it (if found)
                if (polyTexture != null)
                {
                    // ReadMaterial builds a new Material for each polygon, so this texture is not
                    // set on any other polygon's material object.
                    mat.DiffuseTexture = polyTexture;
                }

                // Triangles are grouped by part node, material and the object's active LOD, and
                // the result is cast to MeshPart.
                ModelPart part = mObj.GetPart(localRoot, mat, activeLOD, false);

                // Triangulate polygon
                List<Triangle> polyTri = new List<Triangle>();
                bool success = false;
                // Triangles produced before a failure are still added, and the warning below is
                // the only sign of it.
                foreach (Triangle tri in Triangulator.TriangulatePolygon(poly, out success, 1e-12))
                {
                    // Triangles are recorded under the polygon's smoothGroup only when the part's
                    // smoothing flag equals 1. Otherwise they keep the normal set by SetNormal.
                    polyTri.Add(tri);

                    // Catch for smoothing
                    // 1 works for Falcon 4 so far
                    if (smoothing == 1)
                    {
                        // Check if entry exists and create if not
                        if (smoothingList.ContainsKey(smoothGroup) == false)
                        {
                            smoothingList.Add(smoothGroup, new List<Triangle>());
                        }

                        // Add Tri
                        smoothingList[smoothGroup].Add(tri);
                    }
                }

                // Set the triangles
                ((MeshPart)part).AddTriangles(polyTri);

                // Check for success
                if (success == false)
                {
                    RaiseLogEvent("The triangulation failed, some polygons might be missing!", EventLogLevel.Warning);
                }
            }
        }

        /// <summary>
        /// Read in a vector
        /// </summary>
        /// <returns></returns>
        private Vector3d ReadVector()
        {
            // A double and 24 bytes come before the coordinates and are skipped.
            double r = fscReader.ReadDouble(); // ???
            byte[] r1 = fscReader.ReadBytes(24);
            double x = fscReader.ReadDouble();
            double y = fscReader.ReadDouble();
            double z = fscReader.ReadDouble();
            return new Vector3d(x, y, z);
        }

        /// <summary>
        /// Read in a vertex
        /// </summary>
        /// <returns></returns>
        private Vertex ReadVertex()
        {
            // A vertex record is an int, three doubles and an int, 32 bytes in all. Only the
            // coordinates are kept.
            int h = fscReader.ReadInt32(); // ???
            double x = fscReader.ReadDouble();
            double y = fscReader.ReadDouble();
            double z = fscReader.ReadDouble();

            Vertex vertex = new Vertex(x, y, z);

            int m = fscReader.ReadInt32(); // ???

            return vertex;
        }


        /// <summary>
        /// Read in a list of Materials
        /// </summary>
        private void ReadMaterialList()
        {
            int count = fscReader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                // File-level materials are read and discarded; polygons carry their own material
                // records.
                ReadMaterial();
            }
        }


        /// <summary>
        /// Read a Material
        /// </summary>
        /// <returns></returns>
        private Material ReadMaterial()
        {
            int nobase = fscReader.ReadInt32(); // ???
            int def = fscReader.ReadInt32(); // ???
            String name = fscReader.ReadString();

            // The Int32 bits are reinterpreted as uint, so negative values keep their bit pattern.
            Color ambCol = new Color((uint)fscReader.ReadInt32());
            Color difCol = new Color((uint)fscReader.ReadInt32());
            Color speCol = new Color((uint)fscReader.ReadInt32());
            Color emisCol = new Color((uint)fscReader.ReadInt32());

            double spePow = fscReader.ReadDouble();

            return new Material(ambCol, difCol, speCol, emisCol) { SpecularPower = spePow };
        }


        /// <summary>
        /// Read a List of Textures
        /// </summary>
        private void ReadTextureList()
        {
            int count = fscReader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                ReadTexture();
            }
        }


        /// <summary>
        /// Read in a Texture
        /// </summary>
        /// <returns></returns>
        private String ReadTexture()
        {
            int flagnotused = fscReader.ReadInt32();       // ???
            
            int def = fscReader.ReadInt32();                // ???
            int var = fscReader.ReadInt32();                // ???
            int flagnotused2 = fscReader.ReadInt32();       // ???
            
            String trueName = fscReader.ReadString();
            int name = fscReader.ReadInt32();               // ???
            
            int horVerScale = fscReader.ReadInt32();        // ???
            String owner = fscReader.ReadString();
            
            int horJust = fscReader.ReadInt32();            // ???
            int verJust = fscReader.ReadInt32();            // ???
            int horPlace = fscReader.ReadInt32();           // ???
            int verPlace = fscReader.ReadInt32();           // ???
            
            int androgen = fscReader.ReadInt32();           // ???
            int rotAngle = fscReader.ReadInt32();           // ???
            
            float trueHorScale = fscReader.ReadSingle();
            
            uint flagenotused3 = fscReader.ReadUInt32();    // ???
            int pixWidth = fscReader.ReadInt32();           // ???
            int pixHeight = fscReader.ReadInt32();          // ???

            // An empty name yields null, so the caller leaves DiffuseTexture unset.
            if (trueName.Length > 0)
            {
                return trueName;
            }
            else
            {
                return null;
            }
        }


        /// <summary>
        /// Units used in the FSC file
        /// </summary>
        private enum FscUnit : int
        {
            METER = 0,
            FOOT = 1,
        }
    }
}
