/*
 * Turns polygon features of each grid cell into generated 3D building models, and adds each model
 * and its placement to the cell's scenery. Process fills _stepSettings and the generator, then
 * runs the cells in parallel. Each filtered feature goes through ProcessFeature, which builds a
 * BuildingDefinition from the footprint and from attribute-or-literal values and hands it to
 * GenerateBuilding. Each model produced goes to AddBuildingToCell. With a footprint modification
 * set, a second definition without it is the fallback when generation throws. Definitions are
 * saved as debug files depending on the configured debug level.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using EvviRex.Coordinates;
using EvviRex.Geometry;
using EvviRex.Object.Building;
using RoofType = EvviRex.Object.Building.RoofType;
using EvviRex.Object.DataModel;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;
using EvviRex.Utils;

namespace EvviRex.scenProc.Steps
{
    public class Create3DBuilding : ProcStep
    {
        /// <summary>
        /// Created by GetBuildingGenerator at the start of each Process call and shared by all
        /// parallel cell tasks.
        /// </summary>
        private IBuildingGenerator _buildingGenerator;
        /// <summary>
        /// Parsed from the step arguments at the start of Process; every helper below reads it, so
        /// none of them may run before Process has set it.
        /// </summary>
        private Create3DBuildingSettings _stepSettings;

        public Create3DBuilding()
            : base("Create3DBuilding", "Create 3D MDL objects from footprints.", new[] { 9, 13, 14 },
                SplitGridRequirement.None, ProcStepStatus.Normal, "None")
        {
            AddArgumentDefinition(StepArgumentType.Filter, "filter", "Filter to select features to create 3D buildings from.");
            AddArgumentDefinition(StepArgumentType.String, "height", "The attribute that contains the height of the building. If the attribute does not exist the value will be parsed as height. If you specify two height values a random value between them will be selected.");
            AddArgumentDefinition(StepArgumentType.String, "altitude", "Name of the attribute that contains the altitude for the building. If the attribute does not exist the entered text will be used as altitude value.");
            AddArgumentDefinition(StepArgumentType.RoofType, "roofType", "The type of roof for the building: FLAT, HIPPED, GABLED, MANSARD, MANSARD_GABLED, MANSARD_HALFGABLED or PARAPETS.");
            AddArgumentDefinition(StepArgumentType.String, "roofOption1", "The attribute of the first roof option. See the manual for an overview of the options per roof type. If the attribute does not exist the value will be parsed. If you specify two slope values a random value between them will be selected.");
            AddArgumentDefinition(StepArgumentType.String, "roofOption2", "The attribute of the second roof option. See the manual for an overview of the options per roof type. If the attribute does not exist the value will be parsed. If you specify two slope values a random value between them will be selected.");
            AddArgumentDefinition(StepArgumentType.String, "roofOption3", "The attribute of the third roof option. See the manual for an overview of the options per roof type. If the attribute does not exist the value will be parsed. If you specify two slope values a random value between them will be selected.");
            AddArgumentDefinition(StepArgumentType.String, "roofOption4", "The attribute of the fourth roof option. See the manual for an overview of the options per roof type. If the attribute does not exist the value will be parsed. If you specify two slope values a random value between them will be selected.");
            AddArgumentDefinition(StepArgumentType.BuildingModifications, "modification", "The modification to apply: NONE, EXTRA_GABLE_RECTANGLE, EXTRA_GABLE_LSHAPE, ADD_CHIMNEY, ADD_DORMER_FLAT, ADD_DORMER_SLOPED, ADD_DORMER_HIPPED or ADD_DORMER_GABLED.");
            AddArgumentDefinition(StepArgumentType.Filename, "wallTexture", "The file that contains the building texture configuration to be used for the walls of the 3D building.");
            AddArgumentDefinition(StepArgumentType.String, "wallGroup", "The group to use for the wall texture. Use start for any group.");
            AddArgumentDefinition(StepArgumentType.Filename, "roofTexture", "The file that contains the building texture configuration to be used for the roof of the 3D building.");
            AddArgumentDefinition(StepArgumentType.String, "roofGroup", "The group to use for the roof texture. Use * for any group.");
            AddArgumentDefinition(StepArgumentType.Building3DOptions, "options", "Optional options. Possible values are: NOAUTOGENSUPPRESSION, NOCRASH, NOSHADOW, NOFOG, NOZWRITE, NOZTEST, ALTISMSL, SNAPTOGROUND, SNAPTONORMAL, COMPLEXITY_SPARE, COMPLEXITY_NORMAL, COMPLEXITY_DENSE, COMPLEXITY_VERY_DENSE, COMPLEXITY_EXTREMELY_DENSE, WRITEDEBUGOUTPUT_BBOX_ERROR, WRITEDEBUGOUTPUT_ERROR, WRITEDEBUGOUTPUT_MOD_ERROR and WRITEDEBUGOUTPUT_LAST");
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            _stepSettings = new Create3DBuildingSettings(arguments);
            _buildingGenerator = GetBuildingGenerator();
            // This total is shared by the parallel tasks, hence the Interlocked increment below.
            int numBuild = 0;
            int numCells = cells.Count;
            // Only polygons are selected, since the footprint is read from a PolygonFeature.
            var filterEval = new FilterEvaluator(FilterEvaluator.LimitFilterToFeatureType(_stepSettings.Filter, "POLYGON"), FilterEvaluator.FilterObjectType.Feature);
            RaiseEventLogMessage("Creating 3D buildings using filter " + _stepSettings.Filter);

            Parallel.ForEach(cells, (cell) =>
            {
                var features = cell.FilteredFeatures(filterEval);
                // This is the cell's position in the input list, not the order of completion; it
                // numbers model names and debug files and drives progress.
                int numCell = cells.IndexOf(cell);
                // Local to this cell's task, so a plain increment is enough; it counts only
                // buildings that were actually produced, which keeps the names in one cell
                // consecutive.
                int numBuildCell = 0;

                foreach (var feature in features)
                {
                    var objModel = ProcessFeature(feature, numCell);
                    if (objModel != null)
                    {
                        AddBuildingToCell(objModel, feature, cell, numCell, numBuildCell);
                        Interlocked.Increment(ref numBuild);
                        numBuildCell++;
                    }
                }

                // The fraction follows the cell's list index, so with parallel tasks the reported
                // progress can go up and down; with 10 cells, the task for index 7 reports 0.7
                // whenever it finishes.
                RaiseProgressMessage(Convert.ToDouble(numCell) / Convert.ToDouble(numCells), "Creating 3D building");
            });

            RaiseEventLogMessage($"Created {numBuild} buildings");
        }

        /// <summary>
        /// cellNum and cellCount become the model name, so two buildings get the same name only if
        /// they share both the cell index and the per-cell counter.
        /// </summary>
        private void AddBuildingToCell(ObjectModel obj, BaseFeature feat, GridCell cell, int cellNum, int cellCount)
        {
            if (obj == null)
            {
                return;
            }
            // Only the texture paths in the model get the .dds extension; no file is converted
            // here. Path.ChangeExtension keeps a null path null.
            foreach (var material in obj.MaterialList)
            {
                material.DiffuseTexture = System.IO.Path.ChangeExtension(material.DiffuseTexture, ".dds");
                material.EmissiveTexture = System.IO.Path.ChangeExtension(material.EmissiveTexture, ".dds");
            }
            // The :00 format pads to two digits but does not cut: cell 3, building 7 gives
            // building_03_07, and cell 123, building 7 gives building_123_07.
            obj.Name = $"building_{cellNum:00}_{cellCount:00}";
            obj.FilePath = obj.Name + ".mdl";

            cell.Scenery.AddItem(obj);

            // This is the same bounding-box center that CreateLocalFootprint uses as the origin of
            // the local footprint, so the model lands where the footprint was.
            Vector3D pos = feat.GetBoundingBox().Center;
            double altitude = feat.GetAttributeOrParseAsDouble(_stepSettings.AltAttr);

            // AltIsAgl is the inverse of the ALTISMSL option, so without that option the altitude
            // is read as height above ground; the other flags are copied straight from the
            // options.
            var objPlacement = new ObjectPlacement(pos.Y, pos.X, obj.Guid)
            {
                Altitude = altitude,
                NoAutogenSuppresion = _stepSettings.NoAutogenSuppression,
                NoZWrite = _stepSettings.NoZWrite,
                NoZTest = _stepSettings.NoZTest,
                NoShadow = _stepSettings.NoShadow,
                NoFog = _stepSettings.NoFog,
                NoCrash = _stepSettings.NoCrash,
                AltIsAgl = !_stepSettings.AltIsMsl,
                SnapToGround = _stepSettings.SnapToGround,
                SnapToNormal = _stepSettings.SnapToNormal,
                Complexity = _stepSettings.Complexity
            };
            cell.Scenery.AddItem(objPlacement);
        }

        /// <summary>
        /// Falls back to the argument text itself when the feature has no attribute of that name,
        /// so an argument can be either an attribute name or a literal such as * or WALL.
        /// </summary>
        private static string GetFeatureAttributeString(BaseFeature feat, string attribute)
        {
            if (!feat.HasAttribute(attribute))
            {
                return attribute;
            }
            return feat.GetAttribute(attribute).StringValue();
        }

        /// <summary>
        /// Same attribute-or-literal rule as above, but a literal may hold a range written as two
        /// values separated by a semicolon.
        /// </summary>
        private static double GetFeatureAttributeDouble(BaseFeature feat, string attribute)
        {
            if (feat.HasAttribute(attribute))
            {
                return feat.GetAttribute(attribute).DoubleValue();
            }
            // Only the first two parts are read; any further ones are ignored.
            var values = attribute.Split(';');
            if (values.Length == 1)
            {
                return Converter.ToDouble(values[0]);
            }

            double val1 = Converter.ToDouble(values[0]);
            double val2 = Converter.ToDouble(values[1]);
            // A uniform random value between the two: "10;20" with a draw of 0.25 gives 12.5, and
            // "20;10" with the same draw gives 17.5, so the bounds may come in either order.
            return val1 + (val2 - val1) * RandomHelper.Instance.NextDouble();
        }

        private void CheckAndAssignTextures(BaseFeature feat, BuildingPolygon buildingPolygon)
        {
            // Both texture configurations must be given; if either is empty, neither walls nor
            // roof get any texture settings.
            if (string.IsNullOrEmpty(_stepSettings.WallTextureConfig) || string.IsNullOrEmpty(_stepSettings.RoofTextureConfig))
            {
                return;
            }

            //wall
            CheckAndAssignWallTexture(feat, buildingPolygon);
            //roof
            CheckAndAssignRoofTexture(feat, buildingPolygon);
        }

        private void CheckAndAssignWallTexture(BaseFeature feat, BuildingPolygon buildingPolygon)
        {
            // The configuration file is set before the group is checked, so it stays set even when
            // the group lookup below fails.
            buildingPolygon.WallTextureConfiguration = _stepSettings.WallTextureConfig;
            string wallGroupName = GetFeatureAttributeString(feat, _stepSettings.WallGroupAttr);
            var wallTextureConfig = GetTextureConfiguration(_stepSettings.WallTextureConfig);
            // The group comes from the feature attribute or is the literal text; * clears the
            // group and lets the configuration pick a random index without naming a group.
            if (wallGroupName == "*")
            {
                buildingPolygon.WallTextureGroup = string.Empty;
                buildingPolygon.WallTexturePreferredIndex = wallTextureConfig.GetRandomIndex("");
            }
            else if (!wallTextureConfig.HasGroup(wallGroupName))
            {
                // An unknown group only logs a warning; WallTextureGroup and
                // WallTexturePreferredIndex keep whatever they held, and the building is still
                // generated.
                RaiseEventLogMessage("No wall texture selected with group " + wallGroupName + " from texture configuration", Interfaces.Events.EventLogLevel.Warning);
            }
            else
            {
                buildingPolygon.WallTextureGroup = wallGroupName;
                buildingPolygon.WallTexturePreferredIndex = wallTextureConfig.GetRandomIndex(wallGroupName);
            }
        }

        private void CheckAndAssignRoofTexture(BaseFeature feat, BuildingPolygon buildingPolygon)
        {
            // Mirrors the wall logic: the roof configuration is set first, * clears the group, and
            // an unknown group only logs a warning.
            buildingPolygon.RoofTextureConfiguration = _stepSettings.RoofTextureConfig;
            string roofGroupName = GetFeatureAttributeString(feat, _stepSettings.RoofGroupAttr);
            var roofTextureConfig = GetTextureConfiguration(_stepSettings.RoofTextureConfig);
            if (roofGroupName == "*")
            {
                buildingPolygon.RoofTextureGroup = string.Empty;
                buildingPolygon.RoofTexturePreferredIndex = roofTextureConfig.GetRandomIndex("");
            }
            else if (!roofTextureConfig.HasGroup(roofGroupName))
            {
                RaiseEventLogMessage("No roof texture selected with group " + roofGroupName + " from texture configuration", Interfaces.Events.EventLogLevel.Warning);
            }
            else
            {
                buildingPolygon.RoofTextureGroup = roofGroupName;
                buildingPolygon.RoofTexturePreferredIndex = roofTextureConfig.GetRandomIndex(roofGroupName);
            }
        }

        /// <summary>
        /// Builds a one-polygon definition in local coordinates. Each call draws its own random
        /// values for ranged attributes and texture indexes, so two calls for one feature can give
        /// different heights, slopes or textures.
        /// </summary>
        private BuildingDefinition GenerateBuildingDefinition(BaseFeature feat, bool ignoreFootprintModification = false)
        {
            Vector3D pos = feat.GetBoundingBox().Center;

            // The filter selects polygons only, so the cast does not yield null.
            var footprint = CreateLocalFootprint(feat as PolygonFeature, pos);
            BuildingDefinition buildingDefinition = new BuildingDefinition();
            var buildingPolygon = new BuildingPolygon(footprint, false);
            buildingDefinition.AddPolygon(buildingPolygon);

            buildingPolygon.Height = GetFeatureAttributeDouble(feat, _stepSettings.HeightAttr);
            buildingPolygon.RoofType = _stepSettings.RoofType;

            // Parapet roofs read only the parapet options; every other roof type reads slopes and
            // overhang instead.
            if (buildingPolygon.RoofType == RoofType.Parapets)
            {
                buildingPolygon.ParapetsHeight = GetFeatureAttributeDouble(feat, _stepSettings.ParapetsHeightAttr);
                buildingPolygon.ParapetsDepth = GetFeatureAttributeDouble(feat, _stepSettings.ParapetsDepthAttr);
                buildingPolygon.ParapetsWidth = GetFeatureAttributeDouble(feat, _stepSettings.ParapetsWidthAttr);
                // Only the exact text WALL selects wall texturing for the parapets; any other
                // value, including lower-case wall, gives roof texturing.
                buildingPolygon.ParapetsWallTextureType = GetFeatureAttributeString(feat, _stepSettings.ParapetsTextureTypeAttr) == "WALL"
                    ? BuildingTextureType.Wall
                    : BuildingTextureType.Roof;
            }
            else
            {
                buildingPolygon.Slope = GetFeatureAttributeDouble(feat, _stepSettings.SlopeAttr);
                buildingPolygon.Slope2 = GetFeatureAttributeDouble(feat, _stepSettings.Slope2Attr);
                buildingPolygon.Slope2Distance = GetFeatureAttributeDouble(feat, _stepSettings.Slope2DistAttr);
                buildingPolygon.Overhang = GetFeatureAttributeDouble(feat, _stepSettings.OverhangAttr);
            }

            // Gabled edges are assigned on the footprint before it is modified; the fallback
            // definition skips the modification.
            buildingPolygon.AutoAssignGabledEdges(_stepSettings.AutoGableMode);
            if (!ignoreFootprintModification)
            {
                buildingPolygon.ModifyFootprint(_stepSettings.FootprintModification);
            }

            // Textures are assigned before chimney and dormer are placed, because both copy their
            // texture settings from the polygon at that point.
            CheckAndAssignTextures(feat, buildingPolygon);

            if (_stepSettings.AddChimney)
            {
                // The placer can return null, in which case the building simply goes without a
                // chimney; the dormer below works the same way.
                var chimney = new ChimneyPlacer().PlaceChimney(buildingPolygon);
                if (chimney != null)
                {
                    chimney.CopyTextureSettingsFrom(buildingPolygon);
                    buildingDefinition.AddFeature(chimney);
                }
            }

            if (_stepSettings.AddDormer)
            {
                var dormer = new DormerPlacer().PlaceDormer(buildingPolygon, _stepSettings.DormerRoofType);
                if (dormer != null)
                {
                    dormer.CopyTextureSettingsFrom(buildingPolygon);
                    buildingDefinition.AddFeature(dormer);
                }
            }

            return buildingDefinition;
        }

        /// <summary>
        /// Returns null when the model is rejected or generation fails. The fallback is passed only
        /// on the first call, so the recursive retry happens at most once.
        /// </summary>
        private ObjectModel GenerateBuilding(BuildingDefinition buildingDefinition, int numCell, BuildingDefinition buildingDefinitionNoMod = null)
        {
            try
            {
                var objModel = _buildingGenerator.CreateBuilding(buildingDefinition);
                
                // A model whose bounding radius exceeds 10000 is dropped with a warning and a
                // bounding-box debug file; this path does not try the fallback definition.
                if (objModel.GetBoundingBox().Radius > 10000)
                {
                    RaiseEventLogMessage("Building with unusual big size found, skipping this footprint", Interfaces.Events.EventLogLevel.Warning);
                    WriteDebugOutput(buildingDefinition, Create3DBuildingSettings.WriteDebugLevel.BoundingBoxError, numCell);
                    return null;
                }

                return objModel;
            }
            catch (Exception ex)
            {
                // The failed modified definition is saved at the modification-error level before
                // the retry.
                if (buildingDefinitionNoMod != null)
                {
                    RaiseEventLogMessage("Failed to generate building with footprint modification, trying without", Interfaces.Events.EventLogLevel.Warning);
                    WriteDebugOutput(buildingDefinition, Create3DBuildingSettings.WriteDebugLevel.ModificationError, numCell);
                    return GenerateBuilding(buildingDefinitionNoMod, numCell); //Try again without footprint mod
                }
                // Without a fallback, the footprint is skipped, the exception message is logged,
                // and the definition is saved at the error level.
                RaiseEventLogMessage("Error, skipping footprint (" + ex.Message + ")", Interfaces.Events.EventLogLevel.Warning);
                WriteDebugOutput(buildingDefinition, Create3DBuildingSettings.WriteDebugLevel.Error, numCell);

            }

            return null;
        }

        private ObjectModel ProcessFeature(BaseFeature feat, int cellNum)
        {
            var buildingDefinition = GenerateBuildingDefinition(feat);
            // The second definition is built only when a footprint modification is configured;
            // otherwise there is no fallback.
            BuildingDefinition buildingDefinitionNoMod = 
                _stepSettings.FootprintModification == FootprintModification.None ? null : GenerateBuildingDefinition(feat, ignoreFootprintModification: true);

            // Written before generation, and at the Last level under a file name with no time
            // stamp, so each cell keeps overwriting one file holding the definition most recently
            // started in that cell.
            WriteDebugOutput(buildingDefinition, Create3DBuildingSettings.WriteDebugLevel.Last, cellNum);
            return GenerateBuilding(buildingDefinition, cellNum, buildingDefinitionNoMod);
        }

        /// <summary>
        /// Loaded anew for every wall and roof assignment, so twice for each textured feature. On
        /// an invalid file it logs an error and returns null. Derived classes can override it.
        /// </summary>
        protected virtual TextureConfiguration GetTextureConfiguration(string name)
        {
            if (TextureConfiguration.IsValid(name))
            {
                return TextureConfiguration.Load(name);
            }

            RaiseEventLogMessage("The file " + name + " is not a valid BT2 file", Interfaces.Events.EventLogLevel.Error);
            return null;
        }


        /// <summary>
        /// Called once per Process call; derived classes can return another IBuildingGenerator.
        /// </summary>
        protected virtual IBuildingGenerator GetBuildingGenerator()
        {
            return new BuildingGenerator();
        }

        private void WriteDebugOutput(BuildingDefinition buildingDefinition, Create3DBuildingSettings.WriteDebugLevel level, int cellNum)
        {
            // A file is written only when the configured level is at least the given one, so the
            // order of the WriteDebugLevel values decides which events produce files.
            if (_stepSettings.WriteDebugOutputLevel < level)
            {
                return;
            }

            int processId = Environment.ProcessId;
            string levelLabel = GetDebugOutputLabel(level);
            string time = GetDebugOutputTime(level);

            // For example, the bounding-box level in cell 3 under process id 1234 gives
            // bld_debug_bbox_3_1234, then the time suffix, then .bd2. The process id keeps files
            // from different processes apart, and the name carries no folder.
            string filename = $"bld_debug_{levelLabel}_{cellNum}_{processId}{time}.bd2";

            var serializer = new BuildingDefinitionXmlSerializer();
            serializer.Save(buildingDefinition, filename);
        }

        /// <summary>
        /// Every level except Last gets a time stamp, so those files accumulate instead of
        /// overwriting each other.
        /// </summary>
        private static string GetDebugOutputTime(Create3DBuildingSettings.WriteDebugLevel level)
        {
            if (level == Create3DBuildingSettings.WriteDebugLevel.Last)
            {
                return string.Empty;
            }

            var now = DateTime.Now;
            // Month, day, hour, minute and second are padded to two digits, but year and
            // millisecond are not, so the millisecond part can be one to three digits long.
            return $"_{now.Year}{now.Month:00}{now.Day:00}_{now.Hour:00}{now.Minute:00}{now.Second:00}{now.Millisecond}";

        }

        private static string GetDebugOutputLabel(Create3DBuildingSettings.WriteDebugLevel level)
        {
            switch (level)
            {
                case Create3DBuildingSettings.WriteDebugLevel.BoundingBoxError:
                    return "bbox";
                case Create3DBuildingSettings.WriteDebugLevel.Last:
                    return "last";
                // The error and modification-error levels fall here, so their file names carry an
                // empty label and two underscores in a row.
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Converts each WGS84 vertex to flat-earth coordinates relative to center, so the
        /// footprint's origin is the point where the building is placed.
        /// </summary>
        private static Polygon CreateLocalFootprint(PolygonFeature feat, Vector3D center)
        {
            Polygon footprint = new Polygon();
            CoordinateConverter conv = new CoordinateConverter();

            for (int i = 0; i < feat.NumberOfVertices(); i++)
            {
                var vertex = feat.GetVertex(i);
                var localCoordinate = conv.LatLongWGS84toFlatEarthXYZ(vertex, center);
                footprint.AddVertex(new Vertex(localCoordinate));
            }

            return footprint;
        }
    }
}
