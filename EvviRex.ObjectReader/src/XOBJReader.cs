using EvviRex.Geometry;
using EvviRex.Interfaces;
using EvviRex.ObjectModel3D;
using System;
using System.Globalization;
using System.IO;
using System.Collections.Generic;
using EvviRex.Utils;

namespace EvviRex.ObjectReader
{
    /// <summary>
    /// Reader for scenery objects in xplane obj format as described here:
    /// http://developer.x-plane.com/wp-content/uploads/2016/05/Uber_OBJ_Specification_2.txt
    /// 
    /// The reader also accepts the .obj file created by XObj8.
    /// </summary>
    public class XOBJReader : ISceneryReader, TransmitEventLogMessage, TransmitProgressMessage
    {
        #region fields
        /// <summary>
        /// Store table with vertices used for efficient copy of one vertex for several indices
        /// </summary>
        private float[] positionList;
        private float[] normalList;
        private float[] texCoordList;

        /// <summary>
        /// Store table with indices for storing triangles or quads in mesh
        /// </summary>
        private int[] indexList;


        /// <summary>
        /// File reader
        /// </summary>
        private StreamReader objFile = null;

        /// <summary>
        /// Global specular value parsed from GLOBAL_specular directive
        /// </summary>
        private double globalSpecular = 255.0;

        /// <summary>
        /// LODs found in the object
        /// </summary>
        private Dictionary<int, double[]> lodDict;

        /// <summary>
        /// Stack of nodes new geometry, lights and animations are attached to
        /// </summary>
        private Stack<SceneGraphNode> attachNodeStack;

        /// <summary>
        /// Object currently being read
        /// </summary>
        private ObjectModel currentObject;

        /// <summary>
        /// Part receiving the following geometry
        /// </summary>
        private ModelPart activePart;

        /// <summary>
        /// Key frame animation currently being read
        /// </summary>
        private Animation currentAnimation;

        /// <summary>
        /// Rotation axis of the key frame rotation currently being read
        /// </summary>
        private Vector3d currentRotateAxis;

        /// <summary>
        /// LOD of the following geometry
        /// </summary>
        private int currentLOD;

        /// <summary>
        /// Flag whether the red channel of the normal map is used as metalness
        /// </summary>
        private bool globalNormalMetalness;

        /// <summary>
        /// Counter used for naming lights and effects
        /// </summary>
        private int lightCount;

        /// <summary>
        /// Index of the next vertex in the vertex table
        /// </summary>
        private int vertexTableIndex;

        /// <summary>
        /// Number of animation nodes added since each ANIM_begin
        /// </summary>
        private Stack<int> animationCountSinceBegin;

        /// <summary>
        /// Flag whether the previous animation was a static "none" transformation
        /// </summary>
        private bool prevWasNone;

        /// <summary>
        /// Mapping of X-Plane datarefs to animation names
        /// </summary>
        private readonly Dictionary<string, string> animationMapping;
        #endregion fields

        #region construction

        /// <summary>
        /// Standard Constructor
        /// </summary>
        public XOBJReader()
        {
            EventDistributor.Instance.RegisterComponent(this);

            // read the animation mapping once on startup
            string path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "animation_mapping.ini");
            // The mapping is loaded once per reader and is readonly, so every file this reader
            // reads uses the same dataref table.
            this.animationMapping = Utils.IniReader.ReadSectionDictionary(path, "XPLANE_FSX");
        }

        /// <summary>
        /// Destructor, un-register reader from event distributor
        /// </summary>
        ~XOBJReader()
        {
            // The finalizer unregisters the reader from the event distributor that the constructor
            // registered it with.
            EventDistributor.Instance.UnRegisterComponent(this);
        }

        /// <summary>
        /// This reader does not use sub readers
        /// </summary>
        /// <returns></returns>
        public bool HasParentReader()
        {
            return false;
        }

        /// <summary>
        /// Convert command line argument into double
        /// </summary>
        /// <param name="arg">Double as string</param>
        /// <returns>Double value</returns>
        private double ToDouble(string arg)
        {
            // The literal tokens nan, inf and -inf are matched exactly before parsing, so they map
            // to the special values the same way in every culture.
            if (arg == "nan") return Double.NaN;
            if (arg == "inf") return Double.PositiveInfinity;
            if (arg == "-inf") return Double.NegativeInfinity;
            double res = 0;
            // NumberStyles.Any with the invariant culture always takes '.' as the decimal point,
            // whatever the machine's locale.
            if (Double.TryParse(arg, NumberStyles.Any, NumberFormatInfo.InvariantInfo, out res))
            {
                return res;
            }
            RaiseLogEvent(String.Format("Failed to parse number {0}", arg), EventLogLevel.warning);
            // An unparsable number is logged and read as 0, so a broken line still produces
            // geometry instead of stopping the read.
            return 0;
        }

        /// <summary>
        /// Convert command line argument into float
        /// </summary>
        /// <param name="arg">Double as string</param>
        /// <returns>Float value</returns>
        private float ToSingle(string arg)
        {
            if (arg == "nan") return Single.NaN;
            if (arg == "inf") return Single.PositiveInfinity;
            if (arg == "-inf") return Single.NegativeInfinity;
            float res = 0;
            if (Single.TryParse(arg, NumberStyles.Any, NumberFormatInfo.InvariantInfo, out res))
            {
                return res;
            }
            RaiseLogEvent(String.Format("Failed to parse number {0}", arg), EventLogLevel.warning);
            return 0;
        }



        /// <summary>
        /// Read next line from stream, split it and remove comment. If we reach End-Of-Stream, return
        /// empty list
        /// </summary>
        /// <param name="stream">StreamReader to read from</param>
        /// <returns>List of strings containing the splitted parts of line</returns>
        public static List<string> ReadNextLine(StreamReader stream)
        {
            string line = stream.ReadLine();
            List<string> result = new List<string>();

            if (line != null)
            {
                // Spaces and tabs both separate tokens, and empty tokens from repeated separators
                // are skipped, so the result holds only real tokens.
                string[] parts = line.Split(new char[] { ' ', '\t'});
                foreach (string p in parts)
                {
                    if (p.Length > 0)
                    {
                        // A token that begins with '#' ends the line, so comments start at any
                        // token, but a '#' inside a token is kept.
                        if (p.StartsWith("#"))
                        {
                            break;
                        }
                        result.Add(p);
                    }
                }
            }
            return result;
        }

