/*
 * Builds a ground footprint of an object as a list of triangles. GenerateFootprint clones the
 * input into mObj and gives every part one shared new material, then optimizes the scene graph. It
 * projects the polygons onto the ground at height 0, drops polygons not on the ground, and keeps
 * triangles whose area exceeds minimumArea. GenerateFootprintObject wraps that list in a new Y-up
 * object with a single part.
 */
using EvviRex.ObjectModel3D;

namespace EvviRex.ObjectEditor
{
    public class FootprintGenerator
    {
        /// <summary>
        /// Working clone set by GenerateFootprint; RemoveMaterials reads it, so it must be assigned
        /// first.
        /// </summary>
        private ObjectModel mObj;

        private void RemoveMaterials()
        {
            Material mat = new Material();
            foreach (ModelPart mp in mObj.ModelPartList)
            {
                mp.Material = mat;
            }
            mObj.OptimizeSceneGraph();
        }

        public ObjectModel GenerateFootprintObject(ObjectModel objIn, double minimumArea=1)
        {
            var triangles = GenerateFootprint(objIn, minimumArea);
            ObjectModel result = new ObjectModel(UpAxis.Y_Axis);
            result.GetPart(result.RootNode, new Material(), 100, false).AddTriangles(triangles);
            return result;
        }

        public System.Collections.Generic.List<Triangle> GenerateFootprint(ObjectModel objIn, double minimumArea = 1)
        {
            mObj = objIn.Clone();
            System.Collections.Generic.List<Triangle> footprintList = new System.Collections.Generic.List<Triangle>();

            RemoveMaterials();
            ObjectFilter of = new ObjectFilter(mObj);
            of.ProjectPolygonsOnGround(0);
            of.FilterNonGroundPolygons();
            if (mObj.ModelPartList.Count > 0)
            {
                foreach (ModelPart mp in mObj.ModelPartList)
                {
                    // filter out small footprint triangles
                    for (int i = 0; i < mp.NumberOfTriangles; i++)
                    {
                        Triangle footprint = mp.GetTriangle(i);
                        // The test is strictly greater, so with the default of 1 a triangle of
                        // area exactly 1 is dropped.
                        if (mp.GetTriangleArea(i) > minimumArea)
                        {
                            footprintList.Add(mp.GetTriangle(i));
                        }
                    }
                }
            }
            return footprintList;
        }
    }
}
