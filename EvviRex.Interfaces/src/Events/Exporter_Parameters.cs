using System;

namespace EvviRex.Interfaces.Events
{
    // inside the namespace, so these names bind here before the older EvviRex.Interfaces copies
    using EvviRex.Interfaces.Interfaces;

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
