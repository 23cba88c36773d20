/*
 * Builds a reduced level of detail by quadric error edge collapse: the source LOD is copied into
 * the target LOD, then edges of the target's parts are collapsed one at a time until the triangle
 * count reaches the requested percentage. FillQuadricList sums a 4x4 plane quadric per vertex
 * position. FillEdgeList builds each edge once, giving it the summed quadrics of its endpoints
 * plus an optional material boundary term. GetLOD then repeatedly collapses the first edge of the
 * sorted list and updates the quadrics and edges that touch it. mObject, mQuadricList and
 * mEdgeList are shared state reset on every GetLOD call, so Initialize must run after the clone
 * and before the collapse loop.
 */
using EvviRex.Interfaces;
using EvviRex.ObjectEditor;
using EvviRex.ObjectModel3D;
using System;
using System.Collections.Generic;

namespace EvviRex.ObjectEditor
{
    public class QuadraticLODCreator : ILODCreator
    {
        #region Private Fields

        /// <summary>
        /// Default settings keep half the triangles, give materials and mapping half priority, turn
        /// ground clamping on, apply no area penalty and set no error cap.
        /// </summary>
        private int mTriangleTarget = 50;
        private int mPreserveMaterials = 50;
        private int mPreserveMapping = 50;
        private bool mGroundClamp = true;
        private int mAreaPenalty = 0;
        private bool mMaxError = false;
        private double mMaxErrorValue = 0.001;

        private ObjectModel mObject;
        /// <summary>
        /// Pairs of corner indices (0,1), (1,2), (2,0), one per triangle edge; filled by
        /// Initialize.
        /// </summary>
        private int[,] mEdgeIndex;
        /// <summary>
        /// Accumulated quadric per vertex position; lookups and merges go through Vector3d equality
        /// on the coordinates.
        /// </summary>
        private Dictionary<Vector3d, Matrix> mQuadricList;
        /// <summary>
        /// Candidate edges, kept sorted with QEMEdge.ErrorComparison so that index 0 is the next
        /// edge to collapse.
        /// </summary>
        private List<QEMEdge> mEdgeList;

        #endregion Private Fields

        #region Public Events

        public event ProgressMessage ProgressMessage;

        #endregion Public Events

        #region Private Methods

        /// <summary>
        /// The null check skips the call when nothing is subscribed; progress is passed as a
        /// fraction with a fixed label.
        /// </summary>
        private void RaiseProgressEvent(double progress)
        {
            if (ProgressMessage != null)
            {
                ProgressMessage(progress, "Quadratic error LOD");
            }
        }

        #region ILODCreator

        public string GetName()
        {
            return "Quadratic based error";
        }

        #endregion ILODCreator

        private void Initialize(int base_LOD)
        {
            // Each row is one edge as two corner indices, read by FillEdgeList when walking
            // triangle.Vertices.
            mEdgeIndex = new int[3, 2];
            mEdgeIndex[0, 0] = 0;
            mEdgeIndex[0, 1] = 1;
            mEdgeIndex[1, 0] = 1;
            mEdgeIndex[1, 1] = 2;
            mEdgeIndex[2, 0] = 2;
            mEdgeIndex[2, 1] = 0;

            // Quadrics must exist before FillEdgeList, which sums them per edge; the sort then
            // puts the first edge to collapse at index 0.
            FillQuadricList(base_LOD);
            FillEdgeList(base_LOD);
            //sort on actual error value
            mEdgeList.Sort(QEMEdge.ErrorComparison);

        }

        #region ILODCreator Properties

        /// <summary>
        /// The target amount of triangles (as percentage)
        /// </summary>
        [System.ComponentModel.Description("The target amount of triangles (as percentage)")]
        [System.ComponentModel.DisplayName("Triangle target")]
        [System.ComponentModel.Browsable(true)]
        public int TriangleTarget
        {
            get { return mTriangleTarget; }
            // Clamped to 0..100, so 150 becomes 100 and -5 becomes 0; GetLOD divides it by 100 to
            // get the fraction of triangles kept.
            set { mTriangleTarget = Math.Max(Math.Min(value, 100), 0); }
        }

        /// <summary>
        /// The priority given to preserving material boundaries while generating the LOD (range between 0% and 100%)
        /// </summary>
        [System.ComponentModel.Description("The priority given to preserving material boundaries while generating the LOD (range between 0% and 100%)")]
        [System.ComponentModel.DisplayName("Preserve materials")]
        [System.ComponentModel.Browsable(true)]
        public int PreserveMaterials
        {
            get { return mPreserveMaterials; }
            // Clamped to 0..100; FillEdgeList scales the material boundary quadric by this value /
            // 100 * 10, so 50 gives a weight of 5.
            set { mPreserveMaterials = Math.Max(Math.Min(value, 100), 0); }
        }

