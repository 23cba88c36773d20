/*
 * Holds the destination settings of a resample section, filled one command/value line at a time.
 */
using System;

namespace EvviRex.scenProc
{
    public class ResampleDestination : ResampleSection
    {
        public string DestDir { get; set; }
        public string DestBaseFileName { get; set; }

        public int CompressionQuality { get; set; }

        public override void AddLine(string command, string value)
        {
            // Unknown commands are ignored; CompressionQuality must be an integer string or
            // Convert.ToInt32 throws, and it stays 0 until set.
            switch (command)
            {
                case "DestDir": DestDir = value; break;
                case "DestBaseFileName": DestBaseFileName = value; break;
                case "CompressionQuality": CompressionQuality = Convert.ToInt32(value); break;
            }
        }
    }
}
