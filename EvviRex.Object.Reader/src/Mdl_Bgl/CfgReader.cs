/*
 * Reads an aircraft configuration folder into a Scenery: the aircraft or sim cfg lists model
 * variants, each variant's model.cfg names an exterior and an interior model, and those are read
 * through the MDL or model-XML reader and combined per variant. Opening a single model file
 * instead walks up to its parent cfg and limits loading to that model, falling back to a plain
 * read when the cfg does not list it. After the models, positioned points such as exits, lights,
 * contact points, engines and cameras are parsed from the cfg, or from flight_model.cfg, and
 * attached under every loaded model. UpdateCfgPoints runs the same point step again on edited
 * text.
 */
using System.Diagnostics.CodeAnalysis;
using EvviRex.Geometry;
using EvviRex.Interfaces.Events;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Object.DataModel.Interfaces;
using EvviRex.Utils.FS;
using System.Xml.XPath;

namespace EvviRex.Object.Reader.Mdl_Bgl;

public class CfgReader : ObjectReader
{
    private readonly MdlReader _mdlReader;
    private readonly ModelXmlReader _modelXmlReader;

    /// <summary>
    /// Replaced by flight_model.cfg before points are read when that file exists, so models and
    /// points can come from different files.
    /// </summary>
    private AircraftCfg? _aircraftCfg;
    private Scenery? _scenery;
    /// <summary>
    /// When non-null, only the model whose full path equals this (ignoring case) is loaded; null
    /// loads every listed model.
    /// </summary>
    private string? _onlyReadModelPath;
    private string? _onlyReadSubModelPath;
    /// <summary>
    /// True once any filtered model file exists and was read; decides whether ReadFormat falls back
    /// to a direct read.
    /// </summary>
    private bool _foundOnlyReadModel;
    private List<CfgPoint>? _cfgPoints;
    private List<CfgPoint>? _cameraPoints;

    internal CfgReader(MdlReader mdlReader, ModelXmlReader modelXmlReader)
        : base(
            false,
            new [] { "cfg" },
            new [] { "Aircraft CFG file" },
            new[] { ShortFormat.CFG },
            new ObjectProcessorType[]
            {
            },
            false,
            TextureLayoutStyle.FS_P3D,
            false,
            false)
    {
        _mdlReader = mdlReader;
        _modelXmlReader = modelXmlReader;
    }

    /// <summary>
    /// Sets the model and sub-model filters, then delegates to the single-argument Read; ReadFormat
    /// overwrites them when filename is itself a model file.
    /// </summary>
    public Scenery? Read(string filename, string? onlyReadModel,
        string onlyReadSubModel = "")
    {
        _onlyReadModelPath = onlyReadModel;
        _onlyReadSubModelPath = onlyReadSubModel;
        return Read(filename);
    }

    internal override Scenery ReadFormat(string filename,
        List<string>? liveries = null)
    {
        var ext = Path.GetExtension(filename).ToLower();
        // A model file is redirected to its parent cfg and becomes the filter, so only that model
        // is loaded, together with the cfg's points.
        if (ext is ".mdl" or ".xml")
        {
            HasParentCfgFile(filename, out var cfgFile);
            _onlyReadModelPath = filename;
            filename = cfgFile;
        }
        else if (ext is ".gltf" or ".bin" or ".glb")
        {
            // For glTF parts, the model XML beside them becomes the model filter and the part the
            // sub-model filter; the cfg is looked for above the XML, not the part.
            ModelXmlReader.HasModelXml(filename, out var xmlFile);
            HasParentCfgFile(xmlFile, out var cfgFile);
            _onlyReadModelPath = xmlFile;
            _onlyReadSubModelPath = filename;
            filename = cfgFile;
        }

        _aircraftCfg = new AircraftCfg(filename);
        _scenery = new Scenery { AircraftCfgPath = filename };
        
        RaiseProgressEvent(0);
        RaiseLogEvent("Starting reading " + filename, EventLogLevel.Information);

        RaiseLogEvent("Reading models from aircraft.cfg", EventLogLevel.Information);
        ReadModels();

        // The filter names a file the cfg does not list: it is read alone with no liveries and
        // AircraftCfgPath is cleared, so no cfg points are added; null comes back if that read
        // yields nothing.
        if (_onlyReadModelPath != null && !_foundOnlyReadModel)
        {
            RaiseLogEvent("Model not found in aircraft.cfg file, loading model normally", EventLogLevel.Information);
            var om = ReadObjectModel(_onlyReadModelPath, []);
            if (om != null)
            {
                _scenery.AddItem(om);
                _scenery.AircraftCfgPath = string.Empty;
                return _scenery;
            }

            return null;
        }

        RaiseLogEvent("Reading points from aircraft.cfg", EventLogLevel.Information);

        // For dir\aircraft.cfg this checks dir\flight_model.cfg. The replace is case-sensitive, so
        // a sim.cfg path stays the same and that file is simply re-read. Models already came from
        // the original file, so this must stay after ReadModels.
        var flightModelCfg = filename.Replace("aircraft.cfg", "flight_model.cfg");
        if (File.Exists(flightModelCfg))
        {
            _aircraftCfg = new AircraftCfg(flightModelCfg);
            _scenery.AircraftCfgPath = flightModelCfg;
        }
        
        ReadCfgPoints();
        
        RaiseProgressEvent(1);
        RaiseLogEvent("Finished reading aircraft.cfg", EventLogLevel.Information);

        return _scenery;
    }