        /// <summary>
        /// The priority given to preserving texture mappings while generating the LOD (range between 0% and 100%)
        /// </summary>
        [System.ComponentModel.Description("The priority given to preserving texture mappings while generating the LOD (range between 0% and 100%)")]
        [System.ComponentModel.DisplayName("Preserve mapping")]
        [System.ComponentModel.Browsable(false)]
        public int PreserveMapping
        {
            get { return mPreserveMapping; }
            // Clamped to 0..100 like the other percentage settings.
            set { mPreserveMapping = Math.Max(Math.Min(value, 100), 0); }
        }

        /// <summary>
        /// Give a big weight to vertices that are on or below ground level to clamp them to the ground
        /// </summary>
        [System.ComponentModel.Description("Give a big weight to vertices that are on or below ground level to clamp them to the ground")]
        [System.ComponentModel.DisplayName("Ground clamp")]
        [System.ComponentModel.Browsable(true)]
        public bool GroundClamp
        {
            get { return mGroundClamp; }
            // When true, FillQuadricList adds a fixed penalty to every vertex position whose z is
            // zero or below.
            set { mGroundClamp = value; }
        }

        /// <summary>
        /// The additional weight given to polygons with bigger area while generating the LOD (range between 0% and 100%)
        /// </summary>
        [System.ComponentModel.Description("The additional weight given to polygons with bigger area while generating the LOD (range between 0% and 100%)")]
        [System.ComponentModel.DisplayName("Area penalty")]
        [System.ComponentModel.Browsable(true)]
        public int AreaPenalty
        {
            get { return mAreaPenalty; }
            // Clamped to 0..100; FillQuadricList uses it to scale each triangle quadric by the
            // triangle's area.
            set { mAreaPenalty = Math.Max(Math.Min(value, 100), 0); }
        }

        /// <summary>
        /// When set to true only polygons with an error smaller than Max error value will be removed
        /// </summary>
        [System.ComponentModel.Description("When set to true only polygons with an error smaller than Max error value will be removed")]
        [System.ComponentModel.DisplayName("Max error")]
        [System.ComponentModel.Browsable(true)]
        public bool MaxError
        {
            get { return mMaxError; }
            // When true, GetLOD stops collapsing once the next edge's error exceeds MaxErrorValue,
            // even if the triangle target is not yet reached.
            set { mMaxError = value; }
        }

        /// <summary>
        /// The maximum error triangles can have to be removed, only has influence when Max error set to true
        /// </summary>
        [System.ComponentModel.Description("The maximum error triangles can have to be removed, only has influence when Max error set to true")]
        [System.ComponentModel.DisplayName("Max error value")]
        [System.ComponentModel.Browsable(true)]
        public double MaxErrorValue
        {
            get { return mMaxErrorValue; }
            // Negative values become 0; a cap of 0 with MaxError on stops at the first edge with
            // any positive error.
            set { if (value < 0) 
                    mMaxErrorValue = 0; 
                  else 
                    mMaxErrorValue = value; 
            }
        }
        #endregion


