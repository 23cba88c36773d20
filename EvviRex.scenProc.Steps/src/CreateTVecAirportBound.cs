/*
 * Copies each polygon picked by the filter as an airport bound terrain vector, tags it with
 * TVECTYPE, the given guid and a fresh braced Uuid, and sets its elevation. Cells are processed in
 * parallel. Copies are collected per cell and appended after that cell's loop, and the added count
 * is kept with Interlocked.
 */
using EvviRex.Interfaces.Events;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;
using EvviRex.Utils;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;

namespace EvviRex.scenProc.Steps
{
	public class CreateTVecAirportBound : ProcStep
	{
		public CreateTVecAirportBound() : base("CreateTVecAirportBound",
			"Create airport bound terrain vector polygons from the selected features.",
			[3],
			SplitGridRequirement.None,
			ProcStepStatus.Normal,
			"None")
		{
			AddArgumentDefinition(StepArgumentType.Filter,
				"filter",
				"Filter to select the features to create terrain vectors from.");
			AddArgumentDefinition(StepArgumentType.TerrainTextureGUID,
				"guid",
				"The GUID of the terrain vector type to use.");
			AddArgumentDefinition(StepArgumentType.String,
				"elev",
				"The attribute containing the elevation of the water polygon. If an attribute with this name does not exist, the value will be parsed as elevation.");
		}

		public override void Process(List<GridCell> cells, string[] arguments)
		{
			var featureFilter = FilterEvaluator.LimitFilterToFeatureType(arguments[0], "POLYGON", "NOT TVECTYPE=\"*\"", "");
			var guid = arguments[1];
			var elevAttr = arguments[2];

			RaiseEventLogMessage($"Creating terrain vector airport bounds with guid {guid} to features {featureFilter}", EventLogLevel.Information);

			var nFeaturesAdded = 0;
			var curCell = 0;
			var numCells = cells.Count;

			var filterEval = new FilterEvaluator(featureFilter);

			Parallel.ForEach(cells, cell =>
			{
				var features = cell.FilteredFeatures(filterEval);
				var toBeAdded = new List<BaseFeature>();

				foreach (var feature in features)
				{
					var copyFeature = feature.Copy(false);
					toBeAdded.Add(copyFeature);
					copyFeature.AddAttribute("TVECTYPE", VectorType.AIRPORTBOUND.ToString());
					copyFeature.AddAttribute("Guid", guid);
					copyFeature.AddAttribute("Uuid", $"{{{System.Guid.NewGuid()}}}");
					Interlocked.Increment(ref nFeaturesAdded);

					// The elev argument is first tried as an attribute name on the original
					// feature and only otherwise parsed as a number, with 0.0 passed as the
					// fallback in both paths. For example, elev "ELEV" on a feature whose ELEV is
					// 12.5 gives 12.5, and elev "35" with no attribute of that name gives 35.
					double elevation;
					if (feature.HasAttribute(elevAttr))
					{
						elevation = feature.GetAttribute(elevAttr).DoubleValue(0.0);
					}
					else
					{
						elevation = Converter.ToDouble(elevAttr, 0.0);
					}

					// Elevation is read from the original feature but set only on the copy.
					copyFeature.SetElevation(elevation);
				}

				cell.Features.AddRange(toBeAdded);
				RaiseProgressMessage(System.Convert.ToDouble(curCell) / System.Convert.ToDouble(numCells), "Creating terrain vector airport bound");
				curCell++;
			});

			RaiseEventLogMessage($"Added {nFeaturesAdded} terrain vector airport bounds", EventLogLevel.Information);
		}
	}
}
