/*
 * Shared body for terrain vector steps whose only inputs are a filter and a guid; subclasses pass
 * the feature type to select and the vector type name. Each matching feature is copied and tagged
 * with TVECTYPE, Guid and a fresh braced Uuid. The copy is appended to its own cell after the loop
 * over that cell. Cells run in parallel, and the count uses Interlocked.
 */
using EvviRex.Interfaces.Events;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace EvviRex.scenProc.Steps
{
	public abstract class CreateTVecFeature : ProcStep
	{
		protected CreateTVecFeature(string name, string purpose, int[] numberAllowedAttributes) : base(name,
			purpose,
			numberAllowedAttributes,
			SplitGridRequirement.None,
			ProcStepStatus.Normal,
			"None")
		{

		}

		public void Process(List<GridCell> cells, string[] arguments, string featureType, string featureName)
		{
			// arguments[0] must be the filter and arguments[1] the guid, matching the definitions
			// each subclass adds.
			var featureFilter = FilterEvaluator.LimitFilterToFeatureType(arguments[0], featureType, "NOT TVECTYPE=\"*\"", "");
			var guid = arguments[1];
			var lcFeatureName = featureName.ToLower();
			var pluralLcFeatureName = MakePlural(lcFeatureName);

			RaiseEventLogMessage($"Creating terrain vector {pluralLcFeatureName} with guid {guid} to features {featureFilter}", EventLogLevel.Information);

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
					copyFeature.AddAttribute("TVECTYPE", featureName);
					copyFeature.AddAttribute("Guid", guid);
					copyFeature.AddAttribute("Uuid", $"{{{System.Guid.NewGuid()}}}");
					Interlocked.Increment(ref nFeaturesAdded);
				}

				cell.Features.AddRange(toBeAdded);
				RaiseProgressMessage(System.Convert.ToDouble(curCell) / System.Convert.ToDouble(numCells), "Creating terrain vector " + lcFeatureName);
				curCell++;
			});

			RaiseEventLogMessage($"Added {nFeaturesAdded} terrain vector {pluralLcFeatureName}", EventLogLevel.Information);
		}

		/// <summary>
		/// Builds the log wording. A name ending in y loses its trailing y and gains ies, so
		/// utility becomes utilities; any other name gets s, so road becomes roads.
		/// </summary>
		private static string MakePlural(string name)
		{
			if (name.EndsWith("y"))
				return name.Trim('y') + "ies";

			return name + "s";
		}
	}
}
