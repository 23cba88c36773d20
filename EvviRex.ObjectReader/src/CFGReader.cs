/*
 * Builds a Scenery from an aircraft configuration file. It loads the exterior and interior models
 * named in each referenced model.cfg, then reads positioned points such as weights, exits, lights,
 * contact points, engines, rotors and cameras, and attaches a copy under every loaded model. Read
 * can be narrowed to one model path, and when that path isn't listed it loads the model directly
 * and skips the points. UpdateCfgPoints runs the same point steps again on an existing scenery
 * from edited text, after removing the old points. Fields such as scen, aircraftCfg and the point
 * lists carry state between these steps, so calls on one instance must not overlap.
 */
using EvviRex.FSUtils;
using EvviRex.Geometry;
using EvviRex.Interfaces;
using EvviRex.ObjectModel3D;
using System.Collections.Generic;
using System;
using System.IO;

namespace EvviRex.ObjectReader
{
	public class CFGReader : ISceneryReader, TransmitEventLogMessage, TransmitProgressMessage
	{
		private AircraftCfg? aircraftCfg;
		private Scenery scen;
		/// <summary>
		/// Full model path to load alone; null means every model listed in the file is loaded.
		/// </summary>
		private string? onlyReadModelPath;
		private string? onlyReadSubModelPath;
		/// <summary>
		/// Set by ReadModels whenever a model file is loaded. With a filter active, only the
		/// matching path can set it.
		/// </summary>
		private bool foundOnlyReadModel;
		private List<CFGPoint> cfgPoints;
		/// <summary>
		/// Camera points are kept apart from cfgPoints because they get a Y-up transform rather
		/// than the configuration transform.
		/// </summary>
		private List<CFGPoint> cameraPoints;

		public event EventLogMessage? EventLogMessage;
		public event ProgressMessage? ProgressMessage;

		/// <summary>
		/// Constructor
		/// </summary>
		public CFGReader()
		{
			EventDistributor.Instance.RegisterComponent(this);
		}

		/// <summary>
		/// Destructor
		/// </summary>
		~CFGReader()
		{
			EventDistributor.Instance.UnRegisterComponent(this);
		}

		public Scenery Read(string filename, string onlyReadModel, string onlyReadSubModel = "")
		{
			// These filters stay in the fields for later Read calls on this instance until CleanUp
			// resets them.
			onlyReadModelPath = onlyReadModel;
			onlyReadSubModelPath = onlyReadSubModel;
			return Read(filename);
		}

		/// <summary>
		/// Read scenery data from aircraft.cfg file on disk.
		/// </summary>
		/// <param name="filename">File name of cfg file</param>
		/// <returns>Objects in the scenery</returns>
		public Scenery Read(string filename)
		{
			aircraftCfg = new AircraftCfg(filename);
			scen = new Scenery();
			scen.AircraftCFGPath = filename;

			RaiseProgressEvent(0);
			RaiseLogEvent("Starting reading " + filename, EventLogLevel.Debug);

			RaiseLogEvent("Reading models from aircraft.cfg", EventLogLevel.Debug);
			ReadModels();

			// With a filter that matched nothing, the model is read on its own. It returns a
			// scenery with an empty AircraftCFGPath, or null if nothing could be read, and in both
			// cases no points are added.
			if(onlyReadModelPath != null && !foundOnlyReadModel)
			{
				RaiseLogEvent("Model not found in aircraft.cfg file, loading model normally", EventLogLevel.Debug);
				ObjectModel? om = ReadObjectModel(onlyReadModelPath, new List<string>());
				if(om != null)
				{
					scen.AddItem(om);
					scen.AircraftCFGPath = string.Empty;
					return scen;
				}
				else
				{ return null!; }
			}

			RaiseLogEvent("Reading points from aircraft.cfg", EventLogLevel.Debug);
			// Only a path holding the exact lower-case text aircraft.cfg is pointed at
			// flight_model.cfg; when that file exists, points come from it and the scenery records
			// its path.
			string flightModelCfg = filename.Replace("aircraft.cfg", "flight_model.cfg");
			if (File.Exists(flightModelCfg))
			{
				aircraftCfg = new AircraftCfg(flightModelCfg);
				scen.AircraftCFGPath = flightModelCfg;
			}

			ReadCfgPoints();

			RaiseProgressEvent(1);
			RaiseLogEvent("Finished reading aircraft.cfg", EventLogLevel.Debug);

			return scen;
		}