        private void SetupRootNode()
        {
            // turn object from Y-axis up to Z-axis up
            SceneGraphNode newParentNode = new SceneGraphNode();
            Transformation upAxisRotation = new Transformation();
            // This matrix maps Y-up to Z-up: y goes to z and z goes to -y, so (0,1,0) becomes
            // (0,0,1).
            upAxisRotation.SetRotationByMatrix(1, 0, 0, 0, 0, -1, 0, 1, 0);
            newParentNode.TransformItems.Add(upAxisRotation);
            this.currentObject.RootNode = newParentNode;
            // The root stays at the bottom of the attach stack; ProcessAnimationEnd refuses to pop
            // it.
            this.attachNodeStack.Push(newParentNode);
        }

        private void ResetDefaultMaterial()
        {
            ObjectModel3D.Color defaultAmbient = new EvviRex.ObjectModel3D.Color(1.0, 1.0, 1.0);
            ObjectModel3D.Color defaultDiffuse = new EvviRex.ObjectModel3D.Color(1.0, 1.0, 1.0);
            ObjectModel3D.Color defaultSpecular = new EvviRex.ObjectModel3D.Color(0.0, 0.0, 0.0);
            ObjectModel3D.Color defaultEmission = new EvviRex.ObjectModel3D.Color(0.0, 0.0, 0.0);
            // Material values come from the last GLOBAL_specular and NORMAL_METALNESS, so
            // ATTR_reset keeps those global settings.
            this.activePart = this.currentObject.GetPart(this.attachNodeStack.Peek(), defaultAmbient, defaultDiffuse, defaultSpecular, defaultEmission);
            this.activePart.Material.SpecularPower = globalSpecular;
            this.activePart.Material.NormalMetalness = globalNormalMetalness;
        }


        /// <summary>
        /// Create ObjectModel instance and initialize all objects
        /// </summary>
        private void InitializeObjects()
        {
            // -999 is passed to the ObjectModel constructor together with the configured up axis.
            this.currentObject = new ObjectModel(ObjectReaderSettings.Default.UpAxis, -999);
            
            positionList = new float[0];
            normalList = new float[0];
            texCoordList = new float[0];
            indexList = new int[0];
            lodDict = new Dictionary<int, double[]>();
            this.attachNodeStack = new Stack<SceneGraphNode>();
            this.animationCountSinceBegin = new Stack<int>();
        }

        /// <summary>
        /// Set name and path of currentObject from filename
        /// </summary>
        /// <param name="filename">Full path to obj file</param>
        private void SetObjectPathAndName(string filename)
        {
            this.currentObject.Name = System.IO.Path.GetFileNameWithoutExtension(filename);
            this.currentObject.FilePath = filename;
        }

        /// <summary>
        /// Return currentObject as Scenery
        /// </summary>
        /// <returns></returns>
        private Scenery ReturnCurrentObject() 
        {
            Scenery result = new Scenery();
            result.AddItem(this.currentObject);
            return result;
        }
        #endregion construction

        #region event handling
        /// <summary>
        /// Event reporting log messages of the reading process
        /// </summary>
        public event EventLogMessage EventLogMessage;
        public event ProgressMessage ProgressMessage;

        /// <summary>
        /// Handle event from event logger
        /// </summary>
        /// <param name="message">Information to log</param>
        /// <param name="level">Log level</param>
        private void RaiseLogEvent(string message, EventLogLevel level)
        {
            if (EventLogMessage != null)
            {
                EventLogMessage(message, "XOBJReader", System.DateTime.Now, level);
            }
        }

        /// <summary>
        /// Event for informing the progress loading the file
        /// </summary>
        /// <param name="progress"></param>
        private void RaiseProgressEvent(double progress)
        {
            if (ProgressMessage != null)
            {
                ProgressMessage(progress, "Reading XOBJ");
            }
        }
        #endregion

        #region read OBJ file
        
        /// <summary>
        /// Store current vertex values as seperate vertex in position, normal and texCoord lists
        /// </summary>
        /// <param name="s">Splitted parts of line describing the vertex</param>
        private void ProcessVertex(List<string> s)
        {
            if (s.Count < 9)
            {
                RaiseLogEvent("Incomplete VT command, skipping vertex", EventLogLevel.warning);
                return;
            }
            // Writing stops once all declared slots are filled; a VT before any POINT_COUNTS
            // always lands here because the tables start empty.
            if (vertexTableIndex < 0 || vertexTableIndex >= positionList.Length / 3)
            {
                RaiseLogEvent("VT command exceeds the number of vertices declared in POINT_COUNTS, skipping vertex", EventLogLevel.warning);
                return;
            }

            positionList[vertexTableIndex * 3] = ToSingle(s[1]);
            positionList[vertexTableIndex * 3 + 1] = ToSingle(s[2]);
            positionList[vertexTableIndex * 3 + 2] = ToSingle(s[3]);

            normalList[vertexTableIndex * 3] = ToSingle(s[4]);
            normalList[vertexTableIndex * 3 + 1] = ToSingle(s[5]);
            normalList[vertexTableIndex * 3 + 2] = ToSingle(s[6]);

            texCoordList[vertexTableIndex * 2] = ToSingle(s[7]);
            texCoordList[vertexTableIndex * 2 + 1] = ToSingle(s[8]);

            ++vertexTableIndex;
        }

        /// <summary>
        /// Store vertex table information, read number of vertices
        /// </summary>
        /// <param name="s">Splitted parts of line describing the vertex table</param>
        private void ProcessVertexTable(List<string> s)
        {
            int vertices = Convert.ToInt32(s[1]);
            // A further POINT_COUNTS appends to the existing tables, so VT lines after it fill the
            // new slots that start at the current end.
            vertexTableIndex = positionList.Length / 3;

            // every declared vertex needs its own VT line, so the count can not exceed the file size
            if (vertices < 0 || vertices > objFile.BaseStream.Length ||
                (long)positionList.Length + 3L * vertices > int.MaxValue)
            {
                RaiseLogEvent("Invalid vertex count " + s[1] + " in POINT_COUNTS command, skipping vertex table", EventLogLevel.warning);
                return;
            }

            // create new space for new vertices
            Array.Resize(ref positionList, positionList.Length + 3 * vertices);
            Array.Resize(ref normalList, normalList.Length + 3 * vertices);
            Array.Resize(ref texCoordList, texCoordList.Length + 2 * vertices);
        }

        /// <summary>
        /// Process an index information
        /// </summary>
        /// <param name="s">Splitted parts of line describing the vertex index</param>
        private void ProcessIndex(List<string> s)
        {
            // extend indexList by one value
            int index = indexList.Length;
            Array.Resize(ref indexList, index + 1);

            int par0 = Convert.ToInt32(s[1]);
            indexList[index] = par0;
        }


