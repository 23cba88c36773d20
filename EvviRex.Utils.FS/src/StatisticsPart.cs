/*
 * Holds one part's texture name and counts, with three Comparison delegates for sorting part lists
 * by vertices, triangles or texture in ascending order.
 */
using System;

namespace EvviRex.Utils.FS
{
    public class StatisticsPart
    {
        public string Texture { get; set; } = string.Empty;
        public int Triangles { get; set; }
        public int Vertices { get; set; }

        public static readonly Comparison<StatisticsPart> VerticesComparison = delegate (StatisticsPart p1, StatisticsPart p2) { return p1.Vertices.CompareTo(p2.Vertices);};

        public static readonly Comparison<StatisticsPart> TriangleComparison = delegate (StatisticsPart p1, StatisticsPart p2) { return p1.Triangles.CompareTo(p2.Triangles); };

        /// <summary>
        /// string.CompareTo uses the current culture, so the texture order can differ between
        /// machines.
        /// </summary>
        public static readonly Comparison<StatisticsPart> TextureComparison = delegate (StatisticsPart p1, StatisticsPart p2) { return p1.Texture.CompareTo(p2.Texture); };
    }
}
