/*
 * Holds statistics for one model: identity, file path, bounds, textures and a list of per-LOD
 * entries, each carrying its own parts. The totals are recomputed from the entries on every read,
 * so they reflect whatever has been added since.
 */
using System;
using System.Collections.Generic;
using EvviRex.Geometry;

namespace EvviRex.Utils.FS
{
    /// <summary>
    /// Model statistics. LODs are created on demand by GetStatisticsLod, one per distinct value, in the order
    /// first requested.
    /// </summary>
    public class ObjectStatistics
    {
        /// <summary>
        /// The list reference never changes, but callers can change its contents through
        /// StatisticsLodList.
        /// </summary>
        private readonly List<StatisticsLod> lodList;

        public ObjectStatistics()
        {
            lodList = new List<StatisticsLod>();
            TextureList = new List<string>();
            BoundingBox = new BoundingBox();
        }

        public Guid Guid { get; set; }
        public string Name { get; set; }
        public string FilePath { get; set; }
        public FsVersion Version { get; set; }
        public BoundingBox BoundingBox { get; set; }
        public List<string> TextureList { get; set; }
        public bool HasAnimations { get; set; }

        /// <summary>
        /// Sums every LOD, and each LOD sums its parts; LOD 0 with 100 triangles plus LOD 1 with 40
        /// gives 140.
        /// </summary>
        public int Triangles
        {
            get
            {
                var triangles = 0;
                foreach (var lod in StatisticsLodList)
                {
                    triangles += lod.Triangles;
                }

                return triangles;
            }
        }

        /// <summary>
        /// Returns the live list rather than a copy, so entries added here count in Triangles and
        /// are found by GetStatisticsLod.
        /// </summary>
        public List<StatisticsLod> StatisticsLodList
        {
            get { return lodList; }
        }

        /// <summary>
        /// A linear search; a second call with 0 returns the same instance the first call created.
        /// </summary>
        public StatisticsLod GetStatisticsLod(int value)
        {
            foreach (var statisticsLod in lodList)
            {
                if (statisticsLod.Lod == value)
                {
                    return statisticsLod;
                }
            }

            var newLod = new StatisticsLod();
            newLod.Lod = value;
            lodList.Add(newLod);
            return newLod;
        }
    }
}