        /// <summary>
        /// Process and save indices 0-10
        /// </summary>
        /// <param name="s">Splitted parts of line describing the vertex indices</param>
        private void ProcessTenIndices(List<string> s)
        {
            // extend indexList by ten values
            int index = indexList.Length;
            Array.Resize(ref indexList, index + 10);

            for (int i = 0; i < 10; ++i)
            {
                int par = Convert.ToInt32(s[i + 1]);
                indexList[index + i] = par;
            }
        }

        /// <summary>
        /// Read triangles
        /// </summary>
        /// <param name="s">Splitted parts of line describing the triangles</param>
        private void ProcessTriangles(List<string> s)
        {
            int offset = Convert.ToInt32(s[1]);
            int count = Utils.Converter.ToInt(s[2], -1);
            // ToInt returns -1 for text that is not an integer, so an explicit -1 in the file is
            // rejected here as well.
            if (count == -1)
            {
                RaiseLogEvent("Invalid count " + s[2] + " in TRIS command, skipping triangles", EventLogLevel.warning);

                return;
            }
            if (count % 3 != 0)
            {
                RaiseLogEvent("Count " + s[2] + " in TRIS command must be multiple of 3, skipping triangles", EventLogLevel.warning);
                return;
            }
            // The sum is computed as long so that a large offset plus count cannot wrap around and
            // pass the bound.
            if (count < 0 || offset < 0 || (long)offset + count > indexList.Length)
            {
                RaiseLogEvent("Offset " + s[1] + " and count " + s[2] + " in TRIS command exceed the index table, skipping triangles", EventLogLevel.warning);
                return;
            }

            // Indices are copied into a UInt32 buffer so that a negative int read from IDX
            // reinterprets as a huge unsigned value and fails the vertex-table bound check below
            // instead of passing it.
            UInt32[] tmp = new UInt32[count];
            // BlockCopy works in bytes, so offset and count are scaled by sizeof(int); the range
            // check above guarantees the copy stays inside indexList.
            Buffer.BlockCopy(indexList, offset * sizeof(int), tmp, 0, count * sizeof(int));
            int vertexCount = this.positionList.Length / 3;
            for (int i = 0; i < count; ++i)
            {
                // One bad index rejects the whole TRIS block, so no partial triangle list ever
                // reaches the mesh part.
                if (tmp[i] >= (UInt32)vertexCount)
                {
                    RaiseLogEvent("Index " + tmp[i] + " in TRIS command exceeds the vertex table, skipping triangles", EventLogLevel.warning);
                    return;
                }
            }
            // as xplane uses another winding order, switch order of indices
            for (int i = 0; i < count; i += 3)
            {
                UInt32 t = tmp[i];
                tmp[i] = tmp[i + 2];
                tmp[i + 2] = t;
            }

            // use SetGeometry or AppendIndices to write indices into vertex buffer
            MeshPart meshPart = (MeshPart)this.activePart;
            // The first TRIS on a part hands over the whole shared vertex table with SetGeometry;
            // later TRIS on the same part only add indices that refer to that same table.
            if (meshPart.NumberOfVertices == 0)
            {
                meshPart.SetGeometry(tmp, this.positionList, this.normalList, this.texCoordList, null, null, null, null);
            }
            else
            {
                meshPart.AppendIndices(tmp);
            }
        }


        /// <summary>
        /// Set the texture for the active part
        /// </summary>
        /// <param name="s">List of splitted string. Second element contains the file name</param>
        private void ProcessTexture(List<string> s)
        {
            if (s.Count > 1)
                this.activePart.Material.DiffuseTexture = s[1];
        }


        /// <summary>
        /// Set the nighttime texture for the active part
        /// </summary>
        /// <param name="s">List of splitted string. Second element contains the file name</param>
        private void ProcessNightTexture(List<string> s)
        {
            if (s.Count > 1)
                this.activePart.Material.EmissiveTexture = s[1];
        }

        /// <summary>
        /// Set the bump map texture for the active part
        /// </summary>
        /// <param name="s">List of splitted string. Second element contains the file name</param>
        private void ProcessBumpTexture(List<string> s)
        {
            if (s.Count > 1)
                this.activePart.Material.BumpTexture = s[1];
        }


        /// <summary>
        /// Set the layer group and draped to following triangles or lines
        /// </summary>
        /// <param name="s">List of splitted string. Second element contains the layer group, third element contains the z offset</param>
        private void ProcessLayerGroup(List<string> s)
        {
            ObjectModel3D.Material newMaterial = activePart.Material.Clone();
            if (s.Count > 2)
                newMaterial.ZBias = ToDouble(s[2]);
            // specify default z bias if not available for emissive part
            else
                newMaterial.ZBias = -5;

            this.activePart = this.currentObject.GetPart(this.attachNodeStack.Peek(), newMaterial, this.currentLOD, false);
        }


        /// <summary>
        /// Set draped parameter
        /// </summary>
        /// <param name="draped">Flag whether the following lines should be draped or not</param>
        private void ProcessDraped(bool draped)
        {
            ObjectModel3D.Material newMaterial = activePart.Material.Clone();
            newMaterial.Draped = draped;
            this.activePart = this.currentObject.GetPart(this.attachNodeStack.Peek(), newMaterial, this.currentLOD, false);
        }


        /// <summary>
        /// Set LOD definition
        /// </summary>
        /// <param name="s">List of splitted string. Second element contains the near-, third element the far clip</param>
        private void ProcessLOD(List<string> s)
        {
            // Each ATTR_LOD takes the next lower placeholder id, starting below -100 (-101, -102,
            // ...), so geometry before the first LOD keeps -100 and the ids never collide with
            // real LOD values.
            this.currentLOD--;
            double[] LODdef = new double[2];
            LODdef[0] = ToDouble(s[1]);
            LODdef[1] = ToDouble(s[2]);
            // Add throws on a duplicate key, but each call uses a new decremented id, so
            // duplicates cannot occur within one read.
            this.lodDict.Add(this.currentLOD, LODdef);
            ObjectModel3D.Material newMaterial = this.activePart.Material.Clone();
            this.activePart = this.currentObject.GetPart(this.attachNodeStack.Peek(), newMaterial, this.currentLOD, false);
        }


