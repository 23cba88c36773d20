/*
 * Combines two object models into one. A clone of the insert model is cut down to its highest LOD,
 * and that LOD is moved to the requested LOD number. When both models have bones, the insert's
 * bones are renumbered from the main model's bone count. Its root is then wrapped in a node
 * translated by the offset. The main model gets a new root holding its old root and the wrapped
 * insert root, followed by cleanup and making attach point names unique.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRex.ObjectModel3D;

namespace EvviRex.ObjectEditor
{
    public class ObjectMerger
    {
        public static void MergeObjects(ObjectModel mainModel, ObjectModel insertModel, int insertModelLOD)
        {
            // Delegates with a default-constructed Vector3d as the offset.
            MergeObjects(mainModel, insertModel, insertModelLOD, new Vector3d());
        }

        public static void MergeObjects(ObjectModel mainModel, ObjectModel insertModel, int insertModelLOD, Vector3d offset)
        {
            // Works on a clone so the caller's insert model keeps its LODs, bones and root node.
            insertModel = insertModel.Clone();

            List<int> lod_list = insertModel.GetLODs(true);
            foreach (var lod in lod_list)
            {
                if (lod != insertModel.GetHighestLOD())
                {
                    insertModel.RemoveLOD(lod);
                }
            }

            // Move LODs
            insertModel.MoveLOD(insertModel.GetHighestLOD(), insertModelLOD);

            // Apply Bone Offsets
            if ((mainModel.BoneList.Count > 0) && (insertModel.BoneList.Count > 0))
                insertModel.RootNode.ReNumberBones(mainModel.BoneList.Count);

            // Position the insert model
            SceneGraphNode rootNode = new SceneGraphNode();
            Transformation trans = new Transformation();
               trans.SetTranslation(offset);
            rootNode.TransformItems.Add(trans);
            rootNode.Children.Add(insertModel.RootNode);
            // The second SceneGraphNode becomes the new shared root of both models.
            insertModel.RootNode = rootNode; rootNode = new SceneGraphNode();
          
            rootNode.Children.Add(mainModel.RootNode);
            rootNode.Children.Add(insertModel.RootNode);
            mainModel.RootNode = rootNode;

            mainModel.CleanUp();
            mainModel.MakeAttachpointNamesUnique();
        }
    }
}
