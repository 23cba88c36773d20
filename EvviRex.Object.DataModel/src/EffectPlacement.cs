/*
 * Holds a named effect with a parameter string at a position, starting at zero altitude, heading,
 * pitch and roll, with default complexity and AltIsAgl set.
 */
namespace EvviRex.Object.DataModel;

public class EffectPlacement : GenericPlacement
{
    public EffectPlacement()
    {
        Altitude = 0;
        Heading = 0;
        Pitch = 0;
        Roll = 0;
        Complexity = ObjectModel3DSettings.Default.DefaultImageComplexity;
        AltIsAgl = true;
    }

    public EffectPlacement(double lat, double lon) : this()
    {
        Latitude = lat;
        Longitude = lon;
    }

    public string EffectName { get; set; }
    public string EffectParam { get; set; }
}
