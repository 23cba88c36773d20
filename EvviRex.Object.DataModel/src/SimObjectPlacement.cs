/*
 * Extends GenericPlacement with a scale and a container title and path, and gives new placements
 * defaults that are AGL, ground-snapped and unscaled.
 */
using EvviRex.Geometry;

namespace EvviRex.Object.DataModel;

public class SimObjectPlacement : GenericPlacement
{
    public SimObjectPlacement()
    {
        Altitude = 0;
        Scale = 1;
        Heading = 0;
        Pitch = 0;
        Roll = 0;
        // Read from ObjectModel3DSettings.Default each time an instance is built.
        Complexity = ObjectModel3DSettings.Default.DefaultImageComplexity;
        AltIsAgl = true;
        SnapToGround = true;
        SnapToNormal = false;
        NoAutogenSuppresion = false;
        ContainerTitle = string.Empty;
        ContainerPath = string.Empty;
    }

    /// <summary>
    /// Runs the parameterless constructor first, so the coordinates are set on top of the defaults.
    /// </summary>
    public SimObjectPlacement(double lat, double lon) : this()
    {
        Latitude = lat;
        Longitude = lon;
    }

    public double Scale { get; set; }
    public string ContainerTitle { get; set; }
    public string ContainerPath { get; set; }
}
