/*
 * Splits a model into square cells of a horizontal grid and returns one new model per non-empty
 * cell. Cell indices are the floor of a coordinate divided by the cell size, shifted so the lowest
 * cell of the bounding box is 0. Each triangle goes whole to the cell holding the center of its
 * bounding box, so no triangle is cut. In each cell, parts are rebuilt with the source part's
 * material.
 */
using System;
using System.Collections.Generic;
using EvviRex.ObjectModel3D;

namespace EvviRex.ObjectEditor
{
    public class ObjectGridFilter
    {
        private ObjectModel3D.ObjectModel currentObject;
        
        public ObjectGridFilter(ObjectModel3D.ObjectModel obj)
        {
            currentObject = obj;
        }

        /// <summary>
        /// size is the cell edge in model units and must be positive. Cells with no parts after
        /// optimizing are left out, and the result is ordered by x index, then y.
        /// </summary>
        public List<ObjectModel3D.ObjectModel> GridFilterObject(Double size)
        {
            BoundingBox boundingBox = currentObject.GetBoundingBox(false);
            //absolute indices
            int xMinIdx=(int)Math.Floor(boundingBox.min.x/size);
            int xMaxIdx=(int)Math.Floor(boundingBox.max.x/size);
            int yMinIdx=(int)Math.Floor(boundingBox.min.y/size);
            int yMaxIdx=(int)Math.Floor(boundingBox.max.y/size);

            //relative indices
            int xRelLength=xMaxIdx-xMinIdx+1;
            // Example: x from -3 to 12 with size 5 gives indices -1 to 2, so 4 columns.
            int yRelLength=yMaxIdx-yMinIdx+1;

            ObjectModel3D.ObjectModel[,] objectsMatrix =new ObjectModel3D.ObjectModel[xRelLength, yRelLength];
            ModelPart[,] tmpPartsMatrix=new ModelPart[xRelLength, yRelLength];
            List<Triangle>[,] tmpTrianglesMatrix=new List<Triangle>[xRelLength,yRelLength];

            //Initialize cloned objects
            for (int i = 0; i < xRelLength; i++)
            {
                for (int j = 0; j < yRelLength; j++)
                {
                    // Each cell model uses Z as up and is given the source's name and season
                    // settings.
                    objectsMatrix[i, j] = new ObjectModel3D.ObjectModel(UpAxis.Z);
                    objectsMatrix[i, j].Name = currentObject.Name;
                    objectsMatrix[i, j].SeasonSettings = currentObject.SeasonSettings;
                }
            }

            //Reassign the objects triangles into the new objects
            foreach (ModelPart part in currentObject.ModelPartList)
            {
                for (int i = 0; i < xRelLength; i++)
                {
                    for (int j = 0; j < yRelLength; j++)
                    {
                        // Fetched for every cell, so each cell gets a part for this material even
                        // when no triangle lands in it.
                        tmpPartsMatrix[i, j] = objectsMatrix[i, j].GetPart(objectsMatrix[i, j].RootNode, part.Material);
                        tmpTrianglesMatrix[i, j] = new List<Triangle>();
                    }
                }
                for (int tIdx=0;tIdx<part.NumberOfTriangles;tIdx++)
                {
                    Triangle triangle = part.GetTriangle(tIdx);
                    BoundingBox triBox=triangle.GetBoundingBox();
                    // Example: with xMinIdx -1 and size 5, a center at x = 7 gives floor(1.4) + 1
                    // = 2.
                    int xIdx = (int)Math.Floor(triBox.Center.x / size)-xMinIdx;
                    int yIdx = (int)Math.Floor(triBox.Center.y / size)-yMinIdx;
                    tmpTrianglesMatrix[xIdx, yIdx].Add(triangle);
                }

                for (int i = 0; i < xRelLength; i++)
                {
                    for (int j = 0; j < yRelLength; j++)
                    {
                        tmpPartsMatrix[i, j].AddTriangles(tmpTrianglesMatrix[i, j]);
                    }
                }
            }
            // Optimized before the empty check below.
            foreach (ObjectModel3D.ObjectModel obj in objectsMatrix)
                obj.OptimizeSceneGraph(true, false);

            //Remove empty objects
            List<ObjectModel3D.ObjectModel> retObjList = new List<ObjectModel3D.ObjectModel>();

            foreach (ObjectModel3D.ObjectModel obj in objectsMatrix)
            {
                if (obj.ModelPartList.Count > 0)
                    retObjList.Add(obj);
            }

            return retObjList;
        }
    }
}
