/*
 * Reads an X-Plane OBJ text file into one ObjectModel and returns it wrapped in a Scenery.
 * ReadFormat resets the parse state, adds a root node with a fixed axis rotation, sets up a
 * default material part and checks the header. ProcessOBJFile then splits each line into tokens
 * and dispatches on the first token. The handlers fill shared vertex and index arrays, switch the
 * active mesh part whenever a material attribute changes, and push scene-graph nodes for
 * animations onto a stack that later lights, effects and parts attach to. After the last line, LOD
 * ranges are resolved and the model is cleaned up and post-processed.
 */
using EvviRex.Geometry;
using EvviRex.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Utils;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using EvviRex.Object.DataModel.Interfaces;

namespace EvviRex.Object.Reader
{
    /// <summary>
    /// Parse state lives in instance fields that are shared by all handlers during one ReadFormat
    /// call; CleanUp clears them afterwards.
    /// </summary>
    public class XobjReader : ObjectReader
    {
        /// <summary>
        /// Three floats (x, y, z) per vertex; the array grows at each POINT_COUNTS and is filled by
        /// VT lines.
        /// </summary>
        private float[] positionList;
        /// <summary>
        /// Three floats per vertex, indexed in parallel with positionList.
        /// </summary>
        private float[] normalList;
        /// <summary>
        /// Two floats (u, v) per vertex, so vertex n uses slots 2n and 2n+1.
        /// </summary>
        private float[] texCoordList;
        /// <summary>
        /// Grows with each IDX and IDX10 line; TRIS commands read ranges out of it by position.
        /// </summary>
        private int[] indexList;
        /// <summary>
        /// ReadFormat sets VerticalFlipDds on this cache before parsing.
        /// </summary>
        private readonly ITextureCache _textureCache;


        /// <summary>
        /// Opened by ReadFormat; the header check and the main loop both read from this same
        /// reader, so the loop starts after the header lines.
        /// </summary>
        private StreamReader objFile;
        /// <summary>
        /// Key is the internal LOD number assigned by an ATTR_LOD line; the value holds that line's
        /// two distance values, which PostProcessLODs resolves.
        /// </summary>
        private Dictionary<int, Double[]> lodDict;

        /// <summary>
        /// The top node is where new parts, lights, effects and animation nodes attach; the bottom
        /// is the root pushed by SetupRootNode.
        /// </summary>
        private Stack<SceneGraphNode> attachNodeStack;
        private ObjectModel currentObject;
        private ModelPart activePart;
        private Animation currentAnimation;
        private Vector3D currentRotateAxis;

        /// <summary>
        /// Starts at -100 in ProcessOBJFile and drops by one per ATTR_LOD, so each LOD section gets
        /// its own key: -101, -102 and so on.
        /// </summary>
        private int currentLOD;
        /// <summary>
        /// Stored already scaled to 0..255, for example 0.4 in the file becomes 102.
        /// </summary>
        private double globalSpecular;
        /// <summary>
        /// The PBR flag and the three texture names are kept here so ResetDefaultMaterial can
        /// reapply them after ATTR_reset.
        /// </summary>
        private bool globalIsPbrMaterial;
        private string globalDiffuseTexture = string.Empty;
        private string globalEmissiveTexture = string.Empty;
        private string globalBumpTexture = string.Empty;

        /// <summary>
        /// Shared counter for naming both lights and smoke effects, so those names draw numbers
        /// from one sequence.
        /// </summary>
        private int lightCount;
        /// <summary>
        /// Next VT slot to fill; POINT_COUNTS sets it to the number of vertices already stored.
        /// </summary>
        private int vertexTableIndex;
        /// <summary>
        /// One entry per open ANIM_begin block, holding how many nodes that block pushed onto
        /// attachNodeStack.
        /// </summary>
        private Stack<int> animationCountSinceBegin;
        /// <summary>
        /// True after a single-key "none" animation pushed a node with a fixed transform; the next
        /// animation then reuses that node instead of pushing another.
        /// </summary>
        private bool prevWasNone;
        /// <summary>
        /// Maps animation names read from the file to replacement names; names not found are used
        /// as they are.
        /// </summary>
        private readonly Dictionary<string, string> animationMapping;

        /// <summary>
        /// Loads the name mapping from the XPLANE_FSX section of animation_mapping.ini in the
        /// application's base directory.
        /// </summary>
        internal XobjReader(ITextureCache textureCache) : base(false, new[] { "obj" }, new[] { "X-Plane OBJ" }, new[] { ShortFormat.Xobj }, new[] {ObjectProcessorType.Triangulate, ObjectProcessorType.TriangleSort  }, false, TextureLayoutStyle.Drop_UV_Reverse_Direction_V)
        {
            _textureCache = textureCache;

            var appPath = AppDomain.CurrentDomain.BaseDirectory;
            var aniMapFile = Path.Combine(appPath, "animation_mapping.ini");
            animationMapping = IniReader.ReadSectionDictionary(aniMapFile, "XPLANE_FSX");
        }

        #region Processors
        /// <summary>
        /// The lowercase literals nan, inf and -inf are matched before parsing. Any other token
        /// that fails to parse logs a warning and yields 0, for example "abc" gives 0.
        /// </summary>
        private double ToDouble(string arg)
        {
            if (arg == "nan") return double.NaN;
            if (arg == "inf") return double.PositiveInfinity;
            if (arg == "-inf") return double.NegativeInfinity;

            double val;
            if (double.TryParse(arg, NumberStyles.Any, NumberFormatInfo.InvariantInfo, out val))
            {
                return val;
            }

            RaiseLogEvent(string.Format("Failed to parse number {0}", arg), EventLogLevel.Warning);
            return default(double);
        }
        private float ToSingle(string arg)
        {
            if (arg == "nan") return float.NaN;
            if (arg == "inf") return float.PositiveInfinity;
            if (arg == "-inf") return float.NegativeInfinity;

            float val;
            if (float.TryParse(arg, NumberStyles.Any, NumberFormatInfo.InvariantInfo, out val))
            {
                return val;
            }

            RaiseLogEvent(string.Format("Failed to parse number {0}", arg), EventLogLevel.Warning);
            return default(float);
        }
        /// <summary>
        /// Splits on spaces and tabs, skips empty pieces left by repeated separators, and stops at
        /// the first token starting with '#'. For example "VT 1  2 # end" gives [VT, 1, 2]. At end
        /// of stream the list is empty, which the main loop skips.
        /// </summary>
        public static List<string> ReadNextLine(StreamReader stream)
        {
            var l = stream.ReadLine();
            var s = new List<string>();
            if (l != null)
                foreach (var el in l.Split(new[] { ' ', '\t' }))
                {
                    if (el.Length > 0)
                    {
                        if (el.StartsWith("#"))
                            break;
                        s.Add(el);
                    }
                }
            return s;
        }

