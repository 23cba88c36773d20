/*
 * Dormer roof feature with its own roof shape, a roof slope in degrees (default 15) and a 2 by 2
 * offset; Clone copies both roof settings and then the base attributes.
 */
using System.ComponentModel;
using EvviRex.Geometry;

namespace EvviRex.Object.Building;

public class Dormer : BuildingFeature
{
    [Category("Roof")]
    [Description("The roof type to be used for the dormer")]
    public DormerRoofType RoofType { get; set; }
    [Category("Roof")]
    [Description("The slope of the roof (used for non-flat roofs only)")]
    public double Slope { get; set; } = 15.0;

    public Dormer() : base(false)
    {
        Offset = new Vector3D(2.0, 2.0, 0);
    }

    public override BuildingFeature Clone()
    {
        var dormer = new Dormer
        {
            RoofType = RoofType,
            Slope = Slope,
        };
        CopyAttributesTo(dormer);
        return dormer;
    }
}
