using EvviRex.Object.DataModel;

namespace EvviRex.Object.Processor;

/// <summary>
/// Class that is containing a list of model parts to fit into one draw call.
/// </summary>
public class ModelPartBin(int lod, int vertexLimit)
{
    /// <summary>
    /// The maximum number of vertices that this bin can contain.
    /// </summary>
    private int _maxVertices = vertexLimit;

    /// <summary>
    /// The list of model parts of this model bin.
    /// </summary>
    private readonly List<ModelPart> _parts = [];

    /// <summary>
    /// Internal member to count the number of vertices in current list of model parts.
    /// </summary>
    private int _vertexCount;

    /// <summary>
    /// The LOD index of this bin.
    /// </summary>
    public int Lod { get; } = lod;

    /// <summary>
    /// Try and add a model parts to the list of parts for one draw call.
    /// </summary>
    /// <param name="part">The model part to add.</param>
    /// <returns>True if the model part could fit into the bin.</returns>
    public bool TryAdd(ModelPart part)
    {
        var count = part.NumberOfVertices;
        // A part larger than the limit never fits, even in an empty bin.
        if (_vertexCount + count > _maxVertices)
        {
            return false;
        }

        _parts.Add(part);
        // The part takes the bin's LOD, which records which draw call it belongs to.
        part.Lod = Lod;
        _vertexCount += count;
        return true;
    }
}

/// <summary>
/// Class that is containing a tree of model parts to merge based on a maximum number of vertices.
/// </summary>
public class ModelPartBins
{
    /// <inheritdoc />
    public ModelPartBins(int lod, int maxVertices)
    {
        _maxVertices = maxVertices;
        // The first bin uses the given LOD; each further bin takes the next lower value.
        _bins.Add(lod, new ModelPartBin(lod, _maxVertices));
        _lastLod = lod;
    }

    /// <summary>
    /// The LOD index of the last bin that was created.
    /// </summary>
    private int _lastLod;

    /// <summary>
    /// The dictionary of model part bins identified by the LOD value.
    /// </summary>
    private readonly Dictionary<int, ModelPartBin> _bins = [];

    /// <summary>
    /// The maximum number of vertices that a bin should contains.
    /// </summary>
    private readonly int _maxVertices;

    /// <summary>
    /// The current number of bins.
    /// </summary>
    public int NumberOfBins => _bins.Count;

    /// <summary>
    /// Add a model part to the current bins.
    /// </summary>
    /// <param name="part">The model part to add.</param>
    public void Add(ModelPart part)
    {
        // First fit: existing bins are tried in the order they were added before a new bin is
        // made.
        foreach (var bin in _bins.Values)
        {
            if (bin.TryAdd(part))
            {
                return;
            }
        }

        // A new bin gets the LOD one below the last one, for example 0, -1, -2.
        _lastLod--;
        var newBin = new ModelPartBin(_lastLod, _maxVertices);
        // The result is ignored, so a part over the limit still creates an empty bin and is not
        // placed anywhere.
        newBin.TryAdd(part);
        _bins.Add(_lastLod, newBin);
    }
}
