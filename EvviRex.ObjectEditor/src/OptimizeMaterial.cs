/*
 * Finds materials of a model that share a display name and reports them as pairs.
 * FindMaterialPairs rebuilds a grouping of the model's material list by DisplayName. It then pairs
 * the first material of each group with every later one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRex.ObjectModel3D;

namespace EvviRex.ObjectEditor
{
    public class OptimizeMaterial
    {
        ObjectModel mObj;
        /// <summary>
        /// Maps each display name to all materials carrying it, in material list order; rebuilt on
        /// each FindMaterialPairs call.
        /// </summary>
        Dictionary<string,List<Material>> duplicateMaterials;

        public OptimizeMaterial(ObjectModel obj)
        {
            this.mObj = obj;
        }

        public List<SimilarMaterialPair> FindMaterialPairs()
        {
            FillDuplicateMaterials();
            List<SimilarMaterialPair> pairs = new List<SimilarMaterialPair>();

            foreach (KeyValuePair<string, List<Material>> item in duplicateMaterials)
            {
                if (item.Value.Count > 1)
                {
                    // Three materials with the same name give two pairs, (first, second) and
                    // (first, third); a group of one gives none.
                    for (int i = 1; (i < item.Value.Count); i++)
                    {
                        SimilarMaterialPair pair = new SimilarMaterialPair(item.Value[0], item.Value[i]);
                        pairs.Add(pair);
                    }
                }
            }

            return pairs;
        }

        private void FillDuplicateMaterials()
        {
            this.duplicateMaterials = new Dictionary<string, List<Material>>();

            foreach (Material material in mObj.MaterialList)
            {
                if (!(this.duplicateMaterials.ContainsKey(material.DisplayName)))
                    this.duplicateMaterials.Add(material.DisplayName, new List<Material>());
                this.duplicateMaterials[material.DisplayName].Add(material);
            }
        }
    }
}