		private void ReadModels()
		{
			foundOnlyReadModel = false;
			if(aircraftCfg == null)
			{ return; }

			// Each suffix names a model folder whose model.cfg lists an exterior and an interior
			// model; liveries come from the same suffix.
			foreach (string modelSuffix in aircraftCfg.GetModels())
			{
				ModelCfg modelCfg = GetModelCfg(modelSuffix);
				List<string> liveries = aircraftCfg.GetLiveries(modelSuffix);

				// exterior model
				string normalModel = modelCfg.GetNormalModel();
				if (normalModel.Length > 0)
				{
					// A model name with no extension is taken to be an .mdl file.
					if (Path.GetExtension(normalModel) == string.Empty)
					{
						normalModel += ".mdl";
					}

					string modelPath = Path.Combine(modelCfg.GetPath(), normalModel);
					// only read one model if only one is requested
					if (onlyReadModelPath == null || onlyReadModelPath.ToLower() == modelPath.ToLower())
					{
						if (File.Exists(modelPath))
						{
							scen.AddItem(ReadObjectModel(modelPath, liveries)!);
							foundOnlyReadModel = true;
						}
						else
						{
							RaiseLogEvent("Could not find file " + modelPath, EventLogLevel.Warning);
						}
					}
				}

				// panel model
				string interiorModel = modelCfg.GetInteriorModel();
				if (interiorModel.Length > 0)
				{
					// Builds the path with a backslash rather than Path.Combine, then adds .mdl
					// when the name has no extension.
					string panelModelPath = modelCfg.GetPath() + "\\" + interiorModel + (Path.GetExtension(interiorModel) == string.Empty ? ".mdl" : string.Empty);
					// only read one model if only one is requested
					if (onlyReadModelPath == null || onlyReadModelPath.ToLower() == panelModelPath.ToLower())
					{
						if (File.Exists(panelModelPath))
						{
							scen.AddItem(ReadObjectModel(panelModelPath, liveries)!);
							foundOnlyReadModel = true;
						}
						else
						{
							RaiseLogEvent("Could not find file " + panelModelPath, EventLogLevel.Warning);
						}
					}
				}
			}
		}

		/// <summary>
		/// Mdl reader for reading mdl files.
		/// </summary>
		/// <returns>Return the MDLReader</returns>
		public virtual MDLReader GetMdlReader()
		{ return new MDLReader(); }

		/// <summary>
		/// Xml reader for reading xml files.
		/// </summary>
		/// <returns>Return the ModelXmlReader</returns>
		public virtual ModelXmlReader GetModelXmlReader()
		{ return new ModelXmlReader(); }

		private ObjectModel? ReadObjectModel(string modelPath, List<string> liveries)
		{
			Scenery? scen;
			// An .mdl extension goes to MDLReader and every other extension to ModelXmlReader,
			// which also gets the sub-model filter.
			if (Path.GetExtension(modelPath).ToLower() == ".mdl")
			{
				MDLReader mdlReader = GetMdlReader();
				scen = mdlReader.Read(modelPath, true);
			}
			else
			{
				ModelXmlReader modelXmlReader = GetModelXmlReader();
				scen = modelXmlReader.Read(modelPath, onlyReadSubModelPath, true);
			}
			if(scen != null)
			{
				if (scen.ActiveObjectModel != null)
				{
					// Liveries are added before the texture count is reset and unused textures are
					// removed.
					scen.ActiveObjectModel.Liveries.AddRange(liveries);
					scen.ActiveObjectModel.ResetTextureCount();
					scen.ActiveObjectModel.RemoveUnusedTextures();
				}
				// Returns the scenery's active model, which may itself be null.
				return scen.ActiveObjectModel;
			}
			return null;
		}