        /// <summary>
        /// The rotation rows (1,0,0), (0,0,-1), (0,1,0) exchange the Y and Z axes with one sign
        /// flip, and the transform is applied once to the whole model. The root stays at the bottom
        /// of attachNodeStack for the whole read.
        /// </summary>
        private void SetupRootNode()
        {
            var Root = new SceneGraphNode();
            var matrix = new Transformation();
            matrix.SetRotation(1, 0, 0, 0, 0, -1, 0, 1, 0);
            Root.TransformItems.Add(matrix);
            currentObject.RootNode = Root;

            attachNodeStack.Push(Root);
        }

        /// <summary>
        /// Builds white diffuse and specular with black emissive and ambient on the current top
        /// node, then reapplies the global specular, PBR and texture settings. As a result,
        /// ATTR_reset drops per-attribute changes but keeps file-wide texture and specular state.
        /// ReadFormat calls this once before parsing, so activePart is never null for the handlers.
        /// </summary>
        private void ResetDefaultMaterial()
        {
            var diffuse = new Color(1, 1, 1);
            var specular = new Color(1, 1, 1);
            var emissive = new Color(0, 0, 0);
            var ambient = new Color(0, 0, 0);
            //if it already exists from previous definitons, then return it.
            activePart = currentObject.GetPart(attachNodeStack.Peek(), diffuse, specular, emissive, ambient);

            SetSpecularAttributes(activePart.Material);
            activePart.Material.IsPBRMaterial = globalIsPbrMaterial;
            activePart.Material.DiffuseTexture = globalDiffuseTexture;
            activePart.Material.EmissiveTexture = globalEmissiveTexture;
            activePart.Material.BumpTexture = globalBumpTexture;
        }

        #endregion
        #region Inits
        /// <summary>
        /// Fresh zero-length arrays let the Array.Resize calls in the vertex and index handlers
        /// start from an empty table on every read.
        /// </summary>
        private void InitializeObjects()
        {
            currentObject = new ObjectModel(ObjectReaderSettings.Default.UpAxis, -999);
            positionList = new float[0];
            normalList = new float[0];
            texCoordList = new float[0];
            indexList = new int[0];
            lodDict = new Dictionary<int, double[]>();
            attachNodeStack = new Stack<SceneGraphNode>();
            animationCountSinceBegin = new Stack<int>();
        }

        /// <summary>
        /// The model name is the file name without extension, for example "tower.obj" gives
        /// "tower".
        /// </summary>
        private void SetObjectPathAndName(string filename)
        {
            currentObject.Name = Path.GetFileNameWithoutExtension(filename);
            currentObject.FilePath = filename;
            currentObject.TextureLayoutStyle = TextureLayoutStyle.Drop_UV_Reverse_Direction_V;
        }