        public ObjectModel GetLOD(ObjectModel object3d, int fromLOD, int toLOD)
        {
            RaiseProgressEvent(0.0);
            // Identical source and target LOD: null is returned without touching the model.
            if (fromLOD == toLOD)
            {
                return null;
            }

            // The target LOD is removed first so CloneLOD starts from a fresh copy of the source;
            // CleanUp runs before the quadrics are built from that copy.
            mObject = object3d;
            //remove toLOD if existing
            mObject.RemoveLOD(toLOD);
            //clone fromLOD to toLOD
            mObject.CloneLOD(fromLOD, toLOD);

            mObject.CleanUp();

            Initialize(toLOD);

            // The source count is read once; the target count is re-read from fresh statistics on
            // every pass, because each collapse changes it.
            int fromLODNumberOfTriangles = mObject.GetStatistics(true).GetLOD(fromLOD).Triangles;
            int toLODNumberOfTriangles;
            // Loops while the target still has more than TriangleTarget percent of the source
            // triangles: with 1000 source triangles and a target of 50, it runs while the count
            // exceeds 500. A target of 100 never enters the loop, because the copy starts equal to
            // the source.
            while ((toLODNumberOfTriangles = mObject.GetStatistics(true).GetLOD(toLOD).Triangles) > (mTriangleTarget / 100.0) * fromLODNumberOfTriangles)
            {
                // Fraction of the wanted reduction done so far: with 1000 source triangles, a
                // target of 50 and 800 left, (1000 - 800) / (1000 * 0.5) = 0.4.
                double progressPercentage = (double)(fromLODNumberOfTriangles - toLODNumberOfTriangles) / (fromLODNumberOfTriangles * (1.0 - mTriangleTarget / 100.0));
                RaiseProgressEvent(progressPercentage);
                // Stops early when no edges remain or, with MaxError set, when even the first edge
                // in sorted order is above the cap.
                if (mEdgeList.Count == 0 || (mMaxError && mEdgeList[0].Error > mMaxErrorValue))
                {
                    break;
                }
                // Both endpoints move to the position held in the edge's Vopt.
                Vector3d vertex1 = mEdgeList[0].Vertices[0];
                Vector3d vertex2 = mEdgeList[0].Vertices[1];
                Vector3d newPos = new Vector3d(mEdgeList[0].Vopt.Data[0], mEdgeList[0].Vopt.Data[1], mEdgeList[0].Vopt.Data[2]);
                // Only parts of the target LOD are changed, so the source LOD keeps its geometry;
                // UpdatePosition is called with each old position and newPos.
                foreach (ModelPart mp in mObject.ModelPartList)
                {
                    if (((SceneGraphNode)mp).LOD == toLOD)
                    {
                        mp.UpdatePosition(vertex1, newPos);
                        mp.UpdatePosition(vertex2, newPos);
                    }
                }

                // The collapsed edge is index 0, so it is dropped before the remaining edges are
                // rewritten.
                mEdgeList.RemoveAt(0);


                // The merged quadric for newPos is the sum of both endpoint quadrics. When newPos
                // equals one endpoint, that entry already holds its own quadric, so only the other
                // endpoint's is added. When newPos is a third position already in the list, both
                // endpoint quadrics are added to what is stored there.
                if (mQuadricList.ContainsKey(newPos))
                {
                    if (vertex1 == newPos)
                    {
                        mQuadricList[newPos] += mQuadricList[vertex2];
                    }
                    else if (vertex2 == newPos)
                    {
                        mQuadricList[newPos] += mQuadricList[vertex1];
                    }
                    else
                    {
                        mQuadricList[newPos] += mQuadricList[vertex1] + mQuadricList[vertex2];
                    }
                    
                }
                else
                {
                    mQuadricList.Add(newPos, mQuadricList[vertex1] + mQuadricList[vertex2]);
                    
                }
                
                // Each endpoint of an edge that matches a collapsed vertex is rewritten. The error is
                // recomputed from the merged quadrics plus the edge's own material boundary term.
                foreach (QEMEdge edge in mEdgeList)
                {
                    bool update = false;
                    if (edge.Vertices[0] == vertex1 || edge.Vertices[0] == vertex2)
                    {
                        update = true;
                        edge.Vertices[0] = newPos.Clone();

                    }
                    if (edge.Vertices[1] == vertex1 || edge.Vertices[1] == vertex2)
                    {
                        update = true;
                        edge.Vertices[1] = newPos.Clone();

                    }
                    // Only edges touching the collapse get new quadrics; Q_mat is re-added because
                    // Q is rebuilt from vertex quadrics alone.
                    if (update)
                    {
                        edge.Q = mQuadricList[edge.Vertices[0]] + mQuadricList[edge.Vertices[1]];
                        edge.Q += edge.Q_mat;
                        edge.CalculateError();
                    }
                }
                // A full re-sort after each collapse restores the order, so index 0 is again the
                // next edge to collapse.
                mEdgeList.Sort(QEMEdge.ErrorComparison);
                
            }

            // CleanUp runs again on the reduced model; the same instance that was passed in is
            // returned, now holding the new LOD.
            mObject.CleanUp();
            
            return mObject;
        }

        private Matrix GetQMatrix(Triangle t)
        {
            // The triangle's plane coefficients a, b, c, d feed the outer product below.
            double[] coef = t.GetPlaneEquationCoefficient();
            return GetQMatrix(coef);
        }
        private Matrix GetQMatrix(double[] coef)
        {

            // Outer product of the coefficients with themselves: entry [j,k] = coef[j] * coef[k],
            // a symmetric 4x4 matrix. For p = (x, y, z, 1), p^T M p equals (ax + by + cz + d)^2,
            // which is the squared distance to the plane when (a, b, c) has unit length.
            Matrix mat = new Matrix(4, 4);
            for (int j = 0; j < 4; j++)
            {
                for (int k = 0; k < 4; k++)
                {
                    mat.Data[j, k] = coef[j] * coef[k];
                }
            }
            return mat;
        }

