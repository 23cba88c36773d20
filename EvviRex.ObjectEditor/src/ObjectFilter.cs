/*
 * Removes or flattens triangles in every part of a model by height, working in place with Z as up;
 * each filter ends by optimizing the scene graph.
 */
using System;
using System.Collections.Generic;
using EvviRex.ObjectModel3D;

namespace EvviRex.ObjectEditor
{
    public class ObjectFilter
    {
        private ObjectModel3D.ObjectModel mObj;

        public ObjectFilter(ObjectModel3D.ObjectModel obj)
        {
            mObj = obj;
        }

        /// <summary>
        /// Keeps only triangles lying exactly at z = 0 whose normal does not point down; one vertex
        /// off zero removes the triangle.
        /// </summary>
        public void FilterNonGroundPolygons()
        {
            Vector3d up = new Vector3d(0, 0, 1);
            foreach (ModelPart part in mObj.ModelPartList)
            {
                List<Int32> trisToBeRemoved = new List<int>();
                // Indices are collected from highest to lowest, then removed with one call per
                // part.
                for (int i = part.NumberOfTriangles - 1; i >= 0; i--)
                {
                    Triangle tri = part.GetTriangle(i);
                    BoundingBox box = tri.GetBoundingBox();
                    if ((box.min.z != 0) || (box.max.z != 0) || (tri.GetNormal().Dot(up) < 0))
                    {
                        trisToBeRemoved.Add(i);
                    }
                }
                part.RemoveTriangles(trisToBeRemoved);
            }
            mObj.OptimizeSceneGraph();
        }

        /// <summary>
        /// Removes horizontal triangles below height 0.5: flat at z = 0.3 goes, while flat at z =
        /// 0.7 or sloped from 0 to 0.2 stays.
        /// </summary>
        public void FilterGroundPolygons()
        {
            foreach (ModelPart part in mObj.ModelPartList)
            {
                List<Int32> trisToBeRemoved = new List<int>();
                for (int i = part.NumberOfTriangles - 1; i >= 0; i--)
                {
                    Triangle tri = part.GetTriangle(i);
                    BoundingBox box = tri.GetBoundingBox();
                    if ((box.min.z < 0.5) && (box.max.z < 0.5) && box.min.z == box.max.z)
                    {
                        trisToBeRemoved.Add(i);
                    }
                }
                part.RemoveTriangles(trisToBeRemoved);
            }
            mObj.OptimizeSceneGraph();
        }

        /// <summary>
        /// The tolerance is passed on unchanged to each part.
        /// </summary>
        public void ProjectPolygonsOnGround(Double tolerance)
        {
            foreach (ModelPart part in mObj.ModelPartList)
            {
                part.ProjectOnGround(tolerance);
            }
            mObj.OptimizeSceneGraph();
        }
    }
}