        /// <summary>
        /// Process animation start
        /// </summary>
        private void ProcessAnimationBegin()
        {
            // Passing false starts a new count of 1 for this block instead of adding to the
            // enclosing one.
            AddAnimationRoot(false);
            ObjectModel3D.Material newMaterial = this.activePart.Material.Clone();
            this.activePart = this.currentObject.GetPart(this.attachNodeStack.Peek(), newMaterial, this.currentLOD, false);
        }

        /// <summary>
        /// Process animation end
        /// </summary>
        private void ProcessAnimationEnd()
        {
            // The top entry counts every node pushed since the matching ANIM_begin: the begin node
            // itself plus one for each animation root added inside the block.
            int count = this.animationCountSinceBegin.Count > 0 ? this.animationCountSinceBegin.Pop() : int.MaxValue;
            // At least one node must remain after popping, so the root node pushed by
            // SetupRootNode is never removed; a surplus ANIM_end is only logged.
            if (this.attachNodeStack.Count > count)
            {
                for (int i = 0; i < count; ++i)
                {
                    this.attachNodeStack.Pop();
                }
                ObjectModel3D.Material newMaterial = this.activePart.Material.Clone();
                // Geometry after the block must attach to the outer node, so a new part is fetched
                // for the node that is now on top.
                this.activePart = this.currentObject.GetPart(this.attachNodeStack.Peek(), newMaterial, this.currentLOD, false);
            }
            else
            {
                RaiseLogEvent("Can't process anim_end, no matching anim_begin", EventLogLevel.warning);
            }
        }


        /// <summary>
        /// Set cull parameter
        /// </summary>
        /// <param name="cull">Whether to enable face culling or not</param>
        private void ProcessCull(bool cull)
        {
            ObjectModel3D.Material newMaterial = activePart.Material.Clone();
            newMaterial.DoubleSided = !cull;
            this.activePart = this.currentObject.GetPart(this.attachNodeStack.Peek(), newMaterial, this.currentLOD, false);
        }

        /// <summary>
        /// Do all processing required when OBJ file has been completely read
        /// </summary>
        private void PostProcessObject()
        {
            // move all lods from undeclared to declared lods
            PostProcessLODs();

            // create bumpmaps for all parts with _alpha textures
            currentObject.SetAlphaTextures();

            // remove empty parts and assign materials
            currentObject.CleanUp();
        }
        #endregion

        #region ambient, specular and emissive color
        /// <summary>
        /// Set ambient color for the following geometry
        /// </summary>
        /// <param name="s">List of splitted string. Second element contains the red value, third element contains the green value, forth element contains the blue value</param>
        private void ProcessAmbientRGB(List<string> s)
        {
            ObjectModel3D.Material newMaterial = activePart.Material.Clone();
            newMaterial.AmbientColor = new ObjectModel3D.Color(ToDouble(s[1]), ToDouble(s[2]), ToDouble(s[3]));
            this.activePart = this.currentObject.GetPart(this.attachNodeStack.Peek(), newMaterial, this.currentLOD, false);
        }


        /// <summary>
        /// Set specular color for the following geometry
        /// </summary>
        /// <param name="s">List of splitted string. Second element contains the red value, third element contains the green value, forth element contains the blue value</param>
        private void ProcessSpecularRGB(List<string> s)
        {
            ObjectModel3D.Material newMaterial = activePart.Material.Clone();
            newMaterial.SpecularColor = new ObjectModel3D.Color(ToDouble(s[1]), ToDouble(s[2]), ToDouble(s[3]));
            this.activePart = this.currentObject.GetPart(this.attachNodeStack.Peek(), newMaterial, this.currentLOD, false);
        }

        /// <summary>
        /// Set emissive color for the following geometry
        /// </summary>
        /// <param name="s">List of splitted string. Second element contains the red value, third element contains the green value, forth element contains the blue value</param>
        private void ProcessEmissionRGB(List<string> s)
        {
            ObjectModel3D.Material newMaterial = activePart.Material.Clone();
            newMaterial.EmissiveColor = new ObjectModel3D.Color(ToDouble(s[1]), ToDouble(s[2]), ToDouble(s[3]));
            this.activePart = this.currentObject.GetPart(this.attachNodeStack.Peek(), newMaterial, this.currentLOD, false);
        }

        /// <summary>
        /// Set polygon offset in viewer coordinate system for the following geometry
        /// </summary>
        /// <param name="s">List of splitted string. Second element contains the offset value</param>
        private void ProcessPolyOffset(List<string> s)
        {
            ObjectModel3D.Material newMaterial = activePart.Material.Clone();
            newMaterial.ZBias = ToDouble(s[1]);
            this.activePart = this.currentObject.GetPart(this.attachNodeStack.Peek(), newMaterial, this.currentLOD, false);
        }


        /// <summary>
        /// Set specular power for the following geometry
        /// </summary>
        /// <param name="s">List of splitted string. Second element contains the specular power normalized to [0,1]</param>
        private void ProcessShinyRat(List<string> s)
        {
            ObjectModel3D.Material newMaterial = activePart.Material.Clone();
            // ATTR_shiny_rat gives a value in [0,1]; multiplying by 255 maps it to specular power,
            // e.g. 0.5 becomes 127.5.
            newMaterial.SpecularPower = ToDouble(s[1]) * 255;
            this.activePart = this.currentObject.GetPart(this.attachNodeStack.Peek(), newMaterial, this.currentLOD, false);
        }

        /// <summary>
        /// Set alpha mode or alpha test for the following geometry
        /// </summary>
        /// <param name="s">List of splitted string. Second element contains the alpha treshold</param>
        private void ProcessNoBlend(List<string> s)
        {
            ObjectModel3D.Material newMaterial = activePart.Material.Clone();

            newMaterial.AlphaTestFunction = ObjectModel3D.Material.EAlphaTest.GEQUAL;
            newMaterial.ZTestAlpha = true;
            newMaterial.AlphaMode = ObjectModel3D.Material.EAlphaMode.Blend;

            if (s.Count > 1)
            {
                newMaterial.AlphaTestThreshold = ToDouble(s[1]) * 255;
            }
            else
            {
                // Without an argument the alpha test threshold is 127.
                newMaterial.AlphaTestThreshold = 127;
            }
            this.activePart = this.currentObject.GetPart(this.attachNodeStack.Peek(), newMaterial, this.currentLOD, false);
        }

        /// <summary>
        /// Processes shadow toggle
        /// </summary>
        /// <param name="shadow">Shadow flag</param>
        private void ProcessShadow(bool shadow)
        {
            ObjectModel3D.Material newMaterial = activePart.Material.Clone();
            newMaterial.NoShadow = !shadow;
            this.activePart = this.currentObject.GetPart(this.attachNodeStack.Peek(), newMaterial, this.currentLOD, false);
        }