        /// <summary>
        /// Wraps the single model in a Scenery with one item; this is also returned when the header
        /// check fails.
        /// </summary>
        private Scenery ReturnCurrentObject()
        {
            var retVal = new Scenery();
            retVal.AddItem(currentObject);
            return retVal;
        }
        #endregion
        #region Geometry Commands
        /// <summary>
        /// Processes a vertex element from the file
        /// </summary>
        /// <param name="s"></param>
        private void ProcessVertex(List<string> s)
        {
            // Expects "VT x y z nx ny nz u v" and writes slot vertexTableIndex of each array; the
            // arrays must already be sized by POINT_COUNTS. For example, with index 2, positions
            // go to 6..8 and texture coordinates to 4..5.
            positionList[vertexTableIndex * 3] = ToSingle(s[1]);
            positionList[(vertexTableIndex * 3) + 1] = ToSingle(s[2]);
            positionList[(vertexTableIndex * 3) + 2] = ToSingle(s[3]);
            normalList[vertexTableIndex * 3] = ToSingle(s[4]);
            normalList[(vertexTableIndex * 3) + 1] = ToSingle(s[5]);
            normalList[(vertexTableIndex * 3) + 2] = ToSingle(s[6]);
            texCoordList[vertexTableIndex * 2] = ToSingle(s[7]);
            texCoordList[(vertexTableIndex * 2) + 1] = ToSingle(s[8]);
            vertexTableIndex++;
        }
        /// <summary>
        /// Procesess the "POINT_COUNTS" command to set up the arrays for the vertices
        /// </summary>
        /// <param name="s"></param>
        private void ProcessVertexTable(List<string> s)
        {
            // Only the first count, the vertex count, is used. A count above the file's byte
            // length is rejected, since every vertex needs at least one line. Existing vertices
            // are kept: with 4 stored and "POINT_COUNTS 10", filling starts at index 4 and
            // positionList grows from 12 to 42 floats.
            var no = Convert.ToInt32(s[1]);
            if (no < 0 || no > objFile.BaseStream.Length)
            {
                RaiseLogEvent("Invalid count " + s[1] + " in POINT_COUNTS command, skipping vertex table", EventLogLevel.Warning);
                return;
            }
            vertexTableIndex = positionList.Length / 3;
            Array.Resize(ref positionList, positionList.Length + (3 * no));
            Array.Resize(ref normalList, normalList.Length + (3 * no));
            Array.Resize(ref texCoordList, texCoordList.Length + (2 * no));
        }
        /// <summary>
        /// Processes the IDX command and increase the indexList by 1
        /// </summary>
        /// <param name="s"></param>
        private void ProcessIndex(List<string> s)
        {
            // Appends one vertex number to the end of the list; the value is not range-checked
            // here.
            var oldIndex = indexList.Length;
            Array.Resize(ref indexList, oldIndex + 1);
            var idx = Convert.ToInt32(s[1]);
            indexList[oldIndex] = idx;
        }
        /// <summary>
        /// Processes the IDX10 command and increase the indexList by 10
        /// </summary>
        /// <param name="s"></param>
        private void ProcessTenIndices(List<string> s)
        {
            // Reads tokens 1 through 10 and appends them in order, so the line must carry all ten
            // values.
            var oldIndex = indexList.Length;
            Array.Resize(ref indexList, oldIndex + 10);
            for (var i = 0; i < 10; i++)
            {
                var idx = Convert.ToInt32(s[i + 1]);
                indexList[oldIndex + i] = idx;
            }
        }
        /// <summary>
        /// Process the "TRIS" command
        /// This is based on the command triple [First_index, Count(has to be divided by 3], [TRIS, First_index, Count]
        /// </summary>
        /// <param name="s"></param>
        private void ProcessTriangles(List<string> s)
        {
            // Expects "TRIS first count". The count is parsed with a fallback of -1, so a bad
            // count is rejected by the next check instead of throwing.
            var beginningPos = Convert.ToInt32(s[1]);
            var numberOfIndices = Converter.ToInt(s[2], -1);

            if (numberOfIndices < 0)
            {
                RaiseLogEvent("Invalid count " + s[2] + " in TRIS command, skipping triangles", EventLogLevel.Warning);
                return;
            }

            if (beginningPos < 0)
            {
                RaiseLogEvent("Invalid first index " + s[1] + " in TRIS command, skipping triangles", EventLogLevel.Warning);
                return;
            }

            if ((numberOfIndices % 3) != 0)
            {
                RaiseLogEvent("Count " + s[2] + " in TRIS command must be multiple of 3, skipping triangles",
                               EventLogLevel.Warning);
                return;
            }

            // The long cast keeps first + count from overflowing int. For example, with 20 indices
            // stored, "TRIS 6 9" needs 15 and passes.
            if (indexList.Length < (long)beginningPos + numberOfIndices)
            {
                RaiseLogEvent("Not sufficient indices to process, skipping triangles", EventLogLevel.Warning);
                return;
            }

            var tempArray = new uint[numberOfIndices];
            // Copies 4 bytes per int from the chosen range into the uint array; both element types
            // are 4 bytes wide, so positions line up one to one.
            Buffer.BlockCopy(indexList, beginningPos * 4, tempArray, 0, numberOfIndices * 4);
            // Swapping the first and third index of each triangle reverses its winding, for
            // example (0,1,2) becomes (2,1,0).
            for (var i = 0; i < numberOfIndices; i += 3)
            {
                var swap = tempArray[i];
                tempArray[i] = tempArray[i + 2];
                tempArray[i + 2] = swap;
            }

            // The first TRIS for a part hands over the whole vertex arrays with the indices; later
            // TRIS for the same part only append indices against those vertices. activePart is
            // cast to MeshPart, so it must be a mesh part.
            if (((MeshPart)activePart).NumberOfVertices == 0)
            {
                ((MeshPart)activePart).SetGeometry(tempArray, positionList, normalList, texCoordList, null, null, null, null);
            }
            else
            {
                ((MeshPart)activePart).AppendIndices(tempArray);
            }
        }
        #endregion
        #region Texture
        /// <summary>
        /// Stored globally so parts created after ATTR_reset keep it, and set on the current part's
        /// material in place without switching parts. TEXTURE_DRAPED also lands here and overwrites
        /// the same diffuse name. A line with no name is ignored.
        /// </summary>
        private void ProcessTexture(List<string> s)
        {
            if (s.Count > 1)
            {
                globalDiffuseTexture = s[1];
                activePart.Material.DiffuseTexture = globalDiffuseTexture;
            }
        }
        /// <summary>
        /// Same pattern as ProcessTexture, for the emissive (TEXTURE_LIT) texture.
        /// </summary>
        private void ProcessNightTexture(List<string> s)
        {
            if (s.Count > 1)
            {
                globalEmissiveTexture = s[1];
                activePart.Material.EmissiveTexture = globalEmissiveTexture;
            }
        }
        /// <summary>
        /// Same pattern as ProcessTexture, for the bump (TEXTURE_NORMAL) texture.
        /// </summary>
        private void ProcessBumpTexture(List<string> s)
        {
            if (s.Count > 1)
            {
                globalBumpTexture = s[1];
                activePart.Material.BumpTexture = globalBumpTexture;
            }
        }
        #endregion

        /// <summary>
        /// Only the optional offset in token 2 is read and becomes ZBias, with -5 when it is
        /// absent; the group name in token 1 is not used. The cloned material selects or creates a
        /// part on the current node and LOD.
        /// </summary>
        private void ProcessLayerGroup(List<string> s)
        {
            var newMat = activePart.Material.Clone();
            if (s.Count > 2)
            {
                newMat.ZBias = (ToDouble(s[2]));
            }
            else
            {
                newMat.ZBias = (-5);
            }
            activePart = currentObject.GetPart(attachNodeStack.Peek(), newMat, currentLOD, false);
        }


        /// <summary>
        /// Switches to a part whose material differs only in the Draped flag.
        /// </summary>
        private void ProcessDraped(bool draped)
        {
            var newMat = activePart.Material.Clone();
            newMat.Draped = draped;
            activePart = currentObject.GetPart(attachNodeStack.Peek(), newMat, currentLOD, false);
        }
        /// <summary>
        /// Each ATTR_LOD gets a new, lower key, so lodDict.Add never sees a duplicate. For example,
        /// the first "ATTR_LOD 0 1000" stores [0, 1000] under -101, and later geometry goes into
        /// parts for that key.
        /// </summary>
        private void ProcessLOD(List<string> s)
        {
            currentLOD--;
            var newLodInfo = new Double[2];
            newLodInfo[0] = (ToDouble(s[1]));
            newLodInfo[1] = (ToDouble(s[2]));
            lodDict.Add(currentLOD, newLodInfo);
            var newMat = activePart.Material.Clone();
            activePart = currentObject.GetPart(attachNodeStack.Peek(), newMat, currentLOD, false);
        }

