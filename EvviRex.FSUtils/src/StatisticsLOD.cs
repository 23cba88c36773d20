using System.Collections.Generic;

namespace EvviRex.FSUtils
{
    /// <summary>
    /// Provides a statistics object for a simobject's level of detail 
    /// </summary>
    public class StatisticsLOD
    {
        private int m_LOD_value;
        /// <summary>
        /// The list is created once and returned by reference, so callers add parts straight to it.
        /// </summary>
        private readonly List<StatisticsPart> m_parts;

        /// <summary>
        /// Default constructor
        /// </summary>
        public StatisticsLOD()
        {
            m_parts = new List<StatisticsPart>();
        }

        /// <summary>
        /// The LOD value
        /// </summary>
        public int Value
        {
            get { return m_LOD_value; }
            set { m_LOD_value = value; }
        }

        /// <summary>
        /// Returns list of contained parts
        /// </summary>
        public List<StatisticsPart> PartList
        {
            get { return m_parts; }
        }

        /// <summary>
        /// Number of parts/drawcalls
        /// </summary>
        public int DrawCalls
        {
            get { return m_parts.Count; }
        }

        /// <summary>
        /// Total number of triangles in this level of detail
        /// </summary>
        public int Triangles
        {
            get
            {
                int triangles = 0;

                foreach (StatisticsPart part in m_parts)
                {
                    triangles += part.Triangles;
                }

                return triangles;
            }
        }

        /// <summary>
        /// Total number of vertices
        /// </summary>
        public int Vertices
        {
            get
            {
                int vertices = 0;

                foreach (StatisticsPart part in m_parts)
                {
                    vertices += part.Vertices;
                }

                return vertices;
            }
        }
    }
}