        #endregion

        #region lights

        /// <summary>
        /// Add light object at the specified position with specified color and range
        /// </summary>
        /// <param name="s">List of splitted part strings</param>
        private void ProcessLightParam(List<string> s)
        {
            AttachedLight newLight = new AttachedLight(AttachedLight.LightType.Standard);
            newLight.Name = String.Format("attachedLight{0}", lightCount++);
            newLight.Position = new Vector3d(ToDouble(s[2]), ToDouble(s[3]), ToDouble(s[4]));
            if (s[1] == "full_custom_halo" || s[1] == "full_custom_halo_night")
            {
                newLight.Type = AttachedLight.LightType.PointLight;
                if (s.Count >= 9)
                    newLight.Color = new ObjectModel3D.Color(ToDouble(s[5]), ToDouble(s[6]), ToDouble(s[7]), ToDouble(s[8]));

                if (s.Count >= 10)
                {
                    newLight.Range = Convert.ToInt32(ToDouble(s[9]));
                }
                if (s.Count >= 13)
                {
                    Vector3d dir = new Vector3d(ToDouble(s[10]), ToDouble(s[11]), ToDouble(s[12])).Normalize();
                    ((newLight.TransformItems[0]) as Transformation).SetRotationByDirectionY(dir);
                }
                if (s.Count >= 14)
                {
                    double dot = ToDouble(s[13]);
                    // The argument is the cosine of the half cone angle; dot 0.5 gives an outer
                    // cone of 60 degrees and an inner cone of 0.8 times that, 48 degrees.
                    newLight.InnerConeAngle = 0.8 * Math.Acos(dot) * 180 / Math.PI;
                    newLight.OuterConeAngle = Math.Acos(dot) * 180 / Math.PI;
                }
            }
            this.attachNodeStack.Peek().AddChild(newLight);
        }


        /// <summary>
        /// Add self-illuminating surface with light spill
        /// </summary>
        /// <param name="s">List of splitted part strings</param>
        private void ProcessLightSpillCustom(List<string> s)
        {
            // Only 13 or 14 tokens are accepted; with 13, indices up to 12 are read and the
            // optional 14th is ignored.
            if (s.Count != 13 && s.Count != 14)
            {
                RaiseLogEvent("LIGHT_SPILL_CUSTOM has invalid number of arguments, skipping this light", EventLogLevel.warning);
                return;
            }

            AttachedLight newLight = new AttachedLight(AttachedLight.LightType.PointLight);
            newLight.Position = new Vector3d(ToDouble(s[1]), ToDouble(s[2]), ToDouble(s[3]));
            double r = ToDouble(s[4]);
            double g = ToDouble(s[5]);
            double b = ToDouble(s[6]);
            double a = ToDouble(s[7]);
            newLight.Range = Utils.Converter.ToInt(s[8], 0);
            // Color components are clamped to [0,1] by magnitude, so a negative component counts
            // as its absolute value.
            newLight.Color = new ObjectModel3D.Color(Math.Min(Math.Abs(r), 1.0), Math.Min(Math.Abs(g), 1.0), Math.Min(Math.Abs(b), 1.0), Math.Min(Math.Abs(a), 1.0));
            Vector3d dir = new Vector3d(ToDouble(s[9]), ToDouble(s[10]), ToDouble(s[11])).Normalize();
            ((newLight.TransformItems[0]) as Transformation).SetRotationByDirectionY(dir);

            double dot = ToDouble(s[12]);
            // A dot of exactly 1 would give a zero-width cone, so it is treated as a full
            // 180-degree cone instead.
            if (dot == 1.0)
            {
                newLight.InnerConeAngle = 180.0;
                newLight.OuterConeAngle = 180.0;
            }
            else
            {
                newLight.InnerConeAngle = 0.8 * Math.Acos(dot) * 180 / Math.PI;
                newLight.OuterConeAngle = Math.Acos(dot) * 180 / Math.PI;
            }

            this.attachNodeStack.Peek().AddChild(newLight);
        }


        /// <summary>
        /// Add self-illuminating surface with light spill with XPlane defaults
        /// </summary>
        /// <param name="s">List of splitted part strings</param>
        private void ProcessLightNamed(List<string> s)
        {
            if (s.Count < 5)
            {
                RaiseLogEvent("Skipping incomplete LIGHT_NAMED definition", EventLogLevel.warning);
                return;
            }
            AttachedLight newLight = new AttachedLight(AttachedLight.LightType.Standard);
            newLight.Name = String.Format("attachedLight{0}", lightCount++);
            newLight.XPlaneName = s[1];
            newLight.Position = new Vector3d(ToDouble(s[2]), ToDouble(s[3]), ToDouble(s[4]));
            this.attachNodeStack.Peek().AddChild(newLight);
        }


        /// <summary>
        /// Add self-illuminating surface with light spill without shader support with custom RGB colors that are not clamped to [0,1]
        /// </summary>
        /// <param name="s">List of splitted part strings</param>
        private void ProcessLightCustom(List<string> s)
        {
            AttachedLight newLight = new AttachedLight(AttachedLight.LightType.Standard);
            newLight.Name = String.Format("attachedLight{0}", lightCount++);

            newLight.Position = new Vector3d(ToDouble(s[1]), ToDouble(s[2]), ToDouble(s[3]));
            double r = ToDouble(s[4]);
            double g = ToDouble(s[5]);
            double b = ToDouble(s[6]);
            double a = ToDouble(s[7]);
            // light is switched off if any color is negative
            if (r < 0 || g < 0 || b < 0 || a < 0)
            {
                // A negative component marks a switched-off light, which is expressed here as
                // FlashDuration 1.
                newLight.FlashDuration = 1;
            }
            newLight.Color = new ObjectModel3D.Color(Math.Min(Math.Abs(r), 1.0), Math.Min(Math.Abs(g), 1.0), Math.Min(Math.Abs(b), 1.0), Math.Min(Math.Abs(a), 1.0));
            
            this.attachNodeStack.Peek().AddChild(newLight);
        }


        /// <summary>
        /// Store global specular power as double [0,1] value - Used as default for subsequent objects
        /// </summary>
        /// <param name="s">List of splitted part strings</param>
        private void ProcessGlobalSpecular(List<string> s)
        {
            // This also changes the current part at once and becomes the default that
            // ResetDefaultMaterial applies to later parts.
            globalSpecular = ToDouble(s[1]) * 255;
            this.activePart.Material.SpecularPower = globalSpecular;
        }