        private void FillEdgeList(int base_LOD)
        {
            // Edges come from target-LOD triangles only, so the list matches the geometry that
            // GetLOD collapses.
            mEdgeList = new List<QEMEdge>();
            foreach (ModelPart mp in mObject.ModelPartList)
            {
                if (((SceneGraphNode)mp).LOD == base_LOD)
                {
                    for (int i = 0; i < mp.NumberOfTriangles; i++)
                    {
                        Triangle triangle = mp.GetTriangle(i);
                        for (int j = 0; j < 3; j++)
                        {
                            Vector3d vertex0 = triangle.Vertices[mEdgeIndex[j, 0]].Coor;
                            Vector3d vertex1 = triangle.Vertices[mEdgeIndex[j, 1]].Coor;
                            QEMEdge edge = new QEMEdge(vertex0, vertex1);
                            // Contains and IndexOf use QEMEdge equality. An edge met again on a
                            // neighbouring triangle reuses the stored entry, so its triangles and
                            // materials accumulate there, and Q is set only when the edge is first
                            // inserted.
                            if (!mEdgeList.Contains(edge))
                            {
                                edge.Q = mQuadricList[edge.Vertices[0]] + mQuadricList[edge.Vertices[1]];
                                mEdgeList.Add(edge);
                            }
                            else
                            {
                                edge = mEdgeList[mEdgeList.IndexOf(edge)];
                            }
                            edge.TriangleList.Add(triangle);
                            // Each material of the parts touching the edge is listed once; more
                            // than one marks the edge as a material boundary.
                            if (!edge.MaterialList.Contains(mp.Material))
                            {
                                edge.MaterialList.Add(mp.Material);
                            }
                        }
                    }
                }
            }

            foreach (QEMEdge edge in mEdgeList)
            {
                // For a boundary edge, each adjacent face adds a plane that contains the edge and
                // stands at right angles to the face. Its normal is the face normal crossed with
                // the edge direction, offset so vertex 0 lies on it. The plane is weighted by
                // PreserveMaterials / 100 * 10, penalizing moves of the endpoints off the
                // boundary.
                if (edge.MaterialList.Count > 1)
                {
                    Vector3d edgeVector = (edge.Vertices[1] - edge.Vertices[0]).Normalize();
                    foreach (Triangle triangle in edge.TriangleList)
                    {
                        Vector3d faceNormal = triangle.GetNormal().Cross(edgeVector);
                        double[] coef = new double[4];
                        coef[0] = faceNormal.x;
                        coef[1] = faceNormal.y;
                        coef[2] = faceNormal.z;
                        coef[3] = -faceNormal.Dot(edge.Vertices[0]);
                        edge.Q_mat += GetQMatrix(coef) * (mPreserveMaterials / 100.0) * 10.0;
                    }
                    // Q_mat is kept apart from Q so GetLOD can re-add it after rebuilding Q from
                    // the vertex quadrics.
                    edge.Q += edge.Q_mat;
                }
                // Every edge, boundary or not, gets its error computed here, before Initialize
                // sorts the list.
                edge.CalculateError();
            }
        }
        private void FillQuadricList(int base_LOD)
        {
            mQuadricList = new Dictionary<Vector3d, Matrix>();
            
            // Stays all zero unless GroundClamp is set; then entry [3,3] is 10000, which adds a
            // constant 10000 to the quadric error of any point whose last component is 1.
            Matrix groundClamp = new Matrix(4, 4);
            if (mGroundClamp)
            {
                groundClamp.Data[3, 3] = 10000;
            }
            foreach (ModelPart mp in mObject.ModelPartList)
            {
                if (((SceneGraphNode)mp).LOD == base_LOD)
                {
                    // The largest of the part's total scale factors converts triangle area into
                    // scaled units; it is squared because area grows with the square of scale.
                    Vector3d total_scales = mObject.RootNode.GetTotalTransformation(mp).GetScales();
                    double max_total_scale = Math.Max(Math.Max(total_scales.x, total_scales.y),total_scales.z);
                    for (int i = 0; i < mp.NumberOfTriangles; i++)
                    {
                        Triangle triangle = mp.GetTriangle(i);
                        // Each triangle quadric is weighted by 1 + AreaPenalty / 100 * area *
                        // scale^2. With a penalty of 50, area 2 and scale 3, that is 1 + 0.5 * 2 *
                        // 9 = 10; with no penalty the factor is 1.
                        Matrix tri = GetQMatrix(triangle) * (1.0 + mAreaPenalty / 100.0 * triangle.GetArea() * max_total_scale * max_total_scale);
                        foreach (Vertex vertex in triangle.Vertices)
                        {
                            // Quadrics of all triangles sharing a position are summed into one
                            // entry; the ground term is added only when the position is first
                            // seen, so it counts once per position.
                            if (mQuadricList.ContainsKey(vertex.Coor))
                            {
                                mQuadricList[vertex.Coor] += tri;                                
                            }
                            else
                            {
                                mQuadricList.Add(vertex.Coor, tri);
                                if (vertex.Coor.z <= 0)
                                {
                                    mQuadricList[vertex.Coor] += groundClamp;
                                } 
                            }
                        }
                    }
                }
            }
        }
        #endregion Private Methods
    }
}
