using EvviRex.Geometry;
using EvviRex.Object.DataModel;
using System;
using System.Collections.Generic;

namespace EvviRex.Object.Processor
{
    /// <summary>
    /// This class filters polygons from an object according to a grid of a given size.
    /// </summary>
    public class ObjectGridFilter
    {
        private readonly ObjectModel currentObject;

        /// <summary>
        /// This is the constructor of the class.
        /// </summary>
        /// <param name="obj">The input object to be filtered.</param>
        public ObjectGridFilter(ObjectModel obj) => currentObject = obj;

        /// <summary>
        /// This method filter the polygons from the input object according to a grid of a given size.
        /// </summary>
        /// <param name="size">The size of the grid to be created.</param>
        /// <returns>A list of grid object models.</returns>
        public List<ObjectModel> GridFilterObject(double size)
        {
            // Cell index is floor(coordinate / size), taken from the LOD 0 box. For example, size
            // 100 and X from -30 to 250 give indices -1 to 2, which is 4 columns.
            BoundingBox objectBoundingBox = currentObject.GetBoundingBox(0, false);
            int minXIndex = (int) Math.Floor(objectBoundingBox.Min.X / size);
            int maxXIndex = (int) Math.Floor(objectBoundingBox.Max.X / size);
            int minYIndex = (int) Math.Floor(objectBoundingBox.Min.Y / size);
            int maxYIndex = (int) Math.Floor(objectBoundingBox.Max.Y / size);
            int gridXCount = maxXIndex - minXIndex + 1;
            int gridYCount = maxYIndex - minYIndex + 1;

            // Create models and parts for the final objects
            ObjectModel[,] gridModel = new ObjectModel[gridXCount, gridYCount];
            ModelPart[,] gridParts = new ModelPart[gridXCount, gridYCount];
            List<Triangle>[,] gridTriangles = new List<Triangle>[gridXCount, gridYCount];
            for (int i = 0; i < gridXCount; i++)
            {
                for (int j = 0; j < gridYCount; j++)
                {
                    gridModel[i, j] = new ObjectModel(UpAxis.RightHandedZUp);
                    gridModel[i, j].Name = currentObject.Name;
                    gridModel[i, j].SeasonSettings = currentObject.SeasonSettings;
                }
            }

            // For each part
            foreach (ModelPart mesh in currentObject.ModelPartList)
            {
                // Store triangles in a grid list
                for (int i = 0; i < gridXCount; i++)
                {
                    for (int j = 0; j < gridYCount; j++)
                    {
                        // These are refetched for every source part, so each tile gets a part with
                        // that part's material and a fresh triangle list.
                        gridParts[i, j] = gridModel[i, j].GetPart(gridModel[i, j].RootNode, mesh.Material);
                        gridTriangles[i, j] = new List<Triangle>();
                    }
                }

                // Apply transformation to each triangle.
                Transformation tmpTrans = mesh.GetTransformation(0);
                for (int i = 0; i < mesh.NumberOfTriangles; i++)
                {
                    Triangle tmpTri = mesh.GetTriangle(i);
                    tmpTri = tmpTrans.Apply(tmpTri);
                    BoundingBox box = tmpTri.GetBoundingBox();
                    // The whole triangle goes to the cell holding its bounding-box center.
                    // Triangles that cross a cell border are not cut, so a tile can reach past its
                    // cell.
                    int xIndex = (int) Math.Floor(box.Center.X / size) - minXIndex;
                    int yIndex = (int) Math.Floor(box.Center.Y / size) - minYIndex;
                    gridTriangles[xIndex, yIndex].Add(tmpTri);
                }

                // Store the triangles in the model parts
                for (int i = 0; i < gridXCount; i++)
                {
                    for (int j = 0; j < gridYCount; j++)
                    {
                        gridParts[i, j].AddTriangles(gridTriangles[i, j]);
                    }
                }
            }

            // Perform cleanup on each model, then gather all the non empty models in a resulting list
            foreach (ObjectModel grid in gridModel)
            {
                grid.OptimizeSceneGraph(true, false, false);
            }
            List<ObjectModel> result = new List<ObjectModel>();
            // Tiles with no parts after optimizing are dropped. The rest come back ordered by X
            // index first, then by Y index.
            foreach (ObjectModel grid in gridModel)
            {
                if (grid.ModelPartList.Count > 0)
                {
                    result.Add(grid);
                }
            }
            return result;
        }
    }
}
