/*
 * Reads a Wavefront OBJ text file, plus any material library it names, into one ObjectModel
 * returned inside a Scenery. It makes two passes over the OBJ file. ScanTriangleCounts first
 * counts triangles for each run of faces between usemtl lines, so each part's flat arrays can be
 * sized up front. ReadFormat then re-reads the file, collecting positions, normals, texture
 * coordinates and per-vertex colours into lists, and writes each face as unshared triangles into
 * the current part's arrays. Each usemtl flushes those arrays into the active mesh part and
 * allocates the next ones, so both passes must split parts at the same usemtl lines.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using EvviRex.Geometry;
using EvviRex.Utils;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Interfaces.Events;
using System.Globalization;
using EvviRex.Object.DataModel;
using EvviRex.Object.Reader.X_Plane;

namespace EvviRex.Object.Reader
{
    /// <summary>
    /// Keeps all per-read state in fields, so one instance reads one file at a time; ReadFormat
    /// re-initialises this state and CleanUp releases it.
    /// </summary>
    public class ObjReader : ObjectReader
    {
        /// <summary>
        /// One parsed face corner in v/vt/vn form; a component absent from the token is left as
        /// int.MinValue, which AddTriangle checks for.
        /// </summary>
        private struct Indices
        {
            public int VertexIndex;
            public int NormalIndex;
            public int TexCoorIndex;
        }

        /// <summary>
        /// Lists filled in file order and addressed with OBJ's 1-based or negative relative indices
        /// through the Get* helpers.
        /// </summary>
        List<Vector3D> _coorList;
        List<Vector3D> _normalList;
        List<Vector2D> _texCoorList;
        /// <summary>
        /// Parallel to _coorList once any vertex carries a colour, so a vertex index also selects
        /// its colour.
        /// </summary>
        List<Vector3D> _colorList;

        Dictionary<string, Material> _matDict;
        /// <summary>
        /// Triangle count for each part, in the order parts are started during ReadFormat; entry N
        /// sizes the arrays for _partCount N.
        /// </summary>
        List<int> _partTriangleCount;
        StreamReader _objFile;
        StreamReader _mtlFile;
        /// <summary>
        /// LOD value taken from the latest group name; it is applied only when the next usemtl
        /// picks a part.
        /// </summary>
        int _activeLod;
        ObjectModel _obj;
        ModelPart _part;
        Material _material;
        Material _whiteMaterial;
        /// <summary>
        /// Flat, unindexed buffers for the part being filled: 9 floats per triangle for positions
        /// and normals, 6 for texture coordinates and 12 (RGBA) for colours.
        /// </summary>
        float[] _positions;
        float[] _normals;
        float[] _texCoords;
        float[] _colors;
        uint[] _indices;

        /// <summary>
        /// Next free triangle slot in the current buffers; reset to 0 whenever new buffers are
        /// allocated.
        /// </summary>
        int _triangleCount;
        /// <summary>
        /// Index of the current part into _partTriangleCount; -1 means no buffers have been
        /// allocated yet.
        /// </summary>
        int _partCount;

        /// <summary>
        /// Registers the "obj" extension, a format description and ShortFormat.OBJ with the base
        /// reader, with no processors.
        /// </summary>
        internal ObjReader() :
            base(false,
              new string[] { "obj" },
              new string[] { "Wavefront OBJ" },
              new ShortFormat[] { ShortFormat.OBJ },
              Array.Empty<DataModel.Interfaces.ObjectProcessorType>(),
            disallowAnimationExport: false,
            textureLayout: TextureLayoutStyle.NotSpecified,
            skipOptimizations: false,
            false)
        {
        }

        /// <summary>
        /// Reads next line from stream splitting into elements and supporting line breaks.
        /// </summary>
        private static List<string> ReadNextLine(StreamReader stream)
        {
            // ReadLine returns null at end of stream, which yields an empty token list.
            string line = stream.ReadLine();
            List<string> result = new List<string>();
            if (line != null)
            {
                // Splitting on single spaces and tabs gives empty strings for runs of whitespace;
                // these are dropped, so "f  1\t2" becomes ["f","1","2"].
                string[] parts = line.Split(new char[] { ' ', '\t' });
                foreach (string s in parts)
                {
                    if (s.Length > 0)
                    {
                        result.Add(s);
                    }
                }
            }

            //If our line contains a line break character concatenate with next line.
            if (result.Count > 0 && result[result.Count - 1].EndsWith("\\"))
            {
                // A standalone "\" token is removed, while a backslash attached to a token is
                // trimmed off it; Trim also strips backslashes from the token's start.
                if (result[result.Count - 1] == "\\")
                {
                    result.RemoveAt(result.Count - 1);
                }
                else
                {
                    result[result.Count - 1] = result[result.Count - 1].Trim(new char[] { '\\' });
                }
                // The recursion appends the next line's tokens, so chained continuations like "f 1
                // 2 \" then "3 4" form one list: ["f","1","2","3","4"].
                List<string> append = ReadNextLine(stream);
                foreach (string s in append)
                {
                    result.Add(s);
                }
            }
            return result;
        }

        /// <summary>
        /// OBJ indices are 1-based, and negative values count back from the vertices read so far.
        /// With 10 vertices, -1 gives _coorList[9] and 3 gives _coorList[2].
        /// </summary>
        private Vector3D GetVertex(int index)
        {
            if (index < 0)
            {
                return _coorList[_coorList.Count + index].Clone();
            } 
            else if (index > _coorList.Count) 
            {
                // An index beyond the list is logged as a warning and the origin is returned, so
                // reading continues.
                RaiseLogEvent(string.Format("Coordinate index {0} not available", index), EventLogLevel.Warning);
                return new Vector3D(0.0, 0.0, 0.0);
            }   
            else
            {
                // The vertex is cloned, so callers can change the returned vector without touching
                // the stored one.
                return _coorList[index - 1].Clone();
            }

        }

        /// <summary>
        /// Uses the same indexing scheme as GetVertex; callers pass the vertex index, since colours
        /// are stored per vertex.
        /// </summary>
        private Vector3D GetColor(int index)
        {
            if (index < 0)
            {
                // A negative index counts back from the end of the colour list.
                return _colorList[_colorList.Count + index].Clone();
            }
            else if (index > _colorList.Count)
            {
                // A missing colour is logged and comes back as black.
                RaiseLogEvent(string.Format("Color index {0} not available", index), EventLogLevel.Warning);
                return new Vector3D(0.0, 0.0, 0.0);
            }
            else
            {
                return _colorList[index - 1].Clone();
            }
        }

        /// <summary>
        /// A negative texture index counts back from the end of the list; a missing one is logged
        /// and comes back as (0,0).
        /// </summary>
        private Vector2D GetTexCoor(int index)
        {
            if (index < 0)
            {
                return _texCoorList[_texCoorList.Count + index].Clone();
            }
            else if (index > _texCoorList.Count)
            {
                RaiseLogEvent(string.Format("TexCoor index {0} not available", index), EventLogLevel.Warning);
                return new Vector2D(0.0, 0.0);
            }
            else
            {
                return _texCoorList[index - 1].Clone();
            }
        }

        /// <summary>
        /// Normals were already normalised on read; a missing index yields a zero vector.
        /// </summary>
        private Vector3D GetNormal(int index)
        {
            if (index < 0)
            {
                return _normalList[_normalList.Count + index].Clone();
            }
            else if (index > _normalList.Count)
            {
                RaiseLogEvent(string.Format("Normal index {0} not available", index), EventLogLevel.Warning);
                return new Vector3D(0.0, 0.0, 0.0);
            }
            else
            {
                return _normalList[index - 1].Clone();
            }
        }

        /// <summary>
        /// First pass: counts triangles per material run using the same splitting rules as
        /// ReadFormat, so that InitGeometryArrays can allocate exact sizes.
        /// </summary>
        private void ScanTriangleCounts(string filename)
        {
            bool firstMat = true;
            _partTriangleCount = new List<int>();
            _objFile = new StreamReader(new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
            int partTriangles = 0;
            while (!_objFile.EndOfStream)
            {
                List<string> s = ReadNextLine(_objFile);
                if (s.Count <= 0)
                {
                    continue;
                }
                if (s[0] == "usemtl")
                {
                    // A usemtl with no faces before it records no entry, since ReadFormat starts
                    // no part for that case either. Every later usemtl closes the previous run,
                    // even when it is empty, matching the _partCount increment in ReadUseMaterial.
                    if (!firstMat || (partTriangles > 0))
                    {
                        _partTriangleCount.Add(partTriangles);
                        partTriangles = 0;
                    }
                    firstMat = false;
                }
                else if (s[0] == "f" || s[0] == "fo")
                {
                    // A face line with n corners has n+1 tokens and reserves n-2 triangles: "f 1 2
                    // 3 4" has 5 tokens and gives 2.
                    partTriangles += s.Count - 3;
                }
            }
            // Closes the last run, which has no usemtl after it.
            if (partTriangles > 0)
            {
                _partTriangleCount.Add(partTriangles);
            }
            _objFile.Close();
        }

        internal override Scenery ReadFormat(string filename, List<string>? liveries = null)
        {
            // Must come first, because the lists, the LOD, _partCount and the root part are used
            // by everything below.
            InitializeObjectModel();
            // Must run before the main loop, because InitGeometryArrays reads the counts it
            // produces.
            ScanTriangleCounts(filename);

            _objFile = new StreamReader(new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));

            // Raises progress about every twentieth of the file: a 2000-byte file gives a 100-byte
            // step, so events fire near 5%, 10% and so on.
            long singleStep = _objFile.BaseStream.Length / 20;
            long progressLimit = singleStep;
            while (!_objFile.EndOfStream)
            {
                List<string> s = ReadNextLine(_objFile);
                if (progressLimit < _objFile.BaseStream.Position)
                {
                    progressLimit = progressLimit + singleStep;
                    RaiseProgressEvent(Convert.ToDouble(_objFile.BaseStream.Position) / Convert.ToDouble(_objFile.BaseStream.Length));
                }

                // Comments, smoothing groups and object names are skipped without a warning.
                if ((s.Count == 0) ||
                    s[0].StartsWith("#") ||
                    (s[0] == "s") ||
                    s[0] == "o")
                {
                    continue;
                }

                if (s[0] == "g")
                {
                    ReadGroupLod(s);
                }
                else if (s[0] == "v")
                {
                    ReadPosition(s);
                }
                else if (s[0] == "vn")
                {
                    ReadNormal(s);
                }
                else if (s[0] == "vt")
                {
                    ReadTextureCoordinate(s);
                }
                else if (s[0] == "f" || s[0] == "fo")
                {
                    ReadFace(s);
                }
                else if (s[0] == "mtllib")
                {
                    // Tokens after mtllib are rejoined with single spaces, so a library name
                    // containing spaces survives splitting. It is then resolved against the OBJ
                    // file's own directory.
                    string matName = s[1];
                    for (int i = 2; i < s.Count; i++)
                    {
                        matName = matName + " " + s[i];
                    }
                    ReadMaterialLibrary(Path.GetDirectoryName(filename) + @"\" + matName);
                }
                else if (s[0] == "usemtl")
                {
                    ReadUseMaterial(s);
                }
                else
                {
                    RaiseLogEvent("Unsupported element " + s[0], EventLogLevel.Warning);
                }
            }
            // Flushes the last part. _indices is still null when the file has neither faces nor
            // usemtl lines.
            if (_indices != null)
            {
                AddPartGeometry();
            }
            _objFile.Close();
            // Runs after every part holds its geometry, so each part's faces are copied and
            // flipped once.
            CheckDoubleSided();
            Scenery result = new Scenery();
            result.AddItem(_obj);
            return result;
        }

        private void CheckDoubleSided()
        {
            // Every part is cast to MeshPart, so this relies on GetPart producing MeshPart
            // instances.
            if (ObjectReaderSettings.Default.ReadDoubleSided)
            {
                foreach (ModelPart part in _obj.ModelPartList)
                {
                    ((MeshPart)part).CopyAndFlipFaces();
                }
            }
        }

        private void InitializeObjectModel()
        {
            _coorList = new List<Vector3D>();
            _normalList = new List<Vector3D>();
            _texCoorList = new List<Vector2D>();
            _colorList = new List<Vector3D>();
            _matDict = new Dictionary<string, Material>();
            // Starts at 100 until a group name with "_lod_" sets another value.
            _activeLod = 100;
            // -1 tells ReadUseMaterial that there is nothing to flush yet, and tells ReadFace that
            // no buffers exist.
            _partCount = -1;
            _obj = new ObjectModel(ObjectReaderSettings.Default.UpAxisDefaultZ, -999);
            _whiteMaterial = new Material(new Color(1.0, 1.0, 1.0), new Color(1.0, 1.0, 1.0), new Color(0.0, 0.0, 0.0), new Color(0.0, 0.0, 0.0));
            // Default part for faces that come before any usemtl, using an all-white diffuse and
            // ambient material.
            _part = _obj.GetPart(_obj.RootNode, _whiteMaterial);
        }

        private void ReadUseMaterial(List<string> s)
        {
            // Hands the finished buffers to the previous part before _part is switched; skipping
            // this would lose that part's faces.
            if (_partCount != -1)
            {
                AddPartGeometry();
            }
            string matName = "";
            if (s.Count > 1)
            {
                matName = s[1];
            }
            // A usemtl with no name, or with a name not in the library, falls back to the white
            // material and logs a warning.
            if (_matDict.ContainsKey(matName))
            {
                // The part is chosen by material and current LOD, so the same material under a
                // different LOD gets a different part.
                _part = ObjectModel.GetPart(_obj.RootNode, _matDict[matName], _activeLod);
            }
            else
            {
                _part = ObjectModel.GetPart(_obj.RootNode, _whiteMaterial, _activeLod);
                RaiseLogEvent("Failed to find material " + matName, EventLogLevel.Warning);
            }
            // Increments before sizing, so the new buffers use the next _partTriangleCount entry,
            // kept in step with the scan pass.
            _partCount++;
            InitGeometryArrays(_partCount);
        }

        private void ReadGroupLod(List<string> s)
        {
            if (s.Count > 1)
            {
                string grName = s[1];
                // The text after "_lod_" must be a whole integer: "wing_lod_50" sets 50, while a
                // suffix like "50b" makes Convert.ToInt32 throw. Groups without "_lod_" reset the
                // value to 100.
                _activeLod = grName.Contains("_lod_") ? Convert.ToInt32(grName.Substring(grName.IndexOf("_lod_") + 5)) : 100;
            }
        }

        private static Indices ParseIndices(string arg)
        {
            Indices i = new Indices();
            // "5/2/7" gives vertex 5, texture 2 and normal 7. "5//7" leaves the texture unset, and
            // "5" sets only the vertex.
            string[] indexSplit = arg.Split('/');
            i.VertexIndex = Convert.ToInt32(indexSplit[0], CultureInfo.InvariantCulture);
            i.NormalIndex = int.MinValue;
            i.TexCoorIndex = int.MinValue;
            if (indexSplit.Length > 1 && indexSplit[1].Length > 0)
            {
                i.TexCoorIndex = Convert.ToInt32(indexSplit[1], CultureInfo.InvariantCulture);
            }
            if (indexSplit.Length > 2 && indexSplit[2].Length > 0)
            {
                i.NormalIndex = Convert.ToInt32(indexSplit[2], CultureInfo.InvariantCulture);
            }
            return i;
        }

        private void ReadFace(List<string> s)
        {
            // The first face before any usemtl starts part 0 in the default white part, using the
            // first scan count.
            if ((_positions == null) && _partTriangleCount.Count > 0)
            {
                InitGeometryArrays(0);
                _partCount++;
            }
            else if (_colorList.Count > 0 && _colors == null)
            {
                // Colours that appear after this part's buffers were sized need a colour buffer: 4
                // floats per corner, pre-filled with opaque white. _indices holds 3 entries per
                // triangle, so its length times 4 matches.
                _colors = new float[_indices.Length * 4];
                for (int c = 0; c < _colors.Length; c++) _colors[c] = 1.0F;
            }

            if (s.Count == 4)
            {
                // Four tokens make one triangle, taken as written.
                AddTriangle(ParseIndices(s[1]), ParseIndices(s[2]), ParseIndices(s[3]));
            }
            else if (s.Count == 5)
            {
                // A quad a,b,c,d is split along the a–c diagonal into (a,b,c) and (a,c,d).
                AddTriangle(ParseIndices(s[1]), ParseIndices(s[2]), ParseIndices(s[3]));
                AddTriangle(ParseIndices(s[1]), ParseIndices(s[3]), ParseIndices(s[4]));
            }
            else
            {
                //Triangulate polygon
                Polygon p = new Polygon();
                // Maps each corner's position back to its parsed indices so triangulated output
                // can recover the normal and texture indices. When corners share a position, the
                // first corner's indices win.
                Dictionary<Vector3D, Indices> ind = new Dictionary<Vector3D, Indices>();
                for (int i = 1; i < s.Count; i++)
                {
                    Indices id = ParseIndices(s[i]);

                    Vector3D v = GetVertex(id.VertexIndex);
                    if (!ind.ContainsKey(v))
                    {
                        ind.Add(v, id);
                    }
                    p.AddVertex(new Vertex(v));
                }

                // Each returned triangle is mapped back by the coordinates of its vertices, so it
                // can only use positions that were added to the polygon above.
                List<Triangle> l = Triangulator.TriangulatePolygon(p);
                foreach (Triangle t in l)
                {
                    Indices i0, i1, i2;
                    i0 = ind[t.Vertices[0].Coor];
                    i1 = ind[t.Vertices[1].Coor];
                    i2 = ind[t.Vertices[2].Coor];
                    AddTriangle(i0, i1, i2);
                }
            }
        }

        private void ReadTextureCoordinate(List<string> s)
        {
            Vector2D v = new Vector2D();
            // Only u and v are read; a third w value is ignored.
            v.X = Converter.ToDouble(s[1], 0.0, true);
            v.Y = Converter.ToDouble(s[2], 0.0, true);
            _texCoorList.Add(v);
        }

        private void ReadNormal(List<string> s)
        {
            Vector3D v = new Vector3D();
            v.X = Converter.ToDouble(s[1], 0.0, true);
            v.Y = Converter.ToDouble(s[2], 0.0, true);
            v.Z = Converter.ToDouble(s[3], 0.0, true);
            // Normals are stored unit-length, so face data never has to renormalise them.
            v = v.Normalize();
            _normalList.Add(v);
        }

        private void ReadPosition(List<string> s)
        {
            Vector3D v = new Vector3D();
            v.X = Converter.ToDouble(s[1], 0.0, true);
            v.Y = Converter.ToDouble(s[2], 0.0, true);
            v.Z = Converter.ToDouble(s[3], 0.0, true);
            _coorList.Add(v);
            // Seven or more tokens mean "v x y z r g b", with a colour after the position.
            if (s.Count >= 7)
            {
                //We have color, add a dummy for earlier vertices without color
                if (_coorList.Count != _colorList.Count)
                {
                    // Pads earlier uncoloured vertices with white so colour index equals vertex
                    // index. With three plain vertices followed by a coloured fourth, indices 0–2
                    // get white and the fourth colour lands at 3.
                    for (int i = _colorList.Count; i < _coorList.Count - 1; i++)
                    {
                        _colorList.Add(new Vector3D(1.0, 1.0, 1.0));
                    }
                }
                Vector3D c = new Vector3D();
                c.X = Converter.ToDouble(s[4], 0.0, true);
                c.Y = Converter.ToDouble(s[5], 0.0, true);
                c.Z = Converter.ToDouble(s[6], 0.0, true);
                _colorList.Add(c);
            }
        }

        /// <summary>
        /// Writes triangle number _triangleCount into the current buffers. The scan count must
        /// cover every triangle written, because the buffers never grow.
        /// </summary>
        private void AddTriangle(Indices i0, Indices i1, Indices i2)
        {
            Vector3D v0 = new Vector3D();
            Vector3D v1 = new Vector3D();
            Vector3D v2 = new Vector3D();
            v0 = GetVertex(i0.VertexIndex);
            v1 = GetVertex(i1.VertexIndex);
            v2 = GetVertex(i2.VertexIndex);
            // Triangle t starts at float 9*t: triangle 2 occupies positions[18..26].
            _positions[3 * 0 + 9 * _triangleCount] = Convert.ToSingle(v0.X);
            _positions[3 * 0 + 9 * _triangleCount + 1] = Convert.ToSingle(v0.Y);
            _positions[3 * 0 + 9 * _triangleCount + 2] = Convert.ToSingle(v0.Z);
            _positions[3 * 0 + 9 * _triangleCount + 3] = Convert.ToSingle(v1.X);
            _positions[3 * 0 + 9 * _triangleCount + 4] = Convert.ToSingle(v1.Y);
            _positions[3 * 0 + 9 * _triangleCount + 5] = Convert.ToSingle(v1.Z);
            _positions[3 * 0 + 9 * _triangleCount + 6] = Convert.ToSingle(v2.X);
            _positions[3 * 0 + 9 * _triangleCount + 7] = Convert.ToSingle(v2.Y);
            _positions[3 * 0 + 9 * _triangleCount + 8] = Convert.ToSingle(v2.Z);
            Vector3D n0;
            Vector3D n1;
            Vector3D n2;
            // Only the first corner is checked for a normal index. Without one, the flat face
            // normal is used for all three corners.
            if (i0.NormalIndex == int.MinValue)
            {
                Triangle t = new Triangle(new Vertex(v0), new Vertex(v1), new Vertex(v2));
                n0 = t.GetNormal();
                n1 = t.GetNormal();
                n2 = t.GetNormal();
            }
            else
            {
                n0 = GetNormal(i0.NormalIndex);
                n1 = GetNormal(i1.NormalIndex);
                n2 = GetNormal(i2.NormalIndex);
            }
            _normals[3 * 0 + 9 * _triangleCount] = Convert.ToSingle(n0.X);
            _normals[3 * 0 + 9 * _triangleCount + 1] = Convert.ToSingle(n0.Y);
            _normals[3 * 0 + 9 * _triangleCount + 2] = Convert.ToSingle(n0.Z);
            _normals[3 * 0 + 9 * _triangleCount + 3] = Convert.ToSingle(n1.X);
            _normals[3 * 0 + 9 * _triangleCount + 4] = Convert.ToSingle(n1.Y);
            _normals[3 * 0 + 9 * _triangleCount + 5] = Convert.ToSingle(n1.Z);
            _normals[3 * 0 + 9 * _triangleCount + 6] = Convert.ToSingle(n2.X);
            _normals[3 * 0 + 9 * _triangleCount + 7] = Convert.ToSingle(n2.Y);
            _normals[3 * 0 + 9 * _triangleCount + 8] = Convert.ToSingle(n2.Z);
            Vector2D ct0 = new Vector2D();
            Vector2D ct1 = new Vector2D();
            Vector2D ct2 = new Vector2D();
            // Texture coordinates stay (0,0) when the first corner has none.
            if (i0.TexCoorIndex != int.MinValue)
            {
                ct0 = GetTexCoor(i0.TexCoorIndex);
                ct1 = GetTexCoor(i1.TexCoorIndex);
                ct2 = GetTexCoor(i2.TexCoorIndex);
            }
            _texCoords[2 * 0 + 6 * _triangleCount] = Convert.ToSingle(ct0.X);
            _texCoords[2 * 0 + 6 * _triangleCount + 1] = Convert.ToSingle(ct0.Y);
            _texCoords[2 * 0 + 6 * _triangleCount + 2] = Convert.ToSingle(ct1.X);
            _texCoords[2 * 0 + 6 * _triangleCount + 3] = Convert.ToSingle(ct1.Y);
            _texCoords[2 * 0 + 6 * _triangleCount + 4] = Convert.ToSingle(ct2.X);
            _texCoords[2 * 0 + 6 * _triangleCount + 5] = Convert.ToSingle(ct2.Y);

            // Colour is looked up by vertex index with a fixed alpha of 1; triangle t starts at
            // float 12*t.
            if (_colorList.Count > 0)
            {
                Vector3D c0 = new Vector3D();
                Vector3D c1 = new Vector3D();
                Vector3D c2 = new Vector3D();
                c0 = GetColor(i0.VertexIndex);
                c1 = GetColor(i1.VertexIndex);
                c2 = GetColor(i2.VertexIndex);
                _colors[4 * 0 + 12 * _triangleCount] = Convert.ToSingle(c0.X);
                _colors[4 * 0 + 12 * _triangleCount + 1] = Convert.ToSingle(c0.Y);
                _colors[4 * 0 + 12 * _triangleCount + 2] = Convert.ToSingle(c0.Z);
                _colors[4 * 0 + 12 * _triangleCount + 3] = 1.0F;
                _colors[4 * 0 + 12 * _triangleCount + 4] = Convert.ToSingle(c1.X);
                _colors[4 * 0 + 12 * _triangleCount + 5] = Convert.ToSingle(c1.Y);
                _colors[4 * 0 + 12 * _triangleCount + 6] = Convert.ToSingle(c1.Z);
                _colors[4 * 0 + 12 * _triangleCount + 7] = 1.0F;
                _colors[4 * 0 + 12 * _triangleCount + 8] = Convert.ToSingle(c2.X);
                _colors[4 * 0 + 12 * _triangleCount + 9] = Convert.ToSingle(c2.Y);
                _colors[4 * 0 + 12 * _triangleCount + 10] = Convert.ToSingle(c2.Z);
                _colors[4 * 0 + 12 * _triangleCount + 11] = 1.0F;
            }

            // The indices are simply sequential with no vertex sharing: triangle 2 gets 6, 7 and
            // 8.
            _indices[3 * _triangleCount] = Convert.ToUInt32(3 * _triangleCount);
            _indices[3 * _triangleCount + 1] = Convert.ToUInt32(3 * _triangleCount + 1);
            _indices[3 * _triangleCount + 2] = Convert.ToUInt32(3 * _triangleCount + 2);

            _triangleCount++;
        }

        private void InitGeometryArrays(int partIndex)
        {
            int i = 0;
            // A part index beyond the scanned counts gives zero-length buffers.
            if (partIndex < _partTriangleCount.Count)
            {
                i = _partTriangleCount[partIndex];
            }
            //Init arrays
            _indices = new uint[i * 3];
            _positions = new float[i * 3 * 3];
            _normals = new float[i * 3 * 3];
            _texCoords = new float[i * 3 * 2];
            // The colour buffer exists only if colours were seen before this point; otherwise
            // ReadFace creates it later.
            _colors = null;
            if (_colorList.Count > 0)
            {
                _colors = new float[i * 3 * 4];
            }
            _triangleCount = 0;
        }

        private void AddPartGeometry()
        {
            ((MeshPart)_part).AppendGeometry(_indices, _positions, _normals, _texCoords, null, null, null, _colors);
        }

        private void AddMaterial(Material mat, string name)
        {
            // A repeated material name replaces the earlier entry.
            _matDict[name] = mat;
        }

        private static string GetTextureName(string texturePath)
        {
            //XPlane esque handling of file name of absolute path or if no path provided take only filename
            if (texturePath.Contains(":"))
            {
                // A drive-qualified path that does not exist is cut down to its file name, so
                // "C:\tex\wood.png" becomes "wood.png". Relative paths and existing files are
                // returned unchanged.
                if (!File.Exists(texturePath))
                {
                    return Path.GetFileName(texturePath);
                }
            }
            return texturePath;
        }

        private void ReadMaterialLibrary(string filename)
        {
            //Make sure we have an extension
            filename = EnsureExtensionPresent(filename);

            //Some obj files don't have provided/named MTL file
            if (!File.Exists(filename))
            {
                // A missing library is skipped silently; every usemtl then falls back to the white
                // material with a warning.
                return;
            }

            _mtlFile = new StreamReader(filename);
            // A scratch material absorbs any properties that appear before the first newmtl; it is
            // never added to the dictionary.
            _material = new Material();
            while (!_mtlFile.EndOfStream)
            {
                List<string> s = ReadNextLine(_mtlFile);
                ProcessMtlLine(s);
            }
            _mtlFile.Close();
        }

        private void ProcessMtlLine(List<string> s)
        {
            //supported extension:
            //http://www.fileformat.info/format/wavefrontmtl/egff.htm
            if ((s.Count == 0) ||
                s[0].StartsWith("#") ||
                (s[0] == "Ns") ||
                (s[0] == "Ni") ||
                (s[0] == "Tr") ||
                (s[0] == "Tf") ||
                (s[0] == "map_Ka") ||
                (s[0] == "illum"))
            {
                // These keywords are ignored without a warning, unlike other unknown ones.
                return;
            }

            //Common OBJ
            if (s[0] == "newmtl")
            {
                // The new material is registered at once; the following lines change it through
                // the _material reference.
                _material = new Material();
                string name = "";
                if (s.Count > 1)
                {
                    name = s[1];
                }
                AddMaterial(_material, name);
            }
            else if (s[0] == "Ka")
            {
                ReadAmbientColor(s);
            }
            else if (s[0] == "Kd")
            {
                ReadDiffuseColor(s);
            }
            else if (s[0] == "Ks")
            {
                ReadSpecularColor(s);
            }
            else if (s[0] == "Ke")
            {
                ReadEmissiveColor(s);
            }
            else if (s[0] == "d")
            {
                ReadTransparency(s);
            }
            else if (s[0] == "map_Kd")
            {
                ReadDiffuseTexture(s);
            }
            else if (s[0] == "map_bump" || s[0] == "bump")
            {
                ReadBumpTexture(s);
            }
            else
            {
                RaiseLogEvent("Unsupported material element " + s[0], EventLogLevel.Warning);
            }
        }

        private static string EnsureExtensionPresent(string filename)
        {
            // Appends ".mtl" to any name not already ending in it, so "scene" becomes "scene.mtl".
            if (!filename.EndsWith(".mtl"))
            {
                filename = filename + ".mtl";
            }
            return filename;
        }

        private void ReadBumpTexture(List<string> s)
        {
            //Gather texture parameters
            StringBuilder b = new StringBuilder();
            for (int i = 1; i < s.Count; i++)
            {
                // A token starting with "-" is taken as an option with one value, and both are
                // skipped: "-bm 0.5 normal.png" yields "normal.png".
                if (s[i].StartsWith("-"))
                {
                    i++;
                    continue;
                }
                b.Append(s[i]);
                b.Append(" ");
            }
            _material.BumpTexture = GetTextureName(b.ToString().Trim());
        }

        private void ReadDiffuseTexture(List<string> s)
        {
            //Gather texture parameters
            StringBuilder b = new StringBuilder();
            // All tokens, including any options, are joined into the texture name.
            for (int i = 1; i < s.Count; i++)
            {
                b.Append(s[i]);
                b.Append(" ");
            }
            _material.DiffuseTexture = GetTextureName(b.ToString().Trim());
        }

        private void ReadTransparency(List<string> s)
        {
            // The d value becomes the diffuse alpha; anything below 1 switches the material to its
            // default transparent setup.
            _material.DiffuseColor.a = Converter.ToDouble(s[1], 0.0, true);
            if (_material.DiffuseColor.a < 1.0)
            {
                _material.SetDefaultTransparent(_material.DiffuseColor.A);
            }
        }

        private void ReadEmissiveColor(List<string> s)
        {
            // Fewer than three values leave the colour unchanged.
            if (s.Count > 3)
            {
                _material.EmissiveColor.r = Converter.ToDouble(s[1], 0.0, true);
                _material.EmissiveColor.g = Converter.ToDouble(s[2], 0.0, true);
                _material.EmissiveColor.b = Converter.ToDouble(s[3], 0.0, true);
            }
        }

        private void ReadSpecularColor(List<string> s)
        {
            if (s.Count > 3)
            {
                _material.SpecularColor.r = Converter.ToDouble(s[1], 0.0, true);
                _material.SpecularColor.g = Converter.ToDouble(s[2], 0.0, true);
                _material.SpecularColor.b = Converter.ToDouble(s[3], 0.0, true);
            }
        }

        private void ReadDiffuseColor(List<string> s)
        {
            if (s.Count > 3)
            {
                _material.DiffuseColor.r = Converter.ToDouble(s[1], 0.0, true);
                _material.DiffuseColor.g = Converter.ToDouble(s[2], 0.0, true);
                _material.DiffuseColor.b = Converter.ToDouble(s[3], 0.0, true);
            }
        }

        private void ReadAmbientColor(List<string> s)
        {
            if (s.Count > 3)
            {
                _material.AmbientColor.r = Converter.ToDouble(s[1], 0.0, true);
                _material.AmbientColor.g = Converter.ToDouble(s[2], 0.0, true);
                _material.AmbientColor.b = Converter.ToDouble(s[3], 0.0, true);
            }
        }

        public override bool CanRead(string filename)
        {
            // The extension is compared in lower case; .obj files that XObjReader identifies as
            // X-Plane objects are left to that reader.
            if (Path.GetExtension(filename.ToLower()) == ".obj")
            {
                if (XObjReader.IsXPlaneObj(filename))
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        internal override void CleanUp()
        {
            // Closes any stream left open by an interrupted read, then drops all references so the
            // lists and buffers can be collected.
            if (_objFile != null)
            {
                _objFile.Close();
            }
            _objFile = null;
            if (_mtlFile != null)
            {
                _mtlFile.Close();
            }
            _mtlFile = null;
            _coorList = null;
            _normalList = null;
            _texCoorList = null;
            _colorList = null;
            _partTriangleCount = null;
            _part = null;
            _positions = null;
            _colors = null;
            _normals = null;
            _texCoords = null;
            _material = null;
            _whiteMaterial = null;
            _obj = null;
            _triangleCount = 0;
            // Restored to -1 to match the state InitializeObjectModel sets.
            _partCount = -1;
        }
    }
}
