/*
 * Holds the destination settings parsed from a resample configuration section.
 */
using System;

namespace EvviRex.scenProc.Steps
{
    /// <summary>
    /// Represents the resample destination section.
    /// </summary>
    public class ResampleDestination : ResampleSection
    {
        public string DestDir { get; set; }
        public string DestBaseFileName { get; set; }
        public int CompressionQuality { get; set; }

        /// <summary>
        /// Recognised keys set their matching property, and unknown keys are ignored.
        /// CompressionQuality fails with an exception on text that is not an integer.
        /// </summary>
        public override void AddLine(string command, string value)
        {
            switch (command)
            {
                case "DestDir":
                    DestDir = value;
                    break;
                case "DestBaseFileName":
                    DestBaseFileName = value;
                    break;
                case "CompressionQuality":
                    CompressionQuality = Convert.ToInt32(value);
                    break;
            }
        }
    }
}
