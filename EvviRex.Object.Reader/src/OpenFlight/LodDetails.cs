namespace EvviRex.Object.Reader.OpenFlight;

/// <summary>
/// class to keep lod details for the current Lod
/// </summary>
public class LodDetails
{
    /// <summary>
    /// Switch in distance for this level of detail.
    /// </summary>
    public double SwitchIn { get; set; }//OF API call this fading

    /// <summary>
    /// Lod switch out distance
    /// </summary>
    public double SwitchOut { get; set; }//OF API call this range

    /// <summary>
    /// List of lods for this lod
    /// </summary>
    public List<int> Lods { get; set; }

    /// <summary>
    /// Lods starts out as an empty list, so callers can add to it without a null check.
    /// </summary>
    public LodDetails()
    {
        Lods = new List<int>();
    }
}