        /// <summary>
        /// Set the flag for the normal map red channel as metalness
        /// </summary>
        private void ProcessNormalMetalness()
        {
            globalNormalMetalness = true;
            activePart.Material.NormalMetalness = globalNormalMetalness;
        }
        #endregion


        #region smoke

        /// <summary>
        /// Add a smoke emitter
        /// </summary>
        /// <param name="s">List of splitted part strings</param>
        private void ProcessSmoke(List<string> s, bool black)
        {
            AttachedEffect newObj = new AttachedEffect();
            // Smoke shares the light counter, so effect and light names stay numbered in one
            // sequence.
            newObj.Name = String.Format("AttachedSmoke{0}", lightCount++);
            if (black)
            {
                newObj.EffectName = "smoke_black";
            }
            else
            {
                newObj.EffectName = "smoke_white";
            }

            newObj.Position = new Vector3d(ToDouble(s[1]), ToDouble(s[2]), ToDouble(s[3]));
            this.attachNodeStack.Peek().AddChild(newObj);
        }

        #endregion

        #region read a line
        /// <summary>
        /// Read OBJ file and parse content
        /// </summary>
        private void ProcessOBJFile()
        {
            // -100 marks geometry not yet assigned to a declared LOD; PostProcessLODs relies on
            // this value.
            currentLOD = -100;
            // Progress is reported about every 5 percent of the byte length; for a file under 20
            // bytes the interval is 0 and every line reports.
            long progressInterval = objFile.BaseStream.Length / 20;
            long progressCounter = progressInterval;

            while (!objFile.EndOfStream)
            {
                List<string> s = ReadNextLine(objFile);

                // Position is the stream position and runs ahead of the lines consumed because
                // StreamReader buffers, so progress is approximate.
                if (progressCounter < objFile.BaseStream.Position)
                {
                    progressCounter += progressInterval;
                    RaiseProgressEvent((double)objFile.BaseStream.Position / objFile.BaseStream.Length);
                }

                // check for truly empty line and skip it
                if (s.Count == 0)
                {
                    continue;
                }

                // ignore comment lines and some non-critical directives
                if (s[0].StartsWith("#") || s[0] == "SLUNG_LOAD_WEIGHT" || s[0] == "COCKPIT_REGION" ||
                    s[0] == "ATTR_cockpit" || s[0] == "ATTR_no_cockpit" || s[0] == "ATTR_cockpit_region" || s[0] == "ANIM_keyframe_loop")
                {
                    continue;
                }

                if (s[0] == "POINT_COUNTS")
                {
                    ProcessVertexTable(s);
                }
                else if (s[0] == "VT")
                {
                    ProcessVertex(s);
                }
                else if (s[0] == "IDX")
                {
                    ProcessIndex(s);
                }
                else if (s[0] == "IDX10")
                {
                    ProcessTenIndices(s);
                }
                else if (s[0] == "TRIS")
                {
                    ProcessTriangles(s);
                }
                else if (s[0] == "TEXTURE")
                {
                    ProcessTexture(s);
                }
                else if (s[0] == "TEXTURE_DRAPED")
                {
                    ProcessTexture(s);
                }
                else if (s[0] == "TEXTURE_LIT")
                {
                    ProcessNightTexture(s);
                }
                else if (s[0] == "TEXTURE_NORMAL")
                {
                    ProcessBumpTexture(s);
                }
                else if (s[0] == "ATTR_no_cull")
                {
                    ProcessCull(false);
                }
                else if (s[0] == "ATTR_cull")
                {
                    ProcessCull(true);
                }
                else if (s[0] == "ATTR_ambient_rgb")
                {
                    ProcessAmbientRGB(s);
                }
                else if (s[0] == "ATTR_specular_rgb")
                {
                    ProcessSpecularRGB(s);
                }
                else if (s[0] == "ATTR_emission_rgb")
                {
                    ProcessEmissionRGB(s);
                }
                else if (s[0] == "ATTR_reset")
                {
                    ResetDefaultMaterial();
                }
                else if (s[0] == "ATTR_poly_os")
                {
                    ProcessPolyOffset(s);
                }
                else if (s[0] == "ATTR_shiny_rat")
                {
                    ProcessShinyRat(s);
                }
                else if (s[0] == "ATTR_no_shadow")
                {
                    ProcessShadow(false);
                }
                else if (s[0] == "ATTR_shadow")
                {
                    ProcessShadow(true);
                }
                else if (s[0] == "ATTR_no_blend")
                {
                    ProcessNoBlend(s);
                }
                else if (s[0] == "ATTR_LOD")
                {
                    ProcessLOD(s);
                }
                else if (s[0] == "ATTR_layer_group")
                {
                    ProcessLayerGroup(s);
                }
                else if (s[0] == "ATTR_layer_group_draped")
                {
                    ProcessLayerGroup(s);
                }
                else if (s[0] == "ATTR_draped")
                {
                    ProcessDraped(true);
                }
                else if (s[0] == "ATTR_no_draped")
                {
                    ProcessDraped(false);
                }
                else if (s[0] == "ANIM_begin")
                {
                    ProcessAnimationBegin();
                }
                else if (s[0] == "ANIM_end")
                {
                    ProcessAnimationEnd();
                }
                else if (s[0] == "ANIM_trans")
                {
                    this.AddTranslationAnimation(s);
                }
                else if (s[0] == "ANIM_rotate")
                {
                    this.AddRotationAnimation(s);
                }
                else if (s[0] == "ANIM_trans_begin")
                {
                    this.AddTranslationAnimationBegin(s);
                }
                else if (s[0] == "ANIM_trans_key")
                {
                    this.AddTranslationAnimationKey(s);
                }
                else if (s[0] == "ANIM_trans_end")
                {
                    this.AddKeyAnimationEnd();
                }
                else if (s[0] == "ANIM_rotate_begin")
                {
                    this.AddRotationAnimationBegin(s);
                }
                else if (s[0] == "ANIM_rotate_key")
                {
                    this.AddRotationAnimationKey(s);
                }
                else if (s[0] == "ANIM_rotate_end")
                {
                    this.AddKeyAnimationEnd();
                }
                else if (s[0] == "LIGHT_PARAM")
                {
                    ProcessLightParam(s);
                }
                else if (s[0] == "LIGHT_NAMED")
                {
                    ProcessLightNamed(s);
                }
                else if (s[0] == "LIGHT_SPILL_CUSTOM")
                {
                    ProcessLightSpillCustom(s);
                }
                else if (s[0] == "LIGHT_CUSTOM")
                {
                    ProcessLightCustom(s);
                }
                else if (s[0] == "GLOBAL_specular")
                {
                    ProcessGlobalSpecular(s);
                }
                else if (s[0] == "NORMAL_METALNESS")
                {
                    ProcessNormalMetalness();
                }
                else if (s[0] == "smoke_white")
                {
                    ProcessSmoke(s, false);
                }
                else if (s[0] == "smoke_black")
                {
                    ProcessSmoke(s, true);
                }
                else
                {
                    RaiseLogEvent("Unsupported element " + s[0], EventLogLevel.warning);
                }
            }

            // PostProcessObject runs only after the whole file is read, because LOD moves and
            // cleanup need all parts to exist.
            PostProcessObject();
        }
        #endregion

