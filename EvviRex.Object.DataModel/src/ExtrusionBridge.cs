/*
 * Describes a bridge as an ordered list of pillar positions plus width, profile, material set,
 * placement GUID, probability and a platform flag.
 */
using EvviRex.Geometry;

namespace EvviRex.Object.DataModel;

public class ExtrusionBridge : ISceneryItem
{
    /// <summary>
    /// Starting with an empty list lets AddPilar and Clone work on a new bridge.
    /// </summary>
    public ExtrusionBridge()
        => Pilars = [];

    public ExtrusionBridge Clone()
    {
        // The pillars are copied together with width, profile, material, placement GUID,
        // probability and the platform flag.
        ExtrusionBridge node = new()
        {
            Width = Width,
            ExtrusionProfile = ExtrusionProfile,
            MaterialSet = MaterialSet,
            ObjectPlacementGUID = ObjectPlacementGUID,
            Probability = Probability,
            SuppressPlatform = SuppressPlatform
        };
        foreach (Vector3D pilar in Pilars)
        {
            // Adding each pillar to the new node's own list keeps the clone from sharing the
            // original's list object.
            node.AddPilar(pilar);
        }
        return node;
    }

    public void AddPilar(Vector3D pos) => Pilars.Add(pos);

    /// <summary>
    /// Both ends throw when no pillar has been added.
    /// </summary>
    public Vector3D FirstPilar() => Pilars[0];

    public Vector3D LastPilar() => Pilars[^1];

    public List<Vector3D> Pilars { get; set; }
    public double Width { get; set; }
    public Guid ExtrusionProfile { get; set; }
    public Guid MaterialSet { get; set; }
    public Guid ObjectPlacementGUID { get; set; }
    public double Probability { get; set; }
    public bool SuppressPlatform { get; set; }
}
