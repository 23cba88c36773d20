using System;
using EvviRex.Interfaces.Interfaces;

namespace EvviRex.Interfaces.Events
{
    /// <summary>
    /// Both parameter classes carry a file name and a format and differ only in the payload member.
    /// </summary>
    public class ExporterParametersScenery
    {
        public string FileName { get; set; }
        public ShortFormat Format { get; set; }
        public object Scenery { get; set; }
    }

    public class ExporterParametersObject
    {
        public string FileName { get; set; }
        public ShortFormat Format { get; set; }
        public object Object { get; set; }
    }
}