    private void ReadModels()
    {
        _foundOnlyReadModel = false;
        // One pass per variant suffix; each pass adds at most one ObjectModel to the scenery.
        foreach (var modelSuffix in _aircraftCfg!.GetModels())
        {
            var modelCfg = GetModelCfg(modelSuffix);
            ObjectModel? normalOm = null;
            ObjectModel? intOm = null;
            var liveries = _aircraftCfg.GetLiveries(modelSuffix);

            var normalModelFilename = modelCfg.GetNormalModel();
            if (normalModelFilename.Length > 0)
            {
                if (Path.GetExtension(normalModelFilename) == string.Empty)
                {
                    // A name without an extension is treated as MDL: "plane" becomes "plane.mdl".
                    normalModelFilename = Path.ChangeExtension(normalModelFilename, "mdl");
                }
                var normalModelPath = Path.Combine(modelCfg.GetPath(), normalModelFilename);
                if (_onlyReadModelPath == null || 
                    string.Equals(_onlyReadModelPath, normalModelPath,
                                   StringComparison.OrdinalIgnoreCase))
                {
                    if (File.Exists(normalModelPath))
                    {
                        normalOm = ReadObjectModel(normalModelPath,
                                                            liveries);
                        // Set even when the reader returned null, since only the file's existence
                        // is checked.
                        _foundOnlyReadModel = true;
                    }
                    else
                    {
                        RaiseLogEvent("Could not find file " + normalModelPath, EventLogLevel.Warning);
                    }
                }
            }

            var interiorModelFilename = modelCfg.GetInteriorModel();
            if (interiorModelFilename.Length > 0)
            {
                if (Path.GetExtension(interiorModelFilename) == string.Empty)
                {
                    interiorModelFilename = Path.ChangeExtension(interiorModelFilename, "mdl");
                }
                var interiorModelPath = Path.Combine(modelCfg.GetPath(),
                                                      interiorModelFilename);
                if (_onlyReadModelPath == null ||
                    string.Equals(_onlyReadModelPath, interiorModelPath,
                    StringComparison.OrdinalIgnoreCase))
                {
                    if (File.Exists(interiorModelPath))
                    {
                        intOm = ReadObjectModel(interiorModelPath,
                                                             liveries);
                        intOm?.SetRepresentation(NodeRepresentation.Internal);
                        _foundOnlyReadModel = true;
                    }
                    else
                    {
                        RaiseLogEvent(
                            "Could not find file " + interiorModelPath, EventLogLevel.Warning);
                    }
                }
            }

            // With both present, the interior root becomes a child of the exterior root so the
            // variant is one scenery item; otherwise whichever was read is added alone.
            if (normalOm != null && intOm != null)
            {
                normalOm.RootNode.AddChild(intOm.RootNode);
                _scenery!.AddItem(normalOm);
            }
            else if (normalOm != null)
            {
                _scenery!.AddItem(normalOm);
            }
            else if (intOm != null)
            {
                _scenery!.AddItem(intOm);
            }
        }
    }