        #region interface ISceneryReader
        /// <summary>
        /// Main interface to XPlane OBJ reader, parse OBJ file content and return ObjectModel
        /// </summary>
        /// <param name="filename">Full qualified path to OBJ-file</param>
        /// <returns>ObjectModel containing the scenery</returns>
        public Scenery Read(string filename)
        {
            InitializeObjects();
            SetObjectPathAndName(filename);
            SetupRootNode();
            ResetDefaultMaterial();

            RaiseLogEvent("Starting reading of file " + filename, EventLogLevel.info);
            RaiseProgressEvent(0);

            this.objFile = new StreamReader(filename);
            if (!IsValidVersion())
            {
                // unknown version of XPlane file!
                RaiseLogEvent("This version of X-Plane OBJ is not supported", EventLogLevel.severe);
                // The stream is left open on this path; CleanUp closes it.
                return ReturnCurrentObject();
            }
            ProcessOBJFile();
            objFile.Close();
            RaiseLogEvent("Finished reading objects", EventLogLevel.info);
            RaiseProgressEvent(1);
            
            return ReturnCurrentObject();
        }
        #endregion

        #region add animations

        /// <summary>
        /// Add an animation root below the currently active attach node and make it the new attach node
        /// </summary>
        private void AddAnimationRoot(bool increment = true)
        {
            SceneGraphNode newObj = new SceneGraphNode();
            // attach the animation node
            this.attachNodeStack.Peek().AddChild(newObj);
            // change attachment node to newly created node
            this.attachNodeStack.Push(newObj);
            // count this animation up
            int count = 1; 
            if (increment)
            {
                // Animation roots inside a block add to the count of the enclosing ANIM_begin, so
                // ANIM_end pops them all together.
                count = this.animationCountSinceBegin.Pop() + 1;
            }
            this.animationCountSinceBegin.Push(count);

            // replace the default material by a new one
            // otherwise we would alter the active part's material
            ObjectModel3D.Material newMaterial = this.activePart.Material.Clone();
            this.activePart = this.currentObject.GetPart(this.attachNodeStack.Peek(), newMaterial, this.currentLOD, false);
        }

        /// <summary>
        /// Start writing a rotation animation beginning with the given split line
        /// </summary>
        /// <param name="s"></param>
        private void AddRotationAnimationBegin(List<string> s)
        {
            this.currentAnimation = new Animation();
            // The dataref is the fifth token, after the three axis components; the axis is kept so
            // every following key uses it.
            if (this.animationMapping.ContainsKey(s[4]))
            {
                this.currentAnimation.Name = this.animationMapping[s[4]];
            }
            else
            {
                this.currentAnimation.Name = s[4];
            }
            this.currentRotateAxis = new Vector3d(ToDouble(s[1]), ToDouble(s[2]), ToDouble(s[3]));
        }

        /// <summary>
        /// Write a key frame for an ongoing animation beginning with the given line
        /// </summary>
        /// <param name="s">Command containing the animation key information</param>
        private void AddRotationAnimationKey(List<string> s)
        {
            AnimationKey animKey = new AnimationKey(ToDouble(s[1]), this.currentRotateAxis, ToDouble(s[2]));
            this.currentAnimation.AddKey(animKey, true);
        }

        /// <summary>
        /// Start writing a translation animation beginning with the given split line
        /// </summary>
        /// <param name="s"></param>
        private void AddTranslationAnimationBegin(List<string> s)
        {
            this.currentAnimation = new Animation();
            if (this.animationMapping.ContainsKey(s[1]))
            {
                this.currentAnimation.Name = this.animationMapping[s[1]];
            }
            else
            {
                this.currentAnimation.Name = s[1];
            }
        }

        /// <summary>
        /// Write a key frame for an ongoing animation
        /// </summary>
        /// <param name="s">Command containing the animation key information</param>
        private void AddTranslationAnimationKey(List<string> s)
        {
            AnimationKey animKey = new AnimationKey(ToDouble(s[1]), ToDouble(s[2]), ToDouble(s[3]), ToDouble(s[4]));
            this.currentAnimation.AddKey(animKey, true);
        }

        /// <summary>
        /// Add a translation animation given a full string
        /// </summary>
        /// <param name="s">Command containing all the animation key information</param>
        private void AddTranslationAnimation(List<string> s)
        {
            Animation anim = new Animation();
            anim.Name = "none";
            // The dataref is the tenth token; without it the animation stays "none" and, if its
            // two keys match, it becomes a static transform.
            if (s.Count > 9)
            {
                string name = s[9];
                if (this.animationMapping.ContainsKey(name))
                {
                    anim.Name = this.animationMapping[name];
                }
                else
                {
                    anim.Name = name;
                }
            }
            double time = 0;
            if (s.Count > 7)
            {
                time = ToDouble(s[7]);
            }
            AnimationKey startKey = new AnimationKey(time, ToDouble(s[1]), ToDouble(s[2]), ToDouble(s[3]));
            anim.AddKey(startKey, true);

            if (s.Count > 8)
            {
                time = ToDouble(s[8]);
            }
            AnimationKey endKey = new AnimationKey(time, ToDouble(s[4]), ToDouble(s[5]), ToDouble(s[6]));
            // if the two keys are duplicates, discard the second
            if (endKey != startKey)
            {
                anim.AddKey(endKey, true);
            }
            // Keys are sorted before negative times are removed, so a reversed time pair still
            // yields an ascending key list.
            anim.SortKeys();
            anim.RemoveNegativeTime();
            AddAnimation(anim);
        }