		private ModelCfg GetModelCfg(string modelSuffix)
		{
			// With an empty suffix this gives <cfg folder>\model\model.cfg; with suffix "alt" it
			// gives <cfg folder>\model.alt\model.cfg.
			string modelPath = aircraftCfg!.GetPath() + "\\model";
			if (modelSuffix.Length > 0)
				modelPath += "." + modelSuffix;
			modelPath += "\\model.cfg";

			return new ModelCfg(modelPath);
		}

		/// <summary>
		/// Read all aircraft cfg points and store them in the relevant object models.
		/// </summary>
		private void ReadCfgPoints()
		{
			if (aircraftCfg == null)
			{return;}

			// Fresh lists on each call keep UpdateCfgPoints from adding the old points again.
			cfgPoints = new List<CFGPoint>();
			cameraPoints = new List<CFGPoint>();
			Vector3d datum = new Vector3d();
			// this is expected to be in feet, usually all 0 (in ft)
			CfgLine datumLine = aircraftCfg.GetReferenceDatum();
			if (datumLine != null)
			{
				// The factor 0.3048 converts the datum from feet to metres; if parsing throws, the
				// datum is zero and an error is logged.
				try
				{ datum = CFGPoint.ParseVector(datumLine, 0, 0.3048); }
				catch
				{
					datum = new Vector3d(0.0, 0.0, 0.0);
					RaiseLogEvent("Failed to process reference datum", EventLogLevel.Error);
				}
			}
			// readingpoints
			// empty weight at first
			CfgLine emptyWeightLine = aircraftCfg.GetEmptyWeightCG();
			// Every point factory gets the datum, so all positions share that reference.
			if (emptyWeightLine != null)
			{ ParseLine(typeof(CFGEmptyWeightCG), emptyWeightLine, datum); }

			ReadExits(datum);
			ReadLights(datum);
			ReadContactPoints(datum);
			ReadSmokeSystems(datum);
			ReadFuelTanks(datum);
			ReadStationLoads(datum);
			ReadEngines(datum);
			ReadRotors(datum);
			ReadCameraDefinitions(datum);

			RaiseLogEvent("Read " + cfgPoints.Count + " points", EventLogLevel.Debug);

			// Two holder nodes are built once and cloned for each model, so each model gets its
			// own copy. If the scenery has no models, the points are read but attached nowhere.
			SceneGraphNode commonNode = new SceneGraphNode();
			commonNode.AddTransformCgf();
			commonNode.AddChild(cfgPoints);
			SceneGraphNode cameraNode = new SceneGraphNode();
			cameraNode.AddTransformForYAxisUp();
			cameraNode.AddChild(cameraPoints);
			foreach (ObjectModel obj in scen.ObjectModelList)
			{
				obj.RootNode.AddChild(commonNode.Clone());
				obj.RootNode.AddChild(cameraNode.Clone());
			}
		}

		private void ReadCameraDefinitions(Vector3d datum)
		{
			if (aircraftCfg == null)
			{ return; }

			List<CfgGroup> cameraDefinitions = aircraftCfg.GetCameraDefinitions();
			foreach (CfgGroup cameraDefinition in cameraDefinitions)
			{
				try
				{
					// Camera definitions are built from whole groups and do not receive the datum;
					// a group that fails is logged and skipped.
					CFGPoint point = CFGCameraDefinition.CreateFromCfgGroup(cameraDefinition);
					cameraPoints.Add(point);
				}
				catch
				{ RaiseLogEvent("Failed to process CFG point with name " + cameraDefinition.Name, EventLogLevel.Error); }
			}
		}

