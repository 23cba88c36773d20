/*
 * Loads an aircraft configuration folder into a Scenery in two phases. First, each model entry's
 * normal and interior model is read through the injected MDL or XML reader. Then points defined in
 * the configuration are parsed relative to the reference datum and attached under every object
 * model. A model or glTF file given directly is mapped back to its parent cfg, and the onlyRead
 * fields narrow the model phase to that one file. UpdateCfgPoints repeats only the point phase on
 * an existing scenery, using new configuration text. The per-read fields are shared across these
 * methods and are reset by CleanUp.
 */
using System;
using System.Collections.Generic;
using System.IO;
using EvviRex.Geometry;
using EvviRex.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Object.DataModel.Interfaces;
using EvviRex.FSUtils;

namespace EvviRex.Object.Reader
{
    public class CfgReader : ObjectReader
    {
        /// <summary>
        /// Injected collaborators that do the actual model decoding; each is cleaned up after every
        /// model it reads.
        /// </summary>
        private readonly MdlReader _mdlReader;
        private readonly ModelXmlReader _modelXmlReader;

        /// <summary>
        /// Holds aircraft.cfg while models are read, and may be swapped for flight_model.cfg before
        /// points are read.
        /// </summary>
        private AircraftCfg aircraftCfg;
        private Scenery scen;
        /// <summary>
        /// Null means no filter, so every model entry is read; otherwise only the model whose
        /// combined path matches, ignoring case.
        /// </summary>
        private string onlyReadModelPath;
        private string onlyReadSubModelPath;
        /// <summary>
        /// Set when any model entry was actually read; ReadFormat uses it to decide whether to fall
        /// back to reading the filtered model on its own.
        /// </summary>
        private bool foundOnlyReadModel;

        /// <summary>
        /// Config points go under a node with the cfg transform, while camera definitions are kept
        /// apart because they get a y-up transform.
        /// </summary>
        private List<CfgPoint> cfgPoints;
        private List<CfgPoint> cameraPoints;


        /// <summary>
        /// Registers this reader for the "cfg" extension and the FS2000Cfg format, with no
        /// processor types.
        /// </summary>
        internal CfgReader(MdlReader mdlReader, ModelXmlReader modelXmlReader) : base(false, new[]{"cfg"}, new[]{"Aircraft CFG file"},
            new[] { ShortFormat.FS2000Cfg }, new ObjectProcessorType[] { })
        {
            _mdlReader = mdlReader;
            _modelXmlReader = modelXmlReader;
        }

        /// <summary>
        /// Read the aircraft,cfg file and all CFG parameters and models defined in it. Optionally read just the specified model, and given sub model for XML models.
        /// </summary>
        /// <param name="filename">aircraft.cfg file</param>
        /// <param name="onlyReadModel">Read only this MDL/XML model</param>
        /// <param name="onlyReadSubModel">Read only this sub-model (i.e. glTF model, or glTF model inside XML model)</param>
        /// <returns>Scenery</returns>
        public Scenery Read(string filename, string onlyReadModel, string onlyReadSubModel = "")
        {
            // The filters are stored before the base Read call so that ReadFormat and ReadModels
            // see them.
            onlyReadModelPath = onlyReadModel;
            onlyReadSubModelPath = onlyReadSubModel;
            return Read(filename);
        }

