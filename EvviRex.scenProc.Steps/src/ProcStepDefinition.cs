/*
 * Declares enums shared by processing steps: step status, where a grid split is required, vector
 * kinds, seasons, raster sample modes, and the three-level ValidationState that every argument's
 * Validate override returns.
 */
using DigitalRune.Windows.TextEditor.GUI;
using DigitalRune.Windows.TextEditor.GUI.Codons;
using DigitalRune.Windows.TextEditor.GUI.Completion;
using DigitalRune.Windows.TextEditor.Snippets;
using EvviRex.scenProc.Steps.Arguments;

namespace EvviRex.scenProc.Steps
{
    public enum ProcStepStatus
    {
        Experimental,
        Normal,
        ToBeDeprecated,
        Deprecated,
        Hidden
    };

    public enum SplitGridRequirement
    {
        None,
        Before,
        After
    }

    public enum VectorType
    {
        ROAD,
        RAILROAD,
        UTILITY,
        AIRPORTBOUND,
        EXCLUSION,
        FREEWAYTRAFFIC,
        PARK,
        SHORELINE,
        STREAM,
        WATERPOLY,
        WATERPOLYGPS,
        MSFS_EXCLUDE
    };

    public enum Season
    {
        Spring,
        Summer,
        Fall,
        Winter,
        HardWinter
    }

    /// <summary>
    /// Shares names and order with SampleModeValues, so CENTER, AVERAGE and RADIUS are 0, 1 and 2
    /// in both, and an integer cast between the two enums keeps them aligned.
    /// </summary>
    public enum RasterSampleMode
    {
        CENTER,
        AVERAGE,
        RADIUS
    }

    public enum ValidationState
    {
        Valid,
        Warning,
        Error
    };
}
