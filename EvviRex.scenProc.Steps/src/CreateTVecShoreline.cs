/*
 * Registers the shoreline step, which takes a filter and a guid and has the shared
 * CreateTVecFeature.Process copy and tag the selected features.
 */
using EvviRex.Interfaces.Events;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;
using System.Collections.Generic;

namespace EvviRex.scenProc.Steps
{
	public class CreateTVecShoreline : CreateTVecFeature
	{
		public CreateTVecShoreline() : base("CreateTVecShoreline",
			"Create shoreline terrain vector lines from the selected features.",
			[2])
		{
			AddArgumentDefinition(StepArgumentType.Filter,
				"filter",
				"Filter to select the features to create terrain vectors from.");
			AddArgumentDefinition(StepArgumentType.TerrainTextureGUID,
				"guid",
				"The GUID of the terrain vector type to use.");
		}

		public override void Process(List<GridCell> cells, string[] arguments)
		{
			// Shorelines are taken from line features, not polygons, and every copy is tagged
			// SHORELINE.
			Process(cells, arguments, "LINE", VectorType.SHORELINE.ToString());
		}
	}
}