		private void ReadRotors(Vector3d datum)
		{
			if (aircraftCfg == null)
			{ return; }

			// The main and secondary rotors are each optional single lines.
			CfgLine rotorPoint = aircraftCfg.GetMainRotor();
			if(rotorPoint != null)
			{ ParseLine(typeof(CFGMainRotor), rotorPoint, datum); }
			CfgLine stabilizerPoint = aircraftCfg.GetSecondaryRotor();
			if (stabilizerPoint != null)
			{ ParseLine(typeof(CFGSecondaryRotor), stabilizerPoint, datum); }
		}

		private void ReadEngines(Vector3d datum)
		{
			if (aircraftCfg == null)
			{ return; }

			List<CfgLine> engines = aircraftCfg.GetEngines();
			foreach (CfgLine point in engines)
			{ ParseLine(typeof(CFGEngine), point, datum); }
		}

		private void ReadStationLoads(Vector3d datum)
		{
			if(aircraftCfg == null)
			{ return; }

			List<CfgLine> stationLoads = aircraftCfg.GetStationLoads();
			foreach (CfgLine point in stationLoads)
			{ ParseLine(typeof(CFGStationLoad), point, datum); }
		}

		private void ReadFuelTanks(Vector3d datum)
		{
			if (aircraftCfg == null)
			{ return; }

			List<CfgLine> fuelTanks = aircraftCfg.GetFuelTanks();
			foreach (CfgLine point in fuelTanks)
			{ ParseLine(typeof(CFGFuelTank), point, datum); }
		}

		private void ReadSmokeSystems(Vector3d datum)
		{
			if (aircraftCfg == null)
			{ return; }

			List<CfgLine> smokeSystems = aircraftCfg.GetSmokeSystems();
			foreach (CfgLine point in smokeSystems)
			{ ParseLine(typeof(CFGSmokeSystem), point, datum); }
		}

		private void ReadContactPoints(Vector3d datum)
		{
			if (aircraftCfg == null)
			{ return; }

			List<CfgLine> contactPointLines = aircraftCfg.GetContactPoints();
			foreach (CfgLine point in contactPointLines)
			{ ParseLine(typeof(CFGContactPoint), point, datum); }
		}

		private void ReadLights(Vector3d datum)
		{
			if (aircraftCfg == null)
			{ return; }

			List<CfgLine> lightPointLines = aircraftCfg.GetLights();
			foreach (CfgLine point in lightPointLines)
			{ ParseLine(typeof(CFGLight), point, datum); }
		}

		private void ReadExits(Vector3d datum)
		{
			if (aircraftCfg == null)
			{ return; }

			List<CfgLine> exitPointLines = aircraftCfg.GetExits();
			foreach (CfgLine point in exitPointLines)
			{ ParseLine(typeof(CFGExit), point, datum); }
		}

		/// <summary>
		/// Calls the static CreateFromCfgLine(line, datum) on the given type by reflection. Any
		/// exception from the lookup or the call is caught and logged by the line's name, and that
		/// point is skipped without stopping the others.
		/// </summary>
		private void ParseLine(Type cfgType, EvviRex.FSUtils.CfgLine line, Vector3d datum)
		{
			try
			{
				// CFGPoint has no settable, so this is the only way to create different
				// classes using the same syntax with minimum effort
				CFGPoint point = (CFGPoint)cfgType.GetMethod("CreateFromCfgLine")!.Invoke(null, new object[] {line, datum})!;
				cfgPoints.Add(point);
			}
			catch
			{ RaiseLogEvent("Failed to process CFG point with name " + line.Name, EventLogLevel.Error); }
		}

		/// <summary>
		/// Determine if this reader can read a certain input file.
		/// </summary>
		/// <param name="filename">Filename of the file</param>
		/// <returns>True if the file can be read</returns>
		public bool CanRead(string filename)
		{
			// Accepts any file ending in .cfg, ignoring case.
			return Path.GetExtension(filename).ToLower() == ".cfg";
		}

