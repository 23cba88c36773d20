/*
 * Four processing steps that turn the features selected in each grid cell into autogen objects or
 * tagged terrain-vector feature copies. Each step parses its arguments once and builds one
 * FilterEvaluator. It then walks the cells with Parallel.ForEach, filters each cell's features and
 * adds the results to that cell's AutogenTile or Features list. The two vegetation steps choose a
 * GUID per object from a feature or cell attribute, else at random from the vegGuid list, and
 * count those fallbacks. Created-object totals are summed with Interlocked across threads,
 * progress is reported once per cell and totals are logged at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps;
using EvviRex.Autogen;
using EvviRex.Geometry;
using EvviRex.Interfaces;
using EvviRex.Utils;
using EvviRex.FSUtils;

namespace EvviRex.scenProc.Steps
{
    /// <summary>
    /// Builds one polygonal vegetation object for every hole-free part of each selected polygon,
    /// with its vertices in the local frame of a level-15 terrain tile.
    /// </summary>
    class CreateAGNPolyVeg : ProcStep
    {
        /// <summary>
        /// Process reads arguments[0] and arguments[1] unconditionally and arguments[2] only when
        /// it is present, which matches the {2, 3} counts passed to the base.
        /// </summary>
        public CreateAGNPolyVeg()
            : base("Create AGN polygonal vegetation from the selected features.", new int[] { 2,3 })
        {
            AddArgumentDefinition(StepArgumentType.Filter, "filter", "Filter to select the features to create polygonal vegetation from.");
            AddArgumentDefinition(StepArgumentType.VegetationGUID, "vegGuid", "The GUID of the polygonal vegetation type to use.");
            AddArgumentDefinition(StepArgumentType.String, "vegAttr", "Optional, the attribute that contins the GUID for the vegeation. The vegGuid is used as fallback when the feature doesn't have this attribute. Use cell.attr to use a attribute from the grid cell instead of hte feature.");
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            // Restricting the filter to polygons is what lets the foreach below cast every
            // selected feature to PolygonFeature.
            string filterString = FilterEvaluator.LimitFilterToFeatureType(arguments[0], "POLYGON");
            // The vegGuid argument may list several GUIDs separated by ';'. For "A;B" the list
            // holds two entries, and the fallback below draws index 0 or 1 for each polygon.
            var vegGuidsString = arguments[1].Split(';');
            List<Guid> vegGuids = new List<Guid>();
            foreach (var vegGuidString in vegGuidsString)
            {
                vegGuids.Add(GUIDConverter.ParseGuid(vegGuidString));
            }
            bool useAttr = false;
            string vegAttr = string.Empty;
            // A third argument turns on attribute lookup, and its presence also makes fallbacks to
            // vegGuids count toward the warning at the end.
            if (arguments.Length > 2)
            {
                useAttr = true;
                vegAttr = arguments[2];
            }

            RaiseEventLogMessage(string.Format("Creating autogen polygon vegetation with filter {0}...", filterString));

            int numCells = cells.Count();
            int curCell = 0;
            int createdAutogen = 0;
            int fallbackCount = 0;
            // One evaluator is built here and shared by every parallel iteration, so the filter
            // string is handled once rather than once per cell.
            var filterEval = new FilterEvaluator(filterString);

            // Each iteration adds objects only to its own cell's AutogenTile.
            Parallel.ForEach(cells, (cell) =>
            {
                var features = cell.FilteredFeatures(filterEval);

                if (features.Count > 0)
                {
                    // Cells without matching features skip this lookup. Otherwise the level-15
                    // tile around the cell centre gives the frame that every vertex below is
                    // converted into.
                    var lod = TerrainLOD.GetFromCenterCoordinate(cell.Extends.Center, 15);

                    foreach (PolygonFeature poly in features)
                    {
                        // A polygon with holes is split into simple polygons, and each one becomes
                        // a separate vegetation object with its own GUID choice.
                        foreach (var simplePoly in poly.GetPolygonsWithoutHoles())
                        {
                            var newPoly = new AGNPolyVegetation();
                            cell.AutogenTile.AddObject(newPoly);
                            System.Threading.Interlocked.Increment(ref createdAutogen);

                            bool usedAttr = false;
                            if (useAttr)
                            {
                                // With "cell.forest", Substring(5) strips the five-character
                                // prefix and the attribute "forest" is read from the grid cell
                                // instead of the feature.
                                if (vegAttr.StartsWith("cell."))
                                {
                                    var attrName = vegAttr.Substring(5);
                                    if (((Attributes)cell).HasAttribute(attrName))
                                    {
                                        usedAttr = true;
                                        // usedAttr is set before parsing, so a value that new Guid
                                        // rejects, such as a malformed entry in the ';' list, is
                                        // caught and the object falls back to vegGuids. A list of
                                        // three entries picks index 0 to 2 at random.
                                        try
                                        {
                                            var guidsString = cell.GetAttribute(attrName).StringValue().Split(';');
                                            int randGuidIdx = 0;
                                            if (guidsString.Length > 1)
                                                randGuidIdx = RandomHelper.Instance.Next(0, guidsString.Length);
                                            newPoly.GUID = new Guid(guidsString[randGuidIdx]);
                                        }
                                        catch
                                        {
                                            usedAttr = false;
                                        }
                                    }
                                }
                                else if (poly.HasAttribute(vegAttr))
                                {
                                    // A feature attribute must hold exactly one GUID. TryParse
                                    // failure falls back to vegGuids without throwing.
                                    usedAttr = Guid.TryParse(poly.GetAttribute(vegAttr).StringValue(), out Guid featureGuid);
                                    if (usedAttr) newPoly.GUID = featureGuid;
                                }
                            }

                            // This runs when no attribute was requested, when the attribute was
                            // missing or when its value did not parse. Only the latter two cases
                            // add to fallbackCount.
                            if (!usedAttr)
                            {
                                if (useAttr)
                                    ++fallbackCount;

                                int vegGuidIdx = 0;
                                if (vegGuids.Count > 1)
                                    vegGuidIdx = RandomHelper.Instance.Next(0, vegGuids.Count);
                                newPoly.GUID = vegGuids[vegGuidIdx];
                            }

                            // Indices 0 through NumberOfVertices() inclusive are read, so a
                            // polygon reporting 4 vertices adds 5 to the vegetation object.
                            for (int i = 0; i < simplePoly.NumberOfVertices() + 1; ++i)
                            {
                                var vert = simplePoly.GetVertex(i);
                                var lodRel = lod.ToLocalCoordinates(vert);
                                newPoly.AddVertex(lodRel);
                            }
                        }
                    }
                }

                RaiseProgressMessage(((double)curCell) / (double)numCells, "Creating AGNPolyVeg");
                ++curCell;
            }
            );

            RaiseEventLogMessage(string.Format("Created {0} autogen objects", createdAutogen));
            // The warning appears only when at least one object took a vegGuid entry despite an
            // attribute having been requested.
            if (fallbackCount > 0)
                RaiseEventLogMessage(string.Format("For {0} features reverted to default GUID instead of attribute", fallbackCount), EventLogLevel.Warning);
        }
    }

    /// <summary>
    /// Builds one rectangular vegetation object per selected feature of any type, covering the
    /// feature's axis-aligned bounding box.
    /// </summary>
    class CreateAGNRectVeg : ProcStep
    {
        public CreateAGNRectVeg()
            : base("Create AGN rectangular vegetation from the selected features.", new int[] { 1, 2, 3 })
        {
            AddArgumentDefinition(StepArgumentType.Filter, "filter", "Filter to select the features to create polygonal vegetation from.");
            AddArgumentDefinition(StepArgumentType.VegetationGUID, "vegGuid", "Optional ,the GUID of the polygonal vegetation type to use. To create FS2004 rectangular vegetation don't specify a GUID.");
            AddArgumentDefinition(StepArgumentType.String, "vegAttr", "Optional, the attribute that contins the GUID for the vegeation. The vegGuid is used as fallback when the feature doesn't have this attribute. Use cell.attr to use a attribute from the grid cell instead of hte feature.");
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            // The filter is used unchanged because only the bounding box is needed, so points and
            // lines can be selected as well.
            string filterString = arguments[0];
            // Without a vegGuid argument, the list holds the single value Guid.Empty, so the
            // fallback indexing below always has an entry to read.
            bool hasVecGuid = arguments.Length > 1;
            List<Guid> vegGuids = new List<Guid>();
            if (hasVecGuid)
            {
                var vegGuidsString = arguments[1].Split(';');
                foreach (var vegGuidString in vegGuidsString)
                {
                    vegGuids.Add(GUIDConverter.ParseGuid(vegGuidString));
                }
            }
            else
            {
                vegGuids.Add(Guid.Empty);
            }
            bool useAttr = false;
            string vegAttr = string.Empty;
            if (arguments.Length > 2)
            {
                useAttr = true;
                vegAttr = arguments[2];
            }

            RaiseEventLogMessage(string.Format("Creating autogen rectangular vegetation with filter {0}...", filterString));

            int numCells = cells.Count();
            int curCell = 0;
            int createdAutogen = 0;
            int fallbackCount = 0;
            var filterEval = new FilterEvaluator(filterString);

            Parallel.ForEach(cells, (cell) =>
            {
                var features = cell.FilteredFeatures(filterEval);

                if (features.Count > 0)
                {
                    var lod = TerrainLOD.GetFromCenterCoordinate(cell.Extends.Center, 15);
                    foreach (var feat in features)
                    {
                        var bbox = feat.GetBoundingBox();
                        var boxSize = bbox.max - bbox.min;
                        // A box with no extent in either axis, as from a single point, is widened
                        // by 0.00001 on each side, giving a size of 0.00002 in both axes. A box
                        // flat in only one axis is left as is.
                        if (boxSize.x == 0.0 && boxSize.y == 0.0)
                        {
                            bbox.min.x -= 0.00001;
                            bbox.min.y -= 0.00001;
                            bbox.max.x += 0.00001;
                            bbox.max.y += 0.00001;
                            boxSize = bbox.max - bbox.min;
                        }

                        var newPoly = new AGNRectangularVegetation();
                        cell.AutogenTile.AddObject(newPoly);
                        System.Threading.Interlocked.Increment(ref createdAutogen);

                        bool usedAttr = false;
                        if (useAttr)
                        {
                            if (vegAttr.StartsWith("cell."))
                            {
                                var attrName = vegAttr.Substring(5);
                                if (((Attributes)cell).HasAttribute(attrName))
                                {
                                    usedAttr = true;
                                    try
                                    {
                                        var guidsString = cell.GetAttribute(attrName).StringValue().Split(';');
                                        int randGuidIdx = 0;
                                        if (guidsString.Length > 1)
                                            randGuidIdx = RandomHelper.Instance.Next(0, guidsString.Length);
                                        newPoly.GUID = new Guid(guidsString[randGuidIdx]);
                                    }
                                    catch
                                    {
                                        usedAttr = false;
                                    }
                                }
                            }
                            else if (feat.HasAttribute(vegAttr))
                            {
                                usedAttr = Guid.TryParse(feat.GetAttribute(vegAttr).StringValue(), out Guid featureGuid);
                                if (usedAttr) newPoly.GUID = featureGuid;
                            }
                        }

                        if (!usedAttr)
                        {
                            if (useAttr)
                                ++fallbackCount;

                            int vegGuidIdx = 0;
                            if (vegGuids.Count > 1)
                                vegGuidIdx = RandomHelper.Instance.Next(0, vegGuids.Count);
                            newPoly.GUID = vegGuids[vegGuidIdx];
                        }

                        // The corner at bbox.min anchors the object. The offset is the box size
                        // measured in tile sizes, with y negated. A box 0.01 wide in a tile 0.02
                        // wide gives Offset.x 0.5.
                        newPoly.Position = lod.ToLocalCoordinatesCenter(bbox.min);
                        newPoly.Offset = new Vector3d(boxSize.x / lod.Size.x, -boxSize.y / lod.Size.y, 0);
                    }
                }

                RaiseProgressMessage(((double)curCell) / (double)numCells, "Creating AGNRectVeg");
                ++curCell;
            }
            );

            RaiseEventLogMessage(string.Format("Created {0} autogen objects", createdAutogen));
            if (fallbackCount > 0)
                RaiseEventLogMessage(string.Format("For {0} features reverted to default GUID instead of attribute", fallbackCount), EventLogLevel.Warning);
        }
    }


    /// <summary>
    /// Builds one row-house object per selected polygon, oriented by the feature's heading and
    /// sized by its length and width.
    /// </summary>
    class CreateAGNRowHouse : ProcStep
    {
        public CreateAGNRowHouse()
            : base("Create AGN row houses from the selected features.", new int[] { 1 })
        {
            AddArgumentDefinition(StepArgumentType.Filter, "filter", "Filter to select the features to create row houses from.");
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            // Besides polygons, only features whose FWIDTH and FLENGTH both exceed 1 are selected.
            string filterString = FilterEvaluator.LimitFilterToFeatureType(arguments[0], "POLYGON", "FWIDTH>1", "FLENGTH>1");
            int createdAutogen = 0;

            RaiseEventLogMessage(string.Format("Creating autogen row houses with filter {0}...", filterString));
            RaiseProgressMessage(0.0, "Creating autogen rowhouses");

            int numCells = cells.Count();
            int curCell = 0;
            var filterEval = new FilterEvaluator(filterString);

            Parallel.ForEach(cells, (cell) =>
            {
                var features = cell.FilteredFeatures(filterEval);

                if (features.Count > 0)
                {
                    var lod = TerrainLOD.GetFromCenterCoordinate(cell.Extends.Center, 15);

                    foreach (var feat in features)
                    {
                        // The centre of the minimum-area polygon's bounding box serves as the
                        // reference point for placing the house.
                        var center = feat.GetMinimumAreaPolygon().GetBoundingBox().Center;
                        var length = feat.GetSpecialAttributes("FLENGTH").DoubleValue();
                        var width = feat.GetSpecialAttributes("FWIDTH").DoubleValue();
                        // The heading is converted from degrees to radians, so 90 becomes π/2.
                        var heading = feat.GetSpecialAttributes("FHEADING").DoubleValue() * Math.PI / 180.0;

                        // dirTmp is the unit vector for the negated heading in the x-y plane. dir
                        // is its cross product with Vector3d.Up, and these two vectors carry the
                        // width and length of the footprint.
                        var dirTmp = new Vector3d(Math.Sin(-heading), Math.Cos(-heading), 0);
                        var dir = dirTmp.Cross(Vector3d.Up);
                        // The length term is divided by the cosine of the centre's latitude, so
                        // the same length yields a larger offset away from the equator. At 60° the
                        // cosine is 0.5 and length 100 gives 100 / 813.865 ≈ 0.1229, while width
                        // 100 gives 100 / 1220.80 ≈ 0.0819.
                        var offset = new Vector3d(length / (1627.73 * Math.Cos(center.y * Math.PI / 180.0)), width / 1220.80, 0.0);
                        // Moving back by half the offset along dir and along dirTmp places the
                        // position at a corner, so the footprint spans the computed centre.
                        var pos = lod.ToLocalCoordinatesCenter(center) - 0.5 * offset.x * dir - 0.5 * offset.y * dirTmp;

                        var agn = new AGNRowHouse();
                        agn.Position = pos;
                        agn.Direction = dir;
                        agn.Offset = offset;
                        cell.AutogenTile.AddObject(agn);
                        System.Threading.Interlocked.Increment(ref createdAutogen);
                    }
                }

                RaiseProgressMessage(((double)curCell) / (double)numCells, "Creating autogen rowhouses");
                ++curCell;
            }
            );

            RaiseEventLogMessage(string.Format("Created {0} rowhouse objects", createdAutogen));
        }
    }

    /// <summary>
    /// Adds a tagged copy of each selected polygon as a GPS water terrain-vector feature and leaves
    /// the source feature in place.
    /// </summary>
    class CreateTVecWaterPolyGPS : ProcStep
    {
        public CreateTVecWaterPolyGPS()
            : base("Create water GPS terrain vector polygons from the selected features.", new int[] { 1 }, SplitGridRequirement.None)
        {
            AddArgumentDefinition(StepArgumentType.Filter, "filter", "Filter to select the features to create terrain vectors from.");
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            // Features that already carry any TVECTYPE are excluded. The copies made here get one,
            // so running the step again does not copy them a second time.
            string filterString = FilterEvaluator.LimitFilterToFeatureType(arguments[0], "POLYGON", "NOT TVECTYPE=\"*\"");
            RaiseEventLogMessage(string.Format("Creating terrain vector GPS water polygons to features {0}", filterString));

            int count = 0;
            int curCell = 0;
            int numCells = cells.Count;
            var filterEval = new FilterEvaluator(filterString);

            Parallel.ForEach(cells, (cell) =>
            {
                var features = cell.FilteredFeatures(filterEval);
                // Copies are gathered here and appended with one AddRange after the loop, rather
                // than being added to cell.Features while the filtered features are being
                // enumerated.
                List<BaseFeature> newFeatures = new List<BaseFeature>();

                foreach (var feat in features)
                {
                    var newFeat = feat.Copy(false);
                    newFeatures.Add(newFeat);

                    newFeat.AddAttribute("TVECTYPE", "WATERPOLYGPS");
                    // The doubled braces in the format string are escapes, so the value is a fresh
                    // GUID wrapped in single braces. Each copy gets a different identifier.
                    newFeat.AddAttribute("Uuid", string.Format("{{{0}}}", Guid.NewGuid().ToString()));
                    System.Threading.Interlocked.Increment(ref count);
                }

                // Appending once per cell keeps the new features in the same cell as their
                // sources.
                cell.Features.AddRange(newFeatures);
                RaiseProgressMessage(((double)curCell) / (double)numCells, "Creating terrain vector GPS water polygon");
                ++curCell;
            }
            );

            // The total counts copies made across all cells, summed with Interlocked in the
            // parallel loop.
            RaiseEventLogMessage(string.Format("Added {0} terrain vector GPS water polygons", count));
        }
    }
}
