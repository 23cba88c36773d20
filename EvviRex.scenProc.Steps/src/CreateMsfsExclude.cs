/*
 * Turns each polygon picked by the filter into an MSFS exclude terrain vector. Each match is
 * copied, tagged with TVECTYPE and a set of exclusion flags, and the copy is appended to the same
 * cell next to the original. The options string is read once into an exclusion bit sum and four
 * 0/1 building and TIN flags, and every copy shares these values. Cells are handled in parallel,
 * so the added-feature count goes through Interlocked.
 */
using EvviRex.Interfaces.Events;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace EvviRex.scenProc.Steps
{
	public class CreateMsfsExclude : ProcStep
	{
		public CreateMsfsExclude() : base("CreateMSFSExclude",
			"Create MSFS exclude polygons (terrain vector style) from the selected features.",
			[2],
			SplitGridRequirement.None,
			ProcStepStatus.Normal,
			"None")
		{
			AddArgumentDefinition(StepArgumentType.Filter,
				"filter",
				"Filter to select the features to create exclude polygons from.");
			AddArgumentDefinition(StepArgumentType.MsfsExcludeOptions,
				"excludeOptions",
				"Options to specify what should be excluded.");
		}

		public override void Process(List<GridCell> cells, string[] arguments)
		{
			// The polygon type and the clause NOT TVECTYPE="*" are passed along to narrow the user
			// filter against features that already have a TVECTYPE.
			var featureFilter = FilterEvaluator.LimitFilterToFeatureType(arguments[0], "POLYGON", "NOT TVECTYPE=\"*\"", "");
			var featureExclusionOptions = arguments[1];

			// Calc options
			var excludeOsmBuilding = 0;
			var exlcudeMsBuilding = 0;
			var exlcudeDetectedBuilding = 0;
			var excludeTin = 0;
			var exclusion = 0;

			if (featureExclusionOptions.Contains(MsfsExcludeOptionsValues.EXCLUDE_ROAD.ToString()))
				exclusion += 1;
			if (featureExclusionOptions.Contains(MsfsExcludeOptionsValues.EXCLUDE_STREET_LIGHT.ToString()))
				exclusion += 2;
			if (featureExclusionOptions.Contains(MsfsExcludeOptionsValues.EXCLUDE_POWER_LINE.ToString()))
				exclusion += 4;
			if (featureExclusionOptions.Contains(MsfsExcludeOptionsValues.EXCLUDE_FEATURE_POINT.ToString()))
				exclusion += 8;
			// The three building flags and the TIN flag are each 0 or 1, not bits of Exclusion,
			// and each is written as its own attribute.
			if (featureExclusionOptions.Contains(MsfsExcludeOptionsValues.EXCLUDE_DETECTED_BUILDING.ToString()))
				exlcudeDetectedBuilding = 1;
			if (featureExclusionOptions.Contains(MsfsExcludeOptionsValues.EXCLUDE_MS_BUILDING.ToString()))
				exlcudeMsBuilding = 1;
			if (featureExclusionOptions.Contains(MsfsExcludeOptionsValues.EXCLUDE_OSM_BUILDING.ToString()))
				excludeOsmBuilding = 1;
			if (featureExclusionOptions.Contains(MsfsExcludeOptionsValues.EXCLUDE_TIN.ToString()))
				excludeTin = 1;

			RaiseEventLogMessage($"Creating MSFS exclude polyons from features {featureFilter}", EventLogLevel.Information);

			var nFeaturesAdded = 0;
			var curCell = 0;
			var numCells = cells.Count;

			var filterEval = new FilterEvaluator(featureFilter);

			Parallel.ForEach(cells, cell =>
			{
				var features = cell.FilteredFeatures(filterEval);
				// Copies are gathered here and appended only after the loop, so the cell's feature
				// list does not change while its filtered features are being walked.
				var toBeAdded = new List<BaseFeature>();

				foreach (var feature in features)
				{
					var copyFeature = feature.Copy(false);
					toBeAdded.Add(copyFeature);
					copyFeature.AddAttribute("TVECTYPE", VectorType.MSFS_EXCLUDE.ToString());
					copyFeature.AddAttribute("Guid", $"{{{System.Guid.Empty}}}");
					copyFeature.AddAttribute("Uuid", $"{{{System.Guid.NewGuid()}}}");
					copyFeature.AddAttribute("version", "0.3.0");
					copyFeature.AddAttribute("Exclusion", exclusion);
					copyFeature.AddAttribute("DBuilding", exlcudeDetectedBuilding);
					copyFeature.AddAttribute("MSBuilding", exlcudeMsBuilding);
					copyFeature.AddAttribute("OBuilding", excludeOsmBuilding);
					copyFeature.AddAttribute("ExcludeTIN", excludeTin);
					Interlocked.Increment(ref nFeaturesAdded);
				}

				cell.Features.AddRange(toBeAdded);
				// Progress is the count of cells taken so far divided by the total, read before
				// the increment, so a count of 2 with 8 cells reports 0.25.
				RaiseProgressMessage(System.Convert.ToDouble(curCell) / System.Convert.ToDouble(numCells), "Creating MSFS exclude polygons");
				curCell++;
			});

			RaiseEventLogMessage($"Added {nFeaturesAdded} MSFS exlcude polygons", EventLogLevel.Information);
		}
	}
}
