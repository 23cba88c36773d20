/*
 * Parses an X-Plane OBJ text file line by line into an ObjectModel, which it returns wrapped in a
 * Scenery. ReadFormat resets state, builds a root node with a quarter-turn rotation about X,
 * creates a default part and checks the three-line header; ProcessObjFile then dispatches each
 * tokenized line on its first word. POINT_COUNTS sizes flat position, normal and
 * texture-coordinate arrays that VT lines fill, and IDX/IDX10 append to an index array that TRIS
 * slices into the active part. Material directives switch _activePart to a part with a changed
 * material. Animation directives push scene nodes onto _attachNodeStack, so later parts, lights
 * and effects attach beneath them; after the last line, LOD placeholders are remapped.
 */
using EvviRex.Geometry;
using EvviRex.Interfaces.Events;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Object.DataModel.Interfaces;
using EvviRex.Utils;
using System.Collections.Generic;
using System.IO;
using static EvviRex.Object.DataModel.Material;

namespace EvviRex.Object.Reader.X_Plane
{
    /// <summary>
    /// Holds all parse state in instance fields, so one instance reads one file at a time;
    /// ReadFormat rebuilds most of that state and CleanUp clears it.
    /// </summary>
    public class XobjReader : ObjectReader
    {
        #region Constructor
        //--------------------------------------------------------------------
        internal XobjReader() : base(false, new string[] { "obj" },
                                              new string[] { "X-Plane OBJ" },
                                              new ShortFormat[] { ShortFormat.XPLANE },
                                              new ObjectProcessorType[] { ObjectProcessorType.DISBALE_ELEVATION_DATA,
                                                                          ObjectProcessorType.SCALE_FOR_JETWAY,
                                                                          ObjectProcessorType.SWAP_XZ },
                                                                          false,
                                                                          TextureLayoutStyle.UVMAP)
        {
            // The mapping file is looked up next to the application's base directory. Its
            // XPLANE_FSX section translates X-Plane animation names into the names stored on
            // Animation objects. The mapping is loaded once per reader instance and CleanUp does
            // not clear it.
            string animation_mapping_path = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "animation_mapping.ini");
            _animationMapping = IniReader.ReadSectionDictionary(animation_mapping_path, "XPLANE_FSX");
        }
        #endregion