    /// <summary>
    /// Chooses the reader by extension: .mdl in any case goes to MdlReader, anything else to
    /// ModelXmlReader. Each reader is cleaned up right after its read, and only the
    /// ActiveObjectModel of its scenery is kept.
    /// </summary>
    private ObjectModel? ReadObjectModel(string modelPath,
                                             List<string> liveries)
    {
        Scenery? singleModelSceneryTree;
        if (string.Equals(Path.GetExtension(modelPath), ".mdl",
                           StringComparison.OrdinalIgnoreCase))
        {
            _mdlReader.SetDeflectionLimits(_aircraftCfg!.GetDeflectionLimits());
            singleModelSceneryTree = _mdlReader.ReadFormat(modelPath, true, liveries);
            _mdlReader.CleanUp();
            // OR-ed in, so once any model disallows animation export the flag stays set for the
            // rest of this read.
            DisallowAnimationExportFromFormat = DisallowAnimationExportFromFormat 
                                                || _mdlReader.DisallowAnimationExportFromFormat;
        }
        else
        {
            singleModelSceneryTree = _modelXmlReader.ReadFormat(modelPath,
                _onlyReadSubModelPath, liveries);
            _modelXmlReader.CleanUp();
            DisallowAnimationExportFromFormat = DisallowAnimationExportFromFormat 
                                                || _modelXmlReader.DisallowAnimationExportFromFormat;
            // With several XML models, the last one read decides the texture layout.
            TextureLayoutStyle = _modelXmlReader.TextureLayoutStyle;
        }

        return singleModelSceneryTree?.ActiveObjectModel;
    }