        #region Animation
        /// <summary>
        /// Passing increment: false starts a new count of 1 for this block, so ANIM_end knows where
        /// the block began.
        /// </summary>
        private void ProcessAnimationBegin()
        {
            //Add new root node so nest animations are underneath so they can relate to the new root object
            AddAnimationRoot(increment: false);

            //add new material so the material of the new node is the same as the existing node.
            var newMat = activePart.Material.Clone();
            activePart = currentObject.GetPart(attachNodeStack.Peek(), newMat, currentLOD, false);
        }

        /// <summary>
        /// Without an open block, the pop yields int.MaxValue, which fails the size check below.
        /// </summary>
        private void ProcessAnimationEnd()
        {
            //Pop animations until we reach the last non-animation node
            var numAnimationSinceBegin = animationCountSinceBegin.Count > 0 ? animationCountSinceBegin.Pop() : int.MaxValue;
            // The count on top is how many nodes this ANIM_begin block pushed. The check keeps the
            // root node from being popped. An ANIM_end with no matching ANIM_begin finds the count
            // stack empty and is only logged.
            if (attachNodeStack.Count > numAnimationSinceBegin)
            {
                // For example, with a stack of root, A and B and a count of 2, the size 3 exceeds
                // 2, so A and B are popped and root is on top again.
                for (var i = 0; i < numAnimationSinceBegin; i++)
                {
                    attachNodeStack.Pop();
                }
                //add new material so the material of the new node is the same as the existing node.
                var newMat = activePart.Material.Clone();
                // Later geometry then goes into a part on the node that was on top before
                // ANIM_begin.
                activePart = currentObject.GetPart(attachNodeStack.Peek(), newMat, currentLOD, false);
            }
            else
            {
                RaiseLogEvent("Can't process anim_end, no matching anim_begin", EventLogLevel.Warning);
            }
        }
        #endregion

        /// <summary>
        /// ATTR_cull makes the material single-sided and ATTR_no_cull makes it double-sided.
        /// </summary>
        private void ProcessCull(bool cull)
        {
            var newMat = activePart.Material.Clone();
            newMat.DoubleSided = !cull;
            activePart = currentObject.GetPart(attachNodeStack.Peek(), newMat, currentLOD, false);
        }


        /// <summary>
        /// LOD keys are resolved first, then the model is cleaned up, then the configured
        /// post-processors run.
        /// </summary>
        private void PostProcessObject()
        {
            PostProcessLODs();
            currentObject.CleanUp(true);
            PerformPostProcessing(currentObject);
        }

        #region Material
        /// <summary>
        /// Tokens 1 to 3 are red, green and blue; like every material attribute, this switches to a
        /// part with the changed clone.
        /// </summary>
        private void ProcessAmbientRGB(List<string> s)
        {
            var newMat = activePart.Material.Clone();
            newMat.AmbientColor = new Color(ToDouble(s[1]), ToDouble(s[2]), ToDouble(s[3]));
            activePart = currentObject.GetPart(attachNodeStack.Peek(), newMat, currentLOD, false);
        }
        /// <summary>
        /// Sets only the specular color; the specular power from GLOBAL_specular stays on the
        /// clone.
        /// </summary>
        private void ProcessSpecularRGB(List<string> s)
        {
            var newMat = activePart.Material.Clone();
            newMat.SpecularColor = new Color(ToDouble(s[1]), ToDouble(s[2]), ToDouble(s[3]));
            activePart = currentObject.GetPart(attachNodeStack.Peek(), newMat, currentLOD, false);
        }
        private void ProcessEmissionRGB(List<string> s)
        {
            var newMat = activePart.Material.Clone();
            newMat.EmissiveColor = new Color(ToDouble(s[1]), ToDouble(s[2]), ToDouble(s[3]));
            activePart = currentObject.GetPart(attachNodeStack.Peek(), newMat, currentLOD, false);
        }
        /// <summary>
        /// Token 1 becomes the ZBias of the new part's material.
        /// </summary>
        private void ProcessPolyOffset(List<string> s)
        {
            var newMat = activePart.Material.Clone();
            newMat.ZBias = (ToDouble(s[1]));
            activePart = currentObject.GetPart(attachNodeStack.Peek(), newMat, currentLOD, false);
        }
        /// <summary>
        /// The ratio is scaled to 0..255, for example 0.5 gives a power of 127.5.
        /// </summary>
        private void ProcessShinyRat(List<string> s)
        {
            var newMat = activePart.Material.Clone();
            newMat.SpecularPower = ToDouble(s[1]) * 255;
            activePart = currentObject.GetPart(attachNodeStack.Peek(), newMat, currentLOD, false);
        }
        /// <summary>
        /// Switches to alpha testing that keeps pixels at or above the threshold. An optional ratio
        /// is scaled by 255, for example 0.5 gives 127.5; without one, 127 is used.
        /// </summary>
        private void ProcessNoBlend(List<string> s)
        {
            var newMat = activePart.Material.Clone();
            newMat.AlphaTestFunction = Material.EAlphaTest.GreatherOrEqual;
            newMat.ZTestAlpha = true;
            newMat.AlphaMode = Material.EAlphaMode.Value;
            if (s.Count > 1)
            {
                newMat.AlphaTestThreshold = ToDouble(s[1]) * 255;
            }
            else
            {
                newMat.AlphaTestThreshold = 127;
            }
            activePart = currentObject.GetPart(attachNodeStack.Peek(), newMat, currentLOD, false);
        }

        /// <summary>
        /// ATTR_no_shadow sets NoShadow on the new part's material and ATTR_shadow clears it.
        /// </summary>
        private void ProcessShadow(bool shadow)
        {
            var newMat = activePart.Material.Clone();
            newMat.NoShadow = !shadow;
            activePart = currentObject.GetPart(attachNodeStack.Peek(), newMat, currentLOD, false);
        }