        #region Methods
        //--------------------------------------------------------------------
        public static List<string> ReadNextLine(StreamReader stream)
        {
            // Returns null at end of stream, which yields an empty word list rather than an
            // exception.
            string line = stream.ReadLine();

            List<string> words = new List<string>();
            if (line != null)
            {
                // Splitting on both space and tab can produce empty strings for repeated
                // separators; the length check drops them.
                foreach (string s in line.Split(new char[] { ' ', '\t' }))
                {
                    if (s.Length > 0)
                    {
                        // A word starting with '#' ends the line, so "VT 1 2 3 # note" yields VT,
                        // 1, 2, 3. A '#' inside a word, as in "a#b", is kept.
                        if (s.StartsWith("#"))
                            break;
                        words.Add(s);
                    }
                }
            }

            return words;
        }
        //--------------------------------------------------------------------
        private void SetupRootNode()
        {
            // The root node carries only the axis-change rotation, so every geometry, light and
            // animation node built later inherits it.
            SceneGraphNode asSgn = new SceneGraphNode();
            Transformation rotAsSgn = new Transformation();
            // The matrix rows (1,0,0), (0,0,-1) and (0,1,0) keep X unchanged and exchange Y and Z
            // with one sign flip, which is a quarter turn about the X axis.
            rotAsSgn.SetRotation(1, 0, 0,
                                     0, 0, -1,
                                     0, 1, 0);
            asSgn.TransformItems.Add(rotAsSgn);
            _objectModel.RootNode = asSgn;

            // The root is pushed first, so _attachNodeStack is never empty during parsing.
            // ProcessAnimationEnd refuses to pop it.
            _attachNodeStack.Push(asSgn);
        }
        //--------------------------------------------------------------------
        private void ResetDefaultMaterial()
        {
            Color ambientColor = new Color(1.0, 1.0, 1.0);
            Color diffuseColor = new Color(1.0, 1.0, 1.0);
            Color specularColor = new Color(0.0, 0.0, 0.0);
            Color emissiveColor = new Color(0.0, 0.0, 0.0);
            // The part is taken under whatever node is currently on top of the attach stack.
            // ATTR_reset therefore keeps the current animation nesting and only restores white
            // ambient and diffuse with black specular and emissive.
            _activePart = _objectModel.GetPart(_attachNodeStack.Peek(), ambientColor, diffuseColor, specularColor, emissiveColor);
            // File-wide settings from GLOBAL_specular, NORMAL_METALNESS and the TEXTURE commands
            // are re-applied, so a reset does not lose textures or specular set earlier in the
            // file.
            SetSpecularAttributes(_activePart.Material);
            _activePart.Material.IsPBRMaterial = _globalIsPbrMaterial;
            _activePart.Material.DiffuseTexture = _globalDiffuseTexture;
            _activePart.Material.EmissiveTexture = _globalEmissiveTexture;
            _activePart.Material.BumpTexture = _globalBumpTexture;
        }
        //--------------------------------------------------------------------
        private void InitializeObjects()
        {
            // Creates a new model for each read; everything before this call that touches
            // _objectModel would be operating on the previous file's model or on null.
            _objectModel = new ObjectModel(ObjectReaderSettings.Default.UpAxis, -999);

            // The arrays start empty rather than null, because ProcessVertexTable, ProcessIndex
            // and ProcessTenIndices grow them with Array.Resize and read their current Length.
            _positionList = new float[0];
            _normalList = new float[0];
            _texCoordList = new float[0];
            _indexList = new int[0];
            // Keys are the negative placeholder LOD numbers handed out by ProcessLod; values are
            // the near and far distances of that level.
            _lodDict = new Dictionary<int, double[]>();

            _attachNodeStack = new Stack<SceneGraphNode>();
            // Each entry counts how many nodes were pushed since the matching ANIM_begin, so
            // ANIM_end knows how many to pop.
            _animationCountSinceBegin = new Stack<int>();
        }
        //--------------------------------------------------------------------
        private void SetObjectPathAndName(string filename)
        {
            // The model name is the file name without directory or extension, so "C:\a\tower.obj"
            // gives "tower".
            _objectModel.Name = Path.GetFileNameWithoutExtension(filename);
            _objectModel.FilePath = filename;
            _objectModel.TextureLayoutStyle = TextureLayoutStyle.UVMAP;
        }
        //--------------------------------------------------------------------
        private Scenery ReturnCurrentObject()
        {
            // Wraps the single model in a new Scenery on every call; the same path serves both a
            // successful parse and a failed version check.
            Scenery currObject = new Scenery();
            currObject.AddItem(_objectModel);
            return currObject;
        }
        //--------------------------------------------------------------------
        private void ProcessVertex(List<string> s)
        {
            // Stops once the write index reaches the capacity of any of the three arrays. Each
            // vertex uses 3 position floats, 3 normal floats and 2 texture floats, hence the
            // divisions by 3 and 2.
            if (_vertexTableIndex >= _positionList.Length / 3 ||
                _vertexTableIndex >= _normalList.Length / 3 ||
                _vertexTableIndex >= _texCoordList.Length / 2)
            {
                RaiseLogEvent("VT exceeds vertex count declared in POINT_COUNTS, skipping vertex", EventLogLevel.LOGLEVEL_WARN);
                return;
            }

            // Words 1 to 3 are x, y, z, words 4 to 6 the normal and words 7 and 8 the texture u
            // and v. An unparsable value becomes 0.
            _positionList[_vertexTableIndex * 3] = Converter.ToFloat(s[1], 0.0f);
            _positionList[_vertexTableIndex * 3 + 1] = Converter.ToFloat(s[2], 0.0f);
            _positionList[_vertexTableIndex * 3 + 2] = Converter.ToFloat(s[3], 0.0f);
            _normalList[_vertexTableIndex * 3] = Converter.ToFloat(s[4], 0.0f);
            _normalList[_vertexTableIndex * 3 + 1] = Converter.ToFloat(s[5], 0.0f);
            _normalList[_vertexTableIndex * 3 + 2] = Converter.ToFloat(s[6], 0.0f);

            _texCoordList[_vertexTableIndex * 2] = Converter.ToFloat(s[7], 0.0f);
            _texCoordList[_vertexTableIndex * 2 + 1] = Converter.ToFloat(s[8], 0.0f);

            // Advances to the next slot; ProcessVertexTable sets the starting slot.
            _vertexTableIndex++;
        }
        //--------------------------------------------------------------------
        private void ProcessVertexTable(List<string> s)
        {
            // The number of vertices to reserve is the first argument of POINT_COUNTS.
            int count = System.Convert.ToInt32(s[1]);

            // every vertex needs its own VT line, so the count can't exceed the file size
            if (count < 0 ||
                count > _objReader.BaseStream.Length ||
                (long)_positionList.Length + 3L * count > int.MaxValue ||
                (long)_normalList.Length + 3L * count > int.MaxValue ||
                (long)_texCoordList.Length + 2L * count > int.MaxValue)
            {
                // The count is bounded by the file's byte length, since each vertex needs a VT
                // line of several bytes. The 64-bit sums keep the resized array lengths within int
                // range, so a huge count is rejected instead of overflowing.
                RaiseLogEvent("Invalid vertex count " + s[1] + " in POINT_COUNTS command, skipping vertex table", EventLogLevel.LOGLEVEL_WARN);
                return;
            }

            // Starts writing VT lines right after the vertices already stored. With 4 existing
            // vertices and POINT_COUNTS 2, writing begins at slot 4 and the arrays grow to 18
            // position, 18 normal and 12 texture floats.
            _vertexTableIndex = _positionList.Length / 3;

            System.Array.Resize(ref _positionList, _positionList.Length + 3 * count);
            System.Array.Resize(ref _normalList, _normalList.Length + 3 * count);
            System.Array.Resize(ref _texCoordList, _texCoordList.Length + 2 * count);
        }
        //--------------------------------------------------------------------
        private void ProcessIndex(List<string> s)
        {
            // Grows the index array by exactly one element per IDX line, keeping earlier indices
            // in place.
            int len = _indexList.Length;
            System.Array.Resize(ref _indexList, len + 1);

            int index = System.Convert.ToInt32(s[1]);
            _indexList[len] = index;
        }
        //--------------------------------------------------------------------
        private void ProcessTenIndices(List<string> s)
        {
            // Each IDX10 line must carry ten indices in words 1 to 10; all are appended in order
            // after the existing ones.
            int currLen = _indexList.Length;
            System.Array.Resize(ref _indexList, currLen + 10);

            for (int i = 0; i < 10; i++)
            {
                int index = System.Convert.ToInt32(s[i + 1]);
                _indexList[currLen + i] = index;
            }
        }
        //--------------------------------------------------------------------
        private void ProcessTriangles(List<string> s)
        {
            // TRIS takes an offset into the accumulated index array and a count of indices, not of
            // triangles.
            int offset = System.Convert.ToInt32(s[1]);
            // Uses -1 as the failure value for an unparsable count, so a literal -1 is rejected
            // the same way.
            int count = Converter.ToInt(s[2], -1);
            if (count == -1)
            {
                RaiseLogEvent("Invalid count " + s[2] + " in TRIS command, skipping triangles", EventLogLevel.LOGLEVEL_WARN);
                return;
            }

            if (count % 3 != 0)
            {
                RaiseLogEvent("Count " + s[2] + " in TRIS command must be multiple of 3, skipping triangles", EventLogLevel.LOGLEVEL_WARN);
                return;
            }

            // Requires the full slice to exist. With offset 6 and count 3, at least 9 indices must
            // have been read.
            if (_indexList.Length < (offset + count))
            {
                RaiseLogEvent("Not sufficient indices to process, skipping triangles", EventLogLevel.LOGLEVEL_WARN);
                return;
            }

            uint[] idx = new uint[count];
            // BlockCopy works in bytes, so offset and count are multiplied by the 4-byte size of
            // int and uint. The bit patterns are copied unchanged into the unsigned array.
            System.Buffer.BlockCopy(_indexList, offset * 4, idx, 0, count * 4);

            // correct culling direction
            for (int i = 0; i < count; i += 3)
            {
                // Swapping the first and third index of each triangle reverses its winding:
                // (0,1,2) becomes (2,1,0).
                uint oldIdx = idx[i];
                idx[i] = idx[i + 2];
                idx[i + 2] = oldIdx;
            }

            // The first TRIS on a part hands over the whole vertex arrays with its indices; later
            // TRIS on the same part only append indices. This relies on _activePart being a
            // MeshPart.
            if (((MeshPart)_activePart).NumberOfVertices == 0)
                ((MeshPart)_activePart).SetGeometry(idx, _positionList, _normalList, _texCoordList);
            else
                ((MeshPart)_activePart).AppendIndices(idx);
        }
        //--------------------------------------------------------------------
        private void ProcessTexture(List<string> s)
        {
            if (s.Count > 1)
            {
                // The texture is stored twice: in the global field, so ResetDefaultMaterial can
                // re-apply it, and directly on the current material. That material is changed in
                // place rather than cloned.
                _globalDiffuseTexture = s[1];
                _activePart.Material.DiffuseTexture = _globalDiffuseTexture;
            }
        }
        //--------------------------------------------------------------------
        private void ProcessNightTexture(List<string> s)
        {
            if (s.Count > 1)
            {
                // The lit texture follows the same pattern as the diffuse texture and becomes the
                // emissive texture of the current and any reset material.
                _globalEmissiveTexture = s[1];
                _activePart.Material.EmissiveTexture = _globalEmissiveTexture;
            }
        }
        //--------------------------------------------------------------------
        private void ProcessBumpTexture(List<string> s)
        {
            if (s.Count > 1)
            {
                // The normal map is kept as the bump texture, both globally and on the current
                // material in place.
                _globalBumpTexture = s[1];
                _activePart.Material.BumpTexture = _globalBumpTexture;
            }
        }
        //--------------------------------------------------------------------
        private void ProcessLayerGroup(List<string> s)
        {
            // Material changes work on a clone, so the part that already owns the old material
            // keeps it. The next TRIS goes to the part returned for the changed material.
            Material mat = _activePart.Material.Clone();
            // The offset is the third word; ATTR_layer_group "objects" 2 gives a Z bias of 2. When
            // only the group name is given, the bias is -5.0.
            if (s.Count > 2)
                mat.ZBias = Converter.ToDouble(s[2], 0.0);
            else
                mat.ZBias = -5.0;

            // Every part lookup uses the node on top of the attach stack and the current LOD, so
            // geometry stays under the active animation node and level.
            _activePart = _objectModel.GetPart(_attachNodeStack.Peek(), mat, _currentLod, false);
        }
        //--------------------------------------------------------------------
        private void ProcessDraped(bool draped)
        {
            Material mat = _activePart.Material.Clone();
            // ATTR_draped sets and ATTR_no_draped clears the flag on a cloned material.
            mat.Draped = draped;
            _activePart = _objectModel.GetPart(_attachNodeStack.Peek(), mat, _currentLod, false);
        }
        //--------------------------------------------------------------------
        private void ProcessLod(List<string> s)
        {
            // Placeholder LODs count down from -100, which ProcessObjFile sets. The first ATTR_LOD
            // uses -101 and the second -102, so keys never collide in _lodDict.
            _currentLod--;

            double[] lodRanges = new double[2];
            // Word 1 is the near distance and word 2 the far distance; without a second word the
            // far value stays 0.
            lodRanges[0] = Converter.ToDouble(s[1], 0.0);
            if (s.Count > 2)
                lodRanges[1] = Converter.ToDouble(s[2], 0.0);
            _lodDict.Add(_currentLod, lodRanges);

            Material mat = _activePart.Material.Clone();
            // Geometry after ATTR_LOD goes into a part on the new placeholder level, which
            // PostProcessLods later renames.
            _activePart = _objectModel.GetPart(_attachNodeStack.Peek(), mat, _currentLod, false);
        }
        //--------------------------------------------------------------------
        private void ProcessAnimationBegin()
        {
            // Starts a new count frame of 1 for this ANIM_begin rather than incrementing an
            // enclosing block's count.
            AddAnimationRoot(false);

            Material mat = _activePart.Material.Clone();
            _activePart = _objectModel.GetPart(_attachNodeStack.Peek(), mat, _currentLod, false);
        }
        //--------------------------------------------------------------------
        private void ProcessAnimationEnd()
        {
            // An empty count stack gives int.MaxValue, which can never be below the node count, so
            // an unmatched ANIM_end falls through to the warning.
            int count = _animationCountSinceBegin.Count > 0 ? _animationCountSinceBegin.Pop() : int.MaxValue;
            // The strict comparison keeps at least the root node on the stack. With the root plus
            // 2 pushed nodes and a count of 2, 3 > 2 allows popping back to the root.
            if (_attachNodeStack.Count > count)
            {
                for (int i = 0; i < count; i++)
                    _attachNodeStack.Pop();

                Material mat = _activePart.Material.Clone();
                // After popping, later geometry goes into a part under the restored parent node.
                _activePart = _objectModel.GetPart(_attachNodeStack.Peek(), mat, _currentLod, false);
            }
            else
                RaiseLogEvent("Can't process anim_end, no matching anim_begin", EventLogLevel.LOGLEVEL_WARN);
        }
        //--------------------------------------------------------------------
        private void ProcessCull(bool cull)
        {
            Material mat = _activePart.Material.Clone();
            // ATTR_cull gives single-sided and ATTR_no_cull double-sided material.
            mat.DoubleSided = !cull;
            _activePart = _objectModel.GetPart(_attachNodeStack.Peek(), mat, _currentLod, false);
        }
        //--------------------------------------------------------------------
        private void PostProcessObject()
        {
            // LODs are renamed before CleanUp, so cleanup sees the final level numbers.
            PostProcessLods();
            _objectModel.CleanUp(true);
        }
        #endregion
        //--------------------------------------------------------------------
        private void ProcessAmbientRgb(List<string> s)
        {
            // The three words are red, green and blue; a missing word throws from the list
            // indexer, and an unparsable one becomes 0.
            Material mat = _activePart.Material.Clone();
            mat.AmbientColor = new Color(
                Converter.ToDouble(s[1], 0.0),
                Converter.ToDouble(s[2], 0.0),
                Converter.ToDouble(s[3], 0.0));
            _activePart = _objectModel.GetPart(_attachNodeStack.Peek(), mat, _currentLod, false);
        }
        //--------------------------------------------------------------------
        private void ProcessSpecularRgb(List<string> s)
        {
            // Unlike GLOBAL_specular, this sets only the specular color on a cloned material and
            // leaves specular power unchanged.
            Material mat = _activePart.Material.Clone();
            mat.SpecularColor = new Color(
                Converter.ToDouble(s[1], 0.0),
                Converter.ToDouble(s[2], 0.0),
                Converter.ToDouble(s[3], 0.0));
            _activePart = _objectModel.GetPart(_attachNodeStack.Peek(), mat, _currentLod, false);
        }
        //--------------------------------------------------------------------
        private void ProcessEmissionRgb(List<string> s)
        {
            // Sets emissive color on a clone; textures and other attributes of the active material
            // carry over.
            Material mat = _activePart.Material.Clone();
            mat.EmissiveColor = new Color(
                Converter.ToDouble(s[1], 0.0),
                Converter.ToDouble(s[2], 0.0),
                Converter.ToDouble(s[3], 0.0));
            _activePart = _objectModel.GetPart(_attachNodeStack.Peek(), mat, _currentLod, false);
        }
        //--------------------------------------------------------------------
        private void ProcessPolyOffset(List<string> s)
        {
            Material mat = _activePart.Material.Clone();
            // ATTR_poly_os writes its single argument straight into ZBias, the same field
            // ATTR_layer_group uses.
            mat.ZBias = Converter.ToDouble(s[1], 0.0);
            _activePart = _objectModel.GetPart(_attachNodeStack.Peek(), mat, _currentLod, false);
        }
        //--------------------------------------------------------------------
        private void ProcessShinyRat(List<string> s)
        {
            Material mat = _activePart.Material.Clone();
            // The 0..1 ratio is scaled to 0..255, so 0.5 gives a specular power of 127.5.
            mat.SpecularPower = Converter.ToDouble(s[1], 0.0) * 255.0;
            _activePart = _objectModel.GetPart(_attachNodeStack.Peek(), mat, _currentLod, false);
        }
        //--------------------------------------------------------------------
        private void ProcessNoBlend(List<string> s)
        {
            Material mat = _activePart.Material.Clone();
            // Switches the clone to alpha clipping: pixels pass when alpha is greater than the
            // threshold.
            mat.AlphaTestFunction = EAlphaTest.GREATER;
            mat.ZTestAlpha = true;
            mat.AlphaMode = EAlphaMode.Clip;
            // The threshold is on a 0..255 scale. With no argument it is 127; "ATTR_no_blend 0.5"
            // gives 127.5.
            mat.AlphaTestThreshold = s.Count <= 1 ? 127.0 : Converter.ToDouble(s[1], 0.0) * 255;
            _activePart = _objectModel.GetPart(_attachNodeStack.Peek(), mat, _currentLod, false);
        }
        //--------------------------------------------------------------------
        private void ProcessShadow(bool shadow)
        {
            Material mat = _activePart.Material.Clone();
            // ATTR_shadow clears and ATTR_no_shadow sets NoShadow on a cloned material.
            mat.NoShadow = !shadow;
            _activePart = _objectModel.GetPart(_attachNodeStack.Peek(), mat, _currentLod, false);
        }
        //--------------------------------------------------------------------
        private void ProcessLightParam(List<string> s)
        {
            // Word 1 is the parameterized light's name and words 2 to 4 its position. The shared
            // counter numbers lights and smoke effects together, giving names like attachedLight0
            // and AttachedSmoke1.
            AttachedLight lightBulb = new AttachedLight(LightType.Value, LightCategory.Runway) { Name = "attachedLight" + _lightCount++, Position = new Geometry.Vector3D(Converter.ToDouble(s[2], 0.0), Converter.ToDouble(s[3], 0.0), Converter.ToDouble(s[4], 0.0)) };

            AttachedLight actualLight = lightBulb;
            // Only the two custom-halo names get cone settings; any other parameter name produces
            // a plain light at that position, and the name itself is not stored.
            if (s[1] == "full_custom_halo" || s[1] == "full_custom_halo_night")
            {
                actualLight.Type = LightType.Cone;
                if (s.Count >= 9)
                    actualLight.Color = new Color(Converter.ToDouble(s[5], 0.0), Converter.ToDouble(s[6], 0.0), Converter.ToDouble(s[7], 0.0), Converter.ToDouble(s[8], 0.0));
                if (s.Count >= 10)
                    actualLight.Range = System.Convert.ToInt32(Converter.ToDouble(s[9], 0.0));
                if (s.Count >= 13)
                {
                    // The direction is normalized before it is turned into a rotation on the
                    // light's first transform item.
                    Vector3D dir = new Geometry.Vector3D(Converter.ToDouble(s[10], 0.0), Converter.ToDouble(s[11], 0.0), Converter.ToDouble(s[12], 0.0)).Normalize();
                    /* rotate light in opengl-representation */
                    (actualLight.TransformItems[0] as Transformation).SetRotation(dir);
                }
                if (s.Count >= 14)
                {
                    double attenuation = Converter.ToDouble(s[13], 0.0);
                    // The parameter is the cosine of the outer half-angle. For 0.5, acos gives 60
                    // degrees outer and 0.8 times that, 48 degrees, inner. Values outside -1..1
                    // make Math.Acos return NaN.
                    actualLight.InnerConeAngle = 0.8 * System.Math.Acos(attenuation) * 180.0 / System.Math.PI;
                    actualLight.OuterConeAngle = System.Math.Acos(attenuation) * 180.0 / System.Math.PI;
                }
            }
            // Lights attach to the node on top of the attach stack, so they follow the active
            // animation.
            _attachNodeStack.Peek().AddChild(actualLight);
        }
        //--------------------------------------------------------------------
        private void ProcessLightSpillCustom(List<string> s)
        {
            // Accepts 13 or 14 words: the command, position, RGBA, size, direction and width, plus
            // an optional fourteenth that is not read.
            if ((s.Count != 13) && (s.Count != 14))
            {
                RaiseLogEvent("LIGHT_SPILL_CUSTOM has invalid number of arguments, skipping this light", EventLogLevel.LOGLEVEL_WARN);
                return;
            }

            AttachedLight actualLight = new AttachedLight(LightType.Cone, LightCategory.Runway) { Position = new Geometry.Vector3D(Converter.ToDouble(s[1], 0.0), Converter.ToDouble(s[2], 0.0), Converter.ToDouble(s[3], 0.0)) };
            double r = Converter.ToDouble(s[4], 0.0);
            double g = Converter.ToDouble(s[5], 0.0);
            double b = Converter.ToDouble(s[6], 0.0);
            double a = Converter.ToDouble(s[7], 0.0);
            // The size word becomes the range; an unparsable value gives 0.
            actualLight.Range = Converter.ToInt(s[8], 0);
            // Each component is made non-negative and capped at 1, so -3 becomes 1 and 0.4 stays
            // 0.4.
            actualLight.Color = new Color(System.Math.Min(System.Math.Abs(r), 1.0),
                                                System.Math.Min(System.Math.Abs(g), 1.0),
                                                System.Math.Min(System.Math.Abs(b), 1.0),
                                                System.Math.Min(System.Math.Abs(a), 1.0));
            Vector3D dir = new Geometry.Vector3D(Converter.ToDouble(s[9], 0.0), Converter.ToDouble(s[10], 0.0), Converter.ToDouble(s[11], 0.0)).Normalize();
            (actualLight.TransformItems[0] as Transformation).SetRotation(dir);
            double d = Converter.ToDouble(s[12], 0.0);
            // A width of exactly 1.0 gives a full 180-degree cone. Otherwise the width is treated
            // as a cosine: 0 gives 90 degrees outer and 72 degrees inner.
            if (d == 1.0)
            {
                actualLight.InnerConeAngle = 180.0;
                actualLight.OuterConeAngle = 180.0;
            }
            else
            {
                actualLight.InnerConeAngle = 0.8 * System.Math.Acos(d) * 180.0 / System.Math.PI;
                actualLight.OuterConeAngle = System.Math.Acos(d) * 180.0 / System.Math.PI;
            }
            _attachNodeStack.Peek().AddChild(actualLight);
        }
        //--------------------------------------------------------------------
        private void ProcessLightNamed(List<string> s)
        {
            // Needs the name and three coordinates; shorter lines are skipped with a warning
            // instead of indexing past the list.
            if (s.Count < 5)
            {
                RaiseLogEvent("Skipping incomplete LIGHT_NAMED definition", EventLogLevel.LOGLEVEL_WARN);
                return;
            }
            // The X-Plane light name is kept verbatim in XPlaneName; the generated Name only
            // numbers the light.
            AttachedLight lightBulb = new AttachedLight(LightType.Value, LightCategory.Runway) { Name = "attachedLight" + _lightCount++, XPlaneName = s[1] };

            AttachedLight actualLight = lightBulb;
            Vector3D v = new Geometry.Vector3D(Converter.ToDouble(s[2], 0.0), Converter.ToDouble(s[3], 0.0), Converter.ToDouble(s[4], 0.0));
            // Any NaN coordinate is replaced by zero, so the light still gets a usable position.
            v.ReplaceNaNByZero();
            actualLight.Position = v;
            _attachNodeStack.Peek().AddChild(actualLight);
        }
        //--------------------------------------------------------------------
        private void ProcessLightCustom(List<string> s)
        {
            AttachedLight lightBulb = new AttachedLight(LightType.Value, LightCategory.Runway) { Name = "attachedLight" + _lightCount++, Position = new Geometry.Vector3D(Converter.ToDouble(s[1], 0.0), Converter.ToDouble(s[2], 0.0), Converter.ToDouble(s[3], 0.0)) };

            AttachedLight actualLight = lightBulb;
            // Words 1 to 3 are the position and 4 to 7 the RGBA values; any further words are
            // ignored.
            double r = Converter.ToDouble(s[4], 0.0);
            double g = Converter.ToDouble(s[5], 0.0);
            double b = Converter.ToDouble(s[6], 0.0);
            double a = Converter.ToDouble(s[7], 0.0);

            /* XSquawkbox flashlights emit negative color values, e.g. 0 0 -5 5 */
            if (r < 0 || g < 0 || b < 0 || a < 0)
                actualLight.FlashDuration = 1.0;

            actualLight.Color = new Color(System.Math.Min(System.Math.Abs(r), 1.0),
                                            System.Math.Min(System.Math.Abs(g), 1.0),
                                            System.Math.Min(System.Math.Abs(b), 1.0),
                                            System.Math.Min(System.Math.Abs(a), 1.0));

            _attachNodeStack.Peek().AddChild(actualLight);
        }
        //--------------------------------------------------------------------
        private void ProcessGlobalSpecular(List<string> s)
        {
            // The 0..1 ratio is stored on a 0..255 scale, so 0.5 is kept as 127.5.
            _globalSpecular = Converter.ToDouble(s[1], 0.0) * 255.0;
            // Applies to the current material in place; later ResetDefaultMaterial calls apply the
            // stored value again to new default parts.
            SetSpecularAttributes(_activePart.Material);
        }
        //--------------------------------------------------------------------
        private void SetSpecularAttributes(Material mat)
        {
            // Power and color come from the same value: 127.5 gives power 127.5 and a gray
            // specular color of (0.5, 0.5, 0.5).
            mat.SpecularPower = _globalSpecular; //shinyness
            mat.SpecularColor = new Color(_globalSpecular / 255.0, _globalSpecular / 255.0, _globalSpecular / 255.0); //shininess color
        }
        //--------------------------------------------------------------------
        private void ProcessNormalMetalness()
        {
            // The flag is global, so parts created by later ATTR_reset commands are PBR as well.
            _globalIsPbrMaterial = true;
            _activePart.Material.IsPBRMaterial = _globalIsPbrMaterial;
        }
        //--------------------------------------------------------------------
        private void ProcessSmoke(List<string> s, bool black)
        {
            // Words 1 to 3 give the position. The name uses the same counter as lights, so numbers
            // are unique across both.
            AttachedEffect attachedEffect = new AttachedEffect { Name = "AttachedSmoke" + _lightCount++, Position = new Geometry.Vector3D(Converter.ToDouble(s[1], 0.0), Converter.ToDouble(s[2], 0.0), Converter.ToDouble(s[3], 0.0)) };

            attachedEffect.EffectName = black ? "smoke_black" : "smoke_white";
            _attachNodeStack.Peek().AddChild(attachedEffect);
        }
        //--------------------------------------------------------------------
        private void ProcessObjFile()
        {
            // -100 is the placeholder level for geometry before any ATTR_LOD; PostProcessLods
            // moves it to 100 when the file has no ATTR_LOD.
            _currentLod = -100;

            // Aims for about twenty progress events per file. For a 1000-byte file the step is 50,
            // so events fire after positions 50, 100, and so on.
            long approxProgressEventCount = _objReader.BaseStream.Length / 20;
            long threshold = approxProgressEventCount;
            while (!_objReader.EndOfStream)
            {
                List<string> s = ReadNextLine(_objReader);

                // to prevent too frequent progress events
                if (threshold < _objReader.BaseStream.Position)
                {
                    threshold += approxProgressEventCount;
                    RaiseProgressEvent((double)_objReader.BaseStream.Position / (double)_objReader.BaseStream.Length);
                }

                // ignore empty lines
                if (s.Count == 0)
                    continue;

                // ignore comments
                if (s[0].StartsWith("#"))
                    continue;
                // ignore unimportant directives
                else if (s[0] == "SLUNG_LOAD_WEIGHT")
                    continue;
                else if (s[0] == "COCKPIT_REGION")
                    continue;
                else if (s[0] == "ATTR_cockpit")
                    continue;
                else if (s[0] == "ATTR_no_cockpit")
                    continue;
                else if (s[0] == "ATTR_cockpit_region")
                    continue;
                // not supported
                else if (s[0] == "ANIM_keyframe_loop")
                    continue;
                else if (s[0] == "POINT_COUNTS")
                    ProcessVertexTable(s);
                else if (s[0] == "VT")
                    ProcessVertex(s);
                else if (s[0] == "IDX")
                    ProcessIndex(s);
                else if (s[0] == "IDX10")
                    ProcessTenIndices(s);
                else if (s[0] == "TRIS")
                    ProcessTriangles(s);
                else if (s[0] == "TEXTURE")
                    ProcessTexture(s);
                else if (s[0] == "TEXTURE_DRAPED")
                    ProcessTexture(s);
                else if (s[0] == "TEXTURE_LIT")
                    ProcessNightTexture(s);
                else if (s[0] == "TEXTURE_NORMAL")
                    ProcessBumpTexture(s);
                else if (s[0] == "ATTR_no_cull")
                    ProcessCull(false);
                else if (s[0] == "ATTR_cull")
                    ProcessCull(true);
                else if (s[0] == "ATTR_ambient_rgb")
                    ProcessAmbientRgb(s);
                else if (s[0] == "ATTR_specular_rgb")
                    ProcessSpecularRgb(s);
                else if (s[0] == "ATTR_emission_rgb")
                    ProcessEmissionRgb(s);
                else if (s[0] == "ATTR_reset")
                    ResetDefaultMaterial();
                else if (s[0] == "ATTR_poly_os")
                    ProcessPolyOffset(s);
                else if (s[0] == "ATTR_shiny_rat")
                    ProcessShinyRat(s);
                else if (s[0] == "ATTR_no_shadow")
                    ProcessShadow(false);
                else if (s[0] == "ATTR_shadow")
                    ProcessShadow(true);
                else if (s[0] == "ATTR_no_blend")
                    ProcessNoBlend(s);
                else if (s[0] == "ATTR_LOD")
                    ProcessLod(s);
                else if (s[0] == "ATTR_layer_group")
                    ProcessLayerGroup(s);
                else if (s[0] == "ATTR_layer_group_draped")
                    ProcessLayerGroup(s);
                else if (s[0] == "ATTR_draped")
                    ProcessDraped(true);
                else if (s[0] == "ATTR_no_draped")
                    ProcessDraped(false);
                else if (s[0] == "ANIM_begin")
                    ProcessAnimationBegin();
                else if (s[0] == "ANIM_end")
                    ProcessAnimationEnd();
                else if (s[0] == "ANIM_trans")
                    AddTranslationAnimation(s);
                else if (s[0] == "ANIM_rotate")
                    AddRotationAnimation(s);
                else if (s[0] == "ANIM_trans_begin")
                    AddTranslationAnimationBegin(s);
                else if (s[0] == "ANIM_trans_key")
                    AddTranslationAnimationKey(s);
                else if (s[0] == "ANIM_trans_end")
                    AddKeyAnimationEnd();
                else if (s[0] == "ANIM_rotate_begin")
                    AddRotationAnimationBegin(s);
                else if (s[0] == "ANIM_rotate_key")
                    AddRotationAnimationKey(s);
                else if (s[0] == "ANIM_rotate_end")
                    AddKeyAnimationEnd();
                else if (s[0] == "LIGHT_PARAM")
                    ProcessLightParam(s);
                else if (s[0] == "LIGHT_NAMED")
                    ProcessLightNamed(s);
                else if (s[0] == "LIGHT_SPILL_CUSTOM")
                    ProcessLightSpillCustom(s);
                else if (s[0] == "LIGHT_CUSTOM")
                    ProcessLightCustom(s);
                else if (s[0] == "GLOBAL_specular")
                    ProcessGlobalSpecular(s);
                else if (s[0] == "NORMAL_METALNESS")
                    ProcessNormalMetalness();
                else if (s[0] == "smoke_white")
                    ProcessSmoke(s, false);
                else if (s[0] == "smoke_black")
                    ProcessSmoke(s, true);
                else
                {
                    // Unknown commands only log a warning; parsing continues with the next line.
                    RaiseLogEvent("Unsupported element " + s[0], EventLogLevel.LOGLEVEL_WARN);
                    continue;
                }
            }

            // Runs after the last line, once every ATTR_LOD placeholder is known.
            PostProcessObject();
        }
        //--------------------------------------------------------------------
        /// <summary>
        /// Reads a given object file into an internal object structure.
        /// </summary>
        /// <param name="filename">Filename of the object file</param>
        /// <returns>a model with the data from the object file</returns>
        internal override Scenery ReadFormat(string filename, List<string> liveries = null)
        {
            // The order matters: the model must exist before its name is set, and the root node
            // must be on the stack before ResetDefaultMaterial peeks at it.
            InitializeObjects();
            SetObjectPathAndName(filename);
            SetupRootNode();
            ResetDefaultMaterial();
            // FileShare.ReadWrite lets the file be opened while another process has it open for
            // writing.
            _objReader = new StreamReader(new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));

