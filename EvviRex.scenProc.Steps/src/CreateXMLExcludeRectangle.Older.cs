using EvviRex.LicenseHelper;
using EvviRex.ObjectModel3D;
using EvviRex.scenProc.DataModel;
using EvviRex.Utils;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace EvviRex.scenProc.Steps
{
    /// <summary>
    /// This processing step creates xml exclude rectangles from features that exist in the grid cells.
    /// </summary>
    internal class CreateXMLExcludeRectangle : ProcStep
    {
        /// <summary>
        /// The constructor defines the number of arguemnts and its types.
        /// </summary>
        public CreateXMLExcludeRectangle() :
            base(
                "Create XML exclude rectangles from the selected features.",
                new int[] { 2 },
                SplitGridRequirement.None,
                ProcStepStatus.Normal,
                ProductFeatures.XSCENERY_EDITOR,
                "None"
            )
        {
            AddArgumentDefinition(StepArgumentType.Filter, "filter", "Filter to select the features to create an XML exclude rectangle from.");
            AddArgumentDefinition(StepArgumentType.XMLExcludeType, "type", "Exclude type, possible values are: EXCLUDE_ALL, EXCLUDE_BEACON, EXCLUDE_EFFECTS, EXCLUDE_EXTRUSION_BRIDGES, EXCLUDE_GENERIC_BUILDINGS, EXCLUDE_LIBRARY_OBJECTS, EXCLUDE_TAXIWAY_SIGNS, EXCLUDE_TRIGGER_OBJECTS, EXCLUDE_WINDSOCK_OBJECTS.");
        }

        /// <summary>
        /// Processes all grid cells with the step.
        /// </summary>
        /// <param name="cells">The list of grid cells to process.</param>
        /// <param name="arguments">The passed arguments.</param>
        public override void Process(List<GridCell> cells, string[] arguments)
        {
            string filter = arguments[0];
            string excludeType = arguments[1];

            // Parse the exclusion flags as comma separated list if flags are provided
            ExclusionRectangle.EExclusionFlags excludeFlags = SetExcludeFlags(excludeType);

            int createdExcludes = 0;

            RaiseEventLogMessage($"Creating XML exclude rectangles with filter {filter}...", EventLogLevel.Information);

            // create the filter
            FilterEvaluator filterEval = new FilterEvaluator(filter, FilterEvaluator.FilterObjectType.Features);

            // process the cells
            Parallel.ForEach(cells, cell =>
            {
                // get the filtered features
                List<BaseFeature> filteredFeatures = cell.FilteredFeatures(filterEval);

                // process the features
                foreach (BaseFeature feature in filteredFeatures)
                {
                    // The rectangle is the feature's axis-aligned bounding box, with y as latitude
                    // and x as longitude, so it can cover much more area than a diagonal or
                    // irregular feature.
                    var BBox = feature.GetBoundingBox();

                    // create rectangle coordinates from the feature's bounding box
                    ExclusionRectangle rectangle = new ExclusionRectangle();
                    rectangle.LatitudeMinimum = BBox.min.y;
                    rectangle.LatitudeMaximum = BBox.max.y;

                    rectangle.LongitudeMinimum = BBox.min.x;
                    rectangle.LongitudeMaximum = BBox.max.x;

                    rectangle.ExclusionFlags = excludeFlags;

                    // add the new exclude rectangle to the scenery
                    cell.Scenery.AddItem(rectangle);

                    // update the progress
                    Interlocked.Increment(ref createdExcludes);
                }
            });

            RaiseEventLogMessage($"Created {createdExcludes} XML exclude rectangles", EventLogLevel.Information);
        }

        /// <summary>
        /// Each flag is matched by substring, so any separator works and unknown words are ignored.
        /// Text with no known name gives no flags at all.
        /// </summary>
        private static ExclusionRectangle.EExclusionFlags SetExcludeFlags(string excludeType)
        {
            ExclusionRectangle.EExclusionFlags excludeFlags = (ExclusionRectangle.EExclusionFlags)0;
            // Contains is case sensitive, so lowercase names match nothing.
            if (excludeType.Contains("EXCLUDE_ALL")) excludeFlags |= ExclusionRectangle.EExclusionFlags.Exclude_All;
            if (excludeType.Contains("EXCLUDE_BEACON")) excludeFlags |= ExclusionRectangle.EExclusionFlags.Exclude_Beacon;
            if (excludeType.Contains("EXCLUDE_EFFECTS")) excludeFlags |= ExclusionRectangle.EExclusionFlags.Exclude_Effects;
            if (excludeType.Contains("EXCLUDE_EXTRUSION_BRIDGES")) excludeFlags |= ExclusionRectangle.EExclusionFlags.Exclude_ExtrusionBridges;
            if (excludeType.Contains("EXCLUDE_GENERIC_BUILDINGS")) excludeFlags |= ExclusionRectangle.EExclusionFlags.Exclude_GenericBuildings;
            if (excludeType.Contains("EXCLUDE_LIBRARY_OBJECTS")) excludeFlags |= ExclusionRectangle.EExclusionFlags.Exclude_LibraryObjects;
            if (excludeType.Contains("EXCLUDE_TAXIWAY_SIGNS")) excludeFlags |= ExclusionRectangle.EExclusionFlags.Exclude_TaxiwaySigns;
            if (excludeType.Contains("EXCLUDE_TRIGGER_OBJECTS")) excludeFlags |= ExclusionRectangle.EExclusionFlags.Exclude_TriggerObjects;
            if (excludeType.Contains("EXCLUDE_WINDSOCK_OBJECTS")) excludeFlags |= ExclusionRectangle.EExclusionFlags.Exclude_WindsockObjects;
            return excludeFlags;
        }
    }
}