        /// <summary>
        /// Token 1 is the light name and tokens 2 to 4 the position, so at least five tokens are
        /// needed. Only the two halo names read more: optional RGBA, size, direction and cone
        /// cosine, each taken only when the line is long enough. All other names give a plain point
        /// light.
        /// </summary>
        private void ProcessLightParam(List<string> s)
        {
            var light = new AttachedLight(LightType.Point, LightCategory.Type1D); //we can not default to a directional light because we don't have pitch and heading at the source
            light.Name = string.Format("attachedLight{0}", lightCount++);
            light.Position = (new Vector3D(ToDouble(s[2]), ToDouble(s[3]), ToDouble(s[4])));
            if (s[1] == "full_custom_halo" || s[1] == "full_custom_halo_night")
            {
                light.Type = (LightType.Spot);
                if (s.Count >= 9)
                {
                    light.Color = new Color(ToDouble(s[5]), ToDouble(s[6]), ToDouble(s[7]), ToDouble(s[8]));
                }
                if (s.Count >= 10)
                {
                    // Convert.ToInt32 rounds the parsed size to the nearest integer, with halves
                    // going to the even one, so 2.5 becomes 2.
                    light.Range = (Convert.ToInt32(ToDouble(s[9])));
                }
                if (s.Count >= 13)
                {
                    var dir = new Vector3D(ToDouble(s[10]), ToDouble(s[11]), ToDouble(s[12])).Normalize();
                    (light.TransformItems[0] as Transformation).SetRotation(dir);
                }
                if (s.Count >= 14)
                {
                    // Token 13 is a cone cosine: the outer angle is its arccosine in degrees and
                    // the inner angle 80% of that, for example 0.5 gives 60° outer and 48° inner.
                    var angle = ToDouble(s[13]);
                    light.InnerConeAngle = 0.8 * Math.Acos(angle) * 180 / Math.PI;
                    light.OuterConeAngle = Math.Acos(angle) * 180 / Math.PI;
                }
            }
            attachNodeStack.Peek().AddChild(light);
        }
        /*	LIGHT_SPILL_CUSTOM xyz[3] rgba[4] size[1] dxyz[3] cosine_cutoff[1]
            Location, color, direction, and max-cutoff are all parameters. 
            This light is an emmissive light for DSF sences.*/
        private void ProcessLightSpillCustom(List<string> s)
        {
            // Accepts the command plus twelve values, optionally followed by one more token that
            // is not read. This light gets no name and does not advance lightCount.
            if (s.Count != 13 && s.Count != 14)
            {
                RaiseLogEvent("LIGHT_SPILL_CUSTOM has invalid number of arguments, skipping this light", EventLogLevel.Warning);
                return;
            }

            var light = new AttachedLight(LightType.Spot, LightCategory.Type1D); //emmisive light for DSF files
            light.Position = (new Vector3D(ToDouble(s[1]), ToDouble(s[2]), ToDouble(s[3])));

            //seems like the rgb values are sometimes > 1
            var r = ToDouble(s[4]);
            var g = ToDouble(s[5]);
            var b = ToDouble(s[6]);
            var a = ToDouble(s[7]);
            light.Range = (Converter.ToInt(s[8], 0));

            // Each channel is made positive and capped at 1, for example 1.7 becomes 1 and -0.3
            // becomes 0.3.
            light.Color = new Color(Math.Min(Math.Abs(r), 1), Math.Min(Math.Abs(g), 1), Math.Min(Math.Abs(b), 1), Math.Min(Math.Abs(a), 1));

            // The normalized direction sets the rotation of the light's first transform item,
            // which must be a Transformation.
            var dir = new Vector3D(ToDouble(s[9]), ToDouble(s[10]), ToDouble(s[11])).Normalize();
            (light.TransformItems[0] as Transformation).SetRotation(dir);

            var angle = ToDouble(s[12]);
            //angle has range [-1,1] where 1 is fully lit, 0 is the equator, -1 is unlit
            if (angle == 1)
            {
                light.InnerConeAngle = 180;
                light.OuterConeAngle = 180;
            }
            else
            {
                light.InnerConeAngle = 0.8 * Math.Acos(angle) * 180 / Math.PI;
                light.OuterConeAngle = Math.Acos(angle) * 180 / Math.PI;
            }
            attachNodeStack.Peek().AddChild(light);
        }
        /*	LIGHT_NAMED name[1] xyz[3] - Defines a standard x-plane light (at XYZ) using the light name from a reserved list. 
            All parameters are handled by preset info by name.*/
        private void ProcessLightNamed(List<String> s)
        {
            // Needs the name and three coordinates. The name is stored in XPlaneName, and no color
            // or cone is set here.
            if (s.Count < 5)
            {
                RaiseLogEvent("Skipping incomplete LIGHT_NAMED definition", EventLogLevel.Warning);
                return;
            }
            var light = new AttachedLight(LightType.Point, LightCategory.Type1D);
            light.Name = string.Format("attachedLight{0}", lightCount++);
            light.XPlaneName = s[1];
            var x = ToDouble(s[2]);
            var y = ToDouble(s[3]);
            var z = ToDouble(s[4]);
            var loc = new Vector3D(x, y, z);
            // Coordinates that parsed as nan become 0, so the light still gets a finite position.
            loc.ReplaceNaNByZero();
            light.Position = (loc);
            attachNodeStack.Peek().AddChild(light);
        }

        /// <summary>
        /// Expects a position and RGBA in tokens 1 to 7; any tokens after those are not read.
        /// </summary>
        private void ProcessLightCustom(List<string> s)
        {
            var light = new AttachedLight(LightType.Point, LightCategory.Type1D);
            light.Name = string.Format("attachedLight{0}", lightCount++);
            light.Position = (new Vector3D(ToDouble(s[1]), ToDouble(s[2]), ToDouble(s[3])));

            //Negative values mark a flashing light
            var r = ToDouble(s[4]);
            var g = ToDouble(s[5]);
            var b = ToDouble(s[6]);
            var a = ToDouble(s[7]);
            // A negative channel marks a flashing light. For example, -0.5 sets a flash duration
            // of 1 and still gives a 0.5 channel after Abs.
            if (r < 0 || g < 0 || b < 0 || a < 0)
            {
                light.FlashDuration = 1;
            }
            light.Color = new Color(Math.Min(Math.Abs(r), 1), Math.Min(Math.Abs(g), 1), Math.Min(Math.Abs(b), 1), Math.Min(Math.Abs(a), 1));
            attachNodeStack.Peek().AddChild(light);
        }
        #endregion
        #region Specular 
        /// <summary>
        /// Stored globally, then applied to the current part's material in place. Parts made later
        /// by ATTR_reset pick it up again through SetSpecularAttributes.
        /// </summary>
        private void ProcessGlobalSpecular(List<string> s)
        {
            globalSpecular = ToDouble(s[1]) * 255;
            SetSpecularAttributes(activePart.Material);
        }

