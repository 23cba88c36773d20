/*
 * Merges placed objects into one scenery whose single combined model holds each included object
 * under its own transform node. The objects come from sceneries added in memory and from BGL files
 * read through the injected reader. GenerateScene reads these inputs and averages the included
 * placements' longitude and latitude into an origin. It then builds an empty combined model placed
 * at that origin and adds each included object at flat-earth XYZ relative to it. The placed and
 * missing counts and the missing GUID list are refilled on every GenerateScene call.
 */
using EvviRex.Coordinates;
using EvviRex.Geometry;
using EvviRex.Interfaces.Events;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;

namespace EvviRex.Object.Processor;

public class SceneBuilder : ITransmitProgressMessage
{
  public event ProgressMessage? ProgressMessage;
  
  public SceneBuilder(IAllObjectReader allReader)
  {
    _allReader = allReader;
    _bglFiles = [];
    _sceneries = [];
    _coordinateConverter = new CoordinateConverter();
    _limitArea = false;
    _missingGuids = [];
    EventDistributor.Instance.RegisterComponent(this);
  }

  ~SceneBuilder()
  {
    EventDistributor.Instance.UnRegisterComponent(this);
  }

  private void RaiseProgressEvent(double progress, string message)
  {
    ProgressMessage?.Invoke( progress, message);
  }
  
  public void AddBglFile(string filename)
  {
    _bglFiles.Add(filename);
  }

  public void AddScenery(Scenery scenery)
  {
    _sceneries.Add(scenery);
  }

  /// <summary>
  /// The limit stays on for all later GenerateScene calls; the box is tested with longitude as X
  /// and latitude as Y.
  /// </summary>
  public void LimitArea(BoundingBox bbox)
  {
    _limitArea = true;
    _limitBoundingBox = bbox;
  }

  public int PlacedObjects()
  {
    return _placedObjects;
  }
    
  public int MissingObjects()
  {
    return _missingObjects;
  }

  public List<Guid> MissingGuids()
  {
    return _missingGuids;
  }
        
  /// <summary>
  /// onlyHighestLod keeps just the highest LOD of each object. roundEarthInput corrects each object
  /// from round to flat before merging, and roundEarthOutput corrects the whole merged result from
  /// flat to round.
  /// </summary>
  public Scenery GenerateScene(bool roundEarthInput = false, bool roundEarthOutput = false, bool onlyHighestLod = false)
  {
    double n = Convert.ToDouble(_bglFiles.Count);
    RaiseProgressEvent(0, "Reading BGL files");
    Scenery scenery = new();
    int fileCount = 0;
    foreach (Scenery sc in _sceneries)
    {
      scenery.InsertScenery(sc);
    }
    foreach (string file in _bglFiles)
    {
      RaiseProgressEvent(fileCount / n, "Reading BGL files");
      fileCount++;
      Scenery? sc = _allReader.ReadObject(file) as Scenery;
      scenery.InsertScenery(sc!);
    }
    // DetermineOrigin must run before ConstructCombinedScenery, because the combined placement is
    // created at the origin. Both must run before the loop below, which adds into the combined
    // scenery.
    DetermineOrigin(scenery);
    ConstructCombinedScenery();

    RaiseProgressEvent(0, "Constructing scene");
    double placementCount = scenery.PlacementList.Count;
    int placementCounter = 0;
    // DetermineOrigin already ran IncludePlacement on every placement, so the counters and missing
    // list are cleared here and each placement is counted only once.
    _missingObjects = 0;
    _placedObjects = 0;
    _missingGuids = [];

    foreach (ObjectPlacement placement in scenery.PlacementList)
    {
      RaiseProgressEvent(placementCounter / placementCount, "Constructing scene");
      placementCounter++;
      if (!IncludePlacement(scenery, placement))
      {
        continue;
      }

      // Cloned because the LOD removal and corrections below change the model, and the scenery's
      // model may also serve other placements.
      ObjectModel objectModel = scenery.GetObjectModel(placement).Clone();
      if (onlyHighestLod)
      {
        int highestLod = objectModel.GetHighestLod();
        foreach (int lod in objectModel.GetLods())
        {
          if (lod != highestLod)
          {
            objectModel.RemoveLod(lod);
          }
        }
        // For example, LODs 20, 50 and 200 leave only 200, which is then moved to 100.
        objectModel.MoveLod(highestLod, 100);
      }

      if (roundEarthInput)
      {
        // A temporary scenery holding just this placement and a model copy lets the correction use
        // this placement's position; the corrected model is then taken back from it.
        Scenery objectCopyScenery = new();
        objectCopyScenery.AddItem(placement);
        objectCopyScenery.AddItem(objectModel.Clone());
        var projectionCorrection = new ProjectionCorrection();
        projectionCorrection.ApplyCorrection(objectCopyScenery, ProjectionCorrectionMode.RoundToFlat,
          ProjectionCorrectionModeAttachedObject.None);
        objectModel = objectCopyScenery.ActiveObjectModel;
      }
      AddToCombinedScenery(objectModel, placement);
    }
    _combinedScenery.ActiveObjectModel.OptimizeSceneGraph(true, false, true);
    if (roundEarthOutput)
    {
      var projectionCorrection = new ProjectionCorrection();
      projectionCorrection.ApplyCorrection(_combinedScenery, ProjectionCorrectionMode.FlatToRound,
        ProjectionCorrectionModeAttachedObject.None);
    }

    // When no object was added, for example because every placement was missing or outside the
    // area, the empty model and its placement are removed from the result.
    if (_combinedScenery.ActiveObjectModel.ModelPartList.Count == 0)
    {
      _combinedScenery.RemoveItem(_combinedScenery.ActiveObjectPlacement);
      _combinedScenery.RemoveItem(_combinedScenery.ActiveObjectModel);
    }
    RaiseProgressEvent(1, "");
    return _combinedScenery;
  }