        /// <summary>
        /// Add an animation to the transformation root
        /// </summary>
        /// <param name="anim"></param>
        private void AddAnimation(Animation anim)
        {
            // special case: The reset node before an anim_begin ... anim_end block is skipped 
            if (anim.Name == "none" && anim.Keys.Count == 1)
            {
                // create a new animation root
                this.AddAnimationRoot();
                this.attachNodeStack.Peek().TransformItems.Add(anim.GetTransformation(0.0));
                this.prevWasNone = true;
                return;
            }

            // ensure that we have something to attach this node to
            if (!prevWasNone)
            {
                this.AddAnimationRoot();
            }

            // add the animation to the current transformation root
            this.attachNodeStack.Peek().TransformItems.Add(anim);
            this.prevWasNone = false;
        }

        /// <summary>
        /// Read a rotation animation from a given command
        /// </summary>
        /// <param name="s">Command containing all the animation key information</param>
        private void AddRotationAnimation(List<string> s)
        {
            Animation anim = new Animation();
            anim.Name = "none";
            // The rotation line is one token shorter than the translation line because the angles
            // take a single token each, so the dataref sits at index 8.
            if (s.Count > 8)
            {
                string name = s[8];
                if (this.animationMapping.ContainsKey(name))
                {
                    anim.Name = this.animationMapping[name];
                }
                else
                {
                    anim.Name = name;
                }
            }

            Vector3d axis = new Vector3d(ToDouble(s[1]), ToDouble(s[2]), ToDouble(s[3]));
            double time = 0;
            if (s.Count > 6)
            {
                time = ToDouble(s[6]);
            }
            AnimationKey startKey = new AnimationKey(time, axis, ToDouble(s[4]));
            anim.AddKey(startKey, true);

            if (s.Count > 7)
            {
                time = ToDouble(s[7]);
            }
            AnimationKey endKey = new AnimationKey(time, axis, ToDouble(s[5]));
            // if the two keys are duplicates, discard the second
            if (endKey != startKey)
            {
                anim.AddKey(endKey, true);
            }

            anim.SortKeys();
            anim.RemoveNegativeTime();
            AddAnimation(anim);
        }

        /// <summary>
        /// Finish the ongoing key frame animation and add it to the transformation root
        /// </summary>
        public void AddKeyAnimationEnd()
        {
            // Negative times are removed, but the keys are not sorted here; they keep the order
            // AddKey leaves them in.
            this.currentAnimation.RemoveNegativeTime();
            this.AddAnimation(this.currentAnimation);
        }
        #endregion



        /// <summary>
        /// Convert declared LODs to real LOD values and move LOD to that position
        /// </summary>
        private void PostProcessLODs()
        {
            // Without any ATTR_LOD, all geometry sits on placeholder -100 and is moved to LOD 100
            // as a single level.
            if (lodDict.Count == 0)
            {
                currentObject.MoveLOD(-100, 100);
            }
            else
            {
                LODCalculator lc = new LODCalculator(currentObject);
                foreach (KeyValuePair<int, double[]> kvp in lodDict)
                {
                    // The near and far clip distances of each declared LOD are turned into a real
                    // LOD value by LODCalculator before the geometry is moved.
                    int newLOD = lc.GetLOD(kvp.Value[0], kvp.Value[1]);
                    currentObject.MoveLOD(kvp.Key, newLOD);
                }
            }
        }      

        #region interface ISceneryReader

        /// <summary>
        /// Get a list of extensions handled by this plugin reader
        /// </summary>
        /// <returns>string list</returns>
        public string[] GetExtension()
        {
            return new string[] { "obj" };
        }

        /// <summary>
        /// Get a list of descriptions for filetypes handled by this plugin reader
        /// </summary>
        /// <returns>string list</returns>
        public string[] GetDescription()
        {
            return new string[] { "X-Plane OBJ" };
        }

        #endregion

        #region check validity
        /// <summary>
        /// Read line from STreamReader and return it without the comment part
        /// </summary>
        /// <returns>String</returns>
        private string ReadLine()
        {
            string res = objFile.ReadLine();
            // A null line at end of stream throws here; IsValidVersion catches it and reports the
            // file as unsupported.
            if (res.StartsWith("#"))
            {
                return String.Empty;
            }
            if (res.Contains("#"))
            {
                // The -1 drops the character just before '#', assumed to be a separator; a '#' in
                // the first column is handled above, so the length never becomes negative.
                return res.Substring(0, res.IndexOf("#") - 1).Trim();
            }
            return res;
        }

        /// <summary>
        /// Check whether the file version is correct
        /// </summary>
        /// <returns>True if the file version can be read by this reader</returns>
        private bool IsValidVersion()
        {
            try
            {
                // The first header line is skipped; the second must be exactly "800" and the third
                // "OBJ".
                ReadLine();

                string version = ReadLine();
                string headertype = ReadLine();
                if (version == "800" && headertype == "OBJ")
                {
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Check whether the parameter file is a valid XPlane OBJ
        /// </summary>
        /// <param name="filename">Filename for OBJ file</param>
        /// <returns>True if the file is valid</returns>
        static public bool IsXPlaneOBJ(string filename)
        {
            try 
            {
                using (StreamReader objRead = new StreamReader(filename))
                {
                    objRead.ReadLine();
                    objRead.ReadLine();
                    string headertype = objRead.ReadLine().Trim();

                    objRead.Close();

                    if (headertype.Contains("//"))
                    {
                        int pos = headertype.IndexOf("//");
                        // The -1 also drops the character before "//"; "//" at position 0 throws,
                        // which the catch turns into false.
                        headertype = headertype.Substring(0, pos - 1).Trim();
                    }

                    if (headertype == "OBJ")
                    {
                        return true;
                    }

                    return false;
                }
            }
            catch 
            { 
                return false; 
            }
        }

        /// <summary>
        /// Check whether the filename references a XPlane OBJ
        /// </summary>
        /// <param name="filename">Fully qualified path to file</param>
        /// <returns>True if the file is recognized as XPlane OBJ</returns>
        public bool CanRead(string filename)
        {
            // The extension is compared in lower case, so ".OBJ" is accepted too; the header is
            // read only when the extension matches.
            return Path.GetExtension(filename.ToLower()) == ".obj" && IsXPlaneOBJ(filename);
        }
        #endregion

        #region destructors
        /// <summary>
        /// Release internal data 
        /// </summary>
        public void CleanUp()
        {
            if(objFile != null)
                objFile.Close();
            objFile = null;
            positionList = null;
            normalList = null;
            texCoordList = null;
            indexList = null;
            lodDict = null;
            attachNodeStack = null;
            currentObject = null;
            activePart = null;
            animationCountSinceBegin = null;
        }

        #endregion
    }
}
