namespace EvviRex.Object.DataModel;

/// <summary>
/// An item a Scenery holds: an object model, a placement, an exclusion, a reference, ...
/// </summary>
public interface ISceneryItem
{
}
