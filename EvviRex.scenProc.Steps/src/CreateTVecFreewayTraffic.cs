/*
 * Copies each line picked by the filter as a freeway traffic terrain vector carrying a lane count,
 * a traffic direction and a fresh braced Uuid. The lane count comes from an optional per-feature
 * attribute, with the numLanes argument as the default. Features that had to fall back are counted
 * and reported as a warning at the end. Cells are processed in parallel, so both counters use
 * Interlocked.
 */
using EvviRex.Interfaces.Events;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace EvviRex.scenProc.Steps
{
	public class CreateTVecFreewayTraffic : ProcStep
	{
		public CreateTVecFreewayTraffic() : base("CreateTVecFreewayTraffic",
			"Create freeway traffic terrain vector lines from the selected features.",
			[3, 4],
			SplitGridRequirement.None,
			ProcStepStatus.Normal,
			"None")
		{
			AddArgumentDefinition(StepArgumentType.Filter,
				"filter",
				"Filter to select the features to create terrain vectors from.");
			AddArgumentDefinition(StepArgumentType.Number,
				"numLanes",
				"The number of lanes of the road.");
			AddArgumentDefinition(StepArgumentType.TrafficDirection,
				"direction",
				"The direction of the traffic. Use F for from the first point of the line and T for towards the first point of hte line.");
			AddArgumentDefinition(StepArgumentType.String,
				"attrLanes",
				"Optional, the attribute that contains the number of lanes. If this attribute does not exist the value given in numLanes is used as default.");
		}

		public override void Process(List<GridCell> cells, string[] arguments)
		{
			var featureFilter = FilterEvaluator.LimitFilterToFeatureType(arguments[0], "LINE", "NOT TVECTYPE=\"*\"", "");
			// Convert.ToInt32 throws on text that is not an integer, so a bad numLanes stops the
			// step before any feature is copied.
			var numLanes = System.Convert.ToInt32(arguments[1]);
			var direction = arguments[2];

			var lanesAttr = string.Empty;

			// The step accepts three or four arguments. With three, lanesAttr stays empty and
			// every feature gets numLanes.
			if (arguments.Length > 3)
			{
				lanesAttr = arguments[3];
			}

			RaiseEventLogMessage($"Creating terrain vector freeway traffic with {numLanes} lanes and direction {direction} to features {featureFilter}", EventLogLevel.Information);

			var nFeaturesAdded = 0;
			var curCell = 0;
			var numCells = cells.Count;
			var fallbackCount = 0;

			var filterEval = new FilterEvaluator(featureFilter);

			Parallel.ForEach(cells, cell =>
			{
				var features = cell.FilteredFeatures(filterEval);
				var toBeAdded = new List<BaseFeature>();

				foreach (var origFeature in features)
				{
					var copyFeature = origFeature.Copy(false);
					toBeAdded.Add(copyFeature);
					copyFeature.AddAttribute("TVECTYPE", VectorType.FREEWAYTRAFFIC.ToString());

					if (lanesAttr != string.Empty && origFeature.HasAttribute(lanesAttr))
					{
						copyFeature.AddAttribute("NumberOfLanes", origFeature.GetAttribute(lanesAttr).IntegerValue(0));
					}
					else
					{
						// A fallback is counted only when an attribute name was given but this
						// feature lacks it. With attribute lanes and 3 of 10 features missing it,
						// the warning reports 3.
						if (lanesAttr != string.Empty)
							Interlocked.Increment(ref fallbackCount);

						copyFeature.AddAttribute("NumberOfLanes", numLanes);
					}
					
					copyFeature.AddAttribute("TrafficDirection", direction);
					copyFeature.AddAttribute("Uuid", $"{{{System.Guid.NewGuid()}}}");

					Interlocked.Increment(ref nFeaturesAdded);
				}

				cell.Features.AddRange(toBeAdded);
				RaiseProgressMessage(System.Convert.ToDouble(curCell) / System.Convert.ToDouble(numCells), "Creating terrain vector freeway traffic");
				curCell++;
			});

			RaiseEventLogMessage($"Added {nFeaturesAdded} terrain vector freeway traffic", EventLogLevel.Information);
			if (fallbackCount > 0)
			{
				RaiseEventLogMessage($"For {fallbackCount} features reverted to default lane count instead of attribute", EventLogLevel.Warning);
			}
		}
	}
}
