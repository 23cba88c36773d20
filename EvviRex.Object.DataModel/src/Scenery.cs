using System.Collections;
using EvviRex.Geometry;
using EvviRex.Utils.FS;

namespace EvviRex.Object.DataModel;

/// <summary>
/// The items read from or written to one file: object models, their placements (linked by GUID)
/// and the other scenery items, in the order they were added. A cursor marks the active object
/// model and the active placement.
/// </summary>
public class Scenery : IEnumerable<ISceneryItem>
{
    private readonly List<ISceneryItem> _items = new();
    private ObjectModel _activeObjectModel;

    public List<ObjectModel> ObjectModelList { get; } = new();
    public List<ObjectPlacement> PlacementList { get; } = new();
    public List<EffectPlacement> EffectList { get; } = new();
    public List<SimObjectPlacement> SimObjectPlacementList { get; } = new();
    public List<CarParking> CarParkingList { get; } = new();
    public List<ExclusionRectangle> ExclusionRectangleList { get; } = new();
    public List<ExtrusionBridge> ExtrusionBridgeList { get; } = new();
    public List<Rectangle> RectangleList { get; } = new();
    public List<ObjectReference> ObjectReferenceList { get; } = new();

    /// <summary>
    /// Objects made by scenProc steps, by GUID and name.
    /// </summary>
    public Dictionary<Guid, string> CustomObjects { get; } = new();

    public string Path { get; set; } = string.Empty;
    public string AircraftCfgPath { get; set; } = string.Empty;
    public FsVersion Version { get; set; }

    /// <summary>
    /// All items in the order they were added.
    /// </summary>
    public IEnumerable<ISceneryItem> Items => _items;

    public int NumberOfItems() => _items.Count;

    /// <summary>
    /// The object models by name, the order the object list shows them in.
    /// </summary>
    public List<ObjectModel> SortedObjectModelList =>
        ObjectModelList.OrderBy(m => m.Name, StringComparer.OrdinalIgnoreCase).ToList();

    /// <summary>
    /// The first model added stays active until another is activated or it is removed. Setting
    /// it also activates the first placement of that model.
    /// </summary>
    public ObjectModel ActiveObjectModel
    {
        get => _activeObjectModel;
        set
        {
            _activeObjectModel = value;
            ActivateFirstPlacementActiveObjectModel();
        }
    }

    /// <summary>
    /// The placement added last, or the one the cursor moved to.
    /// </summary>
    public ObjectPlacement ActiveObjectPlacement { get; private set; }

    public List<ObjectPlacement> ActiveObjectModelPlacementList =>
        _activeObjectModel == null ? new List<ObjectPlacement>() : GetPlacementList(_activeObjectModel.Guid);

    public ObjectPlacement ActiveObjectModelFirstPlacement =>
        _activeObjectModel == null ? null : PlacementList.FirstOrDefault(p => p.GUID == _activeObjectModel.Guid);

    public bool ActiveObjectModelHasPlacement => ActiveObjectModelFirstPlacement != null;

    public void AddItem(ISceneryItem item)
    {
        _items.Add(item);
        switch (item)
        {
            case ObjectModel model:
                ObjectModelList.Add(model);
                if (_activeObjectModel == null)
                {
                    ActiveObjectModel = model;
                }
                break;
            case ObjectPlacement placement:
                PlacementList.Add(placement);
                ActiveObjectPlacement = placement;
                break;
            case EffectPlacement effect:
                EffectList.Add(effect);
                break;
            case SimObjectPlacement simObject:
                SimObjectPlacementList.Add(simObject);
                break;
            case CarParking parking:
                CarParkingList.Add(parking);
                break;
            case ExclusionRectangle exclusion:
                ExclusionRectangleList.Add(exclusion);
                break;
            case ExtrusionBridge bridge:
                ExtrusionBridgeList.Add(bridge);
                break;
            case Rectangle rectangle:
                RectangleList.Add(rectangle);
                break;
            case ObjectReference reference:
                ObjectReferenceList.Add(reference);
                break;
        }
    }

    /// <summary>
    /// Removing the active model activates the first model left. Removing the active placement
    /// moves the cursor to the placement of the active model before it (none if it was the
    /// first), so ActivateNextPlacementActiveObjectModel then shows the one that followed it.
    /// </summary>
    public void RemoveItem(ISceneryItem item)
    {
        if (item == null || !_items.Remove(item))
        {
            return;
        }
        switch (item)
        {
            case ObjectModel model:
                ObjectModelList.Remove(model);
                if (model == _activeObjectModel)
                {
                    ActivateFirstModel();
                }
                break;
            case ObjectPlacement placement:
                if (placement == ActiveObjectPlacement)
                {
                    var list = ActiveObjectModelPlacementList;
                    var index = list.IndexOf(placement);
                    ActiveObjectPlacement = index > 0 ? list[index - 1] : null;
                }
                PlacementList.Remove(placement);
                break;
            case EffectPlacement effect:
                EffectList.Remove(effect);
                break;
            case SimObjectPlacement simObject:
                SimObjectPlacementList.Remove(simObject);
                break;
            case CarParking parking:
                CarParkingList.Remove(parking);
                break;
            case ExclusionRectangle exclusion:
                ExclusionRectangleList.Remove(exclusion);
                break;
            case ExtrusionBridge bridge:
                ExtrusionBridgeList.Remove(bridge);
                break;
            case Rectangle rectangle:
                RectangleList.Remove(rectangle);
                break;
            case ObjectReference reference:
                ObjectReferenceList.Remove(reference);
                break;
        }
    }

