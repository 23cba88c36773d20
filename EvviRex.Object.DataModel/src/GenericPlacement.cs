/*
 * Holds the position, orientation, complexity and rendering and snapping switches shared by placed
 * scenery items; EffectPlacement builds on it.
 */
using System.ComponentModel;

namespace EvviRex.Object.DataModel;

public class GenericPlacement : ISceneryItem
{
    public double Latitude { get; set; }
    public double Longitude { get; set; }
    public double Altitude { get; set; }
    public double Heading { get; set; }
    public double Pitch { get; set; }
    public double Roll { get; set; }
    public ImageComplexity Complexity { get; set; }
    public bool AltIsAgl { get; set; }
    public bool SnapToGround { get; set; }
    public bool SnapToNormal { get; set; }
    public bool NoAutogenSuppresion { get; set; }
    public bool NoCrash { get; set; }
    public bool NoFog { get; set; }
    public bool NoShadow { get; set; }
    public bool NoZWrite { get; set; }
    public bool NoZTest { get; set; }
    /// <summary>
    /// Browsable(false) hides the instance ID from property grids while it stays readable and
    /// writable in code.
    /// </summary>
    [Browsable(false)]
    public Guid InstanceID { get; set; }
}
