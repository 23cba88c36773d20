/*
 * Finds materials of an object that share a key and pairs them. The key is the lower-cased diffuse
 * texture file name without extension, or the diffuse color's string form when there is no
 * texture. FillSimilarMaterials groups the object's materials by that key, and FindMaterialPairs
 * turns each group of two or more into pairs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using EvviRex.Object.DataModel;

namespace EvviRex.Object.Processor
{
    public class OptimizeMaterial
    {
        private readonly ObjectModel mObj;

        /// <summary>
        /// The constructor of the class.
        /// </summary>
        /// <param name="obj">The object that is supposed to be optimized.</param>
        public OptimizeMaterial(ObjectModel obj)
        {
            mObj = obj;
        }

        /// <summary>
        /// This method finds all similar materials according to material names.
        /// </summary>
        /// <returns>A list of similar material pairs.</returns>
        public List<SimilarMaterialPair> FindMaterialPairs()
        {
            Dictionary<string, List<Material>> tmpDic = FillSimilarMaterials();
            List<SimilarMaterialPair> retValue = new List<SimilarMaterialPair>();
            foreach (KeyValuePair<string, List<Material>> pair in tmpDic)
            {
                if (pair.Value.Count > 1)
                {
                    // Each later material in a group is paired with the group's first one, so a
                    // group A, B, C yields (A, B) and (A, C); single-material groups yield
                    // nothing.
                    for (int i = 1; i < pair.Value.Count; i++)
                    {
                        SimilarMaterialPair newpair = new SimilarMaterialPair(pair.Value[0], pair.Value[i]);
                        retValue.Add(newpair);
                    }
                }
            }
            return retValue;
        }

        private Dictionary<string, List<Material>> FillSimilarMaterials()
        {
            Dictionary<string, List<Material>> retValue = new Dictionary<string, List<Material>>();
            for (int m = 0; m < mObj.MaterialList.Count; m++)
            {
                // Without a diffuse texture the key is the color's ToString output, so untextured
                // materials group only when those strings match.
                string textureName = mObj.MaterialList[m].DiffuseColor.ToString();
                if (!string.IsNullOrEmpty(mObj.MaterialList[m].DiffuseTexture))
                {
                    // Folder, extension and case are dropped, so tex/Brick.PNG and other/brick.dds
                    // both give the key brick.
                    textureName = Path.GetFileNameWithoutExtension(mObj.MaterialList[m].DiffuseTexture).ToLower();
                }
                List<Material> tmpList;
                if (!retValue.TryGetValue(textureName, out tmpList))
                {
                    tmpList = new List<Material>();
                    retValue.Add(textureName, tmpList);
                }
                tmpList.Add(mObj.MaterialList[m]);
            }
            return retValue;
        }
    }
}