        /// <summary>
        /// Power takes the scaled value and the color a gray of value/255, for example 102 gives a
        /// power of 102 and a color of 0.4.
        /// </summary>
        private void SetSpecularAttributes(Material mat)
        {
            mat.SpecularPower = globalSpecular;
            mat.SpecularColor = new Color(globalSpecular / 255.0, globalSpecular / 255.0, globalSpecular / 255.0);
        }
        #endregion
        #region PBR
        /// <summary>
        /// The flag is global and set on the current material in place, so every part from
        /// ATTR_reset onward keeps PBR on.
        /// </summary>
        private void ProcessNormalMetalness()
        {
            globalIsPbrMaterial = true;
            activePart.Material.IsPBRMaterial = globalIsPbrMaterial;
        }
        #endregion

        /// <summary>
        /// Only the position in tokens 1 to 3 is read; the black or white choice comes from the
        /// command name.
        /// </summary>
        private void ProcessSmoke(List<String> s, bool black)
        {
            var effect = new AttachedEffect();
            effect.Name = string.Format("AttachedSmoke{0}", lightCount++);

            if (black)
            {
                effect.EffectName = "smoke_black";
            }
            else
            {
                effect.EffectName = "smoke_white";
            }

            effect.Position = new Vector3D(ToDouble(s[1]), ToDouble(s[2]), ToDouble(s[3]));
            attachNodeStack.Peek().AddChild(effect);
        }

        /// <summary>
        /// Progress is reported about every twentieth of the file's byte length. Commands in the
        /// skip list are dropped silently, and any other unknown command is logged and skipped, so
        /// parsing continues.
        /// </summary>
        private void ProcessOBJFile()
        {
            currentLOD = -100;
            var interval = objFile.BaseStream.Length / 20;
            var currentInterval = interval;

            while (!objFile.EndOfStream)
            {
                var s = ReadNextLine(objFile);
                if (currentInterval < objFile.BaseStream.Position)
                {
                    currentInterval += interval;
                    RaiseProgressEvent((double)objFile.BaseStream.Position / (double)objFile.BaseStream.Length);
                }
                // Empty lists come from blank or comment-only lines, because ReadNextLine already
                // strips comments.
                if (s.Count == 0 || s[0].StartsWith("#") || s[0] == "SLUNG_LOAD_WEIGHT" || s[0] == "COCKPIT_REGION" ||
                    s[0] == "ATTR_cockpit" || s[0] == "ATTR_no_cockpit" || s[0] == "ATTR_cockpit_region" || s[0] == "ANIM_keyframe_loop")
                {
                    continue;
                }
                //Geometry 
                else if (s[0] == "POINT_COUNTS") ProcessVertexTable(s);
                else if (s[0] == "VT") ProcessVertex(s);
                else if (s[0] == "IDX") ProcessIndex(s);
                else if (s[0] == "IDX10") ProcessTenIndices(s);
                else if (s[0] == "TRIS") ProcessTriangles(s);
                //Texture
                else if (s[0] == "TEXTURE") ProcessTexture(s);
                else if (s[0] == "TEXTURE_DRAPED") ProcessTexture(s);
                else if (s[0] == "TEXTURE_LIT") ProcessNightTexture(s);
                else if (s[0] == "TEXTURE_NORMAL") ProcessBumpTexture(s);

                //Cull Filter
                else if (s[0] == "ATTR_no_cull") ProcessCull(false);
                else if (s[0] == "ATTR_cull") ProcessCull(true);

                //Material
                else if (s[0] == "ATTR_ambient_rgb") ProcessAmbientRGB(s);
                else if (s[0] == "ATTR_specular_rgb") ProcessSpecularRGB(s);
                else if (s[0] == "ATTR_emission_rgb") ProcessEmissionRGB(s);
                else if (s[0] == "ATTR_reset") ResetDefaultMaterial();
                else if (s[0] == "ATTR_poly_os") ProcessPolyOffset(s);
                else if (s[0] == "ATTR_shiny_rat") ProcessShinyRat(s);
                else if (s[0] == "ATTR_no_shadow") ProcessShadow(false);
                else if (s[0] == "ATTR_shadow") ProcessShadow(true);
                else if (s[0] == "ATTR_no_blend") ProcessNoBlend(s);

                else if (s[0] == "ATTR_LOD") ProcessLOD(s);
                else if (s[0] == "ATTR_layer_group") ProcessLayerGroup(s);
                else if (s[0] == "ATTR_layer_group_draped") ProcessLayerGroup(s);
                else if (s[0] == "ATTR_draped") ProcessDraped(true);
                else if (s[0] == "ATTR_no_draped") ProcessDraped(false);

                //Animation
                else if (s[0] == "ANIM_begin") ProcessAnimationBegin();
                else if (s[0] == "ANIM_end") ProcessAnimationEnd();
                else if (s[0] == "ANIM_trans") AddTranslationAnimation(s);
                else if (s[0] == "ANIM_rotate") AddRotationAnimation(s);
                else if (s[0] == "ANIM_trans_begin") AddTranslationAnimationBegin(s);
                else if (s[0] == "ANIM_trans_key") AddTranslationAnimationKey(s);
                else if (s[0] == "ANIM_trans_end") AddKeyAnimationEnd();
                else if (s[0] == "ANIM_rotate_begin") AddRotationAnimationBegin(s);
                else if (s[0] == "ANIM_rotate_key") AddRotationAnimationKey(s);
                else if (s[0] == "ANIM_rotate_end") AddKeyAnimationEnd();

                //Attached light
                else if (s[0] == "LIGHT_PARAM") ProcessLightParam(s);
                else if (s[0] == "LIGHT_NAMED") ProcessLightNamed(s);
                else if (s[0] == "LIGHT_SPILL_CUSTOM") ProcessLightSpillCustom(s);
                else if (s[0] == "LIGHT_CUSTOM") ProcessLightCustom(s);

                //specular
                else if (s[0] == "GLOBAL_specular") ProcessGlobalSpecular(s);

                //PBR
                else if (s[0] == "NORMAL_METALNESS") ProcessNormalMetalness();

                //Smoke
                else if (s[0] == "smoke_white") ProcessSmoke(s, false);
                else if (s[0] == "smoke_black") ProcessSmoke(s, true);

                else
                {
                    RaiseLogEvent("Unsupported element " + s[0], EventLogLevel.Warning);
                }
            }
            // Runs once after the last line, on whatever was built, even if some lines were
            // skipped.
            PostProcessObject();
        }

