/*
 * Repeatedly splits model parts that exceed the vertex or triangle limit, optionally giving each
 * split-off part an altered material, until a full pass over the part list finds no oversize part.
 */
using EvviRex.Object.DataModel;

namespace EvviRex.Object.Processor
{
    /// <summary>
    /// Splits model part into smaller parts
    /// </summary>
    public static class ModelPartSplitter
    {
        public static void SplitParts(ObjectModel objectModel, int maxTriangles, int maxVertices, MaterialChangeMode materialChangeMode)
        {
            bool modelPartsChanged = true;
            while (modelPartsChanged)
            {
                // Each split adds a new child part, so another pass re-checks every part, and a
                // part still over a limit is split again on later passes.
                modelPartsChanged = false;
                foreach (var modelPart in objectModel.ModelPartList)
                {
                    if (modelPart.NumberOfVertices > maxVertices || modelPart.NumberOfTriangles > maxTriangles)
                    {
                        Material material = modelPart.Material;
                        if (materialChangeMode != MaterialChangeMode.None)
                        {
                            // Only when a change mode is set does the split part get a material
                            // from AlterMaterial; otherwise it uses the original part's material.
                            material = objectModel.AlterMaterial(modelPart.Material, materialChangeMode);
                        }
                        ModelPart splitPart = modelPart.SplitPart(material);
                        modelPart.Parent.AddChild(splitPart);
                        modelPartsChanged = true;
                    }
                }
            }
        }
    }
}
