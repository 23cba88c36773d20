/*
 * Holds an indexed triangle mesh as flat parallel arrays and provides the operations that edit it,
 * weld it and prepare it for skinning. Triangles are stored as three vertex numbers each, and each
 * vertex number selects a fixed-stride record in every attribute array: 3 floats of position and
 * normal, 2 of texture coordinate, and 4 each of weights, bone indices and colours. Most edits
 * build new arrays and then call RemoveUnusedVertices or OptimizeVertices, which compact the
 * arrays and weld vertices so the strides stay aligned. The bone pose dictionary must be filled,
 * by CalculateBonePoseMatrices or SetBonePoseTransformation, before ApplyBonePoseToGeometry or
 * GetTotalBoneTransformations run, because both index it by bone number. Bones found in the scene
 * graph and the last total bone transformation per time are cached in the instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using EvviRex.Geometry;
using UITypeEditor = System.Drawing.Design.UITypeEditor;

namespace EvviRex.Object.DataModel
{
    /// <summary>
    /// Abstract scene-graph content whose geometry lives entirely in the private arrays below; the
    /// public array properties return those same arrays, so writing through them changes the mesh
    /// directly.
    /// </summary>
    public abstract class MeshPart : SceneGraphNodeContent
    {
        #region Constants

        /// <summary>
        /// Stride of _weights and _boneIndices; several methods below write the literal 4 instead,
        /// so both must change together.
        /// </summary>
        private const int NumberOfWeightsPerVertex = 4;
        /// <summary>
        /// Absolute tolerance for every float comparison in the class: vertex welding, position
        /// lookup and texture-seam detection. Two values closer than 0.00001 are treated as equal.
        /// </summary>
        private const float Eps = 0.00001f;

        #endregion

        #region Fields

        /// <summary>
        /// Three consecutive entries per triangle, each a vertex number (not a float offset);
        /// vertex k's position starts at _positions[3 * k].
        /// </summary>
        private uint[] _indices;
        /// <summary>
        /// Three floats per vertex; its length divided by 3 defines NumberOfVertices, and every
        /// other attribute array is expected to hold the same number of vertices at its own stride.
        /// </summary>
        private float[] _positions;
        private float[] _normals;
        /// <summary>
        /// Tangent data is written only by CalculateTangents; InitArrays, SetGeometry and the
        /// editing methods leave it alone, so after an edit it may be null or sized for an older
        /// vertex count.
        /// </summary>
        private float[] _tangents;
        private float[] _biTangents;
        private float[] _texCoords;
        /// <summary>
        /// Optional arrays: null means the attribute is absent, and the HasX properties also treat
        /// an empty array as absent.
        /// </summary>
        private float[] _texCoords2;
        /// <summary>
        /// Pairs with _boneIndices at the same offset; a slot counts as used only when its weight
        /// is greater than 0.
        /// </summary>
        private float[] _weights;
        private int[] _boneIndices;
        /// <summary>
        /// Four floats per vertex; when created or padded by AddVertexColors, AddTriangles or
        /// MultiplyVertexColor the filler value is 1.
        /// </summary>
        private float[] _colors;

        #endregion

        #region Instance Management

        protected MeshPart()
        {
            // Guarantees the required arrays are non-null so NumberOfVertices and
            // NumberOfTriangles work on a new instance.
            InitArrays();
        }

        /// <summary>
        /// Required arrays become empty and optional ones null; the tangent arrays are not reset.
        /// </summary>
        private void InitArrays()
        {
            _indices = Array.Empty<uint>();
            _positions = Array.Empty<float>();
            _normals = Array.Empty<float>();
            _texCoords = Array.Empty<float>();
            _texCoords2 = null;
            _weights = null;
            _boneIndices = null;
            _colors = null;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// True only when the array exists and holds at least one entry.
        /// </summary>
        [McxObjIgnore] public bool HasBoneWeight => _weights is { Length: > 0 };

        #endregion

        #region Other Properties

        /// <summary>
        /// Keyed by bone index. GetTotalBoneTransform and CalculateBonePoseOffsets index it
        /// directly and throw KeyNotFoundException for a bone that has no entry.
        /// </summary>
        private readonly Dictionary<int, Transformation> _bonePoseTransformations = new Dictionary<int, Transformation>();

        /// <summary>
        /// Per-bone cache of the time last asked for and its result; asking for another time
        /// replaces the entry, asking for the exact same time returns it without recomputing.
        /// </summary>
        private readonly Dictionary<int, Tuple<double, Transformation>> _lastTotalBoneTransformations =
            new Dictionary<int, Tuple<double, Transformation>>();

        /// <summary>
        /// Bones that are needed in several functions. Will be populated as needed to avoid crawling the scene graph many times.
        /// </summary>
        private readonly Dictionary<int, Bone> _bones = new Dictionary<int, Bone>();

        #endregion

        #region Attributes

        /// <summary>
        /// Returns the live array; writing into it changes the mesh without any re-welding.
        /// </summary>
        [McxObjIgnore] public uint[] IndexArray => _indices;

        [McxObjIgnore] public float[] PositionArray => _positions;

        [McxObjIgnore] public float[] NormalArray => _normals;

        [McxObjIgnore] public float[] TangentArray => _tangents;
        [McxObjIgnore] public float[] BiTangentArray => _biTangents;

        [McxObjIgnore] public float[] TextureCoordinateArray => _texCoords;

        [McxObjIgnore] public float[] TextureCoordinate2Array => _texCoords2;

        [McxObjIgnore] public float[] WeightArray => _weights;

        [McxObjIgnore] public int[] BoneIndexArray => _boneIndices;

        [McxObjIgnore] public bool HasColor => _colors is { Length: > 0 };

        [McxObjIgnore] public float[] ColorArray => _colors;

        [McxObjIgnore] public bool HasTextureCoordinate2 => _texCoords2 is { Length: > 0 };

        /// <summary>
        /// Integer division, so trailing entries that do not complete a triangle are ignored.
        /// </summary>
        [McxObjIgnore] public int NumberOfTriangles => _indices.Length / 3;

        [McxObjIgnore] public int NumberOfVertices => _positions.Length / 3;

        #endregion

        /// <summary>
        /// Maps each first texture coordinate as u' = u * scale.X + offset.X and v' = v * scale.Y +
        /// offset.Y; when rotated, u and v are swapped first. Example: (0.2, 0.6) with scale (2, 3)
        /// and offset (0.1, 0) becomes (0.5, 1.8) unrotated and (1.3, 0.6) rotated. The second
        /// texture set is untouched.
        /// </summary>
        public void UpdateTextureMapping(Vector3D scale, Vector3D offset, bool rotated)
        {
            for (int i = 0, numberOfVertices = NumberOfVertices; i < numberOfVertices; i++)
            {
                if (!rotated)
                {
                    _texCoords[2 * i] = _texCoords[2 * i] * Convert.ToSingle(scale.X) + Convert.ToSingle(offset.X);
                    _texCoords[2 * i + 1] = _texCoords[2 * i + 1] * Convert.ToSingle(scale.Y) + Convert.ToSingle(offset.Y);
                }
                else
                {
                    // Both values are read before either is written, because the first assignment
                    // below would otherwise overwrite u before v's line needs it.
                    float u = _texCoords[2 * i];
                    float v = _texCoords[2 * i + 1];
                    _texCoords[2 * i] = v * Convert.ToSingle(scale.X) + Convert.ToSingle(offset.X);
                    _texCoords[2 * i + 1] = u * Convert.ToSingle(scale.Y) + Convert.ToSingle(offset.Y);
                }
            }
        }

        /// <summary>
        /// Returns each bone index that carries a positive weight on at least one vertex, in
        /// first-seen order and without duplicates; an absent or empty weight array gives an empty
        /// list.
        /// </summary>
        public List<int> GetBones()
        {
            var boneIndices = new List<int>();

            if (!HasBoneWeight)
            {
                return boneIndices;
            }

            for (int vertexIndex = 0, numberOfVertices = NumberOfVertices; vertexIndex < numberOfVertices; vertexIndex++)
            {
                for (int w = 0; w < NumberOfWeightsPerVertex; w++)
                {
                    // Written as a negated greater-than so that a NaN weight is skipped as well as
                    // zero or negative ones.
                    if (!(_weights[NumberOfWeightsPerVertex * vertexIndex + w] > 0))
                    {
                        continue;
                    }

                    int boneIndex = _boneIndices[NumberOfWeightsPerVertex * vertexIndex + w];
                    // Linear Contains keeps the list duplicate-free; the list stays small because
                    // bone counts are small compared with vertices.
                    if (!boneIndices.Contains(boneIndex))
                    {
                        boneIndices.Add(boneIndex);
                    }
                }
            }

            return boneIndices;
        }

        #region Overridden

        /// <summary>
        /// Computes the box of the raw positions, transforms it for the requested time when asked,
        /// and merges it with the box the base class returns for the same arguments.
        /// </summary>
        public override BoundingBox GetBoundingBox(double time = 0, bool ignoreCfgPoint = false,
                                                   bool applyTransformation = true)
        {
            // An empty mesh returns a default box without merging the base-class box.
            if (NumberOfVertices == 0)
            {
                return new BoundingBox();
            }

            // Starts inverted so that the first vertex sets both Min and Max.
            var boundingBox = new BoundingBox
            {
                Min = new Vector3D(double.MaxValue, double.MaxValue, double.MaxValue),
                Max = new Vector3D(double.MinValue, double.MinValue, double.MinValue)
            };

            for (int vertexIndex = 0, numberOfVertices = NumberOfVertices;
                 vertexIndex < numberOfVertices;
                 vertexIndex++)
            {
                boundingBox.Min.X = Math.Min(boundingBox.Min.X, _positions[3 * vertexIndex + 0]);
                boundingBox.Min.Y = Math.Min(boundingBox.Min.Y, _positions[3 * vertexIndex + 1]);
                boundingBox.Min.Z = Math.Min(boundingBox.Min.Z, _positions[3 * vertexIndex + 2]);
                boundingBox.Max.X = Math.Max(boundingBox.Max.X, _positions[3 * vertexIndex + 0]);
                boundingBox.Max.Y = Math.Max(boundingBox.Max.Y, _positions[3 * vertexIndex + 1]);
                boundingBox.Max.Z = Math.Max(boundingBox.Max.Z, _positions[3 * vertexIndex + 2]);
            }

            // All eight corners are transformed, so the box still encloses the rotated geometry.
            if (applyTransformation)
            {
                boundingBox = boundingBox.Transform(GetTransformation(time));
            }

            // The += operator of BoundingBox combines the two boxes.
            boundingBox += base.GetBoundingBox(time, ignoreCfgPoint, applyTransformation);

            return boundingBox;
        }

        #endregion

        /// <summary>
        /// Appends triangles and welds each incoming vertex to any existing vertex that matches
        /// within Eps on position, normal and texture coordinate. The search also covers vertices
        /// added earlier in this call, because currentVertices grows as vertices are written. Only
        /// positions, normals and the first texture coordinates are written; second texture
        /// coordinates, weights, bone indices and colours that are present grow with the vertices,
        /// padded as in AppendGeometry. Tangents and bitangents are not resized.
        /// </summary>
        public void AddTriangles(List<Triangle> tl)
        {
            // These counters are float offsets into their arrays, not vertex counts;
            // currentVertices / 3 is the next vertex number.
            int currentIndices = _indices.Length;
            int currentVertices = _positions.Length;
            int currentTexCoords = _texCoords.Length;
            int numberOfNewTriangles = tl.Count;
            int numberOfNewVertices = numberOfNewTriangles * 3;

            // Arrays grow for the worst case in which no incoming vertex is welded and are trimmed
            // after the loop.
            Array.Resize(ref _indices, _indices.Length + 3 * numberOfNewTriangles);
            Array.Resize(ref _positions, _positions.Length + 3 * numberOfNewVertices);
            Array.Resize(ref _normals, _normals.Length + 3 * numberOfNewVertices);
            Array.Resize(ref _texCoords, _texCoords.Length + 2 * numberOfNewVertices);

            foreach (Triangle triangle in tl)
            {
                foreach (Vertex vertex in triangle.Vertices)
                {
                    // Only the currentVertices / 3 vertices already written are searched, so the
                    // zero-filled reserved slots never produce a false match. The optional
                    // arguments stay at their defaults, so second texture coordinates, weights and
                    // colours do not take part in the match.
                    var oldIndex = GetExistingVertex(currentVertices / 3,
                                                     Convert.ToSingle(vertex.Coor.X),
                                                     Convert.ToSingle(vertex.Coor.Y),
                                                     Convert.ToSingle(vertex.Coor.Z),
                                                     Convert.ToSingle(vertex.Normal.X),
                                                     Convert.ToSingle(vertex.Normal.Y),
                                                     Convert.ToSingle(vertex.Normal.Z),
                                                     Convert.ToSingle(vertex.TexCoor.X),
                                                     Convert.ToSingle(vertex.TexCoor.Y));

                    // uint.MaxValue is GetExistingVertex's no-match result.
                    if (oldIndex != uint.MaxValue)
                    {
                        _indices[currentIndices] = oldIndex;
                        currentIndices++;
                        continue;
                    }

                    // A vertex that was not welded gets the next free vertex number.
                    _indices[currentIndices] = Convert.ToUInt32(currentVertices / 3);

                    _positions[currentVertices] = Convert.ToSingle(vertex.Coor.X);
                    _positions[currentVertices + 1] = Convert.ToSingle(vertex.Coor.Y);
                    _positions[currentVertices + 2] = Convert.ToSingle(vertex.Coor.Z);
                    _normals[currentVertices] = Convert.ToSingle(vertex.Normal.X);
                    _normals[currentVertices + 1] = Convert.ToSingle(vertex.Normal.Y);
                    _normals[currentVertices + 2] = Convert.ToSingle(vertex.Normal.Z);
                    _texCoords[currentTexCoords] = Convert.ToSingle(vertex.TexCoor.X);
                    _texCoords[currentTexCoords + 1] = Convert.ToSingle(vertex.TexCoor.Y);

                    currentIndices++;
                    currentVertices += 3;
                    currentTexCoords += 2;
                }
            }

            // Shrinks the arrays when welding used fewer slots than reserved. Example: two
            // triangles sharing an edge with identical attributes reserve 6 vertices (18 position
            // floats) but write 4, so positions are trimmed to 12 floats and indices keep all 6
            // entries.
            if (_indices.Length != currentIndices)
            {
                Array.Resize(ref _indices, currentIndices);
            }

            // Normals and texture coordinates are trimmed with positions because they grew vertex
            // by vertex in step with them.
            if (_positions.Length != currentVertices)
            {
                Array.Resize(ref _positions, currentVertices);
                Array.Resize(ref _normals, currentVertices);
                Array.Resize(ref _texCoords, currentTexCoords);
            }

            if (_texCoords2 != null)
            {
                Array.Resize(ref _texCoords2, currentTexCoords);
            }

            if (_weights != null)
            {
                // Array.Resize pads the new vertices with zero weights and bone indices, which
                // every weight > 0 test treats as unused.
                Array.Resize(ref _weights, currentVertices / 3 * NumberOfWeightsPerVertex);
                Array.Resize(ref _boneIndices, currentVertices / 3 * NumberOfWeightsPerVertex);
            }

            if (_colors != null)
            {
                // Appends 1 for each missing colour component; the colour array must not already
                // hold more than 4 entries per vertex, or the negative count makes
                // Enumerable.Repeat throw.
                _colors = _colors.Concat(Enumerable.Repeat(1F, currentVertices / 3 * 4 - _colors.Length)).ToArray();
            }
        }

        /// <summary>
        /// Removes triangles startIndex through endIndex inclusive, so (2, 4) removes three
        /// triangles; the range must lie inside the triangle list. Vertices left unreferenced are
        /// then dropped by RemoveUnusedVertices.
        /// </summary>
        internal void RemoveTriangles(int startIndex, int endIndex)
        {
            int numberOfDelTriangles = endIndex - startIndex + 1;
            // Sized for the surviving triangles only; the loop copies each kept triangle's three
            // indices in their original order.
            var indices = new uint[(NumberOfTriangles - numberOfDelTriangles) * 3];
            int offset = 0;
            for (int i = 0; i < NumberOfTriangles; i++)
            {
                if (i >= startIndex && i <= endIndex)
                {
                    continue;
                }

                indices[offset] = _indices[3 * i];
                indices[offset + 1] = _indices[3 * i + 1];
                indices[offset + 2] = _indices[3 * i + 2];
                offset += 3;
            }

            _indices = indices;
            RemoveUnusedVertices();
        }

        /// <summary>
        /// Removes the listed triangles and compacts the vertices. The caller's list is sorted and
        /// reversed in place, so it comes back in descending order; entries must be distinct and in
        /// range because the new array is sized by the list's count.
        /// </summary>
        public void RemoveTriangles(List<int> removeIndices)
        {
            if (removeIndices.Count == 0)
            {
                return;
            }

            removeIndices.Sort();
            removeIndices.Reverse();
            int numberOfTriangles = NumberOfTriangles;
            var indices = new uint[(numberOfTriangles - removeIndices.Count) * 3];
            int offset = 0;
            for (int i = 0; i < numberOfTriangles; i++)
            {
                // Linear Contains per triangle, so the cost grows with triangles times removed
                // entries.
                if (removeIndices.Contains(i))
                {
                    continue;
                }

                indices[offset] = _indices[3 * i];
                indices[offset + 1] = _indices[3 * i + 1];
                indices[offset + 2] = _indices[3 * i + 2];
                offset += 3;
            }

            _indices = indices;
            RemoveUnusedVertices();
        }

        /// <summary>
        /// The first pass shrinks the set that the quadratic duplicate search compares; the
        /// duplicate pass only redirects indices, so the second pass is what actually deletes the
        /// now-unreferenced duplicate vertices.
        /// </summary>
        public void OptimizeVertices()
        {
            RemoveUnusedVertices();
            RemoveDuplicateVertices();
            RemoveUnusedVertices();
        }

        /// <summary>
        /// For each vertex i, looks for the earliest vertex j &lt; i whose attributes all match
        /// within Eps (bone indices exactly) and redirects every reference to i onto j. Vertex data
        /// is not removed here; RemoveUnusedVertices does that afterwards.
        /// </summary>
        private void RemoveDuplicateVertices()
        {
            int n = NumberOfVertices;
            // Flags are fixed before the parallel loop so every iteration compares the same set of
            // attributes.
            bool hasTc2 = _texCoords2 != null;
            bool hasWeight = _weights != null;
            bool hasColor = _colors != null;
            
            // Iterations run in parallel. The attribute arrays are only read, so which j matches
            // does not depend on thread timing, and each iteration rewrites only index entries
            // equal to its own i.
            System.Threading.Tasks.Parallel.For(0, n, (i) =>
            {
                float xt = _positions[3 * i];
                float yt = _positions[3 * i + 1];
                float zt = _positions[3 * i + 2];
                float nxt = _normals[3 * i];
                float nyt = _normals[3 * i + 1];
                float nzt = _normals[3 * i + 2];
                float uvx = _texCoords[2 * i];
                float uvy = _texCoords[2 * i + 1];
                // Absent attributes are left at 0 and their comparison is skipped by the has-flags
                // below.
                float uvx2 = 0, uvy2 = 0;
                if (hasTc2)
                {
                    uvx2 = _texCoords2[2 * i];
                    uvy2 = _texCoords2[2 * i + 1];
                }

                float w0 = 0, w1 = 0, w2 = 0, w3 = 0;
                int b0 = 0, b1 = 0, b2 = 0, b3 = 0;
                if (hasWeight)
                {
                    w0 = _weights[4 * i];
                    w1 = _weights[4 * i + 1];
                    w2 = _weights[4 * i + 2];
                    w3 = _weights[4 * i + 3];
                    b0 = _boneIndices[4 * i];
                    b1 = _boneIndices[4 * i + 1];
                    b2 = _boneIndices[4 * i + 2];
                    b3 = _boneIndices[4 * i + 3];
                }

                float c0 = 0, c1 = 0, c2 = 0, c3 = 0;
                if (hasColor)
                {
                    c0 = _colors[4 * i];
                    c1 = _colors[4 * i + 1];
                    c2 = _colors[4 * i + 2];
                    c3 = _colors[4 * i + 3];
                }

                // Scanning from 0 means that for exact copies every later duplicate is redirected
                // to the lowest-numbered one, so no chains of redirections form.
                for (uint j = 0; j < i; j++)
                {
                    if (!((Math.Abs(_positions[3 * j] - xt) < Eps) &&
                          (Math.Abs(_positions[3 * j + 1] - yt) < Eps) &&
                          (Math.Abs(_positions[3 * j + 2] - zt) < Eps) &&
                          (Math.Abs(_normals[3 * j] - nxt) < Eps) &&
                          (Math.Abs(_normals[3 * j + 1] - nyt) < Eps) &&
                          (Math.Abs(_normals[3 * j + 2] - nzt) < Eps) &&
                          (Math.Abs(_texCoords[2 * j] - uvx) < Eps) &&
                          (Math.Abs(_texCoords[2 * j + 1] - uvy) < Eps)))
                    {
                        continue;
                    }

                    if (hasTc2 && !((Math.Abs(_texCoords2[2 * j] - uvx2) < Eps) &&
                                    (Math.Abs(_texCoords2[2 * j + 1] - uvy2) < Eps)))
                    {
                        continue;
                    }

                    if (hasWeight && !((Math.Abs(_weights[4 * j] - w0) < Eps) &&
                                       (Math.Abs(_weights[4 * j + 1] - w1) < Eps) &&
                                       (Math.Abs(_weights[4 * j + 2] - w2) < Eps) &&
                                       (Math.Abs(_weights[4 * j + 3] - w3) < Eps) &&
                                       (_boneIndices[4 * j] == b0) &&
                                       (_boneIndices[4 * j + 1] == b1) &&
                                       (_boneIndices[4 * j + 2] == b2) &&
                                       (_boneIndices[4 * j + 3] == b3)))
                    {
                        continue;
                    }

                    if (hasColor && !((Math.Abs(_colors[4 * j] - c0) < Eps) &&
                                      (Math.Abs(_colors[4 * j + 1] - c1) < Eps) &&
                                      (Math.Abs(_colors[4 * j + 2] - c2) < Eps) &&
                                      (Math.Abs(_colors[4 * j + 3] - c3) < Eps)))
                    {
                        continue;
                    }

                    // The return leaves the lambda for this i only, after its first match.
                    ReplaceIndex(Convert.ToUInt32(i), j);
                    return;
                }
            });
        }

        /// <summary>
        /// Rewrites every index entry equal to from; the other entries are not touched.
        /// </summary>
        private void ReplaceIndex(uint from, uint to)
        {
            for (int i = NumberOfTriangles * 3, offset = 0; offset < i; offset++)
            {
                if (_indices[offset] == from)
                {
                    _indices[offset] = to;
                }
            }
        }

        /// <summary>
        /// Marks the vertices that some index refers to, numbers them in their original order,
        /// copies their data forward into new arrays, rewrites the indices through that numbering,
        /// and trims. Example: with 5 vertices and indices using only 0, 2 and 4, the mapping is
        /// 0→0, 2→1, 4→2 and positions shrink to 9 floats. An index at or beyond the vertex count
        /// throws IndexOutOfRangeException.
        /// </summary>
        public void RemoveUnusedVertices()
        {
            // New arrays start at full size and are trimmed once the number of kept vertices is
            // known.
            var positions = new float[_positions.Length];
            var normals = new float[_normals.Length];
            var texCoords = new float[_texCoords.Length];
            float[] texCoords2 = null;
            float[] weights = null;
            int[] boneIndices = null;
            float[] colors = null;

            if (_texCoords2 != null)
            {
                texCoords2 = new float[_texCoords2.Length];
            }

            if (_weights != null)
            {
                weights = new float[_weights.Length];
                boneIndices = new int[_boneIndices.Length];
            }

            if (_colors != null)
            {
                colors = new float[_colors.Length];
            }

            int n = NumberOfVertices;
            var indexFound = new bool[n];
            foreach (uint i in _indices)
            {
                indexFound[i] = true;
            }

            // Entries for unreferenced vertices stay 0 but are never read, because no index points
            // at them.
            var indexMapping = new uint[n];
            uint currentIndex = 0;
            for (int i = 0; i < n; i++)
            {
                if (!indexFound[i])
                {
                    continue;
                }

                indexMapping[i] = currentIndex;
                currentIndex++;
            }

            int newIndex = 0;
            for (int i = 0; i < n; i++)
            {
                if (!indexFound[i])
                {
                    continue;
                }

                positions[newIndex * 3] = _positions[3 * i];
                positions[newIndex * 3 + 1] = _positions[3 * i + 1];
                positions[newIndex * 3 + 2] = _positions[3 * i + 2];
                normals[newIndex * 3] = _normals[3 * i];
                normals[newIndex * 3 + 1] = _normals[3 * i + 1];
                normals[newIndex * 3 + 2] = _normals[3 * i + 2];
                texCoords[newIndex * 2] = _texCoords[2 * i];
                texCoords[newIndex * 2 + 1] = _texCoords[2 * i + 1];
                if (texCoords2 != null)
                {
                    texCoords2[newIndex * 2] = _texCoords2![2 * i];
                    texCoords2[newIndex * 2 + 1] = _texCoords2[2 * i + 1];
                }

                if (weights != null)
                {
                    weights[newIndex * 4] = _weights![4 * i];
                    weights[newIndex * 4 + 1] = _weights[4 * i + 1];
                    weights[newIndex * 4 + 2] = _weights[4 * i + 2];
                    weights[newIndex * 4 + 3] = _weights[4 * i + 3];
                    boneIndices![newIndex * 4] = _boneIndices![4 * i];
                    boneIndices[newIndex * 4 + 1] = _boneIndices[4 * i + 1];
                    boneIndices[newIndex * 4 + 2] = _boneIndices[4 * i + 2];
                    boneIndices[newIndex * 4 + 3] = _boneIndices[4 * i + 3];
                }

                if (colors != null)
                {
                    colors[newIndex * 4] = _colors![4 * i];
                    colors[newIndex * 4 + 1] = _colors[4 * i + 1];
                    colors[newIndex * 4 + 2] = _colors[4 * i + 2];
                    colors[newIndex * 4 + 3] = _colors[4 * i + 3];
                }

                newIndex++;
            }

            // Indices are rewritten in place, since the same array is handed to SetGeometry below.
            for (int i = 0, l = _indices.Length; i < l; i++)
            {
                _indices[i] = indexMapping[_indices[i]];
            }

            Array.Resize(ref positions, Convert.ToInt32(newIndex * 3));
            Array.Resize(ref normals, Convert.ToInt32(newIndex * 3));
            Array.Resize(ref texCoords, Convert.ToInt32(newIndex * 2));
            if (texCoords2 != null)
            {
                Array.Resize(ref texCoords2, Convert.ToInt32(newIndex * 2));
            }

            if (weights != null)
            {
                Array.Resize(ref weights, Convert.ToInt32(newIndex * 4));
                Array.Resize(ref boneIndices, Convert.ToInt32(newIndex * 4));
            }

            if (colors != null)
            {
                Array.Resize(ref colors, Convert.ToInt32(newIndex * 4));
            }

            // SetGeometry does not touch the tangent arrays, so tangents are not compacted with
            // the other attributes.
            SetGeometry(_indices, positions, normals, texCoords, weights, boneIndices, texCoords2, colors);
        }

        public void ClearTriangles()
        {
            InitArrays();
        }

        /// <summary>
        /// For each triangle, measures how many whole texture tiles its first texture coordinates
        /// span (ceiling of the maximum minus floor of the minimum) and returns the largest span
        /// per axis, never below 1. Example: a triangle with u from 0.2 to 2.5 spans ceil(2.5) -
        /// floor(0.2) = 3.
        /// </summary>
        public Point GetTextureCoordinateRepetition()
        {
            var textureRepetition = new Point(1, 1);
            // A mesh with no triangles reports a single repetition on both axes.
            if (NumberOfTriangles <= 0)
            {
                return textureRepetition;
            }

            for (int i = 0; i < NumberOfTriangles; i++)
            {
                double minX = double.MaxValue;
                double maxX = double.MinValue;
                double minY = double.MaxValue;
                double maxY = double.MinValue;
                for (int offset = 0; offset < 3; offset++)
                {
                    minX = Math.Min(minX, _texCoords[2 * (int)_indices[3 * i + offset]]);
                    maxX = Math.Max(maxX, _texCoords[2 * (int)_indices[3 * i + offset]]);
                    minY = Math.Min(minY, _texCoords[2 * (int)_indices[3 * i + offset] + 1]);
                    maxY = Math.Max(maxY, _texCoords[2 * (int)_indices[3 * i + offset] + 1]);
                }

                textureRepetition.X = Math.Max(textureRepetition.X,
                    Convert.ToInt32(Math.Abs(Math.Ceiling(maxX)
                                             - Math.Floor(minX))));
                textureRepetition.Y = Math.Max(textureRepetition.Y,
                    Convert.ToInt32(Math.Abs(Math.Ceiling(maxY)
                                             - Math.Floor(minY))));
            }

            return textureRepetition;
        }

        /// <summary>
        /// Finds the whole-number shift that moves a triangle's coordinates near the origin.
        /// zeroBased uses the floor of the minimum; otherwise the floor of the centre. Example: u
        /// in [2.8, 3.6] gives 2 zero-based and floor(3.2) = 3 centred. A null array gives (0, 0).
        /// </summary>
        private void DetermineTextureCoordinateOffset(float[] texCoords, int triangleIndex, bool zeroBased,
                                                      out float xOffset, out float yOffset)
        {
            if (texCoords == null)
            {
                xOffset = 0;
                yOffset = 0;
                return;
            }

            float minX = float.MaxValue;
            float minY = float.MaxValue;
            float maxX = float.MinValue;
            float maxY = float.MinValue;

            for (int v = 0; v < 3; v++)
            {
                uint index = _indices[3 * triangleIndex + v];
                minX = Math.Min(minX, texCoords[2 * index]);
                minY = Math.Min(minY, texCoords[2 * index + 1]);
                maxX = Math.Max(maxX, texCoords[2 * index]);
                maxY = Math.Max(maxY, texCoords[2 * index + 1]);
            }

            if (zeroBased)
            {
                xOffset = Convert.ToSingle(Math.Floor(minX));
                yOffset = Convert.ToSingle(Math.Floor(minY));
            }
            else
            {
                xOffset = Convert.ToSingle(Math.Floor(0.5 * (minX + maxX)));
                yOffset = Convert.ToSingle(Math.Floor(0.5 * (minY + maxY)));
            }
        }

        /// <summary>
        /// Copies the first texture set into a new second set, replacing any existing second set.
        /// </summary>
        public void AddTextureCoordinate2()
        {
            _texCoords2 = new float[_texCoords.Length];
            _texCoords.CopyTo(_texCoords2, 0);
        }

        public void AddVertexColors()
        {
            // Twice the texture-coordinate length is 4 floats per vertex, because texture
            // coordinates hold 2 per vertex; every component starts at 1.
            _colors = Enumerable.Repeat(1f, _texCoords.Length * 2).ToArray();
        }

        /// <summary>
        /// Gives every triangle its own three vertices so each triangle can be shifted by its own
        /// whole-number offset without moving its neighbours, subtracts that offset from both
        /// texture sets, then lets OptimizeVertices weld corners whose attributes still match.
        /// Tangents are not rebuilt.
        /// </summary>
        public void NormalizeTextureCoordinates(bool zeroBased)
        {
            int numberOfTriangles = NumberOfTriangles;
            var newPos = new float[numberOfTriangles * 3 * 3];
            var newNor = new float[numberOfTriangles * 3 * 3];
            var newUv = new float[numberOfTriangles * 3 * 2];
            var newIncies = new uint[numberOfTriangles * 3];
            float[] newUv2 = null;
            if (_texCoords2 != null)
            {
                newUv2 = new float[numberOfTriangles * 3 * 2];
            }

            float[] newWeights = null;
            int[] newBoneIndices = null;
            if (_weights != null)
            {
                newWeights = new float[numberOfTriangles * 3 * 4];
                newBoneIndices = new int[numberOfTriangles * 3 * 4];
            }

            float[] newColors = null;
            if (_colors != null)
            {
                newColors = new float[numberOfTriangles * 3 * 4];
            }

            // Output vertex counter; after the loop it equals three times the triangle count.
            int vertexIndex = 0;

            for (int i = 0; i < numberOfTriangles; i++)
            {
                DetermineTextureCoordinateOffset(_texCoords, i, zeroBased, out float uvOffsetX, out float uvOffsetY);
                // A null second set yields a zero offset and is skipped when copying below.
                DetermineTextureCoordinateOffset(_texCoords2, i, zeroBased, out float uv2OffsetX, out float uv2OffsetY);
                for (int j = 0; j < 3; j++)
                {
                    uint index = _indices[3 * i + j];
                    newPos[3 * vertexIndex] = _positions[3 * index];
                    newPos[3 * vertexIndex + 1] = _positions[3 * index + 1];
                    newPos[3 * vertexIndex + 2] = _positions[3 * index + 2];
                    newNor[3 * vertexIndex] = _normals[3 * index];
                    newNor[3 * vertexIndex + 1] = _normals[3 * index + 1];
                    newNor[3 * vertexIndex + 2] = _normals[3 * index + 2];
                    // Subtracting a whole number keeps the texture position within the tile, so
                    // with repeating textures the mapped image stays the same.
                    newUv[2 * vertexIndex] = _texCoords[2 * index] - uvOffsetX;
                    newUv[2 * vertexIndex + 1] = _texCoords[2 * index + 1] - uvOffsetY;
                    if (newUv2 != null)
                    {
                        newUv2[2 * vertexIndex] = _texCoords2![2 * index] - uv2OffsetX;
                        newUv2[2 * vertexIndex + 1] = _texCoords2[2 * index + 1] - uv2OffsetY;
                    }

                    if (newWeights != null)
                    {
                        newWeights[4 * vertexIndex] = _weights![4 * index];
                        newWeights[4 * vertexIndex + 1] = _weights[4 * index + 1];
                        newWeights[4 * vertexIndex + 2] = _weights[4 * index + 2];
                        newWeights[4 * vertexIndex + 3] = _weights[4 * index + 3];
                        newBoneIndices![4 * vertexIndex] = _boneIndices![4 * index];
                        newBoneIndices[4 * vertexIndex + 1] = _boneIndices[4 * index + 1];
                        newBoneIndices[4 * vertexIndex + 2] = _boneIndices[4 * index + 2];
                        newBoneIndices[4 * vertexIndex + 3] = _boneIndices[4 * index + 3];
                    }

                    if (newColors != null)
                    {
                        newColors[4 * vertexIndex] = _colors![4 * index];
                        newColors[4 * vertexIndex + 1] = _colors[4 * index + 1];
                        newColors[4 * vertexIndex + 2] = _colors[4 * index + 2];
                        newColors[4 * vertexIndex + 3] = _colors[4 * index + 3];
                    }

                    newIncies[vertexIndex] = Convert.ToUInt32(vertexIndex);
                    vertexIndex++;
                }
            }

            _indices = newIncies;
            _positions = newPos;
            _normals = newNor;
            _texCoords = newUv;
            _texCoords2 = newUv2;
            _weights = newWeights;
            _boneIndices = newBoneIndices;
            _colors = newColors;

            // Re-welds the vertices that were split above.
            OptimizeVertices();
        }

        /// <summary>
        /// Writes the same three fixed coordinates to the corners of every triangle. A vertex
        /// shared by several triangles keeps the value written by the last triangle that uses it.
        /// </summary>
        public void ResetTextureMapping()
        {
            for (int i = 0; i < NumberOfTriangles; i++)
            {
                _texCoords[2 * (int)(_indices[3 * i])] = 0.3f;
                _texCoords[2 * (int)(_indices[3 * i]) + 1] = 0.3f;
                _texCoords[2 * (int)(_indices[3 * i + 1])] = 0.7f;
                _texCoords[2 * (int)(_indices[3 * i + 1]) + 1] = 0.3f;
                _texCoords[2 * (int)(_indices[3 * i + 2])] = 0.5f;
                _texCoords[2 * (int)(_indices[3 * i + 2]) + 1] = 0.7f;
            }
        }

        /// <summary>
        /// Splits the mesh into three vertices per triangle, each carrying the triangle's face
        /// normal, then welds corners that still match. Only positions, normals, first texture
        /// coordinates and colours are passed to SetGeometry, so the second texture set, weights
        /// and bone indices end up null.
        /// </summary>
        public void FlatShade()
        {
            var indices = new uint[3 * NumberOfTriangles];
            var positions = new float[9 * NumberOfTriangles];
            var normals = new float[9 * NumberOfTriangles];
            var texCoords = new float[6 * NumberOfTriangles];
            float[] colors = null;

            if (HasColor)
            {
                colors = new float[12 * NumberOfTriangles];
            }

            for (int i = 0; i < NumberOfTriangles; i++)
            {
                // The face normal follows the winding order, as GetTriangleNormal derives it from
                // a cross product.
                Vector3D triangleNormal = GetTriangleNormal(i);
                for (int j = 0; j < 3; j++)
                {
                    uint index = _indices[i * 3 + j];
                    // Each corner gets its own vertex numbered 3 * i + j, so later normal writes
                    // cannot leak into neighbouring triangles.
                    indices[3 * i + j] = Convert.ToUInt32(3 * i + j);

                    positions[3 * (3 * i + j)] = _positions[3 * index];
                    positions[3 * (3 * i + j) + 1] = _positions[3 * index + 1];
                    positions[3 * (3 * i + j) + 2] = _positions[3 * index + 2];
                    normals[3 * (3 * i + j)] = Convert.ToSingle(triangleNormal.X);
                    normals[3 * (3 * i + j) + 1] = Convert.ToSingle(triangleNormal.Y);
                    normals[3 * (3 * i + j) + 2] = Convert.ToSingle(triangleNormal.Z);
                    texCoords[2 * (3 * i + j)] = _texCoords[2 * index];
                    texCoords[2 * (3 * i + j) + 1] = _texCoords[2 * index + 1];
                    if (colors != null)
                    {
                        colors[4 * (3 * i + j)] = _colors![4 * index];
                        colors[4 * (3 * i + j) + 1] = _colors[4 * index + 1];
                        colors[4 * (3 * i + j) + 2] = _colors[4 * index + 2];
                        colors[4 * (3 * i + j) + 3] = _colors[4 * index + 3];
                    }
                }
            }

            SetGeometry(indices, positions, normals, texCoords, newColors: colors);
            // Corners of coplanar neighbours now have equal normals and are welded back together
            // here.
            OptimizeVertices();
        }

        /// <summary>
        /// Groups triangles by the exact corner position, recomputes each corner's normal from the
        /// neighbouring faces within the configured angle, then welds vertices that ended up
        /// identical.
        /// </summary>
        public void SmoothShade()
        {
            Dictionary<Vector3D, List<int>> vertTriangleDict = GetVertexTriangleDict();
            CalculateNewNormals(vertTriangleDict);
            OptimizeVertices();
        }

        private void CalculateNewNormals(Dictionary<Vector3D, List<int>> vertTriangleDict)
        {
            foreach (KeyValuePair<Vector3D, List<int>> vertexTrianglesPair in vertTriangleDict)
            {
            
                // Normals are written as each position is processed; grouping is by position, so
                // no two groups share a vertex number.
                Dictionary<uint, Vector3D> generateNormals = GenerateNormals(vertexTrianglesPair);
                foreach (KeyValuePair<uint, Vector3D> valuePair in generateNormals)
                {
                    UpdateNormal(valuePair.Key, valuePair.Value);
                }
                
            }
        }

        /// <summary>
        /// For each triangle touching the position, starts from its face normal, adds the face
        /// normals of the other touching triangles that pass the angle test, normalises, and
        /// assigns the result to that triangle's vertex at this position.
        /// </summary>
        private Dictionary<uint, Vector3D> GenerateNormals(
            KeyValuePair<Vector3D, List<int>> vertexTrianglesPair)
        {
            var newNormals = new Dictionary<uint, Vector3D>();
            // Threshold is the cosine of the configured angle in degrees; at 60 degrees it is 0.5,
            // so neighbours with normal dot product at or above 0.5 - Eps are blended.
            double threshold = Math.Cos(ObjectModel3DSettings.Default.SmoothShadingThresholdAngle * Math.PI / 180);

            foreach (int triangle in vertexTrianglesPair.Value)
            {
                Triangle currentTriangle = GetTriangle(triangle);
                Vector3D normal = currentTriangle.GetNormal();
                int vertexIndex = currentTriangle.GetVertexIndex(vertexTrianglesPair.Key);
                // The vertex number used by this triangle at this position; positions split across
                // seams have several vertex numbers, each getting its own normal.
                uint toUpdateIndex = GetVertexIndex(triangle, vertexIndex);

                foreach (int index in vertexTrianglesPair.Value)
                {
                    if (index == triangle)
                    {
                        continue;
                    }

                    Vector3D otherTriangleNormal = GetTriangle(index).GetNormal();
                    if (normal.Dot(otherTriangleNormal) >= threshold - Eps)
                    {
                        // Faces are summed without area weighting, so every qualifying neighbour
                        // contributes equally.
                        normal += otherTriangleNormal;
                    }
                }

                normal = normal.Normalize();
                normal.Type = Vector3D.VectorType.Normal;
                // TryAdd keeps the first normal when two triangles share the same vertex number.
                newNormals.TryAdd(toUpdateIndex, normal);
            }

            return newNormals;
        }

        /// <summary>
        /// Maps each corner position to the triangles that use it, each triangle listed once; keys
        /// compare with Vector3D's own equality, not Eps.
        /// </summary>
        private Dictionary<Vector3D, List<int>> GetVertexTriangleDict()
        {
            var vertTriangleDict = new Dictionary<Vector3D, List<int>>();
            for (int triangleIndex = 0; triangleIndex < NumberOfTriangles; triangleIndex++)
            {
                Triangle triangle = GetTriangle(triangleIndex);
                foreach (Vertex vertex in triangle.Vertices)
                {
                    if (!vertTriangleDict.TryGetValue(vertex.Coor, out List<int> value))
                    {
                        value = new List<int>();
                        vertTriangleDict.Add(vertex.Coor, value);
                    }

                    if (!value.Contains(triangleIndex))
                    {
                        value.Add(triangleIndex);
                    }
                }
            }

            return vertTriangleDict;
        }

        /// <summary>
        /// Translates bone indices through two levels: a used slot's current value is a position in
        /// indices, and the bone found there is looked up in boneMapping. Example: slot value 1
        /// with indices [7, 9] and mapping {9: 3} becomes 3. A value past the end of indices clears
        /// that slot's weight and bone index; the remaining weights are not renormalised, and a
        /// bone missing from boneMapping throws KeyNotFoundException.
        /// </summary>
        public void ReMapBoneIndices(List<int> indices, Dictionary<int, int> boneMapping)
        {
            // Walks weight and bone-index slots together, which requires _weights to exist and
            // have the same length as _boneIndices.
            for (int i = _boneIndices.Length, offset = 0; offset < i; offset++)
            {
                if (!(_weights[offset] > 0))
                {
                    continue;
                }

                int index = _boneIndices[offset];
                if (index < indices.Count)
                {
                    _boneIndices[offset] = boneMapping[indices[index]];
                }
                else
                {
                    _weights[offset] = 0;
                    _boneIndices[offset] = 0;
                }
            }
        }

        /// <summary>
        /// Adds offset to every used bone slot, leaving unused slots at their value, then lets the
        /// base class renumber its own data.
        /// </summary>
        public override void ReNumberBones(int offset)
        {
            if (_weights != null)
            {
                for (int vertex = 0, n = NumberOfVertices; vertex < n; vertex++)
                {
                    for (int weight = 0; weight < NumberOfWeightsPerVertex; weight++)
                    {
                        if (_weights[NumberOfWeightsPerVertex * vertex + weight] > 0)
                        {
                            _boneIndices![NumberOfWeightsPerVertex * vertex + weight] += offset;
                        }
                    }
                }
            }

            base.ReNumberBones(offset);
        }

        /// <summary>
        /// Passes every vertex through trans.Apply and writes back the new position and normal;
        /// texture coordinates and tangents are left unchanged.
        /// </summary>
        public void ApplyTransformationToModelPart(Transformation trans)
        {
            int n = NumberOfVertices;
            for (uint i = 0; i < n; i++)
            {
                Vertex oldVert = GetVertex(i);
                Vertex newVert = trans.Apply(oldVert);
                UpdatePosition(i, newVert.Coor);
                UpdateNormal(i, newVert.Normal);
            }
        }

        /// <summary>
        /// Multiplies every position component by the factor, scaling about the origin; normals are
        /// left as they are.
        /// </summary>
        public void Scale(float scale)
        {
            for (int i = 0; i < _positions.Length; i += 3)
            {
                _positions[i] *= scale;
                _positions[i + 1] *= scale;
                _positions[i + 2] *= scale;
            }
        }

        /// <summary>
        /// Half the length of the cross product of two edges. Example: corners (0,0,0), (2,0,0),
        /// (0,3,0) give a cross product of length 6 and area 3. A vertex number outside the
        /// position array returns 0 instead of throwing; a triangle index out of range still
        /// throws.
        /// </summary>
        public double GetTriangleArea(int index)
        {
            uint index0 = _indices[index * 3];
            uint index1 = _indices[index * 3 + 1];
            uint index2 = _indices[index * 3 + 2];

            int n = _positions.Length / 3;
            if (index0 >= n || index1 >= n || index2 >= n)
            {
                return 0.0;
            }

            var coord0 = new Vector3D(_positions[(int)index0 * 3],
                                      _positions[(int)index0 * 3 + 1],
                                      _positions[(int)index0 * 3 + 2]);
            var coord1 = new Vector3D(_positions[(int)index1 * 3],
                                      _positions[(int)index1 * 3 + 1],
                                      _positions[(int)index1 * 3 + 2]);
            var coord2 = new Vector3D(_positions[(int)index2 * 3],
                                      _positions[(int)index2 * 3 + 1],
                                      _positions[(int)index2 * 3 + 2]);
            return 0.5 * ((coord1 - coord0).Cross(coord2 - coord0).Length());
        }


        /// <summary>
        /// Removes every triangle whose area is strictly below the limit and returns how many were
        /// removed; triangles that reference missing vertices report area 0 and are removed for any
        /// positive limit.
        /// </summary>
        public int RemoveSmallTriangles(double areaLimit)
        {
            var removeList = new List<int>();
            for (int triangleIndex = 0, nTriangles = NumberOfTriangles; triangleIndex < nTriangles; triangleIndex++)
            {
                if (GetTriangleArea(triangleIndex) < areaLimit)
                {
                    removeList.Add(triangleIndex);
                }
            }

            RemoveTriangles(removeList);

            return removeList.Count;
        }

        /// <summary>
        /// Rounds positions, normals and first texture coordinates with Math.Round, which rounds
        /// halves to even and throws for digits outside 0 to 15; the float result is the nearest
        /// float to the rounded double.
        /// </summary>
        public void RoundVertices(int digits)
        {
            for (int i = 0; i < _positions.Length; i++)
            {
                _positions[i] = Convert.ToSingle(Math.Round(_positions[i], digits));
            }

            for (int i = 0; i < _normals.Length; i++)
            {
                _normals[i] = Convert.ToSingle(Math.Round(_normals[i], digits));
            }

            for (int i = 0; i < _texCoords.Length; i++)
            {
                _texCoords[i] = Convert.ToSingle(Math.Round(_texCoords[i], digits));
            }
        }

        /// <summary>
        /// Swapping the first and third index reverses winding, (a, b, c) becoming (c, b, a);
        /// negating every normal keeps normals consistent with the new front face.
        /// </summary>
        public void FlipTriangles()
        {
            for (int i = 0; i < NumberOfTriangles; i++)
            {
                uint tempIndex = _indices[i * 3 + 2];
                _indices[i * 3 + 2] = _indices[i * 3];
                _indices[i * 3] = tempIndex;
            }

            for (int i = 0; i < NumberOfVertices; i++)
            {
                _normals[3 * i] = -_normals[3 * i];
                _normals[3 * i + 1] = -_normals[3 * i + 1];
                _normals[3 * i + 2] = -_normals[3 * i + 2];
            }
        }

        public Vector3D GetPosition(uint index)
        {
            return new Vector3D(_positions[3 * index],
                                _positions[3 * index + 1],
                                _positions[3 * index + 2]);
        }

        /// <summary>
        /// Converts a triangle-local corner (0, 1 or 2) to the shared vertex number before reading.
        /// </summary>
        private Vector3D GetPosition(int triangleIndex, int vertexIndex)
        {
            uint index = _indices[triangleIndex * 3 + vertexIndex];
            return GetPosition(index);
        }

        public Vector3D GetNormal(int triangleIndex, int vertexIndex)
        {
            uint index = _indices[triangleIndex * 3 + vertexIndex];
            return new Vector3D(_normals[3 * index],
                                _normals[3 * index + 1],
                                _normals[3 * index + 2]);
        }

        private Vector2D GetTexCoord(uint index)
        {
            return new Vector2D(_texCoords[2 * index],
                                _texCoords[2 * index + 1]);
        }

        /// <summary>
        /// Flags a triangle as smooth shaded when any corner normal deviates from the face normal
        /// by more than about 5.7 degrees (dot product below 0.995); this assumes unit-length
        /// normals.
        /// </summary>
        public bool IsTriangleSmoothShaded(int triangleIndex)
        {
            Vector3D normal0 = GetNormal(triangleIndex, 0);
            Vector3D normal1 = GetNormal(triangleIndex, 1);
            Vector3D normal2 = GetNormal(triangleIndex, 2);
            Vector3D planeNormal = GetTriangleNormal(triangleIndex);

            const double cosAngle = 0.995;
            return normal0.Dot(planeNormal) < cosAngle ||
                   normal1.Dot(planeNormal) < cosAngle ||
                   normal2.Dot(planeNormal) < cosAngle;
        }

        /// <summary>
        /// Builds a triangle from freshly created Vertex values, so editing the result does not
        /// change the arrays.
        /// </summary>
        public Triangle GetTriangle(int triangleIndex)
        {
            return new Triangle(GetVertex(_indices[3 * triangleIndex]), GetVertex(_indices[3 * triangleIndex + 1]),
                                GetVertex(_indices[3 * triangleIndex + 2]));
        }

        public List<Triangle> GetTriangles()
        {
            var triangles = new List<Triangle>();
            
            for (int i = 0; i < NumberOfTriangles; i++)
            {
                triangles.Add(GetTriangle(i));
            }

            return triangles;
        }

        /// <summary>
        /// The normal is (p1 - p0) × (p2 - p0), normalised, so its direction depends on the winding
        /// of the three indices.
        /// </summary>
        public Vector3D GetTriangleNormal(int triangleIndex)
        {
            Vector3D p0 = GetPosition(triangleIndex, 0);
            Vector3D p1 = GetPosition(triangleIndex, 1);
            Vector3D p2 = GetPosition(triangleIndex, 2);
            Vector3D v1 = p1 - p0;
            Vector3D v2 = p2 - p0;
            Vector3D res = v1.Cross(v2).Normalize();
            res.Type = Vector3D.VectorType.Normal;
            return res;
        }

        public Vertex GetVertex(uint index)
        {
            // The nested initialisers assign into the Coor, Normal and TexCoor objects the new
            // Vertex already holds instead of creating new ones.
            return new Vertex
            {
                Coor =
                {
                    X = _positions[3 * index],
                    Y = _positions[3 * index + 1],
                    Z = _positions[3 * index + 2]
                },
                Normal =
                {
                    X = _normals[3 * index],
                    Y = _normals[3 * index + 1],
                    Z = _normals[3 * index + 2]
                },
                TexCoor =
                {
                    X = _texCoords[2 * index],
                    Y = _texCoords[2 * index + 1]
                }
            };
        }

        /// <summary>
        /// Returns the used slots packed to the front, with zeros after them. Example: weights [0,
        /// 0.7, 0, 0.3] with bones [5, 2, 9, 4] give bones [2, 4, 0, 0] and weights [0.7, 0.3, 0,
        /// 0]. Requires weights to exist.
        /// </summary>
        public void GetBoneIndicesWeights(int index, out int[] vertexBoneIndices, out float[] vertexBoneWeights)
        {
            vertexBoneIndices = new int[4];
            vertexBoneWeights = new float[4];

            int offset = 0;
            for (int w = 0; w < 4; w++)
            {
                if (_weights![4 * index + w] > 0.0)
                {
                    vertexBoneIndices[offset] = _boneIndices![4 * index + w];
                    vertexBoneWeights[offset] = _weights[4 * index + w];
                    offset++;
                }
            }
        }

        /// <summary>
        /// Counts the slots with a positive weight, 0 to 4.
        /// </summary>
        public int NumberOfVertexWeights(int index)
        {
            int numberOfVertexWeights = 0;
            for (int w = 0; w < 4; w++)
            {
                if (_weights![4 * index + w] > 0.0)
                {
                    numberOfVertexWeights++;
                }
            }

            return numberOfVertexWeights;
        }

        /// <summary>
        /// Flips every corner normal that points away from its face normal. GetNormal reads the
        /// current array, so a shared vertex flipped by one triangle is tested again with its new
        /// value by the next triangle using it.
        /// </summary>
        public void FlipInverseNormals()
        {
            for (int i = 0; i < NumberOfTriangles; i++)
            {
                Vector3D triangleNormal = GetTriangleNormal(i);
                for (int j = 0; j < 3; j++)
                {
                    Vector3D normal = GetNormal(i, j);
                    if (!(triangleNormal.Dot(normal) < 0.0))
                    {
                        continue;
                    }

                    normal.Flip();
                    // Writes to the shared vertex, so every triangle using that vertex sees the
                    // result.
                    UpdateNormal(_indices[3 * i + j], normal);
                }
            }
        }

        private void ProjectVerticesOnGround(List<uint> vertices)
        {
            foreach (uint index in vertices)
            {
                // Only the third component is changed; normals are left as they were.
                _positions[3 * index + 2] = 0;
            }
        }

        /// <summary>
        /// Collects each vertex of every triangle whose face normal has a dot product with
        /// Vector3D.Up above tolerance and sets that vertex's third coordinate to 0; a vertex is
        /// collected once even when several such triangles share it.
        /// </summary>
        public void ProjectOnGround(double tolerance)
        {
            var vertices = new List<uint>();
            for (int i = 0; i < NumberOfTriangles; i++)
            {
                if (!(GetTriangleNormal(i).Dot(Vector3D.Up) > tolerance))
                {
                    continue;
                }

                for (int j = 0; j < 3; j++)
                {
                    uint index = _indices[3 * i + j];
                    if (!vertices.Contains(index))
                    {
                        vertices.Add(index);
                    }
                }
            }

            ProjectVerticesOnGround(vertices);
        }

        /// <summary>
        /// Finds the mesh edges running between a vertex in indices1 and one in indices2, in either
        /// direction. With exactly one vertex at each end that pair is taken as the edge without
        /// checking triangles; otherwise every triangle is scanned.
        /// </summary>
        private List<uint[]> MatchEdgesFromIndices(List<uint> indices1, List<uint> indices2)
        {
            var vertexIndices = new List<uint[]>();
            if (indices1.Count == 1 && indices2.Count == 1)
            {
                vertexIndices.Add(new[] { indices1![0], indices2![0] });
            }
            else
            {
                // Triangles whose vertex numbers all lie outside the range spanned by the two
                // lists cannot contain a matching edge and are skipped cheaply.
                uint minIndex = Math.Min(indices1.Min(), indices2.Min());
                uint maxIndex = Math.Max(indices1.Max(), indices2.Max());
                int numberOfTriangles = NumberOfTriangles;
                for (int i = 0; i < numberOfTriangles; i++)
                {
                    uint index1 = _indices[3 * i];
                    uint index2 = _indices[3 * i + 1];
                    uint index3 = _indices[3 * i + 2];
                    if (Math.Min(index1, Math.Min(index2, index3)) > maxIndex ||
                        Math.Max(index1, Math.Max(index2, index3)) < minIndex)
                    {
                        continue;
                    }

                    // Each of a triangle's three edges is tested in both directions; the stored
                    // pair keeps the triangle's own order.
                    if (indices1.Contains(index1) && indices2.Contains(index2) ||
                        indices1.Contains(index2) && indices2.Contains(index1))
                    {
                        vertexIndices.Add(new[] { index1, index2 });
                    }

                    if (indices1.Contains(index2) && indices2.Contains(index3) ||
                        indices1.Contains(index3) && indices2.Contains(index2))
                    {
                        vertexIndices.Add(new[] { index2, index3 });
                    }

                    if (indices1.Contains(index3) && indices2.Contains(index1) ||
                        indices1.Contains(index1) && indices2.Contains(index3))
                    {
                        vertexIndices.Add(new[] { index3, index1 });
                    }
                }
            }

            return RemoveDuplicateEdges(vertexIndices);
        }

        /// <summary>
        /// Removes later edges equal to an earlier one in either direction, in place on the given
        /// list, and returns that same list.
        /// </summary>
        private static List<uint[]> RemoveDuplicateEdges(List<uint[]> edges)
        {
            for (int i = 0; i < edges.Count - 1; i++)
            {
                uint index0 = edges[i][0];
                uint index1 = edges[i][1];
                for (int j = i + 1; j < edges.Count; j++)
                {
                    if ((edges[j][0] == index0 && edges[j][1] == index1) ||
                        (edges[j][0] == index1 && edges[j][1] == index0))
                    {
                        edges.RemoveAt(j);
                        // RemoveAt shifts the next element into slot j, so j is stepped back to
                        // test it.
                        j--;
                    }
                }
            }

            return edges;
        }

        /// <summary>
        /// Collapses the edge from edgeStart to edgeEnd onto point to: every vertex within Eps of
        /// either end moves to to, and those on a matched edge get texture coordinates interpolated
        /// at to's place along that edge. Nothing happens if either end has no vertex. Triangles
        /// are not removed.
        /// </summary>
        public void CollapseEdgeUpdateTextureCoordinates(Vector3D edgeStart, Vector3D edgeEnd, Vector3D to)
        {
            GetIndices(edgeStart, edgeEnd, out List<uint> indices1, out List<uint> indices2);
            if (indices1.Count == 0 || indices2.Count == 0)
            {
                return;
            }

            var edges = MatchEdgesFromIndices(indices1, indices2);
            // Texture coordinates are computed before any position moves, because the calculation
            // reads the original edge positions.
            var newTexCoordsByIndex = CalculateNewTextureCoordinates(edges, to);
            UpdateVertices(indices1, to, newTexCoordsByIndex);
            UpdateVertices(indices2, to, newTexCoordsByIndex);
        }

        /// <summary>
        /// Projects to onto each edge and interpolates linearly: new = tc1 + (a / length) * (tc2 -
        /// tc1). Example: p1 (0,0,0), p2 (2,0,0), to (1,0,0) give a = 1 and length 2, so the
        /// midpoint of tc1 and tc2. Both edge ends receive the same value; TryAdd keeps the first
        /// edge's value for a vertex on several edges.
        /// </summary>
        private Dictionary<uint, Vector2D> CalculateNewTextureCoordinates(List<uint[]> edges, Vector3D to)
        {
            var newTexCoordsByIndex = new Dictionary<uint, Vector2D>();
            foreach (uint[] edge in edges)
            {
                Vector3D p1 = GetPosition(edge[0]);
                Vector3D p2 = GetPosition(edge[1]);
                Vector2D tc1 = GetTexCoord(edge[0]);
                Vector2D tc2 = GetTexCoord(edge[1]);

                Vector3D v = (p2 - p1).Normalize();
                double p1p2Length = (p2 - p1).Length();
                double a = (to - p1).Dot(v);
                Vector2D vTex = tc2 - tc1;

                Vector2D newTc = tc1 + a * vTex / p1p2Length;

                newTexCoordsByIndex.TryAdd(edge[0], newTc);
                newTexCoordsByIndex.TryAdd(edge[1], newTc);
            }

            return newTexCoordsByIndex!;
        }

        private void UpdateVertices(List<uint> indices, Vector3D to, Dictionary<uint, Vector2D> newTexCoords)
        {
            foreach (uint index in indices)
            {
                UpdatePosition(index, to);
                // Vertices that lie on no matched edge keep their texture coordinates.
                if (newTexCoords.TryGetValue(index, out Vector2D value))
                {
                    UpdateTextureCoordinate0(index, value);
                }
            }
        }

        /// <summary>
        /// Moves every vertex within Eps of from, so all copies of a position split across seams
        /// move together.
        /// </summary>
        public void UpdatePosition(Vector3D from, Vector3D to)
        {
            float fx = Convert.ToSingle(from.X);
            float fy = Convert.ToSingle(from.Y);
            float fz = Convert.ToSingle(from.Z);
            int n = NumberOfVertices;
            for (uint i = 0; i < n; i++)
            {
                if (!((Math.Abs(_positions[3 * i] - fx) < Eps) &&
                      (Math.Abs(_positions[3 * i + 1] - fy) < Eps) &&
                      (Math.Abs(_positions[3 * i + 2] - fz) < Eps)))
                {
                    continue;
                }

                UpdatePosition(i, to);
            }
        }

        /// <summary>
        /// Stores the position as floats, so double precision in to is lost.
        /// </summary>
        public void UpdatePosition(uint index, Vector3D to)
        {
            _positions[3 * index] = Convert.ToSingle(to.X);
            _positions[3 * index + 1] = Convert.ToSingle(to.Y);
            _positions[3 * index + 2] = Convert.ToSingle(to.Z);
        }

        private void UpdateTextureCoordinate0(uint index, Vector2D to)
        {
            _texCoords[2 * index] = Convert.ToSingle(to.X);
            _texCoords[2 * index + 1] = Convert.ToSingle(to.Y);
        }

        private uint GetVertexIndex(int triangleIndex, int vertexIndex)
        {
            return _indices[triangleIndex * 3 + vertexIndex];
        }

        private void UpdateNormal(uint index, Vector3D to)
        {
            _normals[3 * index] = Convert.ToSingle(to.X);
            _normals[3 * index + 1] = Convert.ToSingle(to.Y);
            _normals[3 * index + 2] = Convert.ToSingle(to.Z);
        }

        /// <summary>
        /// Linear search through the first maxNumVertices vertices for one whose attributes all
        /// match within Eps (bone indices exactly). Optional attributes are compared only when
        /// their flag is set. Returns the first matching vertex number, or uint.MaxValue when none
        /// matches.
        /// </summary>
        private uint GetExistingVertex(int maxNumVertices, float x, float y, float z, float nx, float ny, float nz,
                                       float tx, float ty, bool hasTc2 = false, float tx2 = 0, float ty2 = 0,
                                       bool hasWeight = false, float w0 = 0, float w1 = 0, float w2 = 0, float w3 = 0,
                                       int b0 = 0, int b1 = 0, int b2 = 0, int b3 = 0,
                                       bool hasColor = false, float c0 = 0, float c1 = 0, float c2 = 0, float c3 = 0)
        {
            for (uint i = 0; i < maxNumVertices; i++)
            {
                if (!((Math.Abs(_positions[3 * i] - x) < Eps) &&
                      (Math.Abs(_positions[3 * i + 1] - y) < Eps) &&
                      (Math.Abs(_positions[3 * i + 2] - z) < Eps) &&
                      (Math.Abs(_normals[3 * i] - nx) < Eps) &&
                      (Math.Abs(_normals[3 * i + 1] - ny) < Eps) &&
                      (Math.Abs(_normals[3 * i + 2] - nz) < Eps) &&
                      (Math.Abs(_texCoords[2 * i] - tx) < Eps) &&
                      (Math.Abs(_texCoords[2 * i + 1] - ty) < Eps)))
                {
                    continue;
                }

                if (hasTc2 && !((Math.Abs(_texCoords2[2 * i] - tx2) < Eps) &&
                                (Math.Abs(_texCoords2[2 * i + 1] - ty2) < Eps)))
                {
                    continue;
                }

                if (hasWeight && !((Math.Abs(_weights![4 * i] - w0) < Eps) &&
                                   (Math.Abs(_weights[4 * i + 1] - w1) < Eps) &&
                                   (Math.Abs(_weights[4 * i + 2] - w2) < Eps) &&
                                   (Math.Abs(_weights[4 * i + 3] - w3) < Eps) &&
                                   (_boneIndices![4 * i] == b0) &&
                                   (_boneIndices[4 * i + 1] == b1) &&
                                   (_boneIndices[4 * i + 2] == b2) &&
                                   (_boneIndices[4 * i + 3] == b3)))
                {
                    continue;
                }

                // Returns when no colour test is asked for or the colours match; a mismatch falls
                // through to the next vertex.
                if (!hasColor || ((Math.Abs(_colors![4 * i] - c0) < Eps) &&
                                  (Math.Abs(_colors[4 * i + 1] - c1) < Eps) &&
                                  (Math.Abs(_colors[4 * i + 2] - c2) < Eps) &&
                                  (Math.Abs(_colors[4 * i + 3] - c3) < Eps)))
                {
                    return i;
                }
            }

            return uint.MaxValue;
        }

        /// <summary>
        /// Stores the given arrays as they are, without copying or checking lengths, so the caller
        /// must not keep writing to them. Omitted optional arrays become null, and tangents are
        /// left unchanged.
        /// </summary>
        public void SetGeometry(uint[] newIndices, float[] newPositions, float[] newNormals, float[] newTexCoords,
                                float[] newWeights = null, int[] newBoneIndices = null, float[] newTexCoords2 = null,
                                float[] newColors = null)
        {
            _indices = newIndices;
            _positions = newPositions;
            _normals = newNormals;
            _texCoords = newTexCoords;
            _texCoords2 = newTexCoords2;
            _weights = newWeights;
            _boneIndices = newBoneIndices;
            _colors = newColors;
        }

        /// <summary>
        /// Appends raw indices without offsetting them, so they must refer to vertices already in
        /// this part.
        /// </summary>
        public void AppendIndices(uint[] newIndices)
        {
            int currentSize = _indices.Length;
            Array.Resize(ref _indices, currentSize + newIndices.Length);
            // Buffer.BlockCopy counts bytes, hence the factor 4 for uint.
            Buffer.BlockCopy(newIndices, 0, _indices, currentSize * 4, newIndices.Length * 4);
        }

        /// <summary>
        /// Sends this part's geometry into toPart. The arrays are passed as they are, and the
        /// receiving AppendGeometry shifts the values of the index array it gets in place, so this
        /// part's _indices change when toPart already has vertices.
        /// </summary>
        private void AppendGeometry(MeshPart toPart)
        {
            toPart.AppendGeometry(_indices, _positions, _normals, _texCoords, _weights, _boneIndices, _texCoords2,
                                  _colors);
        }

        /// <summary>
        /// Appends vertices and triangles, shifting the incoming indices by the existing vertex
        /// count. Example: with 4 existing vertices, new indices [0, 1, 2] become [4, 5, 6]; the
        /// caller's array is changed. An optional attribute present on either side is kept, with
        /// the side lacking it padded.
        /// </summary>
        public void AppendGeometry(uint[] newIndices, float[] newPositions, float[] newNormals, float[] newTexCoords,
                                   float[] newWeights = null, int[] newBoneIndices = null, float[] newTexCoords2 = null,
                                   float[] newColors = null)
        {
            int currentIndicesSize = _indices.Length;
            int currentPositionsSize = _positions.Length;
            int currentNormalsSize = _normals.Length;
            int currentTexCoordsSize = _texCoords.Length;

            // When the part is empty the shift would be 0, so the loop is skipped.
            if (currentPositionsSize > 0)
            {
                uint maxIndex = Convert.ToUInt32(currentPositionsSize / 3);
                for (int i = 0; i < newIndices.Length; i++)
                {
                    newIndices[i] += maxIndex;
                }
            }

            // Texture and optional arrays are sized from vertex counts rather than from their own
            // lengths, keeping every attribute aligned with positions.
            int oldNumVertices = _positions.Length / 3;
            int newNumVertices = newPositions.Length / 3;
            int totalNumVertices = oldNumVertices + newNumVertices;

            Array.Resize(ref _indices, _indices.Length + newIndices.Length);
            // Byte offsets: 4 bytes per uint, float or int element.
            Buffer.BlockCopy(newIndices, 0, _indices, currentIndicesSize * 4, newIndices.Length * 4);
            Array.Resize(ref _positions, totalNumVertices * 3);
            Buffer.BlockCopy(newPositions, 0, _positions, currentPositionsSize * 4, newPositions.Length * 4);
            Array.Resize(ref _normals, totalNumVertices * 3);
            Buffer.BlockCopy(newNormals, 0, _normals, currentNormalsSize * 4, newNormals.Length * 4);
            Array.Resize(ref _texCoords, totalNumVertices * 2);
            Buffer.BlockCopy(newTexCoords, 0, _texCoords, currentTexCoordsSize * 4, newTexCoords.Length * 4);

            if (newWeights != null || _weights != null)
            {
                // A part that had no weights gets zero weights for its existing vertices, which
                // count as unused.
                if (_weights == null)
                {
                    _weights = new float[totalNumVertices * 4];
                    _boneIndices = new int[totalNumVertices * 4];
                }
                else
                {
                    Array.Resize(ref _weights, totalNumVertices * 4);
                    Array.Resize(ref _boneIndices, totalNumVertices * 4);
                }

                // Weights are copied only when bone indices come with them; otherwise the new
                // vertices keep zero weights.
                if (newWeights != null && newBoneIndices != null)
                {
                    Buffer.BlockCopy(newWeights, 0, _weights, oldNumVertices * 4 * 4, newWeights.Length * 4);
                    Buffer.BlockCopy(newBoneIndices, 0, _boneIndices!, oldNumVertices * 4 * 4,
                                     newBoneIndices.Length * 4);
                }
            }

            if (newTexCoords2 != null || _texCoords2 != null)
            {
                if (_texCoords2 == null)
                {
                    _texCoords2 = new float[totalNumVertices * 2];
                }
                else
                {
                    Array.Resize(ref _texCoords2, totalNumVertices * 2);
                }

                if (newTexCoords2 != null)
                {
                    Buffer.BlockCopy(newTexCoords2, 0, _texCoords2, oldNumVertices * 2 * 4, newTexCoords2.Length * 4);
                }
            }

            if (newColors != null || _colors != null)
            {
                if (_colors == null)
                {
                    // A part that had no colours gets 1 for every component of its existing
                    // vertices.
                    _colors = Enumerable.Repeat(1F, 4 * totalNumVertices).ToArray();
                }
                else
                {
                    // Array.Resize pads with 0, so if newColors is null the appended vertices get
                    // zero colours.
                    Array.Resize(ref _colors, totalNumVertices * 4);
                }

                if (newColors != null)
                {
                    Buffer.BlockCopy(newColors, 0, _colors, oldNumVertices * 4 * 4, newColors.Length * 4);
                }
            }
        }

        /// <summary>
        /// Computes a unit tangent and bitangent per triangle from its edges and texture-coordinate
        /// differences, solving e1 = duv1.x T + duv1.y B and e2 = duv2.x T + duv2.y B. Example: e1
        /// (1,0,0), e2 (0,1,0), duv1 (1,0), duv2 (0,1) give T (1,0,0) and B (0,1,0). A vertex
        /// shared by several triangles keeps the last triangle's values.
        /// </summary>
        public void CalculateTangents()
        {
            int nv = NumberOfVertices;
            int nt = NumberOfTriangles;
            // The arrays are rebuilt from scratch, so the result matches the current vertex count.
            _tangents = new float[nv * 3];
            _biTangents = new float[nv * 3];
            for (int i = 0; i < nt; i++)
            {
                var index = new uint[3];
                index[0] = _indices[3 * i];
                index[1] = _indices[3 * i + 1];
                index[2] = _indices[3 * i + 2];
                Vector3D pos0 = GetPosition(index[0]);
                Vector3D pos1 = GetPosition(index[1]);
                Vector3D pos2 = GetPosition(index[2]);
                Vector2D uv0 = GetTexCoord(index[0]);
                Vector2D uv1 = GetTexCoord(index[1]);
                Vector2D uv2 = GetTexCoord(index[2]);
                Vector3D e1 = pos1 - pos0;
                Vector3D e2 = pos2 - pos0;
                Vector2D duv1 = uv1 - uv0;
                Vector2D duv2 = uv2 - uv0;

                // Reciprocal of the UV determinant; triangles with degenerate texture coordinates
                // make it infinite, and the divisions below then produce NaN or infinity.
                float f = 1.0f / Convert.ToSingle(duv1.X * duv2.Y - duv2.X * duv1.Y);
                float tx = f * Convert.ToSingle(duv2.Y * e1.X - duv1.Y * e2.X);
                float ty = f * Convert.ToSingle(duv2.Y * e1.Y - duv1.Y * e2.Y);
                float tz = f * Convert.ToSingle(duv2.Y * e1.Z - duv1.Y * e2.Z);
                float tl = Convert.ToSingle(Math.Sqrt(tx * tx + ty * ty + tz * tz));

                float bx = f * Convert.ToSingle(-duv2.X * e1.X + duv1.X * e2.X);
                float by = f * Convert.ToSingle(-duv2.X * e1.Y + duv1.X * e2.Y);
                float bz = f * Convert.ToSingle(-duv2.X * e1.Z + duv1.X * e2.Z);
                float bl = Convert.ToSingle(Math.Sqrt(bx * bx + by * by + bz * bz));

                for (int j = 0; j < 3; j++)
                {
                    _tangents[3 * index[j]] = tx / tl;
                    _tangents[3 * index[j] + 1] = ty / tl;
                    _tangents[3 * index[j] + 2] = tz / tl;
                    _biTangents[3 * index[j]] = bx / bl;
                    _biTangents[3 * index[j] + 1] = by / bl;
                    _biTangents[3 * index[j] + 2] = bz / bl;
                }
            }
        }

        protected override void ScaleNodeTranslations(double scale)
        {
            base.ScaleNodeTranslations(scale);
            // Vertex positions are scaled by the same factor as the node translations, so the
            // geometry keeps its place relative to them.
            Scale(Convert.ToSingle(scale));
        }

        /// <summary>
        /// Copies this part's arrays into new arrays on toPart, then its bone pose entries.
        /// Optional arrays are copied only when non-empty; otherwise toPart keeps whatever optional
        /// arrays it already had. Tangents are not copied.
        /// </summary>
        public void CopyGeometry(MeshPart toPart)
        {
            toPart._positions = new float[_positions.Length];
            toPart._normals = new float[_normals.Length];
            toPart._texCoords = new float[_texCoords.Length];
            toPart._indices = new uint[_indices.Length];

            Array.Copy(_positions, toPart._positions, _positions.Length);
            Array.Copy(_normals, toPart._normals, _normals.Length);
            Array.Copy(_texCoords, toPart._texCoords, _texCoords.Length);
            Array.Copy(_indices, toPart._indices, _indices.Length);

            if (HasTextureCoordinate2)
            {
                toPart._texCoords2 = new float[_texCoords2!.Length];
                Array.Copy(_texCoords2, toPart._texCoords2, _texCoords2.Length);
            }

            if (HasBoneWeight)
            {
                toPart._weights = new float[_weights!.Length];
                toPart._boneIndices = new int[_boneIndices!.Length];
                Array.Copy(_weights, toPart._weights, _weights.Length);
                Array.Copy(_boneIndices, toPart._boneIndices, _boneIndices.Length);
            }

            if (HasColor)
            {
                toPart._colors = new float[_colors!.Length];
                Array.Copy(_colors, toPart._colors, _colors.Length);
            }

            // Sets entries key by key, so toPart keeps any bone pose entries with other keys.
            CopyBonePoseTransformations(toPart);
        }

        /// <summary>
        /// Also reports content when EmptyLod is set, even with no triangles.
        /// </summary>
        public override bool HasContent() => NumberOfTriangles > 0 || EmptyLod;

        /// <summary>
        /// Removes vertex colors by setting color array to null.
        /// </summary>
        public void RemoveVertexColors()
        {
            _colors = null;
        }

        public void RemoveTextureCoordinates2()
        {
            _texCoords2 = null;
        }

        public void RemoveBoneWeights()
        {
            // Bone pose transformations are kept; only the per-vertex skin data is dropped.
            _boneIndices = null;
            _weights = null;
        }

        /// <summary>
        /// Multiplies every vertex colour component-wise; with no colours it first creates all-1
        /// colours, so the first call sets each vertex to exactly (r, g, b, a).
        /// </summary>
        internal void MultiplyVertexColor(float r, float g, float b, float a)
        {
            if (!HasColor)
            {
                _colors = Enumerable.Repeat(1F, 4 * NumberOfVertices).ToArray();
            }

            for (int i = 0; i < NumberOfVertices; i++)
            {
                _colors![4 * i] *= r;
                _colors[4 * i + 1] *= g;
                _colors[4 * i + 2] *= b;
                _colors[4 * i + 3] *= a;
            }
        }

        /// <summary>
        /// Copies all triangles and changes their orientation resulting in makes the mesh part double faced.
        /// </summary>
        public void CopyAndFlipFaces()
        {
            var copy = (MeshPart)Clone();
            copy.FlipTriangles();
            // The clone's arrays are handed to this part's public AppendGeometry, so this part
            // ends up with both the original and the flipped faces and twice the vertices; the
            // clone is then dropped.
            copy.AppendGeometry(this);
        }

        public void FlipUv()
        {
            FlipUv1();
            FlipUv2();
        }

        /// <summary>
        /// Mirrors the second component with v → 1 - v, so 0.25 becomes 0.75; applying it twice
        /// restores the original.
        /// </summary>
        public void FlipUv1()
        {
            for (int i = 0; i < _texCoords.Length; i += 2)
            {
                _texCoords[i + 1] = 1 - _texCoords[i + 1];
            }
        }

        /// <summary>
        /// Same mirror for the second texture set; a missing set is ignored.
        /// </summary>
        public void FlipUv2()
        {
            if (_texCoords2 is null)
            {
                return;
            }

            for (int i = 0; i < _texCoords2.Length; i += 2)
            {
                _texCoords2[i + 1] = 1 - _texCoords2[i + 1];
            }
        }

        /// <summary>
        /// Groups vertex numbers by position using Vector3D's key equality rather than Eps, so only
        /// positions that compare equal as keys share a list.
        /// </summary>
        public Dictionary<Vector3D, List<uint>> GetVertexIndicesDict()
        {
            var vertexIndicesMap = new Dictionary<Vector3D, List<uint>>();
            int n = NumberOfVertices;
            for (uint index = 0; index < n; index++)
            {
                Vector3D position = GetPosition(index);
                if (!vertexIndicesMap.TryGetValue(position, out List<uint> value))
                {
                    value = new List<uint>();
                    vertexIndicesMap.Add(position, value);
                }

                value.Add(index);
            }

            return vertexIndicesMap;
        }

        /// <summary>
        /// Collects the vertices within Eps of each position. The two tests are independent, so a
        /// vertex close to both positions appears in both lists.
        /// </summary>
        private void GetIndices(Vector3D position1, Vector3D position2, out List<uint> indices1,
                                out List<uint> indices2)
        {
            indices1 = new List<uint>(3);
            indices2 = new List<uint>(3);
            float fx1 = Convert.ToSingle(position1.X);
            float fy1 = Convert.ToSingle(position1.Y);
            float fz1 = Convert.ToSingle(position1.Z);
            float fx2 = Convert.ToSingle(position2.X);
            float fy2 = Convert.ToSingle(position2.Y);
            float fz2 = Convert.ToSingle(position2.Z);

            int numberOfVertices = NumberOfVertices;
            for (uint index = 0; index < numberOfVertices; index++)
            {
                float x = _positions[3 * index];
                float y = _positions[3 * index + 1];
                float z = _positions[3 * index + 2];

                if ((Math.Abs(x - fx1) < Eps) &&
                    (Math.Abs(y - fy1) < Eps) &&
                    (Math.Abs(z - fz1) < Eps))
                {
                    indices1.Add(index);
                }

                if ((Math.Abs(x - fx2) < Eps) &&
                    (Math.Abs(y - fy2) < Eps) &&
                    (Math.Abs(z - fz2) < Eps))
                {
                    indices2.Add(index);
                }
            }
        }

        /// <summary>
        /// Reports a seam when any listed vertex's first texture coordinates differ from the first
        /// vertex's by more than Eps on either axis; fewer than two vertices never form a seam.
        /// </summary>
        public bool HasTextureMappingDiscontinuity(List<uint> indices)
        {
            if (indices.Count < 2)
            {
                return false;
            }

            uint index = indices[0];
            float uvx0 = _texCoords[2 * index];
            float uvy0 = _texCoords[2 * index + 1];
            for (int i = 1; i < indices.Count; i++)
            {
                if (Math.Abs(_texCoords[2 * indices[i]] - uvx0) > Eps ||
                    Math.Abs(_texCoords[2 * indices[i] + 1] - uvy0) > Eps)
                {
                    return true;
                }
            }

            return false;
        }

        #region Bone pose methods

        /// <summary>
        /// Returns all bone indices that are used for affecting this mesh.
        /// </summary>
        public List<int> GetBonePoseIndices()
        {
            // Order follows dictionary enumeration, which matches GetBonePoseMatrices as long as
            // the dictionary is not changed between the two calls.
            return _bonePoseTransformations.Keys.ToList();
        }

        /// <summary>
        /// Array position follows dictionary enumeration order, not the bone index; pair it with
        /// GetBonePoseIndices to know which bone each matrix belongs to.
        /// </summary>
        public Matrix[] GetBonePoseMatrices()
        {
            var trans = new Matrix[_bonePoseTransformations.Count];
            int index = 0;
            foreach (Transformation transformation in _bonePoseTransformations.Values)
            {
                trans[index] = transformation.Matrix;
                index++;
            }

            return trans;
        }

        /// <summary>
        /// Adds or overwrites the entry for that bone.
        /// </summary>
        public void SetBonePoseTransformation(int boneIndex, Transformation bonePoseTransformation)
        {
            _bonePoseTransformations[boneIndex] = bonePoseTransformation;
        }

        /// <summary>
        /// Returns the BonePoseTransformation for the specific bone of this mesh part. It's the transformation
        /// that puts its geometry to be within the CS of the bone.
        /// </summary>
        public Transformation GetBonePoseTransformation(int boneIndex)
        {
            if (!_bonePoseTransformations.TryGetValue(boneIndex, out Transformation transformation))
            {
                // A bone without an entry gets a newly created Transformation, which is not
                // stored.
                transformation = new Transformation();
            }

            return transformation;
        }

        public void CopyBonePoseTransformations(MeshPart toPart)
        {
            foreach (KeyValuePair<int, Transformation> trans in _bonePoseTransformations)
            {
                toPart.SetBonePoseTransformation(trans.Key, trans.Value);
            }
        }

        /// <summary>
        /// Calculates the Bone transformation for baking into geometry This is different from the BonePoseTransformation
        /// because the Bone could have moved or changed to another location.
        /// </summary>
        public float[] GetTotalBoneTransformations(double time, int maximumNumberOfBones)
        {
            // Sixteen floats per bone slot, placed at the bone's index: bone 2 fills entries 32 to
            // 47. Slots for bones that are not found or whose index is at or above
            // maximumNumberOfBones stay zero.
            var boneMatrices = new float[16 * maximumNumberOfBones];

            foreach (KeyValuePair<int, Transformation> boneTransformationPair in _bonePoseTransformations)
            {
                int index = boneTransformationPair.Key;
                Bone bone = GetBone(index);

                if (bone == null || index >= maximumNumberOfBones)
                {
                    continue;
                }

                // Each slot takes the 16 floats returned by GetOpenGlMatrix, copied without
                // reordering.
                float[] bonePoseMatrix = GetTotalBoneTransform(bone, time).GetOpenGlMatrix();
                for (int j = 0; j < 16; j++)
                {
                    boneMatrices[16 * index + j] = bonePoseMatrix[j];
                }
            }

            return boneMatrices;
        }

        private Transformation GetTotalBoneTransform(Bone bone, double time)
        {
            // Cache hits need the exact same time value; any other time recomputes and replaces
            // the entry.
            if (_lastTotalBoneTransformations.TryGetValue(bone.Index, out Tuple<double, Transformation> value)
                && value.Item1 == time)
            {
                return value.Item2;
            }
            
            Transformation pose = RootNode.GetTotalTransformation(bone, time);
            // Combines the bone's current scene-graph transformation with the stored bone pose for
            // that bone; a bone without a stored pose throws KeyNotFoundException.
            Transformation total = pose.Multiply(_bonePoseTransformations[bone.Index]);
            _lastTotalBoneTransformations[bone.Index] = new Tuple<double, Transformation>(time, total);
            return total;
        }

        public void ScaleBonePoseTransformation(int boneIndex, Transformation scaleTrans)
        {
            // Bones without a stored pose are ignored.
            if (_bonePoseTransformations.TryGetValue(boneIndex, out Transformation transformation))
            {
                transformation.ApplyTransformation(scaleTrans);
            }
        }

        /// <summary>
        /// This calculates the BonePoseMatrix for each bone of this mesh.
        /// </summary>
        public void CalculateBonePoseMatrices()
        {
            // Stores, for each weighted bone, the inverse of the bone's total transformation
            // multiplied by the mesh part's total transformation. Dictionary.Add throws
            // ArgumentException for a bone that already has an entry.
            if (!HasBoneWeight)
            {
                return;
            }

            Transformation totalMeshPartTransformation = RootNode.GetTotalTransformation(this);
            foreach (int boneIndex in GetBones())
            {
                Bone bone = GetBone(boneIndex);
                Transformation totalBoneTransformation = RootNode.GetTotalTransformation(bone);
                _bonePoseTransformations.Add(boneIndex,
                                             totalBoneTransformation.Inverse().Multiply(totalMeshPartTransformation));
            }
        }

        /// <summary>
        /// Requires a stored pose for every weighted bone, since CalculateBonePoseOffsets reads
        /// each one by index.
        /// </summary>
        public void ApplyBonePoseToGeometry()
        {
            if (!HasBoneWeight)
            {
                return;
            }

            Dictionary<int, Transformation> bonePoseOffset = CalculateBonePoseOffsets();

            //update vertex coordinates
            ApplyBonePoseOffsetToPosition(bonePoseOffset);
        }

        /// <summary>
        /// Blends positions linearly: each used slot adds weight times its bone's offset applied to
        /// the original position. The weights are not renormalised, so their sum scales the result.
        /// </summary>
        private void ApplyBonePoseOffsetToPosition(Dictionary<int, Transformation> bonePoseOffset)
        {
            int n = NumberOfVertices;
            for (uint vertex = 0; vertex < n; vertex++)
            {
                // The original position is read once so every bone's offset is applied to the same
                // input.
                Vector3D position = GetPosition(vertex);
                var newPosition = new Vector3D();

                for (ushort w = 0; w < 4; w++)
                {
                    float weight = _weights![4 * vertex + w];
                    if (!(weight > 0))
                    {
                        continue;
                    }

                    int boneIndex = _boneIndices![4 * vertex + w];
                    newPosition += weight * bonePoseOffset[boneIndex].Apply(position);
                }

                UpdatePosition(vertex, newPosition);
            }
        }

        /// <summary>
        /// Computes each weighted bone's current bone-to-mesh transformation with the same formula
        /// as CalculateBonePoseMatrices, inverts it and multiplies it by the stored pose. If
        /// neither bone nor mesh has moved since the pose was stored, the offset is that inverse
        /// times the same matrix, which is the identity up to rounding.
        /// </summary>
        private Dictionary<int, Transformation> CalculateBonePoseOffsets()
        {
            Transformation parentMeshPartTransformation = RootNode.GetTotalTransformation(this);
            var bonePoseOffset = new Dictionary<int, Transformation>();

            foreach (int boneIndex in GetBones())
            {
                Bone bone = GetBone(boneIndex);

                //get transformation matrix from bindmatrix path: joint hierarchy -> meshpart hierarchy
                Transformation parentBoneTransformation = RootNode.GetTotalTransformation(bone);
                Transformation parentTransformation =
                    parentBoneTransformation.Inverse().Multiply(parentMeshPartTransformation);

                //get transformation matrix from bindmatrix path: joint -> meshpart and inverse
                bonePoseOffset.Add(boneIndex,
                                   parentTransformation.Inverse().Multiply(_bonePoseTransformations[boneIndex]));
            }

            return bonePoseOffset;
        }

        /// <summary>
        /// Right-multiplies every stored bone pose by the same transformation.
        /// </summary>
        public void MultiplyBonePoseTransformation(Transformation transformation)
        {
            foreach (KeyValuePair<int, Transformation> pair in _bonePoseTransformations)
            {
                _bonePoseTransformations[pair.Key] = pair.Value.Multiply(transformation);
            }
        }

        /// <summary>
        /// Looks the bone up once in the scene graph and caches the result by index. A missing bone
        /// is cached as null, so later lookups for that index return null without searching again.
        /// </summary>
        private Bone GetBone(int index)
        {
            if (!_bones.TryGetValue(index, out Bone value))
            {
                value = RootNode.ChildrenRecursive.OfType<Bone>().FirstOrDefault(b => b.Index == index);
                _bones[index] = value;
            }
        
            return value;
        }
        #endregion
    }
}