        /// <summary>
        /// The order matters: the collections must exist before the root is pushed, and the root
        /// must be on the stack before ResetDefaultMaterial peeks at it. FileShare.ReadWrite lets
        /// the file open while another process has it open for writing.
        /// </summary>
        internal override Scenery ReadFormat(string filename, List<string> liveries = null)
        {
            _textureCache.VerticalFlipDds = true;
            InitializeObjects();
            SetObjectPathAndName(filename);
            SetupRootNode();
            ResetDefaultMaterial();
            objFile = new StreamReader(new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
            // The version check consumes the first three lines from objFile, so the main loop
            // starts at the body.
            if (!IsValidVersion())
            {
                RaiseLogEvent("This version of X-Plane OBJ is not supported", EventLogLevel.Error);
                return ReturnCurrentObject();
            }

            ProcessOBJFile();
            objFile.Close();
            return ReturnCurrentObject();
        }

        #region Animation Commands

        //Add container node, that contains animations and is the parent of the current active scenegraph-node.
        //Add new scenegraphnode to this node.
        private void AddAnimationRoot(bool increment = true)
        {
            // The new node becomes a child of the current top and is pushed. With increment, the
            // top block count grows by one, for example from 1 to 2, so ANIM_end pops it too; when
            // no block is open, a new count of 1 is pushed instead.
            var backupRoot = new SceneGraphNode();
            attachNodeStack.Peek().AddChild(backupRoot);
            attachNodeStack.Push(backupRoot);
            var count = 1;
            if (increment && animationCountSinceBegin.Count > 0)
            {
                count = animationCountSinceBegin.Pop() + 1;
            }
            animationCountSinceBegin.Push(count);

            //add new material so the material out of the new node is the same as the existing node.
            var newMat = activePart.Material.Clone();
            activePart = currentObject.GetPart(attachNodeStack.Peek(), newMat, currentLOD, false);
        }

        /// <summary>
        /// Expects "ANIM_rotate_begin x y z name". The axis is kept for the keys that follow, and
        /// the name is mapped when the mapping has it.
        /// </summary>
        private void AddRotationAnimationBegin(List<string> s)
        {
            currentAnimation = new Animation();
            if (s.Count < 5)
            {
                currentAnimation.Name = "none";
            }
            else if (animationMapping.ContainsKey(s[4]))
            {
                currentAnimation.Name = animationMapping[s[4]];
            }
            else
            {
                currentAnimation.Name = s[4];
            }
            currentRotateAxis = new Vector3D(ToDouble(s[1]), ToDouble(s[2]), ToDouble(s[3]));
        }

        /// <summary>
        /// Token 1 is the key's time position and token 2 the angle about the axis stored by the
        /// begin command.
        /// </summary>
        private void AddRotationAnimationKey(List<string> s)
        {
            var newKey = new AnimationKey(ToDouble(s[1]), currentRotateAxis, ToDouble(s[2]));
            currentAnimation.AddKey(newKey, donorIDInOldSystem: true);
        }
        /// <summary>
        /// The optional name in token 1 is mapped when the mapping has it; otherwise it is kept as
        /// written, or "none" when it is missing.
        /// </summary>
        private void AddTranslationAnimationBegin(List<string> s)
        {
            currentAnimation = new Animation();

            if (s.Count < 2)
            {
                currentAnimation.Name = "none";
                return;
            }

            if (animationMapping.ContainsKey(s[1]))
            {
                currentAnimation.Name = animationMapping[s[1]];
                return;
            }
               
            currentAnimation.Name = s[1];
        }

        /// <summary>
        /// Token 1 is the key's time position and tokens 2 to 4 the offset.
        /// </summary>
        private void AddTranslationAnimationKey(List<string> s)
        {
            var newKey = new AnimationKey(ToDouble(s[1]), ToDouble(s[2]), ToDouble(s[3]), ToDouble(s[4]));
            currentAnimation.AddKey(newKey, donorIDInOldSystem: true);
        }
        /// <summary>
        /// Tokens 1 to 6 are two offsets, tokens 7 and 8 their times (0 when absent) and token 9
        /// the name. The second key is added only when it compares unequal to the first; keys are
        /// then sorted and negative-time keys dropped.
        /// </summary>
        private void AddTranslationAnimation(List<string> s)
        {
            var animation = new Animation();
            animation.Name = "none";
            if (s.Count > 9)
            {
                var animationName = s[9];
                if (animationMapping.TryGetValue(animationName, out var name))
                {
                    animation.Name = name;
                }
                else
                {
                    animation.Name = animationName;
                }
            }

            double time = 0;
            if (s.Count > 7)
            {
                time = ToDouble(s[7]);
            }
            var key1 = new AnimationKey(time, ToDouble(s[1]), ToDouble(s[2]), ToDouble(s[3]));
            animation.AddKey(key1, donorIDInOldSystem: true);
            if (s.Count > 8)
            {
                time = ToDouble(s[8]);
            }
            var key2 = new AnimationKey(time, ToDouble(s[4]), ToDouble(s[5]), ToDouble(s[6]));
            if (key2 != key1)
            {
                animation.AddKey(key2, donorIDInOldSystem: true);
            }
            animation.SortKeys();
            animation.RemoveNegativeTime();
            AddAnimation(animation);
        }

        /// <summary>
        /// A "none" animation with one key is fixed, not animated: a new node is pushed and the key
        /// is baked in as a static transformation. Any other animation is added to a new node, or
        /// to the node pushed by a fixed one just before, so it applies after that fixed transform.
        /// </summary>
        private void AddAnimation(Animation anim)
        {
            if (anim.Name == "none" && anim.Keys.Count == 1)
            {
                AddAnimationRoot();
                //we need a backup root node so the material has a unique node to attach itself if needed
                //add animation
                var oldSubNode = attachNodeStack.Peek();
                oldSubNode.TransformItems.Add(anim.GetTransformation(0));
                prevWasNone = true;
                return;
            }
            //we need a backup root node so the material has a unique node to attach itself if needed
            if (!prevWasNone)
            {
                AddAnimationRoot();
            }
            //add animation
            var oldSubNodeBack = attachNodeStack.Peek();
            oldSubNodeBack.TransformItems.Add(anim);
            prevWasNone = false;
        }

        /// <summary>
        /// Tokens 1 to 3 are the axis, 4 and 5 the two angles, 6 and 7 their times (0 when absent)
        /// and 8 the name.
        /// </summary>
        private void AddRotationAnimation(List<string> s)
        {
            var anim = new Animation();
            anim.Name = "none";
            if (s.Count > 8)
            {
                var animationName = s[8];
                if (animationMapping.ContainsKey(animationName))
                {
                    anim.Name = animationMapping[animationName];
                }
                else
                {
                    anim.Name = animationName;
                }
            }


            var axis = new Vector3D(ToDouble(s[1]), ToDouble(s[2]), ToDouble(s[3]));
            double time = 0;
            if (s.Count > 6)
            {
                time = ToDouble(s[6]);
            }
            var key1 = new AnimationKey(time, axis, ToDouble(s[4]));
            anim.AddKey(key1, donorIDInOldSystem: true);
            if (s.Count > 7)
            {
                time = ToDouble(s[7]);
            }
            var key2 = new AnimationKey(time, axis, ToDouble(s[5]));
            if (key2 != key1)
            {
                anim.AddKey(key2, donorIDInOldSystem: true);
            }
            anim.SortKeys();
            anim.RemoveNegativeTime();
            AddAnimation(anim);
        }
        /// <summary>
        /// Shared by ANIM_trans_end and ANIM_rotate_end; it drops negative-time keys from the
        /// animation built by the begin and key lines and attaches it like a one-line animation.
        /// </summary>
        public void AddKeyAnimationEnd()
        {
            currentAnimation.RemoveNegativeTime();
            AddAnimation(currentAnimation);
        }
        #endregion

        #region LOD
        /// <summary>
        /// With no ATTR_LOD lines, every part under the base key -100 is moved to LOD 100.
        /// Otherwise each recorded key is resolved through LodCalculator from its two distances,
        /// and only keys in lodDict are moved.
        /// </summary>
        private void PostProcessLODs()
        {
            if (lodDict.Count == 0)
            {
                currentObject.MoveLod(-100, 100);//we have no lod info, move all into LOD 100.
                return;
            }
            var lodcalc = new LodCalculator(currentObject);

            foreach (var lod in lodDict)
            {
                var newlod = lodcalc.GetLOD(lod.Value[0], lod.Value[1]);
                currentObject.MoveLod(lod.Key, newlod);
            }
        }
        #endregion
        //Check if the file is a valid obj file for x-plane
        #region FileCheck

        private string ReadLine()
        {
            // Used only for the header. A line starting with '#' becomes empty. An inline '#' cuts
            // the text one character before it and trims, for example "800 # note" gives "800". At
            // end of file the null line throws, which IsValidVersion catches.
            var s = objFile.ReadLine();
            if (s.StartsWith("#")) return string.Empty;
            return s.Contains("#") ? s.Substring(0, s.IndexOf("#") - 1).Trim() : s;
        }

        /// <summary>
        /// The first line is skipped, the second must read exactly "800" and the third exactly
        /// "OBJ". Any exception while reading counts as an invalid file.
        /// </summary>
        private bool IsValidVersion()
        {
            try
            {
                ReadLine();
                var version = ReadLine();

                var type = ReadLine();
                if (version == "800" && type == "OBJ")
                    return true;
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Checks only that the third line, with any "//" comment removed and trimmed, is "OBJ";
        /// the version is checked later in ReadFormat. A missing file or fewer than three lines
        /// throws and returns false.
        /// </summary>
        public static bool IsXPlaneOBJ(string filename)
        {
            try
            {
                StreamReader tmp;
                using (tmp = new StreamReader(filename))
                {
                    tmp.ReadLine();
                    tmp.ReadLine();
                    var s = tmp.ReadLine().Trim();
                    tmp.Close();

                    if (s.Contains("//"))
                    {
                        var q = s.IndexOf("//");
                        s = s.Substring(0, q - 1).Trim();
                    }

                    return s == "OBJ";
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The &amp;&amp; short-circuits, so files without a .obj extension (compared in lowercase)
        /// are never opened.
        /// </summary>
        public override bool CanRead(string filename)
        {
            return Path.GetExtension(filename.ToLower()) == ".obj" && IsXPlaneOBJ(filename);
        }
        #endregion


        /// <summary>
        /// Closes any open file and returns the fields to their start values. ReadFormat builds
        /// fresh collections through InitializeObjects, so the instance can read again.
        /// </summary>
        public override void CleanUp()
        {
            objFile?.Close();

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
            currentAnimation = null;
            currentRotateAxis = null;
            currentLOD = 0;
            globalSpecular = 0;
            globalIsPbrMaterial = false;
            globalDiffuseTexture = string.Empty;
            globalEmissiveTexture = string.Empty;
            globalBumpTexture = string.Empty;
            lightCount = 0;
            vertexTableIndex = 0;
            animationCountSinceBegin = null;
            prevWasNone = false;

            // The animation mapping is read again from the ini file after clearing it here, so
            // later reads on this instance keep their name mapping.
            animationMapping.Clear();
            var aniMapFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "animation_mapping.ini");
            foreach (var pair in IniReader.ReadSectionDictionary(aniMapFile, "XPLANE_FSX"))
            {
                animationMapping[pair.Key] = pair.Value;
            }
        }
    }
}
