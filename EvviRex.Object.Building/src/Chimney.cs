/*
 * Chimney roof feature whose Height (default 1.0) rises above the highest roof point under it;
 * Clone copies Height and then the base attributes.
 */
namespace EvviRex.Object.Building;

public class Chimney : BuildingFeature
{
    public double Height { get; set; } = 1.0;

    public Chimney() : base(true)
    {
        Offset = new Geometry.Vector3D(0.8, 0.8, 0);
    }

    public override BuildingFeature Clone()
    {
        var chimney = new Chimney
        {
            Height = Height,
        };
        CopyAttributesTo(chimney);
        return chimney;
    }
}
