/*
 * Removes or flattens triangles of every model part in an object, judging each triangle by the Z
 * extent of its bounding box and by its normal, and calls OptimizeSceneGraph on the object after
 * each operation.
 */
using EvviRex.Geometry;
using EvviRex.Object.DataModel;
using System.Collections.Generic;

namespace EvviRex.Object.Processor
{
    public class ObjectFilter
    {
        private readonly ObjectModel mObj;

        /// <summary>
        /// The constructor of the class.
        /// </summary>
        /// <param name="obj">The object to be filtered.</param>
        public ObjectFilter(ObjectModel obj)
        {
            mObj = obj;
        }

        /// <summary>
        /// This method filters non ground polygons from the object.
        /// </summary>
        public void FilterNonGroundPolygons()
        {
            // Upward unit vector; a triangle facing downward has a negative dot product with it.
            Vector3D tmpNormal = new Vector3D(0.0, 0.0, 1.0);
            foreach (ModelPart mesh in mObj.ModelPartList)
            {
                List<int> indexList = new List<int>();
                // Indices are gathered from last to first, so the list handed to RemoveTriangles
                // is in descending order.
                for (int i = mesh.NumberOfTriangles - 1; i >= 0; i--)
                {
                    Triangle tmpTri = mesh.GetTriangle(i);
                    BoundingBox box = tmpTri.GetBoundingBox();
                    // A triangle is kept only if it lies exactly in the Z = 0 plane and its normal
                    // does not point down; for example, a triangle spanning Z 0 to 0.1, or a flat
                    // one at Z = 0 facing down, is removed.
                    if (box.Min.Z != 0 || box.Max.Z != 0 || tmpTri.GetNormal().Dot(tmpNormal) < 0)
                    {
                        indexList.Add(i);
                    }
                }
                mesh.RemoveTriangles(indexList);
            }
            mObj.OptimizeSceneGraph();
        }

        /// <summary>
        /// This method filters the ground polygons from the object.
        /// </summary>
        public void FilterGroundPolygons()
        {
            foreach (ModelPart mesh in mObj.ModelPartList)
            {
                List<int> indexList = new List<int>();
                for (int i = mesh.NumberOfTriangles - 1; i >= 0; i--)
                {
                    Triangle tmpTri = mesh.GetTriangle(i);
                    BoundingBox box = tmpTri.GetBoundingBox();
                    // Removes flat triangles (equal min and max Z) lying below Z = 0.5; for
                    // example, a triangle entirely at Z = 0.2 is removed, while one at Z = 0.6, or
                    // one spanning Z 0 to 0.1, stays.
                    if (box.Min.Z < 0.5f && box.Max.Z < 0.5 && box.Min.Z == box.Max.Z)
                    {
                        indexList.Add(i);
                    }
                }
                mesh.RemoveTriangles(indexList);
            }
            mObj.OptimizeSceneGraph();
        }

        /// <summary>
        /// This method projects polygons onto the ground.
        /// </summary>
        /// <param name="tolerance"></param>
        public void ProjectPolygonsOnGround(double tolerance)
        {
            foreach (ModelPart mesh in mObj.ModelPartList)
            {
                // The projection itself is done by each part with the caller's tolerance.
                mesh.ProjectOnGround(tolerance);
            }
            mObj.OptimizeSceneGraph();
        }
    }
}