        internal override Scenery ReadFormat(string filename, List<string> liveries = null)
        {
            // If this is an MDL, XML, glTF, bin or glb file, we need to find parent aircraft.cfg and load that
            var ext = Path.GetExtension(filename).ToLower();
            if (ext == ".mdl" || ext == ".xml")
            {
                // For an MDL or XML model, the file itself becomes the model filter and the
                // nearest parent aircraft.cfg or sim.cfg becomes the file actually read.
                HasParentCfgFile(filename, out string tmp);
                onlyReadModelPath = filename;
                filename = tmp;
            }
            else if (ext == ".gltf" || ext == ".bin" || ext == ".glb")
            {
                // A glTF, bin or glb file is resolved to the XML model that references it and then
                // to that XML's parent cfg; the XML becomes the model filter and the glTF file the
                // sub-model filter.
                ModelXmlReader.HasModelXml(filename, out string modelXmlFile);
                HasParentCfgFile(modelXmlFile, out string tmp);
                onlyReadModelPath = modelXmlFile;
                onlyReadSubModelPath = filename;
                filename = tmp;
            }


            aircraftCfg = new AircraftCfg(filename);
            this.scen = new Scenery();
            this.scen.AircraftCFGPath = filename;
            RaiseProgressEvent(0.0);
            RaiseLogEvent($"Starting reading {filename}");

            RaiseLogEvent("Reading models from aircraft.cfg");
            ReadModels();

            // A filter was given but no entry in the cfg matched it, so the model is read
            // standalone; no cfg points are added and the cfg path is cleared, and null is
            // returned if that read yields nothing.
            if (this.onlyReadModelPath != null && foundOnlyReadModel == false)
            {
                RaiseLogEvent("Model not found in aircraft.cfg file, loading model normally");
                ObjectModel obj = ReadObjectModel(this.onlyReadModelPath, new List<string>());
                if (obj != null)
                {
                    this.scen.AddItem(obj);
                    this.scen.AircraftCFGPath = string.Empty;
                    return this.scen;
                }
                return null;
            }

            RaiseLogEvent("Reading points from aircraft.cfg");
            // The replacement is case-sensitive, so for a name such as sim.cfg newFn equals
            // filename and the same file is simply reloaded.
            string newFn = filename.Replace("aircraft.cfg", "flight_model.cfg");
            if (File.Exists(newFn))
            {
                aircraftCfg = new AircraftCfg(newFn);
                this.scen.AircraftCFGPath = newFn;
            }
            ReadCfgPoints();
                

            RaiseProgressEvent(1.0);
            RaiseLogEvent("Finished reading aircraft.cfg");

            return this.scen;
        }

        private void ReadModels()
        {
            // Reset on every read, so a match from a previous file cannot suppress the fallback.
            foundOnlyReadModel = false;
            foreach (string modelSuffix in aircraftCfg.GetModels())
            {
                var modelCfg = GetModelCfg(modelSuffix);
                ObjectModel normalModel = null;
                ObjectModel interiorModel = null;
                // Liveries are looked up per model suffix and passed to both the normal and the
                // interior reads.
                List<string> liveries = aircraftCfg.GetLiveries(modelSuffix);

                string normalModelPath = modelCfg.GetNormalModel(); //get normal model filename
                if (normalModelPath.Length > 0)
                {
                    // For example, "plane" becomes "plane.mdl" before it is combined with the
                    // model folder.
                    if (Path.GetExtension(normalModelPath) == string.Empty)
                    {
                        //no file extension given, assuming MDL extension
                        normalModelPath = Path.ChangeExtension(normalModelPath, "mdl");
                    }

                    string filepath = Path.Combine(modelCfg.GetPath(), normalModelPath);
                    //if we only want to read one model, then check again
                    if (this.onlyReadModelPath == null || this.onlyReadModelPath.ToLower() == filepath.ToLower())
                    {
                        if (File.Exists(filepath) == true)
                        {
                            normalModel = ReadObjectModel(filepath, liveries);
                            foundOnlyReadModel = true;
                        }
                        else
                        {
                            RaiseLogEvent("Could not find file " + filepath, EventLogLevel.Warning);
                        }
                    }
                }

                string interiorModelPath = modelCfg.GetInteriorModel();
                if (interiorModelPath.Length > 0)
                {
                    if (Path.GetExtension(interiorModelPath) == string.Empty)
                    {
                        //no file extension given, assuming MDL extension
                        interiorModelPath = Path.ChangeExtension(interiorModelPath, "mdl");
                    }

                    string filepath = Path.Combine(modelCfg.GetPath(), interiorModelPath);
                    //if we only want to read one model, then check again
                    if (this.onlyReadModelPath == null || this.onlyReadModelPath.ToLower() == filepath.ToLower())
                    {
                        if (File.Exists(filepath) == true)
                        {
                            interiorModel = ReadObjectModel(filepath, liveries);
                            // Marks the interior model before it is linked or added, so its
                            // representation survives being attached under the normal model.
                            interiorModel?.SetRepresentation(NodeRepresentation.Interior);
                            foundOnlyReadModel = true;
                        }
                        else
                        {
                            RaiseLogEvent("Could not find file " + filepath, EventLogLevel.Warning);
                        }
                    }
                }

                //Link nodes together if needed
                if (normalModel != null && interiorModel != null)
                {
                    // With both present, the interior root is nested under the normal root and
                    // only one ObjectModel is added to the scene.
                    normalModel.RootNode.AddChild(interiorModel.RootNode);
                    this.scen.AddItem(normalModel);
                }
                else if (normalModel != null)
                {
                    this.scen.AddItem(normalModel);
                }
                else if (interiorModel != null)
                {
                    this.scen.AddItem(interiorModel);
                }
            }
        }