  /// <summary>
  /// A placement whose model is absent counts as missing every time, but its GUID is recorded only
  /// once. With an area limit set, a present model outside the box is skipped and counted as
  /// neither placed nor missing.
  /// </summary>
  private bool IncludePlacement(Scenery scenery, ObjectPlacement place)
  {
    if (!scenery.ContainsObjectModel(place))
    {
      _missingObjects++;
      if (!_missingGuids.Contains(place.GUID))
      {
        _missingGuids.Add(place.GUID);
      }
      return false;
    }
    if (_limitArea)
    {
      Vector3D posLatLon = new(place.Longitude, place.Latitude, 0);
      if (_limitBoundingBox.IsInside(posLatLon))
      {
        _placedObjects++;
        return true;
      }
      return false;
    }
    _placedObjects++;
    return true;
  }
  private void DetermineOrigin(Scenery scenery)
  {
    int count = 0;
    Vector3D orig = new();
    foreach (ObjectPlacement place in scenery.PlacementList)
    {
      if (!IncludePlacement(scenery, place))
      {
        continue;
      }
      Vector3D posLatLon = new(place.Longitude, place.Latitude, 0);
      orig += posLatLon;
      count++;
    }
    // For example, included placements at longitude 10, latitude 50 and at longitude 12, latitude
    // 52 give an origin of (11, 51, 0).
    _origin = orig / count;
  }

  private void AddToCombinedScenery(ObjectModel obj, ObjectPlacement place)
  {
    if (obj.AttachedObjectList.Count > 0)
    {
      // Need to update the names of attachpoints so they are unique
      obj.MakeAttachpointNamesUnique(_combinedScenery.ActiveObjectModel.AttachedObjectList, place);
    }

    Vector3D xyz = _coordinateConverter.LatLongWGS84toFlatEarthXYZ(new Vector3D(
      place.Longitude, 
      place.Latitude,
      place.Altitude), _origin);
    
    Transformation translateTrans = new();
    translateTrans.SetTranslation(xyz);
    
    Transformation rotationTrans = new();
    rotationTrans.SetRotation(0,0, -place.Heading, AxisRotationOrder.XZY_Intrinsic);
    
    Transformation scaleTrans = new();
    scaleTrans.SetScale(place.Scale);

    SceneGraphNode newNode = new();
    // Transforms are added in the order translate, rotate, scale; the rotation uses the negated
    // heading as its third angle.
    newNode.TransformItems.Add(translateTrans);
    newNode.TransformItems.Add(rotationTrans);
    newNode.TransformItems.Add(scaleTrans);

    SceneGraphNode nodeCopy = obj.RootNode.Clone();
    if (obj.BoneList.Count > 0 && _combinedScenery.ActiveObjectModel.BoneList.Count > 0)
    {
      // Need to make sure the bone numbers are unique
      nodeCopy.ReNumberBones(_combinedScenery.ActiveObjectModel.BoneList.Count);
    } 
    
    newNode.AddChild(nodeCopy);
    _combinedScenery.ActiveObjectModel.RootNode.AddChild(newNode);
    // The attached objects of every placement are collected on the single combined placement.
    _combinedScenery.ActiveObjectPlacement.AttachedObjects.AddRange(place.AttachedObjects);
  }

  private void ConstructCombinedScenery()
  {
    ObjectModel combinedModel = new(UpAxis.RightHandedZUp, -999)
    {
      Name = "Combined Scene",
    };
    if (_bglFiles.Count > 0)
    {
      // The output path sits beside the first BGL file; when only in-memory sceneries are used, no
      // path is set.
      string? dir = Path.GetDirectoryName(_bglFiles[0]);
      if (dir != null)
      {
        combinedModel.FilePath = Path.Combine(dir, "combined_scene");
      }
    }

    // _origin.Y holds the averaged latitude and _origin.X the longitude; the GUID ties this
    // placement to the combined model.
    ObjectPlacement combinedPlacement = new(_origin.Y, _origin.X)
    {
      GUID = combinedModel.Guid
    };
    _combinedScenery = new Scenery();
    _combinedScenery.AddItem(combinedModel);
    _combinedScenery.AddItem(combinedPlacement);
  }
  
  private readonly List<string> _bglFiles;
  private readonly List<Scenery> _sceneries;
  private Vector3D _origin;
  private Scenery _combinedScenery;
  private readonly CoordinateConverter _coordinateConverter;
  private BoundingBox _limitBoundingBox;
  private bool _limitArea;
  private int _placedObjects;
  private int _missingObjects;
  private List<Guid> _missingGuids;
  private readonly IAllObjectReader _allReader;
}
