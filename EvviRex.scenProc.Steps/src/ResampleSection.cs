/*
 * Defines the section type that the resample configuration reader feeds key/value pairs into, plus
 * the source section. The source section maps each key onto its location, cell size, type and file
 * properties.
 */
using EvviRex.Utils;

namespace EvviRex.scenProc.Steps
{
    /// <summary>
    /// Represents a section in the resample configuration.
    /// </summary>
    public abstract class ResampleSection
    {
        /// <summary>
        /// Receives one key and value, both already trimmed of spaces and quotes, for every setting
        /// line in the section.
        /// </summary>
        public abstract void AddLine(string command, string value);
    }

    /// <summary>
    /// Represents a source configuration section.
    /// </summary>
    public class ResampleSource : ResampleSection
    {
        public string SourceFile { get; set; }

        public string SourceDir { get; set; }

        public double Lat { get; set; }
        public double Lon { get; set; }
        public double xDim { get; set; }
        public double yDim { get; set; }
        public string Type { get; set; }

        /// <summary>
        /// Returns the file name of this source.
        /// </summary>
        /// <returns></returns>
        public string GetFilename()
        {
            // Joins the directory and file name with a backslash. The result begins with a
            // backslash if SourceDir is null or empty.
            return $"{SourceDir}\\{SourceFile}";
        }

        public override void AddLine(string command, string value)
        {
            switch (command)
            {
                case "SourceFile":
                    SourceFile = value;
                    break;
                case "SourceDir":
                    SourceDir = value;
                    break;
                // Each numeric property accepts two key spellings, so either form of the
                // configuration fills the same value.
                case "Lat":
                case "ulyMap":
                    Lat = Converter.ToDouble(value);
                    break;
                case "Lon":
                case "ulxMap":
                    Lon = Converter.ToDouble(value);
                    break;
                case "xDim":
                case "CellXdimensionDeg":
                    xDim = Converter.ToDouble(value);
                    break;
                case "yDim":
                case "CellYdimensionDeg":
                    yDim = Converter.ToDouble(value);
                    break;
                case "Type":
                    Type = value;
                    break;
                // Unrecognised keys are silently ignored.
                default:
                    break;
            }
        }
    }
}
