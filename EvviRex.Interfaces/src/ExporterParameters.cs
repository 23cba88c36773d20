using System;

namespace EvviRex.Interfaces
{
    /// <summary>
    /// Handed unchanged to every ExportScenery receiver. Scenery is typed object, so each receiver
    /// casts it and must check what it gets.
    /// </summary>
    public class ExporterParametersScenery
    {
        /// <summary>
        /// The exported filename
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// The index of the selected scenery exporter
        /// </summary>
        public int ExporterIndex { get; set; }

        /// <summary>
        /// Wraper for the scenery to export
        /// </summary>
        public object Scenery { get; set; }
    }

    /// <summary>
    /// Same shape as the scenery parameters, used for ExportObject.
    /// </summary>
    public class ExporterParametersObject
    {
        /// <summary>
        /// The exported filename
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// The index of the selected object exporter
        /// </summary>
        public int ExporterIndex { get; set; }

        /// <summary>
        /// Wraper for the object to export
        /// </summary>
        public object Object { get; set; }
    }

}