    /// <summary>
    /// Builds the model.cfg path from the cfg directory: suffix "" gives dir\model\model.cfg, "abc"
    /// gives dir\model.abc\model.cfg, and "model\abc" gives dir\model\abc\model.cfg.
    /// </summary>
    private ModelCfg GetModelCfg(string modelSuffix)
    {
        var modelCfgFile = _aircraftCfg!.GetPath();

        if (modelSuffix.StartsWith(@"model\"))
        {
            modelCfgFile += "\\" + modelSuffix + "\\model.cfg";
        }
        else if (modelSuffix.Length > 0)
        {
            modelCfgFile += "\\model." + modelSuffix + "\\model.cfg";
        }
        else
        {
            modelCfgFile += @"\model\model.cfg";
        }
       
        return new ModelCfg(modelCfgFile);
    }

    /// <summary>
    /// Refills both point lists, offsets datum-relative points by the reference datum, groups them
    /// into two nodes and attaches a clone of each group to every object model.
    /// </summary>
    private void ReadCfgPoints()
    {
        _cfgPoints = [];
        _cameraPoints = [];
        var refDatum = new Vector3D();

        var refDatumLine = _aircraftCfg!.GetReferenceDatum();
        if (refDatumLine != null)
        {
            try
            {
                // A malformed datum line falls back to the origin with an error logged, so the
                // remaining points are still read.
                refDatum = CfgPoint.ParseVector(refDatumLine, 0, 0.3048);
            }
            catch
            {
                refDatum = new Vector3D(0, 0, 0);
                RaiseLogEvent("Failed to process reference datum", EventLogLevel.Error);
            }
        }

        var emptyWeightCgLine = _aircraftCfg.GetEmptyWeightCG();
        if (emptyWeightCgLine != null)
        {
            // ParseLine appends to _cfgPoints, so the order of these calls fixes the order of the
            // points.
            ParseLine(typeof(CfgEmptyWeightCG), emptyWeightCgLine, refDatum);
        }

        ReadExits(refDatum);
        ReadLights(refDatum);
        ReadContactPoints(refDatum);
        ReadSmokeSystems(refDatum);
        ReadFuelTanks(refDatum);
        ReadStationLoads(refDatum);
        ReadEngines(refDatum);
        ReadRotors(refDatum);
        ReadCameraDefinitions();
        RaiseLogEvent("Read " + _cfgPoints.Count + " points", EventLogLevel.Information);
        // Datum-relative points share one node with the CFG transform; cameras get their own node
        // with the Y-axis-up transform.
        var refDatumNode = new SceneGraphNode();
        refDatumNode.AddTransformCgf();
        refDatumNode.AddChild(_cfgPoints);
        var cameraNode = new SceneGraphNode();
        cameraNode.AddTransformForYAxisUp();
        cameraNode.AddChild(_cameraPoints);

        foreach (var objectModel in _scenery!.ObjectModelList)
        {
            var hasOnlyInterior = objectModel.GetNumberOfRepresentations() == 1 
                                  && objectModel.HasRepresentation(NodeRepresentation.Internal);
            // Cloned per model so each model owns its own copy of the point nodes.
            objectModel.RootNode.AddChild(refDatumNode.Clone());
            objectModel.RootNode.AddChild(cameraNode.Clone());
            // If it only has Interior representation, File > Add CFG will set that representation,
            // which will make the CFG points invisble. We need to reset representation as a workaround.
            if(hasOnlyInterior) objectModel.SetRepresentation(NodeRepresentation.Internal);
        }
    }
    
    private void ReadCameraDefinitions()
    {
        foreach (var cameraDef in _aircraftCfg!.GetCameraDefinitions())
        {
            try
            {
                // Camera definitions carry no datum offset; a failing one is logged by name and
                // skipped without affecting the rest.
                CfgPoint cameraPoint = CfgCameraDefinition.CreateFromCfgGroup(cameraDef);
                _cameraPoints!.Add(cameraPoint);
            }
            catch
            {
                RaiseLogEvent("Failed to process CFG point with name " + cameraDef.Name, EventLogLevel.Error);
            }
        }
    }

    private void ReadRotors(Vector3D datum)
    {
        var mainRotor = _aircraftCfg!.GetMainRotor();
        if (mainRotor != null)
        {
            ParseLine(typeof(CfgMainRotor), mainRotor, datum);
        }

        var secondaryRotor = _aircraftCfg.GetSecondaryRotor();
        if (secondaryRotor != null)
        {
            ParseLine(typeof(CfgSecondaryRotor), secondaryRotor, datum);
        }
    }

    private void ReadEngines(Vector3D datum)
    {
        foreach (CfgLine cfgLine in _aircraftCfg!.GetEngines())
        {
            ParseLine(typeof(CfgEngine), cfgLine, datum);
        }
    }

    private void ReadStationLoads(Vector3D datum)
    {
        foreach (CfgLine cfgLine in _aircraftCfg!.GetStationLoads())
        {
            ParseLine(typeof(CfgStationLoad), cfgLine, datum);
        }
    }

    private void ReadFuelTanks(Vector3D datum)
    {
        foreach (CfgLine cfgLine in _aircraftCfg!.GetFuelTanks())
        {
            ParseLine(typeof(CfgFuelTank), cfgLine, datum);
        }
    }

    private void ReadSmokeSystems(Vector3D datum)
    {
        foreach (CfgLine cfgLine in _aircraftCfg!.GetSmokeSystems())
        {
            ParseLine(typeof(CfgSmokeSystem), cfgLine, datum);
        }
    }

    private void ReadContactPoints(Vector3D datum)
    {
        foreach (CfgLine cfgLine in _aircraftCfg!.GetContactPoints())
        {
            ParseLine(typeof(CfgContactPoint), cfgLine, datum);
        }
    }

    private void ReadLights(Vector3D datum)
    {
        foreach (CfgLine cfgLine in _aircraftCfg!.GetLights())
        {
            ParseLine(typeof(CfgLight), cfgLine, datum);
        }
    }

    private void ReadExits(Vector3D datum)
    {
        foreach (CfgLine cfgLine in _aircraftCfg!.GetExits())
        {
            ParseLine(typeof(CfgExit), cfgLine, datum);
        }
    }

    /// <summary>
    /// Calls the public static CreateFromCfgLine(line, datum) of cfgType by reflection; the
    /// attribute keeps those methods under trimming. Any failure, such as a missing method, an
    /// exception inside the factory or a result that is not a CfgPoint, is caught and logged with
    /// the line name, and the point is skipped.
    /// </summary>
    private void ParseLine([DynamicallyAccessedMembers(
                        DynamicallyAccessedMemberTypes.PublicMethods)]
                                                       Type cfgType, CfgLine line,
        Vector3D datum)
    {
        try
        {
            var method = cfgType.GetMethod("CreateFromCfgLine");
            var cfgPoint =
                (CfgPoint)method!.Invoke(null, [line, datum])!;
            _cfgPoints!.Add(cfgPoint);
        }
        catch
        {
            RaiseLogEvent("Failed to process CFG point with name " + line.Name,
                EventLogLevel.Error);
        }
    }

    /// <summary>
    /// Accepts any .cfg; .mdl only with a cfg above it; .xml only if ModelXmlReader can read it and
    /// a cfg is above it; glTF, .bin or .glb only when a model XML is found and a cfg sits above
    /// that XML.
    /// </summary>
    public override bool CanRead(string filename)
    {
        var ext = Path.GetExtension(filename).ToLower();
        if (ext == ".cfg")
        {
            return true;
        }

        if (ext == ".mdl" && HasParentCfgFile(filename, out _))
        {
            return true;
        }

        if (ext == ".xml" && ModelXmlReader.CanReadXml(filename)
                          && HasParentCfgFile(filename, out _))
        {
            return true;
        }

        if (ext is ".gltf" or ".bin" or ".glb")
        {
            if (ModelXmlReader.HasModelXml(filename, out var xmlFile)
                && HasParentCfgFile(xmlFile, out _))
            {
                return true;
            }
        }

        return false;
    }

    internal override void CleanUp()
    {
        _mdlReader.CleanUp();
        _modelXmlReader.CleanUp();
        _scenery = null;
        _aircraftCfg = null;
        _onlyReadModelPath = null;
        // Empty rather than null, matching Read's default.
        _onlyReadSubModelPath = string.Empty;
        _cfgPoints = null;
    }

    /// <summary>
    /// Rebuilds only the points of a loaded scenery from edited text, leaving its models untouched.
    /// Lines must be separated by Environment.NewLine; blank ones are dropped. The scenery needs an
    /// AircraftCfgPath.
    /// </summary>
    public void UpdateCfgPoints(string cfgText, Scenery updateScen)
    {
        _scenery = updateScen;
        var splitParams = new[]
                                      { Environment.NewLine };
        _aircraftCfg =
            new AircraftCfg(updateScen.AircraftCfgPath!,
                            cfgText.Split(splitParams,
                                          StringSplitOptions.RemoveEmptyEntries));
        RaiseLogEvent("Updating points from aircraft.cfg", EventLogLevel.Information);
        RemoveCfgPoints();
        ReadCfgPoints();
    }

    /// <summary>
    /// Detaches each CfgPoint from its parent, then lets each model prune the nodes this leaves
    /// empty before new points are attached.
    /// </summary>
    private void RemoveCfgPoints()
    {
        foreach (ObjectModel om in _scenery!.ObjectModelList)
        {
            foreach (CfgPoint cfgPoint in om.CfgPointList)
            {
                cfgPoint.Parent.RemoveChild(cfgPoint);
            }

            om.RemoveEmptyNodes();
        }
    }

    /// <summary>
    /// Looks for aircraft.cfg, then sim.cfg, in each directory, starting at the file's grandparent
    /// and covering at most four levels, stopping early at the root; the first hit wins. For
    /// ...\Plane\model\body.mdl the first directory checked is ...\Plane.
    /// </summary>
    public static bool HasParentCfgFile(string filename, out string cfgFile)
    {
        var searchCfgFile = new List<string>
        {
            "aircraft.cfg",
            "sim.cfg"
        };

        var pathsToCheck = new List<string>();
        // Two GetDirectoryName calls go from the file to its folder and then to that folder's
        // parent, so the file's own folder is never searched.
        var parent = Path.GetDirectoryName(Path.GetDirectoryName(Path.GetFullPath(filename)));
        for (var i = 0; i < 4; i++)
        {
            if (parent == null) break;
            pathsToCheck.Add(parent);
            parent = Path.GetDirectoryName(parent);
        }

        foreach (var path in pathsToCheck)
        {
            foreach (var cfg in searchCfgFile)
            {
                var checkPath = System.IO.Path.Combine(path, cfg);
                var checkFile = new FileInfo(checkPath);
                if (checkFile.Exists)
                {
                    cfgFile = checkPath;
                    return true;
                }
            }
        }

        cfgFile = string.Empty;
        return false;
    }
}
