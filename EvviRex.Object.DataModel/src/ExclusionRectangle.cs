/*
 * Describes a latitude/longitude box together with flags naming which kinds of scenery items it
 * excludes.
 */
namespace EvviRex.Object.DataModel;

public class ExclusionRectangle : ISceneryItem
{
    /// <summary>
    /// Each value except None is a single bit, so several kinds combine with bitwise OR and are
    /// tested with HasFlag or a mask.
    /// </summary>
    [Flags]
    public enum EExclusionFlags
    {
        None = 0,
        All = 8,
        Beacon = 16,
        Effects = 32,
        GenericBuilding = 64,
        LibraryObjects = 128,
        TaxiwaySigns = 256,
        TriggerObjects = 512,
        WindsockObjects = 1024,
        ExtrusionBridges = 2048,
        SimObjects = 4096,
        CarParking = 16384
    }

    /// <summary>
    /// Copies all five properties into a new instance.
    /// </summary>
    public ExclusionRectangle Clone() => new()
    {
        LatitudeMinimum = LatitudeMinimum,
        LatitudeMaximum = LatitudeMaximum,
        LongitudeMinimum = LongitudeMinimum,
        LongitudeMaximum = LongitudeMaximum,
        ExclusionFlags = ExclusionFlags
    };

    public double LatitudeMinimum { get; set; }
    public double LongitudeMinimum { get; set; }
    public double LatitudeMaximum { get; set; }
    public double LongitudeMaximum { get; set; }
    public EExclusionFlags ExclusionFlags { get; set; }
}
