using EvviRex.Geometry;
using EvviRex.Object.DataModel;

namespace EvviRex.Object.Processor
{
    public static class ObjectMerger
    {
        /// <summary>
        /// This method merges two objects into one. The second object is inserted into the first object. 
        /// Only the highest LOD of the object to be merged in will be used
        /// </summary>
        /// <param name="mainModel">This is the original object that remains after the merge.</param>
        /// <param name="insertModel">This is the object that is being inserted into the original one,</param>
        /// <param name="insertModelLod">LOD level into which the insertModel is merged</param>
        /// <param name="offset">This is the amount in Dec dgrees to move the object to be merged in</param>
        /// <param name="overwriteRepresentation">Determines if the representation of the insert model should be overwritten</param>
        /// <param name="representation">Target representation for the combined model. Only used when overwriteRepresentation is true</param>
        public static void MergeObjects(ObjectModel mainModel, ObjectModel insertModel, int insertModelLod = -1, Vector3D offset = null, bool overwriteRepresentation = false, NodeRepresentation representation = NodeRepresentation.External)
        {
            int targetLod = insertModelLod;
            // -1 means the highest LOD of the main model's only active representation.
            if (targetLod == -1)
            {
                targetLod = mainModel.GetOnlyActiveRepresentation().GetHighestLod();
            }
            if (offset == null)
            {
                offset = new Vector3D();
            }
            // Only the insert model's highest LOD is kept, and it is then renumbered to targetLod.
            insertModel = insertModel.GetOnlyLOD(insertModel.GetHighestLod());
            insertModel.SetRepresentation(overwriteRepresentation ? representation : mainModel.ActiveRepresentation);
            insertModel.MoveLod(insertModel.GetHighestLod(), targetLod);
            // Inserted bones are renumbered from the main model's bone count so the two sets of
            // bone numbers do not overlap.
            if (mainModel.BoneList.Count > 0 && insertModel.BoneList.Count > 0)
            {
                // Number the bones in the insert model
                insertModel.RootNode.ReNumberBones(mainModel.BoneList.Count);
            }

            // Add a model node for the object used for merge to get an offset transformation      
            SceneGraphNode insertModelNode = new SceneGraphNode();
            Transformation insertTransform = new Transformation();
            insertTransform.SetTranslation(offset);
            insertModelNode.TransformItems.Add(insertTransform);
            insertModelNode.AddChild(insertModel.RootNode);
            insertModel.RootNode = insertModelNode;
            // Both roots become siblings under a new root. The offset therefore moves only the
            // inserted model, and the main root's transforms do not reach it.
            SceneGraphNode newRoot = new SceneGraphNode();
            newRoot.AddChild(mainModel.RootNode);
            newRoot.AddChild(insertModel.RootNode);
            mainModel.RootNode = newRoot;
            // Cleanup and attach point renaming run only after both graphs are joined, because
            // name clashes exist only in the combined graph.
            mainModel.CleanUp(true);
            mainModel.MakeAttachpointNamesUnique();
            // Animation export stays blocked if either model blocked it.
            mainModel.DisallowAnimationExport = mainModel.DisallowAnimationExport || insertModel.DisallowAnimationExport;
        }
    }
}
