/*
 * Reads an X-Plane OBJ text file into an ObjectModel and returns it wrapped in a Scenery, handling
 * one command line at a time. ReadFormat sets up the reader state and checks the three-line
 * header. ProcessObjFile then sends each line to a handler chosen by its first word. VT and IDX
 * lines fill shared vertex and index arrays, and TRIS hands a slice of the indices to the active
 * mesh part. Most ATTR commands clone the active material, change one attribute and switch to the
 * part for that material, attach node and LOD. Animation commands push scene nodes onto an attach
 * stack that ANIM_end pops, and LOD numbers and visibility strings are resolved in one pass after
 * the last line.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using EvviRex.Geometry;
using EvviRex.Interfaces.Events;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Object.DataModel.Interfaces;
using EvviRex.Utils;
using EvviRex.Utils.FS;
using Color = EvviRex.Object.DataModel.Color;

namespace EvviRex.Object.Reader.X_Plane
{
    // ReSharper disable once InconsistentNaming
    public class XObjReader : ObjectReader
    {
        # region -------------------- Fields --------------------

        // vertex table containers, will be filled by scanning VT lists
        // 3 values per vertex each
        private float[] _positionList;
        /// <summary>
        /// Filled in step with _positionList by ProcessVertex, at the same vertex index.
        /// </summary>
        private float[] _normalList;
        // texCoordList with u,v coordinates
        private float[] _texCoordList;
        // indexList
        private int[] _indexList;

        /// <summary>
        /// Opened by ReadFormat and shared by every line-reading method; the header check and the
        /// main loop read from the same position in sequence.
        /// </summary>
        private StreamReader _objReader;
        /// <summary>
        /// Maps each provisional LOD number made by ProcessLod to its two ATTR_LOD distances, so
        /// PostProcessLod can turn it into a final LOD later.
        /// </summary>
        private Dictionary<int, double[]> _lodDict;
        /// <summary>
        /// The top node receives new mesh parts, lights, effects, transforms and visibility
        /// conditions. The root node pushed by SetupRootNode stays at the bottom for the whole
        /// read.
        /// </summary>
        private Stack<SceneGraphNode> _attachNodeStack;

        //needed objects
        private ObjectModel _objectModel;
        /// <summary>
        /// The part that the next TRIS writes into. Every attribute, LOD or animation change
        /// replaces it with the part for the new state.
        /// </summary>
        private ModelPart _activePart;

        // animation parameters
        private Animation _currentAnimation;
        /// <summary>
        /// Axis given by ANIM_rotate_begin, reused by every following ANIM_rotate_key until the
        /// next begin.
        /// </summary>
        private Vector3D _currentRotateAxis;

        // none animation id
        private int _currentLod;

        //global specular value
        private double _globalSpecular;
        /// <summary>
        /// Set by NORMAL_METALNESS and never cleared during a read, so every part made after it,
        /// including those from ATTR_reset, is flagged as PBR.
        /// </summary>
        private bool _globalIsPbrMaterial;

        //global texture values
        private string _globalDiffuseTexture = string.Empty;
        /// <summary>
        /// The global texture names survive ATTR_reset, because ResetDefaultMaterial copies them
        /// onto the fresh default material.
        /// </summary>
        private string _globalEmissiveTexture = string.Empty;
        private string _globalNormalTexture = string.Empty;

        //global light count
        private int _lightCount;
        /// <summary>
        /// Slot for the next VT line. ProcessVertexTable moves it to the first slot added by each
        /// POINT_COUNTS, and ProcessVertex advances it by one per vertex.
        /// </summary>
        private int _vertexTableIndex;

        /// <summary>
        /// One counter per open ANIM_begin, holding how many attach nodes that block has pushed, so
        /// ANIM_end knows how many to pop.
        /// </summary>
        private Stack<int> _animationCountSinceBegin;
        /// <summary>
        /// True right after a static one-key transform made its own node; the next animated
        /// transform is then put on that same node instead of a new one.
        /// </summary>
        private bool _prevWasNone;
        /// <summary>
        /// Maps X-Plane dataref names to the names stored on animations; names not in the map are
        /// used unchanged.
        /// </summary>
        private readonly Dictionary<string, string> _animationMapping;

        # endregion -----------------------------------------------

        /// <summary>
        /// Reader registration for the "obj" extension; the ShortFormat, processor type and texture
        /// layout style given here are passed to the base ObjectReader.
        /// </summary>
        internal XObjReader() : base(
            false,
            new[] { "obj" },
            new[] { "X-Plane OBJ" },
            new[] { ShortFormat.XOBJ },
            new[] { ObjectProcessorType.SetAlphaTextures },
            false, TextureLayoutStyle.XPlane)
        {
            // The mapping file is looked up next to the application's base directory, in its
            // XPLANE_FSX section.
            _animationMapping = IniReader.ReadSectionDictionary(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "animation_mapping.ini"), "XPLANE_FSX");
        }

        # region -------------------- Helpers --------------------

        /// <summary>
        /// Splits one line on spaces and tabs, drops empty tokens and stops at the first token that
        /// starts with '#'. An end of stream, a blank line or a comment-only line all give an empty
        /// list, which the main loop skips. Example: "VT 1 2 3 # x" gives [VT, 1, 2, 3].
        /// </summary>
        private static List<string> ReadNextLine(StreamReader stream)
        {
            string line = stream.ReadLine();
            var words = new List<string>();

            if (line != null)
            {
                string[] arr = line.Split(' ', '\t');
                foreach (string w in arr)
                {
                    if (w.Length > 0)
                    {
                        if (w.StartsWith("#"))
                            break;

                        words.Add(w);
                    }
                }
            }

            return words;
        }

        # endregion -------------------------------------------

        # region -------------------- Set Up --------------------

        //needed for object processor to have complete sceneModel
        private void SetupRootNode()
        {
            // The root node turns the model by a fixed rotation matrix about the X axis that swaps
            // the Y and Z axes, with one sign flipped. Every animation node and part hangs below
            // it.
            var newNode = new SceneGraphNode();
            var trans = new Transformation();
            trans.SetRotation(1, 0, 0, 0, 0, -1, 0, 1, 0);
            newNode.TransformItems.Add(trans);
            _objectModel.RootNode = newNode;
            // Pushed as the stack base; ResetDefaultMaterial peeks this stack, so it must run
            // after this method.
            _attachNodeStack.Push(newNode);
        }

        /// <summary>
        /// Builds the part for the default material on the current attach node. It then copies the
        /// global specular value, PBR flag and the three texture names onto it, so ATTR_reset
        /// clears per-part attributes but keeps these file-wide settings.
        /// </summary>
        private void ResetDefaultMaterial()
        {
            var blackColor = new Color(0, 0, 0);
            var whiteColor = new Color(1, 1, 1);
            _activePart = _objectModel.GetPart(_attachNodeStack.Peek(), whiteColor, new Color(1, 1, 1), blackColor, new Color(0, 0, 0), NodeRepresentation.External);
            SetSpecularAttributes(_activePart.Material);
            _activePart.Material.IsPbrMaterial = _globalIsPbrMaterial;
            _activePart.Material.DiffuseTexture = _globalDiffuseTexture;
            _activePart.Material.EmissiveTexture = _globalEmissiveTexture;
            _activePart.Material.NormalTexture = _globalNormalTexture;
        }

        private void InitializeObjects()
        {
           // The arrays start empty, not null, because ProcessVertexTable and ProcessIndex grow
           // them from their current Length.
           _objectModel = new ObjectModel(ObjectReaderSettings.Default.UpAxisDefaultZ, -999)
                {PerformDdsVerticalFlip = true, TextureLayoutStyle = TextureLayoutStyle.XPlane};
            _positionList = [];
            _normalList = [];
            _texCoordList = [];
            _indexList = [];
            _lodDict = new Dictionary<int, double[]>();
            _attachNodeStack = new Stack<SceneGraphNode>();
            _animationCountSinceBegin = new Stack<int>();
        }

        private void SetObjectPathAndName(string filename)
        {
            // The model name is the file name without folder or extension.
            _objectModel.Name = Path.GetFileNameWithoutExtension(filename);
            _objectModel.FilePath = filename;
        }

        private Scenery ReturnCurrentObject()
        {
            // The same wrapping is used for both a full read and a rejected header, so callers
            // always get a Scenery with one model.
            var scenery = new Scenery();
            scenery.AddItem(_objectModel);
            return scenery;
        }

        # endregion ------------------------------------

        # region -------------------- Stuff handling while importing -------------

        // process VT
        private void ProcessVertex(List<string> s)
        {
            // four elements plus VT should be in this List -> scan it and store it into array
            if (s.Count < 9)
            {
                // A full VT line has nine tokens: the keyword, position x y z, normal x y z, and
                // texture u v.
                RaiseLogEvent("Incomplete VT entry, skipping vertex", EventLogLevel.Warning);
                return;
            }
            // The long casts keep the slot arithmetic from overflowing int. A VT line beyond the
            // space reserved by POINT_COUNTS is dropped, not written. Example: with room for 4
            // vertices, _vertexTableIndex 4 needs position slot 14, which is past Length 12.
            if ((long)_vertexTableIndex * 3 + 2 >= _positionList.Length ||
                (long)_vertexTableIndex * 3 + 2 >= _normalList.Length ||
                (long)_vertexTableIndex * 2 + 1 >= _texCoordList.Length)
            {
                RaiseLogEvent("More VT entries than declared in POINT_COUNTS, skipping vertex", EventLogLevel.Warning);
                return;
            }
            // Vertex n uses position and normal slots 3n..3n+2 and texture slots 2n..2n+1.
            // Example: n = 5 writes positions 15..17 and texture coordinates 10..11.
            _positionList[_vertexTableIndex * 3 + 0] = Converter.ToFloat(s[1]);
            _positionList[_vertexTableIndex * 3 + 1] = Converter.ToFloat(s[2]);
            _positionList[_vertexTableIndex * 3 + 2] = Converter.ToFloat(s[3]);

            _normalList[_vertexTableIndex * 3 + 0] = Converter.ToFloat(s[4]);
            _normalList[_vertexTableIndex * 3 + 1] = Converter.ToFloat(s[5]);
            _normalList[_vertexTableIndex * 3 + 2] = Converter.ToFloat(s[6]);

            _texCoordList[_vertexTableIndex * 2 + 0] = Converter.ToFloat(s[7]);
            _texCoordList[_vertexTableIndex * 2 + 1] = Converter.ToFloat(s[8]);
            _vertexTableIndex++;
        }

        // Process Points_count, prepare vertex array
        private void ProcessVertexTable(List<string> s)
        {
            // Only the first POINT_COUNTS value, the vertex count, is used; any further counts on
            // the line are ignored.
            int pointCount = Convert.ToInt32(s[1]);
            // every vertex needs its own VT line, so the total can never exceed the file size
            long totalPoints = (long)_positionList.Length / 3 + pointCount;
            // The total is checked against the stream length, since each vertex needs at least one
            // byte of its own VT line. The upper limit keeps three times the total below the int
            // range, so the resize sizes below cannot overflow.
            if (pointCount < 0 || totalPoints > _objReader.BaseStream.Length || totalPoints * 3 > 0x7FFFFFC7)
            {
                RaiseLogEvent("Invalid point count " + s[1] + " in POINT_COUNTS command, skipping vertex table", EventLogLevel.Warning);
                return;
            }
            // The tables grow instead of being replaced, so a second POINT_COUNTS appends space
            // after the existing vertices. Example: 10 vertices held (30 floats) and a count of 4
            // set the index to 10, positions to 42 floats and texture coordinates from 20 to 28.
            _vertexTableIndex = _positionList.Length / 3;
            Array.Resize(ref _positionList, _positionList.Length + 3 * pointCount);
            Array.Resize(ref _normalList, _normalList.Length + 3 * pointCount);
            Array.Resize(ref _texCoordList, _texCoordList.Length + 2 * pointCount);
        }

        // implementation of IDX
        private void ProcessIndex(List<string> s)
        {
            // IDX appends one index at the end of the shared list; TRIS later refers to indices by
            // their position in it.
            int idx = _indexList.Length;
            Array.Resize(ref _indexList, idx + 1);
            int value = Convert.ToInt32(s[1]);
            _indexList[idx] = value;
        }

        // implementation of IDX10
        private void ProcessTenIndices(List<string> s)
        {
            // IDX10 expects exactly ten values after the keyword, read from s[1] to s[10], and
            // appends them in order.
            int idx = _indexList.Length;
            Array.Resize(ref _indexList, idx + 10);
            for (int i = 0; i < 10; i++)
            {
                int value = Convert.ToInt32(s[i + 1]);
                _indexList[idx + i] = value;            
            }
        }

        // TRIS
        private void ProcessTriangles(List<string> s)
        {
            // process IDX
            int startIndex = Convert.ToInt32(s[1]);
            // A count that does not parse as an int becomes -1 through the default argument and
            // the TRIS line is skipped.
            int count = Converter.ToInt(s[2], -1);
            if (count == -1)
            {
                RaiseLogEvent("Invalid count " + s[2] + " in TRIS command, skipping triangles", EventLogLevel.Warning);
                return;
            }
            if (count % 3 != 0)
            {
                RaiseLogEvent("Count " + s[2] + " in TRIS command must be multiple of 3, skipping triangles", EventLogLevel.Warning);
                return;
            }
            // The range test uses long so that a large start plus count cannot wrap around.
            // Example: 12 stored indices allow start 9 with count 3, but not start 10 with count
            // 3.
            if (startIndex < 0 || _indexList.Length < (long)startIndex + count)
            {
                RaiseLogEvent("Not sufficient indices to process, skipping triangles", EventLogLevel.Warning);
                return;
            }

            // get elementsList
            // mind that the vertex order in the triangles must be reversed  'changeVertexOrder' (x=z, z=x)
            uint[] ele = new uint[count];
            // BlockCopy copies raw bytes, so each int index is carried bit for bit into the uint
            // array; offsets and lengths are in bytes, hence the sizeof(int) factors.
            Buffer.BlockCopy(_indexList, startIndex*sizeof(int), ele, 0, count*sizeof(int));
            // change order to consider counter clockwise vertex order in triangle
            // swap elements 0 and 2 in each triangle
            for (int i = 0; i < count; i += 3)
            {
                (ele[i], ele[i+2]) = (ele[i+2], ele[i]);
            }
            // The first TRIS for a part passes the full shared vertex tables together with the
            // indices. Later TRIS on the same part only add indices, which still refer to the same
            // vertex tables. The casts expect parts from GetPart to be MeshPart instances.
            if (((MeshPart)_activePart).NumberOfVertices == 0)
            {
                ((MeshPart)_activePart).SetGeometry(ele, _positionList, _normalList, _texCoordList,
                    null, null, null, null);
            }
            else
            {
                ((MeshPart)_activePart).AppendIndices(ele);
            }
            
        }

        // Set active texture
        private void ProcessTexture(List<string> s)
        {
            // A TEXTURE line without a file name leaves both the global and the part texture
            // unchanged.
            if (s.Count > 1)
            {
                // Stored globally so ATTR_reset keeps the texture; the current part's material is
                // changed in place rather than cloned. TEXTURE_DRAPED goes through this same
                // method.
                _globalDiffuseTexture = s[1];
                _activePart.Material.DiffuseTexture = _globalDiffuseTexture;
            }
        }

        // Set active night texture
        private void ProcessNightTexture(List<string> s)
        {
            if (s.Count > 1)
            {
                // The TEXTURE_LIT file becomes the emissive texture, kept globally like the
                // diffuse one.
                _globalEmissiveTexture = s[1];
                _activePart.Material.EmissiveTexture = _globalEmissiveTexture;
            }
        }

        /// <summary>
        /// Shared by TEXTURE_NORMAL and TEXTURE_MAP normal, so both set the same global and part
        /// normal texture.
        /// </summary>
        private void SetNormalTexture(string filename)
        {
            _globalNormalTexture = filename;
            _activePart.Material.NormalTexture = _globalNormalTexture;
        }

        private void ProcessNormalTexture(List<string> s)
        {
            if (s.Count > 1)
            {
                SetNormalTexture(s[1]);
            }
        }

        private void ProcessTextureMap(List<string> s)
        {
            // TEXTURE_MAP needs both a usage word and a file name; shorter lines are ignored
            // without a warning.
            if (s.Count <= 2)
            {
                return;
            }

            // Only the "normal" usage is mapped; any other usage is logged and otherwise ignored.
            if (s[1] == "normal")
            {
                SetNormalTexture(s[2]);
                return;
            }

            RaiseLogEvent("TEXTURE_MAP usage " + s[1] + " is not supported", EventLogLevel.Warning);
        }

        /// <summary>
        /// Handles both ATTR_layer_group and ATTR_layer_group_draped. The layer name in s[1] is not
        /// used; only the optional offset in s[2] becomes the material Z bias.
        /// </summary>
        private void ProcessLayerGroup(List<string> s)
        {
            var mat = _activePart.Material.Clone();
            if (s.Count > 2)
            {
                mat.ZBias = Converter.ToDouble(s[2]);
            }
            else
            {
                mat.ZBias = -5; // 1 is not enough in X-Plane! So i use -5
            }

            // Switching to the part for the cloned material means triangles read before this line
            // keep the old material, and later TRIS go into a part with the new one.
            _activePart = ObjectModel.GetPart(_attachNodeStack.Peek(), mat, _currentLod);
        }

        private void ProcessDraped(bool draped)
        {
            var mat = _activePart.Material.Clone();
            mat.Draped = draped;
            _activePart = ObjectModel.GetPart(_attachNodeStack.Peek(), mat, _currentLod);
        }

        // LOD parameters in OBJ8
        private void ProcessLod(List<string> s)
        {
            // Provisional LOD numbers count down from the -100 set in ProcessObjFile, so the first
            // ATTR_LOD gets -101 and the second -102. Being unique, they never collide as _lodDict
            // keys.
            _currentLod--;
            var doubles = new double[2];
            doubles[0] = Converter.ToDouble(s[1]);
            // When the far distance is missing, doubles[1] keeps its default of 0.
            if (s.Count > 2) // upper limit is optional, set to 0 then
                doubles[1] = Converter.ToDouble(s[2]);
            _lodDict.Add(_currentLod, doubles);

            var mat = _activePart.Material.Clone();
            _activePart = ObjectModel.GetPart(_attachNodeStack.Peek(), mat, _currentLod);
        }

        // new animation begin
        private void ProcessAnimationBegin()
        {
            // AddAnimationRoot(false) pushes a new child node and a fresh counter of 1 for this
            // block, and moves the active part onto that node.
            AddAnimationRoot(false);
            var mat = _activePart.Material.Clone();
            _activePart = ObjectModel.GetPart(_attachNodeStack.Peek(), mat, _currentLod);
        }

        // this animation part has eneded
        private void ProcessAnimationEnd()
        {
            // Pops as many attach nodes as this ANIM_begin block pushed, which is one plus one per
            // transform added inside it. An ANIM_end with no ANIM_begin at all finds the counter
            // stack empty and is only logged.
            int stackCount = _animationCountSinceBegin.Count > 0 ? _animationCountSinceBegin.Pop() : int.MaxValue;
            // The strict greater-than keeps the root from being popped. Example: ANIM_begin pushes
            // one node, and a following static ANIM_trans pushes one more, raising the counter to
            // 2. The stack then holds 3 nodes, and ANIM_end pops 2, leaving the root.
            if (_attachNodeStack.Count > stackCount)
            {
                for (int i = 0; i < stackCount; i++)
                {
                    _attachNodeStack.Pop();
                }
                // After the pops the active part moves back to the enclosing node, so later
                // triangles are no longer animated by the closed block.
                var mat = _activePart.Material.Clone();
                _activePart = ObjectModel.GetPart(_attachNodeStack.Peek(), mat, _currentLod);
            }
            else
            {
                RaiseLogEvent("Can't process anim_end, no matching anim_begin", EventLogLevel.Warning);
            }
        }

        /// <summary>
        /// ATTR_no_cull calls this with false, which makes the material double-sided; ATTR_cull
        /// turns it back to single-sided.
        /// </summary>
        private void ProcessCull(bool cull)
        {
            var mat = _activePart.Material.Clone();
            mat.DoubleSided = !cull;
            _activePart = ObjectModel.GetPart(_attachNodeStack.Peek(), mat, _currentLod);
        }

        /// <summary>
        /// Visibility codes and LOD moves have to run before CleanUp, which then works on the
        /// finished node and LOD layout.
        /// </summary>
        private void PostProcessObject()
        {
            PostProcessVisibilityConditions();
            PostProcessLod();
            _objectModel.CleanUp(true);
        }

        private void ProcessAmbientRgb(List<string> s)
        {
            var mat = _activePart.Material.Clone();
            // Each of the three RGB attribute commands reads its components from s[1] to s[3] and
            // replaces only that colour on a cloned material.
            mat.AmbientColor = new Color(Converter.ToDouble(s[1]), Converter.ToDouble(s[2]), Converter.ToDouble(s[3]));
            _activePart = ObjectModel.GetPart(_attachNodeStack.Peek(), mat, _currentLod);
        }

        private void ProcessSpecularRgb(List<string> s)
        {
            var mat = _activePart.Material.Clone();
            mat.SpecularColor = new Color(Converter.ToDouble(s[1]), Converter.ToDouble(s[2]), Converter.ToDouble(s[3]));
            _activePart = ObjectModel.GetPart(_attachNodeStack.Peek(), mat, _currentLod);
        }

        private void ProcessEmissionRgb(List<string> s)
        {
            var mat = _activePart.Material.Clone();
            mat.EmissiveColor = new Color(Converter.ToDouble(s[1]), Converter.ToDouble(s[2]), Converter.ToDouble(s[3]));
            _activePart = ObjectModel.GetPart(_attachNodeStack.Peek(), mat, _currentLod);
        }

        private void ProcessPolyOffset(List<string> s)
        {
            var mat = _activePart.Material.Clone();
            // ATTR_poly_os sets the Z bias from its argument directly, unlike ProcessLayerGroup,
            // which reads the offset from the third token.
            mat.ZBias = Converter.ToDouble(s[1]);
            _activePart = ObjectModel.GetPart(_attachNodeStack.Peek(), mat, _currentLod);
        }

        private void ProcessShinyRat(List<string> s)
        {
            var mat = _activePart.Material.Clone();
            // The 0..1 shininess ratio is scaled to a 0..255 specular power. Example: 0.5 gives
            // 127.5.
            mat.SpecularPower = Converter.ToDouble(s[1]) * 255;
            _activePart = ObjectModel.GetPart(_attachNodeStack.Peek(), mat, _currentLod);
        }

        private void ProcessNoBlend(List<string> s)
        {
            var mat = _activePart.Material.Clone();
            // No-blend is mapped to alpha masking: pixels pass the alpha test when their alpha is
            // greater than or equal to the threshold.
            mat.AlphaTestFunction = Material.EAlphaTest.GreaterEqual;
            mat.ZTestAlpha = true;
            mat.AlphaMode = Material.EAlphaMode.Mask;
            // The default threshold of 127 is on the 0..255 scale; an explicit 0..1 value is
            // scaled to it.
            mat.AlphaTestThreshold = s.Count > 1 ? Converter.ToDouble(s[1]) * 255 : 127;
            _activePart = ObjectModel.GetPart(_attachNodeStack.Peek(), mat, _currentLod);
        }

        private void ProcessShadow(bool shadow)
        {
            var mat = _activePart.Material.Clone();
            // NoShadow is the opposite of the flag, so ATTR_shadow clears it and ATTR_no_shadow
            // sets it.
            mat.NoShadow = !shadow;
            _activePart = ObjectModel.GetPart(_attachNodeStack.Peek(), mat, _currentLod);
        }

        private void ProcessLightParam(List<string> s)
        {
            AttachedLight al;
            // Every light gets a name made from the running _lightCount, which smoke effects also
            // advance, so the names stay unique within one read.
            var light = new AttachedLight(LightType.Point, LightCategory.None) { Name = "attachedLight" + _lightCount++ };
            light.Position = new Vector3D(Converter.ToDouble(s[2]), Converter.ToDouble(s[3]), Converter.ToDouble(s[4]));
            al = light;
            // Only the two full_custom_halo types read colour, size, axis and cone values; any
            // other LIGHT_PARAM type keeps just its name and position.
            if (s[1] == "full_custom_halo" || s[1] == "full_custom_halo_night")
                // param1= type (full_custom_halo), 
                // param2..4=xyz, param5..8=r.g,b,a, param9=Size in meter, param10,11,12=axis, 13=angle
            {
                al.Type = LightType.Point;

                if (s.Count >= 9)
                {
                    al.Color = new Color(Converter.ToDouble(s[5]), Converter.ToDouble(s[6]), Converter.ToDouble(s[7]), Converter.ToDouble(s[8]));
                }

                if (s.Count >= 10)
                {
                    // Convert.ToInt32 on a double rounds to the nearest integer with ties to even,
                    // so a size of 2.5 gives a range of 2.
                    al.Range = Convert.ToInt32(Converter.ToDouble(s[9]));
                }

                if (s.Count >= 13)
                {
                    // The normalized axis is turned into a rotation of the light's first transform
                    // that points its X axis along the given direction.
                    var axis = new Vector3D(Converter.ToDouble(s[10]), Converter.ToDouble(s[11]), Converter.ToDouble(s[12])).Normalize();
                    ((Transformation)al.TransformItems[0]).SetRotation(axis, Geometry.Axis.X);
                }

                if (s.Count >= 14)
                {
                    double angle = Converter.ToDouble(s[13]);
                    // The last value is treated as a cosine: the outer cone is its arccosine in
                    // degrees, and the inner cone is 80 percent of that. Example: 0.5 gives an
                    // outer angle of 60 and an inner angle of 48.
                    al.InnerConeAngle = 0.8 * System.Math.Acos(angle) * 180 / System.Math.PI;
                    al.OuterConeAngle = System.Math.Acos(angle) * 180 / System.Math.PI;
                }
            }

            _attachNodeStack.Peek().AddChild(al);
        }

        private void ProcessLightSpillCustom(List<string> s)
        {
            // Exactly 13 or 14 tokens are accepted; a fourteenth token, if present, is not read.
            if (s.Count != 13 && s.Count != 14)
            {
                RaiseLogEvent("LIGHT_SPILL_CUSTOM has invalid number of arguments, skipping this light", EventLogLevel.Warning);
                return;
            }
            var light = new AttachedLight(LightType.Point, LightCategory.None);
            light.Position = new Vector3D(Converter.ToDouble(s[1]), Converter.ToDouble(s[2]), Converter.ToDouble(s[3]));
            double red = Converter.ToDouble(s[4]);
            double green = Converter.ToDouble(s[5]);
            double blue = Converter.ToDouble(s[6]);
            double alpha = Converter.ToDouble(s[7]);
            light.Range = Converter.ToInt(s[8]);
            // Each colour component is taken as an absolute value and capped at 1. Example: (-0.3,
            // 2, 0.5, 1) becomes (0.3, 1, 0.5, 1).
            light.Color = new Color(System.Math.Min(System.Math.Abs(red), 1.0), System.Math.Min(System.Math.Abs(green), 1.0),
                System.Math.Min(System.Math.Abs(blue), 1.0), System.Math.Min(System.Math.Abs(alpha), 1.0));
            var axis = new Vector3D(Converter.ToDouble(s[9]), Converter.ToDouble(s[10]), Converter.ToDouble(s[11])).Normalize();
            ((Transformation) light.TransformItems[0]).SetRotation(axis, Geometry.Axis.X);

            double angle = Converter.ToDouble(s[12]);
            // A value of exactly 1 would give an arccosine of 0 and so a zero-width cone; this
            // case is stored as 180 degrees instead. Example: 0 gives an outer angle of 90 and an
            // inner angle of 72.
            if (angle == 1)
            {
                light.InnerConeAngle = 180;
                light.OuterConeAngle = 180;
            }
            else
            {
                light.InnerConeAngle = 0.8 * System.Math.Acos(angle) * 180 / System.Math.PI;
                light.OuterConeAngle = System.Math.Acos(angle) * 180 / System.Math.PI;
            }

            _attachNodeStack.Peek().AddChild(light);
        }

        private void ProcessLightNamed(List<string> s)
        {
            if (s.Count < 5)
            {
                RaiseLogEvent("Skipping incomplete LIGHT_NAMED definition", EventLogLevel.Warning);
                return;
            }

            // The light mapping file is read on every LIGHT_NAMED line. A name found in its
            // FSX_XPLANE section becomes an effect with the mapped name; any other name stays a
            // point light that keeps its X-Plane name.
            Dictionary<string, string> dictionary = IniReader.ReadSectionDictionary(LightUtils.LightMappingFile, "FSX_XPLANE", true);
            if (dictionary.TryGetValue(s[1], out var value))
            {
                AddLightNamedAsEffect(s, value);
            }
            else
            {
                AddLightNamedAsLight(s);
            }
        }

        void AddLightNamedAsLight(List<string> s)
        {
            var node = new AttachedLight(LightType.Point, LightCategory.None)
            {
                Name = "attachedLight" + _lightCount++,
                XPlaneName = s[1]
            };

            // Position comes from s[2] to s[4]; ReplaceNaNByZero is applied to it before it is
            // stored on the node.
            var pos = new Vector3D(Converter.ToDouble(s[2]), Converter.ToDouble(s[3]), Converter.ToDouble(s[4]));
            pos.ReplaceNaNByZero();
            node.Position = pos; 

            _attachNodeStack.Peek().AddChild(node);
        }

        void AddLightNamedAsEffect(List<string> s, string effectName)
        {
            // The effect gets only the mapped name and a position; unlike lights, it is not given
            // a numbered Name.
            var node = new AttachedEffect { EffectName = effectName };

            var pos = new Vector3D(Converter.ToDouble(s[2]), Converter.ToDouble(s[3]), Converter.ToDouble(s[4]));
            pos.ReplaceNaNByZero();
            node.Position = pos;

            _attachNodeStack.Peek().AddChild(node);
        }

        private void ProcessLightCustom(List<string> s)
        {
            var light = new AttachedLight(LightType.Point, LightCategory.None)
            {
                Name = "attachedLight" + _lightCount++,
                Position = new Vector3D(Converter.ToDouble(s[1]), Converter.ToDouble(s[2]), Converter.ToDouble(s[3]))
            };

            double red = Converter.ToDouble(s[4]);
            double green = Converter.ToDouble(s[5]);
            double blue = Converter.ToDouble(s[6]);
            double alpha = Converter.ToDouble(s[7]);
            // A negative value in any colour component marks the light as flashing. The sign is
            // then removed below, so the colour stays in the 0..1 range. Example: (-1, 0.5, 2, 1)
            // flashes with colour (1, 0.5, 1, 1).
            if (red < 0 || green < 0 || blue < 0 || alpha < 0)
            {
                light.FlashDuration = 1;
            }
            light.Color = new Color(System.Math.Min(System.Math.Abs(red), 1.0), System.Math.Min(System.Math.Abs(green), 1.0),
                System.Math.Min(System.Math.Abs(blue), 1.0), System.Math.Min(System.Math.Abs(alpha), 1.0));
            _attachNodeStack.Peek().AddChild(light);
        }

        // create global colors for specular
        private void ProcessGlobalSpecular(List<string> s)
        {
            // The ratio is stored on the 0..255 scale and then applied to the current part's
            // material in place. ResetDefaultMaterial reapplies it to every later default
            // material. Example: 0.4 gives a power of 102 and a grey specular colour of 0.4.
            _globalSpecular = Converter.ToDouble(s[1]) * 255;
            SetSpecularAttributes(_activePart.Material);
        }

        private void SetSpecularAttributes(Material mat)
        {
            mat.SpecularPower = _globalSpecular;
            // The specular colour is the same value brought back to 0..1 on all three channels, so
            // power and colour always follow each other.
            mat.SpecularColor = new Color(_globalSpecular / 255, _globalSpecular / 255, _globalSpecular / 255);
        }

        private void ProcessNormalMetalness()
        {
            _globalIsPbrMaterial = true;
            _activePart.Material.IsPbrMaterial = _globalIsPbrMaterial;
        }


        /// <summary>
        /// Handles both smoke_white and smoke_black. The command word itself is the lookup key in
        /// the XPLANE_SMOKE section of effect_mapping.ini, which is read again on each call.
        /// Dictionary's indexer throws KeyNotFoundException when the key is missing.
        /// </summary>
        private void ProcessSmoke(List<string> s)
        {
            var smokes = new AttachedEffect
            {
                Name = "AttachedSmoke" + _lightCount++,
                Position = new Vector3D(Converter.ToDouble(s[1]), Converter.ToDouble(s[2]), Converter.ToDouble(s[3]))
            };
            var smokeDictionary = IniReader.ReadSectionDictionary(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "effect_mapping.ini"), "XPLANE_SMOKE");

            smokes.EffectName = smokeDictionary[s[0]];
            _attachNodeStack.Peek().AddChild(smokes);
        }

        # endregion ---------------------------------------

        # region -------------------- File Parsing ----------

        private void ProcessObjFile()
        {
            // Geometry read before any ATTR_LOD is placed on LOD -100; ProcessLod counts down from
            // here.
            _currentLod = -100;

            // About twenty progress reports are made, one each time the stream position passes the
            // next twentieth of the file. Example: a 1000-byte file reports after positions 50,
            // 100 and so on.
            long interval = _objReader.BaseStream.Length / 20;
            long next = interval;

            while (!_objReader.EndOfStream)

            {
                List<string> words = ReadNextLine(_objReader);
                // BaseStream.Position is the byte position of the StreamReader's buffered reads,
                // so it can run ahead of the line just parsed.
                if (next < _objReader.BaseStream.Position)
                {
                    next += interval;
                    RaiseProgressEvent((double)_objReader.BaseStream.Position / _objReader.BaseStream.Length);
                }

                // ReSharper disable once StringLiteralTypo
                if (words.Count == 0 || words[0].StartsWith("#") || words[0] == "SLUNG_LOAD_WEIGHT" || words[0] == "COCKPIT_REGION" || words[0] == "ATTR_cockpit" || words[0] == "ATTR_no_cockpit" || 
                    words[0] == "ATTR_cockpit_region" || words[0] == "ANIM_keyframe_loop" || words[0] == "ATTR_light_level" || words[0] == "ATTR_light_level_reset")
                    continue;
                
                // The comparisons are case-sensitive and use exact word matches; the order of the
                // branches does not matter, because each tests a different word.
                if (words[0] == "POINT_COUNTS")
                {
                    ProcessVertexTable(words);
                }
                else if (words[0] == "VT")
                {
                    ProcessVertex(words);
                }
                else if (words[0] == "IDX")
                {
                    ProcessIndex(words);
                }
                else if (words[0] == "IDX10")
                {
                    ProcessTenIndices(words);
                }
                else if (words[0] == "TRIS")
                {
                    ProcessTriangles(words);
                }
                else if (words[0] == "TEXTURE")
                {
                    ProcessTexture(words);
                }
                else if (words[0] == "TEXTURE_DRAPED")
                {
                    ProcessTexture(words);
                }
                else if (words[0] == "TEXTURE_LIT")
                {
                    ProcessNightTexture(words);
                }
                else if (words[0] == "TEXTURE_NORMAL")
                {
                    ProcessNormalTexture(words);
                }
                else if (words[0] == "TEXTURE_MAP")
                {
                    ProcessTextureMap(words);
                }
                else if (words[0] == "ATTR_no_cull")
                {
                    ProcessCull(false);
                }
                else if (words[0] == "ATTR_cull")
                {
                    ProcessCull(true);
                }
                else if (words[0] == "ATTR_ambient_rgb")
                {
                    ProcessAmbientRgb(words);
                }
                else if (words[0] == "ATTR_specular_rgb")
                {
                    ProcessSpecularRgb(words);
                }
                else if (words[0] == "ATTR_emission_rgb")
                {
                    ProcessEmissionRgb(words);
                }
                else if (words[0] == "ATTR_reset")
                {
                    ResetDefaultMaterial();
                }
                else if (words[0] == "ATTR_poly_os")
                {
                    ProcessPolyOffset(words);
                }
                else if (words[0] == "ATTR_shiny_rat")
                {
                    ProcessShinyRat(words);
                }
                else if (words[0] == "ATTR_no_shadow")
                {
                    ProcessShadow(false);
                }
                else if (words[0] == "ATTR_shadow")
                {
                    ProcessShadow(true);
                }
                else if (words[0] == "ATTR_no_blend")
                {
                    ProcessNoBlend(words);
                }
                else if (words[0] == "ATTR_LOD")
                {
                    ProcessLod(words);
                }
                else if (words[0] == "ATTR_layer_group")
                {
                    ProcessLayerGroup(words);
                }
                else if (words[0] == "ATTR_layer_group_draped")
                {
                    ProcessLayerGroup(words);
                }
                else if (words[0] == "ATTR_draped")
                {
                    ProcessDraped(true);
                }
                else if (words[0] == "ATTR_no_draped")
                {
                    ProcessDraped(false);
                }
                else if (words[0] == "ANIM_begin")
                {
                    ProcessAnimationBegin();
                }
                else if (words[0] == "ANIM_end")
                {
                    ProcessAnimationEnd();
                }
                else if (words[0] == "ANIM_trans")
                {
                    AddTranslationAnimation(words);
                }
                else if (words[0] == "ANIM_rotate")
                {
                    AddRotationAnimation(words);
                }
                else if (words[0] == "ANIM_trans_begin")
                {
                    AddTranslationAnimationBegin(words);
                }
                else if (words[0] == "ANIM_trans_key")
                {
                    AddTranslationAnimationKey(words);
                }
                else if (words[0] == "ANIM_trans_end")
                {
                    AddKeyAnimationEnd();
                }
                else if (words[0] == "ANIM_rotate_begin")
                {
                    AddRotationAnimationBegin(words);
                }
                else if (words[0] == "ANIM_rotate_key")
                {
                    AddRotationAnimationKey(words);
                }
                else if (words[0] == "ANIM_rotate_end")
                {
                    AddKeyAnimationEnd();
                }
                else if (words[0] == "ANIM_hide")
                {
                    ProcessAnimHide(words);
                }
                else if (words[0] == "ANIM_show")
                {
                    ProcessAnimShow(words);
                }
                else if (words[0] == "LIGHT_PARAM")
                {
                    ProcessLightParam(words);
                }
                else if (words[0] == "LIGHT_NAMED")
                {
                    ProcessLightNamed(words);
                }
                else if (words[0] == "LIGHT_SPILL_CUSTOM")
                {
                    ProcessLightSpillCustom(words);
                }
                else if (words[0] == "LIGHT_CUSTOM")
                {
                    ProcessLightCustom(words);
                }
                else if (words[0] == "GLOBAL_specular")
                {
                    ProcessGlobalSpecular(words);
                }
                else if (words[0] == "NORMAL_METALNESS")
                {
                    ProcessNormalMetalness();
                }
                else if (words[0] == "smoke_white")
                {
                    ProcessSmoke(words);
                }
                else if (words[0] == "smoke_black")
                {
                    ProcessSmoke(words);
                }
                else
                {
                    RaiseLogEvent("Unsupported element " + words[0], EventLogLevel.Warning);
                }
            }

            // Runs only after the whole file has been read, since LOD distances and visibility
            // conditions may still change until the last line.
            PostProcessObject();
        }

        # endregion ----------------------

        internal override Scenery ReadFormat(string filename, List<string> liveries = null)
        {
            // The order matters: state must exist before the root node is pushed, and the default
            // material needs that root node on the stack.
            InitializeObjects();
            SetObjectPathAndName(filename);
            SetupRootNode();
            ResetDefaultMaterial();
            // FileShare.ReadWrite lets the file be opened while another process still has it open
            // for writing.
            _objReader = new StreamReader(new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
            // The version check reads the first three lines, so ProcessObjFile starts at the first
            // line after the header. On a failed check the stream is left open here; CleanUp
            // closes it.
            if (!IsValidVersion())
            {
                RaiseLogEvent("This version of X-Plane OBJ is not supported", EventLogLevel.Error);
                // no further processing with this file
                return ReturnCurrentObject();
            }
            ProcessObjFile();
            _objReader.Close();
            return ReturnCurrentObject();
        }

        /// <summary>
        /// Creates a child of the current attach node and makes it the new top. With increment
        /// true, an existing counter for the open block goes up by one. With increment false, or
        /// when no counter exists yet, a new counter of 1 is pushed. Example: inside one
        /// ANIM_begin, two separate transform nodes raise that block's counter from 1 to 3.
        /// </summary>
        private void AddAnimationRoot(bool increment = true)
        {
            var node = new SceneGraphNode();
            _attachNodeStack.Peek().AddChild(node);
            _attachNodeStack.Push(node);
            int nrOfIncrements = 1;

            if (increment && _animationCountSinceBegin.Count > 0)
            {
                nrOfIncrements = _animationCountSinceBegin.Pop() + 1;
            }
            
            _animationCountSinceBegin.Push(nrOfIncrements);
            // The active part follows the new node, so triangles after this point are children of
            // the animated node.
            var mat = _activePart.Material.Clone();
            _activePart = ObjectModel.GetPart(_attachNodeStack.Peek(), mat, _currentLod);
        }

        // all animation relevant keys and values 
        private void AddRotationAnimationBegin(List<string> s)
        {
            _currentAnimation = new Animation();
            
            // ANIM_rotate_begin carries the axis in s[1] to s[3] and the dataref in s[4]; without
            // a dataref the animation is named "none".
            if (s.Count < 5)
            {
                _currentAnimation.Name = "none";
            }
            else if(_animationMapping.ContainsKey(s[4]))
            {
                _currentAnimation.Name = _animationMapping[s[4]];
            }
            else
            {
                _currentAnimation.Name = s[4];
            }

            _currentRotateAxis = new Vector3D(Converter.ToDouble(s[1]), Converter.ToDouble(s[2]), Converter.ToDouble(s[3]));
        }

        // key within the animation
        private void AddRotationAnimationKey(List<string> s)
        {
            // The key takes its time value from s[1] and its angle from s[2], around the axis
            // stored by the last ANIM_rotate_begin.
            var key = new AnimationKeyRotation(Converter.ToDouble(s[1]), _currentRotateAxis, Converter.ToDouble(s[2]));
            _currentAnimation.AddKey(key);
        }

        private void AddTranslationAnimationBegin(List<string> s)
        {
            _currentAnimation = new Animation();
            
            // ANIM_trans_begin carries only the dataref, in s[1], mapped through the same
            // animation name table.
            if (s.Count < 2)
            {
                _currentAnimation.Name = "none";
            }
            else if (_animationMapping.ContainsKey(s[1]))
            {
                _currentAnimation.Name = _animationMapping[s[1]];
            }
            else
            { 
                _currentAnimation.Name = s[1];
            }
        }

        private void AddTranslationAnimationKey(List<string> s)
        {
            // A translation key reads its time value from s[1] and its offset from s[2] to s[4].
            var key = new AnimationKeyTranslation(Converter.ToDouble(s[1]), Converter.ToDouble(s[2]), Converter.ToDouble(s[3]), Converter.ToDouble(s[4]));
            _currentAnimation.AddKey(key);
        }

        private void AddTranslationAnimation(List<string> s)
        {
            // s[0]=name, s[1-3]=first translation vector (x,y,z), s[4-6]=second translation vector, s[7]=t1, s[8]=t2
            var anim = new Animation{Name = "none"};
            // The dataref in s[9] is optional; without it the animation stays "none". Without t1
            // and t2 both keys get time 0.
            if (s.Count>9)
            {
                string name = s[9];
                anim.Name = _animationMapping.GetValueOrDefault(name, name);
            }

            // get t1 and t2
            double t = 0;
            if (s.Count>7)
            {
                t = Converter.ToDouble(s[7]);
            }
            AnimationKeyTranslation key = new AnimationKeyTranslation(t, Converter.ToDouble(s[1]), Converter.ToDouble(s[2]), Converter.ToDouble(s[3]));
            anim.AddKey(key);
            if (s.Count>8)
            {
                t = Converter.ToDouble(s[8]);
            }
            AnimationKeyTranslation key2 = new AnimationKeyTranslation(t, Converter.ToDouble(s[4]), Converter.ToDouble(s[5]), Converter.ToDouble(s[6]));
            // The second key is added only when it compares unequal to the first. A "none"
            // animation left with one key is then treated by AddAnimation as a static transform.
            if (key2 != key)
            {
                anim.AddKey(key2);
            }
            
            anim.SortKeys();
            anim.RemoveNegativeTime();
            AddAnimation(anim);
        }

        private void ProcessAnimHide(List<string> s)
        {
            // Tokens s[1] and s[2] are the two bounds and s[3] is the dataref, named variable
            // here.
            var dataRef = s[1];
            var points = s[2];
            var variable = s[3];

            var node = _attachNodeStack.Peek();

            var condition = node.VisibilityCondition;
            // The condition is kept in postfix order, with operands before operators. Example:
            // ANIM_hide 0 1 sim/x gives "sim/x 0 <= sim/x 1 >= ||". A further hide on the same
            // node is joined to the existing condition with a trailing "&&".
            var newCondition = $"{variable} {dataRef} <= {variable} {points} >= ||";
            if (string.IsNullOrEmpty(condition))
                node.VisibilityCondition = newCondition;
            else
                node.VisibilityCondition = condition + " " + newCondition + " &&";
        }

        private void ProcessAnimShow(List<string> s)
        {
            // ANIM_show only extends a condition that an earlier ANIM_hide started on the same
            // node; on its own it adds nothing.
            if (string.IsNullOrEmpty(_attachNodeStack.Peek().VisibilityCondition))
                return;

            string dataRef = s[1];
            string points = s[2];
            string variable = s[3];

            var node = _attachNodeStack.Peek();

            var condition = node.VisibilityCondition;
            var newCondition = $"{variable} {dataRef} >= {variable} {points} <= &&";
            // The show range is appended and joined with "||". Example: after the hide above,
            // ANIM_show 0.5 1 sim/x appends "sim/x 0.5 >= sim/x 1 <= && ||".
            node.VisibilityCondition = condition + " " + newCondition + " ||";
        }

        private void AddAnimation(Animation anim)
        {
            // process none animation
            if (anim.Name == "none" && anim.Keys.Count == 1)
            {
                // A "none" animation with a single key is a fixed offset. It gets its own node
                // holding a plain transformation taken at time 0, and it sets _prevWasNone.
                AddAnimationRoot();
                _attachNodeStack.Peek().TransformItems.Add(anim.GetTransformation(0));
                _prevWasNone = true;
                return;
            }

            // An animated transform that directly follows a static one goes onto that same node;
            // otherwise it gets a new node. Example: a static ANIM_trans followed by a keyed
            // ANIM_rotate shares one node.
            if (!_prevWasNone)
            {
                AddAnimationRoot();
            }

            _attachNodeStack.Peek().TransformItems.Add(anim);
            _prevWasNone = false;
        }

        private void AddRotationAnimation(List<string> s)
        {
            // s[0]=name, s[1-3]=rotation axis, s[4]=angle1, s[5]=angle2, s[6]=t1, s[7]=t2
            var anim = new Animation {Name = "none"};
            if (s.Count > 8)
            {
                var name = s[8];
                anim.Name = _animationMapping.GetValueOrDefault(name, name);
            }

            var axis = new Vector3D(Converter.ToDouble(s[1]), Converter.ToDouble(s[2]), Converter.ToDouble(s[3]));

            // get t1 and t2
            double t = 0;
            if (s.Count > 6)
            {
                t = Converter.ToDouble(s[6]);
            }
            var key = new AnimationKeyRotation(t, axis, Converter.ToDouble(s[4]));
            anim.AddKey(key);
            if (s.Count > 7)
            {
                t = Converter.ToDouble(s[7]);
            }
            var key2 = new AnimationKeyRotation(t, axis, Converter.ToDouble(s[5]));
            if (key2 != key)
            {
                anim.AddKey(key2);
            }

            anim.SortKeys();
            anim.RemoveNegativeTime();
            AddAnimation(anim);
        }

        // after animation has started, added keys are added to animation object
        // and the animation object is then pushed into active SceneObject
        private void AddKeyAnimationEnd()
        {
            // ANIM_trans_end and ANIM_rotate_end both come here. Unlike the single-line forms, the
            // collected keys are not sorted before the animation is attached.
            _currentAnimation.RemoveNegativeTime();
            AddAnimation(_currentAnimation);
        }

        private void PostProcessVisibilityConditions()
        {
            // Only nodes with a non-empty condition are visited; each condition string is replaced
            // by the value AddNewVisibilityCode returns for it.
            var conditionsNodes = _objectModel.NodeList.Where(node => !string.IsNullOrEmpty(node.VisibilityCondition));

            foreach (var node in conditionsNodes)
            {
                node.VisibilityCondition = ModelDef.Instance.AddNewVisibilityCode(node.VisibilityCondition);
            }
        }

        private void PostProcessLod()
        {
            // Without any ATTR_LOD all geometry sits on LOD -100 and is moved to LOD 100 in one
            // step.
            if(_lodDict.Count==0)          
            {
                _objectModel.MoveLod(-100, 100);
                return;
            }

            var lodCalc = new LodCalculator(_objectModel);
            // Each provisional LOD is moved to the LOD that LodCalculator gives for its near and
            // far distances. Parts still on -100, made before the first ATTR_LOD, are not moved in
            // this branch.
            foreach (var entry in _lodDict)
            {
                int newLod = lodCalc.GetLod(entry.Value[0], entry.Value[1]);
                _objectModel.MoveLod(entry.Key, newLod);
            }
        }

        private string ReadLine()
        {
            // Used only for the header check. A line starting with '#' becomes empty, and text
            // after a later '#' is cut off and trimmed; lines without '#' are returned untrimmed.
            string word = _objReader.ReadLine();
            if (word == null)
                return null;
            if (word.StartsWith("#"))
                return string.Empty;
            if (word.Contains("#"))
                return word.Substring(0, word.IndexOf("#", StringComparison.Ordinal)).Trim();
            return word;
        }

        private bool IsValidVersion()
        {
            try
            {
                var firstLine1 = ReadLine();
                var secondLine1 = ReadLine();
                var objectString = ReadLine();
                // The first header line is read but not checked. The second must be exactly "800"
                // and the third exactly "OBJ", so stray spaces without a comment fail the check.
                if (secondLine1 == "800" && objectString == "OBJ")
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

        # region --- Static functions ----

        /// <summary>
        /// Checks only that the third line reads "OBJ" once trimmed and stripped of a "//" comment;
        /// the version line is not checked here. A file shorter than three lines, or any read
        /// error, gives false.
        /// </summary>
        public static bool IsXPlaneObj(string filename)
        {
            try
            {
                using (var reader = new StreamReader(filename))
                {
                    reader.ReadLine();
                    reader.ReadLine();
                    string version = reader.ReadLine();
                    reader.Close();

                    if (version == null)
                    {
                        return false;
                    }

                    version = version.Trim();
                    if (version.Contains("//"))
                    {
                        int iCommentStarts = version.IndexOf("//", StringComparison.Ordinal);
                        version = version.Substring(0, iCommentStarts).Trim();
                    }

                    return version == "OBJ";
                }
            }
            catch
            {
                return false;
            }
        }
        # endregion -------------

        public override bool CanRead(string filename)
        {
            // The extension test ignores case through ToLower; the content check runs only for
            // ".obj" files.
            return Path.GetExtension(filename.ToLower()) == ".obj" && IsXPlaneObj(filename);
        }

        internal override void CleanUp()
        {
            // Closes a stream that may still be open, for example after a header that failed the
            // check in ReadFormat.
            if (_objReader != null)
                _objReader.Close();
            _objReader = null;

            _positionList = null;
            _normalList = null;
            _texCoordList = null;
            _indexList = null;
            _lodDict = null;
            _attachNodeStack = null;
            _objectModel = null;
            _activePart = null;
            _animationCountSinceBegin = null;
            _currentAnimation = null;
            _currentRotateAxis = null;
            // All per-read state goes back to its start values, so the next ReadFormat starts
            // fresh after InitializeObjects.
            _currentLod = 0;
            _globalSpecular = 0;
            _globalIsPbrMaterial = false;
            _globalDiffuseTexture = string.Empty;
            _globalEmissiveTexture = string.Empty;
            _globalNormalTexture = string.Empty;
            _lightCount = 0;
            _vertexTableIndex = 0;
            _animationCountSinceBegin = null;
            _prevWasNone = false;
            // The mapping is read once in the constructor and kept, so the same instance keeps
            // mapping animation names.
        }
    }
}
