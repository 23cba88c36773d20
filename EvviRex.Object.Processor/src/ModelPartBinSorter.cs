/*
 * Groups an object model's parts into ModelPartBins keyed by representation and LOD, then reports
 * bin counts per representation. Sort fills the shared _bins dictionary and GetCombineLodCount
 * only reads it, so Sort must run first. A second Sort on the same instance with the same
 * representations and LODs throws, because Dictionary.Add rejects a key that is already present.
 */
using EvviRex.Object.DataModel;
using EvviRex.Object.DataModel.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace EvviRex.Object.Processor
{
    public class ModelPartBinSorter
    {
        private readonly ObjectModel _objectModel;
        /// <summary>
        /// One ModelPartBins per (representation, LOD) pair found during Sort.
        /// </summary>
        private readonly Dictionary<(NodeRepresentation Representation, int Lod), ModelPartBins> _bins;

        public ModelPartBinSorter(ObjectModel objectModel)
        {
            _objectModel = objectModel;
            _bins = new Dictionary<(NodeRepresentation Representation, int Lod), ModelPartBins>();
        }

        public void Sort(int maxVertices)
        {
            foreach (NodeRepresentation representation in _objectModel.GetRepresentations())
            {
                var lods = _objectModel.GetLods(false, null, true, representation);
                foreach (int lod in lods)
                {
                    // Each bin set gets the vertex limit; how parts are spread over bins is
                    // decided inside ModelPartBins.Add.
                    var bin = new ModelPartBins(lod, maxVertices);
                    _bins.Add((representation, lod), bin);
                    // A part has one LOD and one representation, so it is added to at most one bin
                    // set, and to none if its LOD is not among those returned for its
                    // representation.
                    foreach (var part in _objectModel.ModelPartList.Where(part => part.Lod == lod && part.Representation == representation))
                    {
                        bin.Add(part);
                    }
                }
            }
        }

        /// <summary>
        /// Returns one NumberOfBins value per LOD of the given representation, in dictionary
        /// enumeration order; the list is empty if Sort has not run or the representation has no
        /// bins.
        /// </summary>
        public List<int> GetCombineLodCount(NodeRepresentation representation)
        {
            List<int> result = new List<int>();
            foreach (var binKey in _bins.Keys)
            {
                if (binKey.Representation == representation)
                {
                    result.Add(_bins[binKey].NumberOfBins);
                }
            }
            return result;
        }
    }
}