            // The version check reads the first three lines, so the header is consumed before
            // ProcessObjFile and is never dispatched as commands.
            if (!IsValidVersion())
            {
                RaiseLogEvent("This version of X-Plane OBJ is not supported", EventLogLevel.LOGLEVEL_ERROR);
                // On an unsupported header the returned scenery holds only the root node and the
                // default part, with no geometry.
                return ReturnCurrentObject();
            }

            ProcessObjFile();
            _objReader.Close();
            return ReturnCurrentObject();
        }
        #region animation-methods
        //--------------------------------------------------------------------
        private void AddAnimationRoot(bool increment = true)
        {
            // Each new animation node becomes a child of the current top node and then the new
            // top, so nesting follows the order of the commands.
            SceneGraphNode rootAnimationNode = new SceneGraphNode();
            _attachNodeStack.Peek().AddChild(rootAnimationNode);
            _attachNodeStack.Push(rootAnimationNode);
            int count = 1;
            // By default this adds one to the current ANIM_begin frame. ProcessAnimationBegin
            // passes false to open a new frame of 1. With no frame open, a new frame of 1 is
            // pushed.
            if ((increment) && (_animationCountSinceBegin.Count > 0))
                count = _animationCountSinceBegin.Pop() + 1;
            _animationCountSinceBegin.Push(count);

            Material mat = _activePart.Material.Clone();
            // Geometry that follows must land under the new node, so a part is requested for it
            // with a cloned material.
            _activePart = _objectModel.GetPart(_attachNodeStack.Peek(), mat, _currentLod, false);
        }
        //--------------------------------------------------------------------
        private void AddRotationAnimationBegin(List<string> s)
        {
            _currentAnimation = new Animation();
            // Word 4 is the animation name, mapped through the ini section when listed; words 1 to
            // 3 are the rotation axis that later keys share.
            if (s.Count < 5)
                _currentAnimation.Name = "none";
            else if (_animationMapping.ContainsKey(s[4]))
                _currentAnimation.Name = _animationMapping[s[4]];
            else
                _currentAnimation.Name = s[4];
            _currentRotateAxis = new Geometry.Vector3D(Converter.ToDouble(s[1], 0.0), Converter.ToDouble(s[2], 0.0), Converter.ToDouble(s[3], 0.0));
        }
        //--------------------------------------------------------------------
        private void AddRotationAnimationKey(List<string> s)
        {
            // Word 1 is the key time and word 2 the angle, around the axis stored by
            // ANIM_rotate_begin.
            AnimationKey rotationKey = new AnimationKeyRotation(Converter.ToDouble(s[1], 0.0), _currentRotateAxis, Converter.ToDouble(s[2], 0.0));
            _currentAnimation.AddKey(rotationKey);
        }
        //--------------------------------------------------------------------
        private void AddTranslationAnimationBegin(List<string> s)
        {
            _currentAnimation = new Animation();
            // Word 1 is the animation name, mapped when listed; without it the name is "none".
            if (s.Count < 2)
                _currentAnimation.Name = "none";
            else if (_animationMapping.ContainsKey(s[1]))
                _currentAnimation.Name = _animationMapping[s[1]];
            else
                _currentAnimation.Name = s[1];
        }
        //--------------------------------------------------------------------
        private void AddTranslationAnimationKey(List<string> s)
        {
            // Word 1 is the key time and words 2 to 4 the offset.
            AnimationKey translationKey = new AnimationKeyTranslation(Converter.ToDouble(s[1], 0.0), Converter.ToDouble(s[2], 0.0), Converter.ToDouble(s[3], 0.0), Converter.ToDouble(s[4], 0.0));
            _currentAnimation.AddKey(translationKey);
        }
        //--------------------------------------------------------------------
        private void AddTranslationAnimation(List<string> s)
        {
            Animation anim = new Animation { Name = "none" };
            // Layout: start x, y, z in words 1 to 3, end x, y, z in words 4 to 6, start and end
            // times in words 7 and 8, and the name in word 9.
            if (s.Count > 9)
            {
                string name = s[9];
                anim.Name = _animationMapping.ContainsKey(name) ? _animationMapping[name] : name;
            }
            double time = 0;
            //Loop,down
            if (s.Count > 7)
                time = Converter.ToDouble(s[7], 0.0);
            // For "ANIM_trans 0 0 0 0 1 0 0 1 door", the first key is (0,0,0) at time 0 and the
            // second is (0,1,0) at time 1, under the mapped name of "door" when one exists.
            AnimationKey key1 = new AnimationKeyTranslation(time,
                                                            Converter.ToDouble(s[1], 0.0),
                                                            Converter.ToDouble(s[2], 0.0),
                                                            Converter.ToDouble(s[3], 0.0));
            anim.AddKey(key1);

            //Loop,up
            if (s.Count > 8)
                time = Converter.ToDouble(s[8], 0.0);
            AnimationKey key2 = new AnimationKeyTranslation(time,
                                                            Converter.ToDouble(s[4], 0.0),
                                                            Converter.ToDouble(s[5], 0.0),
                                                            Converter.ToDouble(s[6], 0.0));
            // The second key is added only when it compares unequal to the first; an unnamed
            // animation left with one key is then applied by AddAnimation as a fixed transform.
            if (key2 != key1)
                anim.AddKey(key2);

            // Keys are sorted first, so start and end values given in reverse time order still
            // come out ascending.
            anim.SortKeys();
            anim.RemoveNegativeTime();
            AddAnimation(anim);
        }
        //--------------------------------------------------------------------
        private void AddAnimation(Animation anim)
        {
            // An unnamed single-key animation gets its own node holding the key's fixed
            // transformation at time 0, instead of an animation.
            if ((anim.Name == "none") && (anim.Keys.Count == 1)) // for static translations/rotations
            {
                AddAnimationRoot();
                _attachNodeStack.Peek().TransformItems.Add(anim.GetTransformation(0));
                // Records that the top node came from a fixed transform, so the next real
                // animation can share that node.
                _prevWasNone = true;
            }
            else
            {
                // After a fixed transform, the animation goes on the same node rather than a new
                // one. Otherwise each animation gets a fresh node, which increments the ANIM_begin
                // count.
                if (!_prevWasNone) // prevent multiple nested side-by-side animation groups
                    AddAnimationRoot();
                _attachNodeStack.Peek().TransformItems.Add(anim);
                _prevWasNone = false;
            }
        }
        //--------------------------------------------------------------------
        private void AddRotationAnimation(List<string> s)
        {
            // Layout: axis in words 1 to 3, start and end angles in words 4 and 5, start and end
            // times in words 6 and 7, and the name in word 8.
            Animation anim = new Animation { Name = "none" };
            if (s.Count > 8)
            {
                string name = s[8];
                anim.Name = _animationMapping.ContainsKey(name) ? _animationMapping[name] : name;
            }

            Geometry.Vector3D v = new Geometry.Vector3D(Converter.ToDouble(s[1], 0.0), Converter.ToDouble(s[2], 0.0), Converter.ToDouble(s[3], 0.0));
            double time = 0;

            //Loop,down
            if (s.Count > 6)
                time = Converter.ToDouble(s[6], 0.0);
            // Both keys share the axis vector v; the first uses the start angle and time.
            AnimationKey key1 = new AnimationKeyRotation(time, v, Converter.ToDouble(s[4], 0.0));
            anim.AddKey(key1);

            //Loop,up
            if (s.Count > 7)
                time = Converter.ToDouble(s[7], 0.0);
            // Without word 7 the end angle reuses the start time.
            AnimationKey key2 = new AnimationKeyRotation(time, v, Converter.ToDouble(s[5], 0.0));
            if (key2 != key1)
                anim.AddKey(key2);

            anim.SortKeys();
            anim.RemoveNegativeTime();
            AddAnimation(anim);
        }
        //--------------------------------------------------------------------
        private void AddKeyAnimationEnd()
        {
            // Keyframed animations are not sorted here; keys stay in file order before being
            // attached through the same AddAnimation path.
            _currentAnimation.RemoveNegativeTime();
            AddAnimation(_currentAnimation);
        }
        #endregion
        //--------------------------------------------------------------------
        private void PostProcessLods()
        {
            // one default lod
            if (_lodDict.Count == 0)
            {
                // Without any ATTR_LOD, all geometry sits on the -100 placeholder and is moved to
                // level 100.
                _objectModel.MoveLod(-100, 100);
                return;
            }

            LodCalculator lodCalc = new LodCalculator(_objectModel);
            foreach (var lodEntry in _lodDict)
            {
                // calculate dordenor lod and replace all references
                int newLod = lodCalc.GetLod(lodEntry.Value[0], lodEntry.Value[1]);
                // Each placeholder level, such as -101, is renamed in the model to the level
                // LodCalculator derives from its near and far distances.
                _objectModel.MoveLod(lodEntry.Key, newLod);
            }
        }
        //--------------------------------------------------------------------
        private string ReadLine()
        {
            // Used only by the header check; at end of stream this returns null, and the following
            // StartsWith throws, which IsValidVersion catches as a failed check.
            string s = _objReader.ReadLine();
            if (s.StartsWith("#"))
                return string.Empty;
            // Cuts one character before the '#' and trims: "800 # version" becomes "800".
            if (s.Contains("#"))
                return s.Substring(0, s.IndexOf("#") - 1).Trim();
            else
                return s;
        }
        //--------------------------------------------------------------------
        private bool IsValidVersion()
        {
            try
            {
                string first = ReadLine();
                string second = ReadLine();
                string third = ReadLine();

                // The first line is read but not compared; the second must be exactly 800 and the
                // third exactly OBJ.
                if (second == "800" && third == "OBJ")
                    return true;
                else
                    return false;
            }
            catch { return false; }
        }
        //--------------------------------------------------------------------
        public static bool IsXPlaneObj(string filename)
        {
            try
            {
                // Opens the file separately from ReadFormat, so this check leaves no reader open
                // on the instance.
                using (StreamReader objReader = new StreamReader(filename))
                {
                    string line = objReader.ReadLine();
                    line = objReader.ReadLine();
                    // Only the third line is compared. A file with fewer than three lines makes
                    // ReadLine return null, so Trim throws and the catch returns false.
                    line = objReader.ReadLine().Trim();
                    objReader.Close();
                    if (line.Contains("//"))
                    {
                        int pos = line.IndexOf("//");
                        // Cuts one character before "//" and trims: "OBJ // object" becomes "OBJ".
                        line = line.Substring(0, pos - 1).Trim();
                    }
                    if (line == "OBJ")
                        return true;
                    else
                        return false;
                }
            }
            catch { return false; }
        }
        //--------------------------------------------------------------------
        public override bool CanRead(string filename)
        {
            // The extension is lowercased first, so ".OBJ" also passes before the content check.
            if (Path.GetExtension(filename.ToLower()) != ".obj")
                return false;

            return IsXPlaneObj(filename);
        }
        //--------------------------------------------------------------------
        public override void CleanUp()
        {
            // Closes any stream still open from a read and then drops every buffer, so the arrays
            // and model can be garbage collected.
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
            _currentLod = 0;
            // The global specular, PBR and texture fields are not reset by InitializeObjects;
            // these values carry into the next ReadFormat unless reset here.
            _globalSpecular = 0;
            _globalIsPbrMaterial = false;
            _globalDiffuseTexture = string.Empty;
            _globalEmissiveTexture = string.Empty;
            _globalBumpTexture = string.Empty;
            _lightCount = 0;
            // Resetting the VT write index and light counter makes the next read number vertices
            // and lights from zero.
            _vertexTableIndex = 0;

            _animationCountSinceBegin = null;
            _prevWasNone = false;
        }
        //--------------------------------------------------------------------
        #region Attribute Fields
        //--------------------------------------------------------------------
        private string _globalDiffuseTexture = string.Empty;
        /// <summary>
        /// File-wide textures set by TEXTURE, TEXTURE_LIT and TEXTURE_NORMAL and re-applied to each
        /// default material by ResetDefaultMaterial.
        /// </summary>
        private string _globalEmissiveTexture = string.Empty;
        private string _globalBumpTexture = string.Empty;
        //--------------------------------------------------------------------
        private float[] _positionList;
        /// <summary>
        /// Flat vertex buffers: 3 floats per vertex for positions and normals and 2 for texture
        /// coordinates, all indexed by the same vertex number.
        /// </summary>
        private float[] _normalList;
        private float[] _texCoordList;
        /// <summary>
        /// All indices read so far from IDX and IDX10; TRIS commands address slices of this array
        /// by offset and count.
        /// </summary>
        private int[] _indexList;
        //--------------------------------------------------------------------
        private StreamReader _objReader;

        /// <summary>
        /// Filled by ProcessLod and read once by PostProcessLods.
        /// </summary>
        private Dictionary<int, double[]> _lodDict;
        /// <summary>
        /// The top node is where new parts, lights, effects and animation nodes attach; the root
        /// node stays at the bottom.
        /// </summary>
        private Stack<SceneGraphNode> _attachNodeStack;

        private ObjectModel _objectModel;
        /// <summary>
        /// Receives the triangles of the next TRIS command and supplies the material that attribute
        /// commands clone.
        /// </summary>
        private ModelPart _activePart;
        /// <summary>
        /// The keyframed animation being built between ANIM_trans_begin or ANIM_rotate_begin and
        /// the matching end line.
        /// </summary>
        private Animation _currentAnimation;
        /// <summary>
        /// Shared by every ANIM_rotate_key until the next ANIM_rotate_begin.
        /// </summary>
        private Geometry.Vector3D _currentRotateAxis;
        /// <summary>
        /// Current LOD placeholder; -100 before any ATTR_LOD and decremented by each one.
        /// </summary>
        private int _currentLod;
        /// <summary>
        /// Stored on a 0..255 scale by GLOBAL_specular.
        /// </summary>
        private double _globalSpecular;
        private bool _globalIsPbrMaterial;

        /// <summary>
        /// Shared numbering for generated light and smoke names.
        /// </summary>
        private int _lightCount;
        /// <summary>
        /// Next vertex slot written by VT, set by POINT_COUNTS.
        /// </summary>
        private int _vertexTableIndex;
        private Stack<int> _animationCountSinceBegin;
        /// <summary>
        /// True when the top node was created for a fixed transform, letting AddAnimation put the
        /// next real animation on it.
        /// </summary>
        private bool _prevWasNone;
        private readonly Dictionary<string, string> _animationMapping;
        #endregion
    }
}