        private ObjectModel ReadObjectModel(string modelPath, List<string> liveries)
        {
            Scenery scen;

            if (Path.GetExtension(modelPath).ToLower() == ".mdl")
            {
                // The limits come from whichever cfg is currently loaded, and they must be set
                // before ReadFormat uses them.
                _mdlReader.SetDeflectionLimits(aircraftCfg.GetDeflectionLimits());
                scen = _mdlReader.ReadFormat(modelPath, true, liveries);

                //we don't want to keep this in memory
                _mdlReader.CleanUp();
                // The flags are ORed, so once any model disallows animation export the flag stays
                // set for the rest of this read.
                DisallowAnimationExportFromFormat =  DisallowAnimationExportFromFormat || _mdlReader.DisallowAnimationExportFromFormat;
            }
            else
            {
                // The sub-model filter is passed through; it is empty unless a glTF file or an
                // explicit sub-model was requested.
                scen = _modelXmlReader.ReadFormat(modelPath, onlyReadSubModelPath, liveries);

                _modelXmlReader.CleanUp();
                DisallowAnimationExportFromFormat =  DisallowAnimationExportFromFormat || _modelXmlReader.DisallowAnimationExportFromFormat;
            }

            // Each reader returns its own temporary Scenery; only its active model is kept, or
            // null when the read produced nothing.
            return scen?.ActiveObjectModel;
        }