		/// <summary>
		/// Clean up memory.
		/// </summary>
		public void CleanUp()
		{
			scen = null!;
			aircraftCfg = null;
			onlyReadModelPath = null;
			// Resets the sub-model filter to empty rather than null, which is the same default as
			// the three-argument Read.
			onlyReadSubModelPath = string.Empty;
			cfgPoints = null!;
		}

		public bool HasParentReader() { return false; }

		public string[] GetExtension()
		{
			string[] formats = { "cfg" };
			return formats;
		}

		public string[] GetDescription()
		{
			string[] formats = { "Aircraft CFG file" };
			return formats;
		}

		private void RaiseLogEvent(string message, EventLogLevel level)
		{
			if (EventLogMessage != null)
			{
				EventLogMessage.Invoke(message, "CFGReader", DateTime.Now, level);
			}
		}

		private void RaiseProgressEvent(double progress)
		{
			if (ProgressMessage != null)
			{
				ProgressMessage.Invoke(progress, "Reading CFG");
			}
		}

		/// <summary>
		/// Update CFG points from a possibly changed aircraft.cfg file text.
		/// First all old points are removed, then the new ones are read.
		/// </summary>
		/// <param name="cfgText">Contents of the aircraft.cfg file</param>
		/// <param name="updateScen">Scenery currently displayed</param>
		public void UpdateCfgPoints(string cfgText, Scenery updateScen)
		{
			// Uses the scenery's stored cfg path, which Read may have set to flight_model.cfg.
			this.scen = updateScen;
			string[] sep = new string[] { Environment.NewLine };
			// The text is split on the platform newline, and empty lines are dropped.
			aircraftCfg = new AircraftCfg(updateScen.AircraftCFGPath, cfgText.Split(
				sep, StringSplitOptions.RemoveEmptyEntries));
			RaiseLogEvent("Updating points from aircraft.cfg", EventLogLevel.Debug);

			// Old points are removed first, so the reread points replace them rather than adding
			// to them.
			RemoveCfgPoints();
			ReadCfgPoints();
		}

		private void RemoveCfgPoints()
		{
			foreach (ObjectModel obj in scen.ObjectModelList)
			{
				// Detaches each point from its parent node, then RemoveEmptyNodes drops holder
				// nodes left empty.
				foreach (CFGPoint cfgPoint in obj.CFGPointList)
				{ ((SceneGraphNode)cfgPoint.Parent!).RemoveChild(cfgPoint); }

				obj.RemoveEmptyNodes();
			}
		}

		/// <summary>
		/// Looks for aircraft.cfg and then sim.cfg, first in the folder above the model's own
		/// folder and then in the folder above that; the first match wins.
		/// </summary>
		public static bool HasParentCfgFile(string filename, out string cfgFile)
		{
			List<string> lookForFileNames = new List<string>() { "aircraft.cfg", "sim.cfg" };

			List<string> lookInPaths = new List<string>();

			// two levels of parents are scanned, e.g. C:\fsx\aircraft\groupxx\model\model.mdl
			// C:\fsx\aircraft\groupxx
			string? parentPath = Path.GetDirectoryName(Path.GetDirectoryName(filename));
			if (parentPath != null)
			{ lookInPaths.Add(parentPath); }
			// C:\fsx\aircraft
			string? grandParentPath = Path.GetDirectoryName(parentPath);
			if (grandParentPath != null)
			{ lookInPaths.Add(grandParentPath); }
			
			foreach (string currentDir in lookInPaths)
			{
				foreach (string lookFile in lookForFileNames)
				{
					string testFilename = Path.Combine(currentDir, lookFile);
					if (File.Exists(testFilename))
					{
						cfgFile = testFilename;
						return true; // return the first one found
					}
				}
			}
			// When nothing is found, cfgFile is an empty string and the result is false.
			cfgFile = string.Empty;
			return false;
		}
	}
}
