/*
 * Groups statistics parts under one LOD number and derives counts from them on each read:
 * DrawCalls is the number of parts, and Triangles and Vertices are their sums, 0 for an empty
 * list.
 */
using System.Collections.Generic;

namespace EvviRex.Utils.FS
{
    public class StatisticsLod
    {
        private readonly List<StatisticsPart> m_parts;

        public StatisticsLod()
        {
            m_parts = new List<StatisticsPart>();
        }

        public int Lod { get; set; }

        /// <summary>
        /// Returns the live list, so adding a part raises DrawCalls and the sums on the next read.
        /// </summary>
        public List<StatisticsPart> PartList
        {
            get { return m_parts; }
        }

        public int DrawCalls
        {
            get { return m_parts.Count; }
        }

        public int Triangles
        {
            get
            {
                var triangles = 0;
                foreach (var part in m_parts)
                {
                    triangles += part.Triangles;
                }

                return triangles;
            }
        }

        public int Vertices
        {
            get
            {
                var vertices = 0;
                foreach (var part in m_parts)
                {
                    vertices += part.Vertices;
                }

                return vertices;
            }
        }
    }
}