    /// <summary>
    /// Puts the new reference in the place of the old one, keeping the list order.
    /// </summary>
    public void ReplaceItem(ObjectReference oldItem, ObjectReference newItem)
    {
        var index = ObjectReferenceList.IndexOf(oldItem);
        if (index < 0)
        {
            AddItem(newItem);
            return;
        }
        ObjectReferenceList[index] = newItem;
        _items[_items.IndexOf(oldItem)] = newItem;
    }

    public void ClearItems()
    {
        _items.Clear();
        ObjectModelList.Clear();
        PlacementList.Clear();
        EffectList.Clear();
        SimObjectPlacementList.Clear();
        CarParkingList.Clear();
        ExclusionRectangleList.Clear();
        ExtrusionBridgeList.Clear();
        RectangleList.Clear();
        ObjectReferenceList.Clear();
        _activeObjectModel = null;
        ActiveObjectPlacement = null;
    }

    /// <summary>
    /// Adds all items and custom objects of another scenery. The cursor stays where it was; a
    /// scenery without an active model takes the inserted scenery's cursor.
    /// </summary>
    public void InsertScenery(Scenery other)
    {
        if (other == null)
        {
            return;
        }
        var keep = _activeObjectModel != null;
        var activeModel = keep ? _activeObjectModel : other.ActiveObjectModel;
        var activePlacement = keep ? ActiveObjectPlacement : other.ActiveObjectPlacement;
        foreach (var item in other._items.ToList())
        {
            AddItem(item);
        }
        foreach (var custom in other.CustomObjects)
        {
            if (!CustomObjects.ContainsKey(custom.Key))
            {
                CustomObjects.Add(custom.Key, custom.Value);
            }
        }
        _activeObjectModel = activeModel;
        ActiveObjectPlacement = activePlacement;
    }

    public void ActivateFirstModel()
    {
        ActiveObjectModel = ObjectModelList.FirstOrDefault();
    }

    public void ActivateFirstPlacementActiveObjectModel()
    {
        ActiveObjectPlacement = ActiveObjectModelFirstPlacement;
    }

    /// <summary>
    /// Steps to the next placement of the active model, from the last back to the first; with
    /// no placement of it active, to its first.
    /// </summary>
    public void ActivateNextPlacementActiveObjectModel()
    {
        var list = ActiveObjectModelPlacementList;
        ActiveObjectPlacement = list.Count == 0 ? null : list[(list.IndexOf(ActiveObjectPlacement) + 1) % list.Count];
    }

    public void ActivatePreviousPlacementActiveObjectModel()
    {
        var list = ActiveObjectModelPlacementList;
        var index = list.IndexOf(ActiveObjectPlacement);
        ActiveObjectPlacement = list.Count == 0 ? null : list[index <= 0 ? list.Count - 1 : index - 1];
    }

    /// <summary>
    /// A new list, so callers may remove its placements while walking it.
    /// </summary>
    public List<ObjectPlacement> GetPlacementList(Guid modelGuid) => PlacementList.Where(p => p.GUID == modelGuid).ToList();

    public bool ContainsPlacement(Guid modelGuid) => PlacementList.Any(p => p.GUID == modelGuid);

    public bool ContainsObjectModel(ObjectPlacement placement) => ObjectModelList.Any(m => m.Guid == placement.GUID);

    public ObjectModel GetObjectModel(ObjectPlacement placement) => ObjectModelList.FirstOrDefault(m => m.Guid == placement.GUID);

    /// <summary>
    /// True when a placement places a model of this scenery.
    /// </summary>
    public bool ContainsPlacedObjects() => PlacementList.Any(ContainsObjectModel);

    public void UpdatePlacementGuid(Guid oldGuid, Guid newGuid)
    {
        foreach (var placement in PlacementList.Where(p => p.GUID == oldGuid))
        {
            placement.GUID = newGuid;
        }
    }

    /// <summary>
    /// Models whose name (ignoring case) came earlier get "_1", "_2", ... appended.
    /// </summary>
    public void EnsureModelNamesAreUnique()
    {
        var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        foreach (var model in ObjectModelList)
        {
            var name = model.Name;
            for (var i = 1; !names.Add(name); i++)
            {
                name = model.Name + "_" + i;
            }
            model.Name = name;
        }
    }

    /// <summary>
    /// The box around the placements, with longitude in X, latitude in Y and altitude in Z.
    /// </summary>
    public BoundingBox GetBoundingBox()
    {
        var box = new BoundingBox();
        if (PlacementList.Count == 0)
        {
            return box;
        }
        box.Min = new Vector3D(PlacementList.Min(p => p.Longitude), PlacementList.Min(p => p.Latitude), PlacementList.Min(p => p.Altitude));
        box.Max = new Vector3D(PlacementList.Max(p => p.Longitude), PlacementList.Max(p => p.Latitude), PlacementList.Max(p => p.Altitude));
        return box;
    }

    public IEnumerator<ISceneryItem> GetEnumerator() => _items.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
