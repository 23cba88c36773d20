/*
 * Builds a coarser level of detail by vertex clustering. GetLOD copies fromLOD into toLOD, and
 * GradeVertices grades each distinct toLOD vertex position by triangle area, normal angles and
 * height. The positions are then either binned into fixed grid cells or gathered into spheres
 * around the highest-graded ones, and UpdateModel moves each member to its cluster's weighted
 * mean. The private steps share state through fields that GetLOD sets, so they only work in that
 * order. Progress runs 0–0.2 collecting, 0.2–0.4 grading, 0.4–0.7 clustering and 0.7–1 updating.
 */
using EvviRex.Interfaces;
using EvviRex.ObjectModel3D;

using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace EvviRex.ObjectEditor
{
    public class VertexClusterLODCreator : ILODCreator
    {
        public event ProgressMessage ProgressMessage;

        private ObjectModel mObject;

        private BoundingBox mBBox;

        private List<VertexGrade> mGradeList;
        private Dictionary<Vector3d, List<Triangle>> mTriangleDict;

        /// <summary>
        /// Uniform mode fills a 3D array of cells, and floating mode fills an N×1×1 array with one
        /// cluster per slot. UpdateModel walks either shape flat and skips null slots.
        /// </summary>
        private VertexCluster[,,] mClusterGrid;

        /// <summary>
        /// In uniform mode this is the cell edge length. In floating mode a vertex joins a cluster
        /// when it is closer than half of it to the seed.
        /// </summary>
        private double mGridSize = 1.0;

        private bool mGroundClamp = true;
        private int mAreaWeight = 100;
        private int mAngleWeight = 100;
        private bool mFloatingCell = true;

        #region Properties

        [Description("Determines whether a fixed or floating cell is used, floating cells usually give better results"),
        DisplayName("Floating cell"),
        Browsable(true)]
        public bool FloatingCell
        {
            get { return mFloatingCell; }
            set { mFloatingCell = value; }
        }

        [Description("The size of the grid used for clustering in meters (minimum value 0.001 m)"),
        DisplayName("Grid size"),
        Browsable(true)]
        public double GridSize
        {
            get
            {
                return mGridSize;
            }
            set
            {
                // Values below 0.001 are raised to it, so 0 becomes 0.001, which keeps the
                // divisions in InitCluster and GetCluster off zero.
                if (value < 0.001)
                    mGridSize = 0.001;
                else
                    mGridSize = value;
            }

        }

        [Description("Give a big weight to vertices that are on or below ground level to clamp them to the ground"),
        DisplayName("Ground clamp"),
        Browsable(true)]
        public bool GroundClamp
        {
            get
            {
                return mGroundClamp;
            }
            set
            {
                mGroundClamp = value;
            }
        }

        [Description("The additional weight given to vertices based on the area of the triangles they are part of (range between 0% and 100%)"),
        DisplayName("Area weight"),
        Browsable(true)]
        public int AreaWeight
        {
            get
            {
                return mAreaWeight;
            }
            set
            {
                // Clamped into 0..100, so 150 becomes 100. GradeVertex uses it divided by 100 as a
                // factor.
                mAreaWeight = Math.Max(Math.Min(value, 100), 0);
            }
        }

        [Description("The additional weight given to vertices based on the angle between the triangles they are part of (range between 0% and 100%)"),
        DisplayName("Angle weight"),
        Browsable(true)]
        public int AngleWeight
        {
            get
            {
                return mAngleWeight;
            }
            set
            {
                mAngleWeight = Math.Max(Math.Min(value, 100), 0);
            }
        }

        #endregion


        public string GetName()
        {
            return "Vertex clustering";
        }

        private void RaiseProgressEvent(double progress)
        {
            if (ProgressMessage != null)
            {
                ProgressMessage(progress, "Vertex cluster LOD");
            }
        }

        /// <summary>
        /// When both LODs are equal it returns null and leaves obj unchanged. Otherwise it modifies
        /// obj itself and returns that same instance.
        /// </summary>
        public ObjectModel GetLOD(ObjectModel obj, int fromLOD, int toLOD)
        {
            RaiseProgressEvent(0);

            if (fromLOD == toLOD)
                return null;

            mObject = obj;
            mBBox = mObject.GetBoundingBox(false);

            // toLOD is cleared and refilled from fromLOD before grading, since grading and
            // updating only touch parts whose LOD equals toLOD.
            mObject.RemoveLOD(toLOD);
            mObject.CloneLOD(fromLOD, toLOD);
            mObject.CleanUp();

            GradeVertices(toLOD);

            if (mFloatingCell)
            {
                ClusterVerticesFloating();
            }
            else
            {
                ClusterVerticesUniform();
            }

            UpdateModel(toLOD);
            RaiseProgressEvent(1);
            mObject.CleanUp();

            return mObject;
        }

        private void GradeVertices(int toLOD)
        {
            // Keys use Vector3d's own equality, so triangles that share a position are listed
            // under one key and that position is graded once.
            mTriangleDict = new Dictionary<Vector3d, List<Triangle>>();

            double progress_a = mObject.ModelPartList.Count;

            foreach (ModelPart mp in mObject.ModelPartList)
            {
                RaiseProgressEvent(mObject.ModelPartList.IndexOf(mp) / progress_a * 0.2);
                if (mp.LOD == toLOD)
                {
                    for (int i = 0; i < mp.NumberOfTriangles; i++)
                    {
                        Triangle triangle = mp.GetTriangle(i);

                        foreach (Vertex v in triangle.Vertices)
                        {
                            if (!mTriangleDict.ContainsKey(v.Coor))
                                mTriangleDict.Add(v.Coor, new List<Triangle>());

                            mTriangleDict[v.Coor].Add(triangle);
                        }
                    }
                }
            }

            mGradeList = new List<VertexGrade>();

            int progress_b = mTriangleDict.Keys.Count;
            int progress_c = 0;

            foreach (Vector3d v in mTriangleDict.Keys)
            {
                RaiseProgressEvent(0.2 + (double)progress_c / (double)progress_b * 0.2);
                mGradeList.Add(GradeVertex(v));
                progress_c++;
            }
        }

        /// <summary>
        /// The area part divides the summed area of the triangles at v by the bounding-box radius
        /// squared and multiplies by 5000 and the area factor. For example, two triangles of 0.5
        /// each with radius 10 give 5000*0.01 = 50 at AreaWeight 100.
        /// </summary>
        private VertexGrade GradeVertex(Vector3d v)
        {
            VertexGrade vg = new VertexGrade(v, 0);

            // give a weight to vertices from triangles with large area
            double avgArea = 0;

            foreach (Triangle t in mTriangleDict[v])
            {
                avgArea += t.GetArea();
            }

            avgArea /= mBBox.Radius * mBBox.Radius;
            vg.Grade += 5000 * avgArea * (mAreaWeight / 100.0);

            // give a weight to vertices in sharp direction changes
            if (mTriangleDict[v].Count > 1)
            {
                double maxAngle = 0;

                for (int i = 1; i < mTriangleDict[v].Count; i++)
                {
                    // Each normal is compared only with the first triangle's normal, and the
                    // result is treated as degrees. maxAngle keeps the largest 180-|angle|, so
                    // identical normals give cos(90°)=0, normals 90° apart give about 3.5, and
                    // opposite normals give 5.
                    double angle = mTriangleDict[v][0].GetNormal().ShortestAngleWith(mTriangleDict[v][i].GetNormal());
                    angle = 180 - Math.Abs(angle);
                    if (angle > maxAngle)
                        maxAngle = angle;
                }

                vg.Grade += 5 * (mAngleWeight / 100.0) * Math.Cos(Math.PI * maxAngle / 360.0);
            }

            // give a weight to vertices near ground, to clamp them to the ground
            if (mGroundClamp)
            {
                // This scales everything gathered so far, so a grade of 10 becomes 50 while a
                // grade of 0 stays 0.
                if (v.z <= 0)
                    vg.Grade *= 5;
            }

            return vg;
        }

        private void ClusterVerticesUniform()
        {
            InitCluster();

            double progress = mGradeList.Count;

            foreach (VertexGrade vg in mGradeList)
            {
                RaiseProgressEvent(0.4 +  mGradeList.IndexOf(vg) / progress * 0.3);
                GetCluster(vg.Vertex).AddVertex(vg);
            }
        }

        private void ClusterVerticesFloating()
        {
            // An ascending sort followed by Reverse gives descending grades, so every cluster is
            // seeded by the highest-graded position still unassigned.
            mGradeList.Sort(VertexGrade.GradeComparison);
            mGradeList.Reverse();

            // The array is sized for one cluster per position, and the unused trailing slots stay
            // null.
            mClusterGrid = new VertexCluster[mGradeList.Count, 1, 1];

            int clusterIndex = 0;
            double progress = mGradeList.Count;

            while (mGradeList.Count > 0)
            {
                RaiseProgressEvent(0.4 + (progress - mGradeList.Count) / progress * 0.3);

                VertexCluster cluster = new VertexCluster();
                Vector3d v = mGradeList[0].Vertex;

                cluster.AddVertex(mGradeList[0]);
                mGradeList.RemoveAt(0);

                // Going backwards lets RemoveAt drop entries without skipping any index. Distance
                // is measured from the seed only, so with GridSize 1 a position must lie within
                // 0.5.
                for (int i = mGradeList.Count - 1; i >= 0; i--)
                {
                    if ((mGradeList[i].Vertex - v).Length() < mGridSize / 2.0)
                    {
                        cluster.AddVertex(mGradeList[i]);
                        mGradeList.RemoveAt(i);
                    }
                }

                mClusterGrid[clusterIndex, 0, 0] = cluster;
                clusterIndex++;
            }
        }

        private void InitCluster()
        {
            // With min.x=-1.2, max.x=3.0 and GridSize 1, this gives xStart=-2 and xEnd=3, for 6
            // cells. The +1 fits a point lying exactly on the maximum boundary, whose index is
            // 3+2=5.
            int xStart = (int)Math.Floor(mBBox.min.x / mGridSize);
            int yStart = (int)Math.Floor(mBBox.min.y / mGridSize);
            int zStart = (int)Math.Floor(mBBox.min.z / mGridSize);

            int xEnd = (int)Math.Ceiling(mBBox.max.x / mGridSize);
            int yEnd = (int)Math.Ceiling(mBBox.max.y / mGridSize);
            int zEnd = (int)Math.Ceiling(mBBox.max.z / mGridSize);

            mClusterGrid = new VertexCluster[xEnd - xStart + 1, yEnd - yStart + 1, zEnd - zStart + 1];
            mClusterOffset = new int[3];
            mClusterOffset[0] = -xStart;
            mClusterOffset[1] = -yStart;
            mClusterOffset[2] = -zStart;
        }

        /// <summary>
        /// This is added to the floored cell indices so that the lowest cell maps to 0. It is set
        /// by InitCluster, which must run before GetCluster.
        /// </summary>
        private int[] mClusterOffset;

        private VertexCluster GetCluster(Vector3d v)
        {
            // With offset 2 and GridSize 1, x=-0.5 floors to -1 and gives index 1. A cell is
            // created when the first vertex falls into it.
            int x = (int)Math.Floor(v.x / mGridSize) + mClusterOffset[0];
            int y = (int)Math.Floor(v.y / mGridSize) + mClusterOffset[1];
            int z = (int)Math.Floor(v.z / mGridSize) + mClusterOffset[2];

            if (mClusterGrid[x, y, z] == null)
            {
                mClusterGrid[x, y, z] = new VertexCluster();
            }

            return mClusterGrid[x, y, z];
        }

        private void UpdateModel(int toLOD)
        {
            double progress_a = mClusterGrid.Length;
            int progress_b = 0;

            foreach (VertexCluster vc in mClusterGrid)
            {
                RaiseProgressEvent(0.7 + progress_b / progress_a * 0.3);
                progress_b++;
                if (vc == null)
                    continue;

                // This is computed once per cluster, then each member's original coordinate is
                // passed with it to UpdatePosition on every toLOD part.
                Vector3d cluster = vc.ClusteredVertex();

                foreach (VertexGrade vg in vc.Vertices)
                {
                    foreach (ModelPart mp in mObject.ModelPartList)
                    {
                        if (mp.LOD == toLOD)
                        {
                            mp.UpdatePosition(vg.Vertex, cluster);
                        }
                    }
                }
            }
        }
    }
}