        //convert model suffix to model cfg path
        private ModelCfg GetModelCfg(string modelSuffix)
        {
            // Examples: an empty suffix gives "<dir>\model\model.cfg", "HD" gives
            // "<dir>\model.HD\model.cfg", and "model\abc" is used as-is, giving
            // "<dir>\model\abc\model.cfg".
            var filepath = aircraftCfg.GetPath();
            if (modelSuffix.StartsWith(@"model\"))
            {
                filepath += "\\" + modelSuffix + "\\model.cfg";
            }
            else if (modelSuffix.Length > 0)
            {
                filepath += "\\model." + modelSuffix + "\\model.cfg";
            }
            else
            {
                filepath += "\\model\\model.cfg";
            }
            return new ModelCfg(filepath);
        }

        private void ReadCfgPoints()
        {
            cfgPoints = new List<CfgPoint>();
            cameraPoints = new List<CfgPoint>();

            Vector3D refDatum = new Vector3D();
            CfgLine line = aircraftCfg.GetReferenceDatum();
            if (line != null)
            {
                try
                {
                    // Parses the datum scaled by 0.3048, the feet-to-metres factor; every point
                    // below is created relative to this datum.
                    refDatum = CfgPoint.ParseVector(line, 0, 0.3048);
                }
                catch
                {
                    // On a parse failure the datum falls back to the origin and the remaining
                    // points are still read.
                    refDatum = new Vector3D(0, 0, 0);
                    RaiseLogEvent("Failed to process reference datum", EventLogLevel.Error);
                }
            }
                

            line = aircraftCfg.GetEmptyWeightCG();
            if (line != null)
            {
                ParseLine(typeof(CfgEmptyWeightCG), line, refDatum);
            }

            // The order of these calls is the order in which points appear in cfgPoints and in the
            // scene graph.
            ReadExits(refDatum);

            ReadLights(refDatum);

            ReadContactPoints(refDatum);

            ReadSmokeSystems(refDatum);

            ReadFuelTanks(refDatum);

            ReadStationLoads(refDatum);

            ReadEngines(refDatum);

            ReadRotors(refDatum);

            ReadCameraDefinitions();


            // The count excludes camera definitions, which are held in cameraPoints.
            RaiseLogEvent($"Read {cfgPoints.Count} points");

            //Add to scene graph, using y-up
            var parentNode = new SceneGraphNode();
            parentNode.AddTransformCgf();
            parentNode.AddChild(cfgPoints);

            var camNode = new SceneGraphNode();
            camNode.AddTransformForYAxisUp();
            camNode.AddChild(cameraPoints);

            foreach (var objectModel in scen.ObjectModelList)
            {
                // Computed before the children are added, so a model that was interior-only is
                // marked interior again afterwards.
                bool addedToInterior = objectModel.GetNumberOfRepresentations() == 1 && objectModel.HasRepresentation(NodeRepresentation.Interior);
                // Each model gets its own clone of both point subtrees, so no node is shared
                // between models.
                objectModel.RootNode.AddChild(parentNode.Clone());
                objectModel.RootNode.AddChild(camNode.Clone());
                if(addedToInterior)
                    objectModel.SetRepresentation(NodeRepresentation.Interior);
            }
        }

        private void ReadCameraDefinitions()
        {
            foreach (CfgGroup group in aircraftCfg.GetCameraDefinitions())
            {
                try
                {
                    // Unlike other points, camera definitions are built from a whole group and
                    // take no datum.
                    var point = CfgCameraDefinition.CreateFromCfgGroup(group);
                    cameraPoints.Add(point);
                }
                catch
                {
                    RaiseLogEvent("Failed to process CFG point with name " + group.Name, EventLogLevel.Error);
                }
            }
        }

        private void ReadRotors(Vector3D datum)
        {
            CfgLine line = aircraftCfg.GetMainRotor();
            if (line != null)
            {
                ParseLine(typeof(CfgMainRotor), line, datum);
            }

            line = aircraftCfg.GetSecondaryRotor();
            if (line != null)
            {
                ParseLine(typeof(CfgSecondaryRotor), line, datum);
            }
        }

        private void ReadEngines(Vector3D datum)
        {
            foreach (CfgLine line in aircraftCfg.GetEngines())
            {
                ParseLine(typeof(CfgEngine), line, datum);
            }
        }

        private void ReadStationLoads(Vector3D datum)
        {
            foreach (CfgLine line in aircraftCfg.GetStationLoads())
            {
                ParseLine(typeof(CfgStationLoad), line, datum);
            }
        }

        private void ReadFuelTanks(Vector3D datum)
        {
            foreach (CfgLine line in aircraftCfg.GetFuelTanks())
            {
                ParseLine(typeof(CfgFuelTank), line, datum);
            }
        }

        private void ReadSmokeSystems(Vector3D datum)
        {
            foreach (CfgLine line in aircraftCfg.GetSmokeSystems())
            {
                ParseLine(typeof(CfgSmokeSystem), line, datum);
            }
        }

        private void ReadContactPoints(Vector3D datum)
        {
            foreach (CfgLine line in aircraftCfg.GetContactPoints())
            {
                ParseLine(typeof(CfgContactPoint), line, datum);
            }
        }

        private void ReadLights(Vector3D datum)
        {
            foreach (CfgLine line in aircraftCfg.GetLights())
            {
                ParseLine(typeof(CfgLight), line, datum);
            }
        }

        private void ReadExits(Vector3D datum)
        {
            foreach (CfgLine line in aircraftCfg.GetExits())
            {
                ParseLine(typeof(CfgExit), line, datum);
            }
        }

        /// <summary>
        /// Calls the static CreateFromCfgLine(line, datum) of the given type by reflection; a
        /// missing method or any exception from the factory lands in the catch, and only that line
        /// is skipped.
        /// </summary>
        private void ParseLine(Type cfgType, CfgLine line, Vector3D datum)
        {
            try
            {
                CfgPoint cfg = (CfgPoint)cfgType.GetMethod("CreateFromCfgLine").Invoke(null, new object[] { line, datum });
                cfgPoints.Add(cfg);
            }
            catch
            {
                RaiseLogEvent("Failed to process CFG point with name " + line.Name, EventLogLevel.Error);
            }
        }

        //Checks up to four directories above the model's folder for aircraft.cfg or sim.cfg
        public static bool HasParentCfgFile(string filename, out string cfgFile)
        {
            // In each directory aircraft.cfg is tried before sim.cfg, and the nearest directory
            // wins.
            List<string> possibleFiles = new List<string>()
            {
                "aircraft.cfg", "sim.cfg",
            };

            List<string> dirsToCheck = new List<string>();
            // Starts two levels above the file: for C:\Ac\model\a.mdl this gives C:\Ac, then C:\;
            // GetDirectoryName of a root returns null, which ends the loop early.
            string mdlDir = Path.GetDirectoryName(Path.GetDirectoryName(filename));
            for (int i = 0;i < 4; i++)
            {
                if (mdlDir == null) break;
                dirsToCheck.Add(mdlDir);
                mdlDir = Path.GetDirectoryName(mdlDir);
            }

            foreach (string dirToCheck in dirsToCheck)
            { 
                foreach (string possibleFile in possibleFiles)
                {
                    string acFile = Path.Combine(dirToCheck, possibleFile);
                    if (File.Exists(acFile))
                    {
                        cfgFile = acFile;
                        return true;
                    }
                }
            }
            // When nothing is found, the out value is empty rather than null, and callers such as
            // ReadFormat pass it on unchanged.
            cfgFile = string.Empty;
            return false;
        }

        public override bool CanRead(string filename)
        {
            string ext = Path.GetExtension(filename).ToLower();
            //easy, check extension
            if (ext == ".cfg")
                return true;

            //check parents of MDL/XML/glTF/bin/glb files for aircraft.cfg
            if (ext == ".mdl" && HasParentCfgFile(filename, out _))
            {
                // MDL files inside an aircraft folder
                return true;
            }

            // XML files must also pass the XML model check, so unrelated XML files inside an
            // aircraft folder are not claimed.
            if (ext == ".xml" && ModelXmlReader.CanReadXml(filename) && HasParentCfgFile(filename, out _))
            {
                // XML model files inside an aircraft folder
                return true;
            }

            if (ext == ".gltf" || ext == ".glb" || ext == ".bin")
            {
                // glTF/glb/bin files referenced by an XML model file
                if (ModelXmlReader.HasModelXml(filename, out string xmlFile) && HasParentCfgFile(xmlFile, out _))
                {
                    // Same reasoning as XML file when put with cfg files
                    return true;
                }
            }

            return false;
        }

        public override void CleanUp()
        {
            _mdlReader.CleanUp();
            _modelXmlReader.CleanUp();

            // Clearing onlyReadModelPath to null turns the model filter off for the next read; the
            // sub-model filter returns to its empty default.
            scen = null;
            aircraftCfg = null;
            onlyReadModelPath = null;
            onlyReadSubModelPath = string.Empty;

            cfgPoints = null;
        }

        public void UpdateCfgPoints(string cfgText, Scenery updateScen)
        {
            scen = updateScen;
            // Builds the config from the supplied text rather than from disk, keeping the
            // scenery's stored path; blank lines are dropped by the split.
            aircraftCfg = new AircraftCfg(updateScen.AircraftCFGPath, cfgText.Split(
                new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
            RaiseLogEvent("Updating points from aircraft.cfg");
            // Old points must be removed before rereading, or each update would add a second set
            // under every model.
            RemoveCfgPoints();
            ReadCfgPoints();
        }

        //Removes all CfgPoint's from scen
        private void RemoveCfgPoints()
        {
            foreach (ObjectModel obj in scen.ObjectModelList)
            {
                foreach (CfgPoint cfg in obj.CfgPointList)
                {
                    cfg.Parent.RemoveChild(cfg);
                }
                // Pruning afterwards drops the parent and camera nodes left empty once their
                // points are detached.
                obj.RemoveEmptyNodes();
            }
        }
    }
}
