/*
 * Registers the road step, which takes a filter and a guid and hands line features with the ROAD
 * vector name to the shared CreateTVecFeature.Process.
 */
using System.Collections.Generic;

namespace EvviRex.scenProc.Steps
{
	public class CreateTVecRoad : CreateTVecFeature
	{
		public CreateTVecRoad() : base("CreateTVecRoad",
			"Create road terrain vector lines from the selected features.",
			[2])
		{
			AddArgumentDefinition(Arguments.StepArgumentType.Filter,
				"filter",
				"Filter to select the features to create terrain vectors from.");
			AddArgumentDefinition(Arguments.StepArgumentType.TerrainTextureGUID,
				"guid",
				"The GUID of the terrain vector type to use.");
		}

		public override void Process(List<DataModel.GridCell> cells, string[] arguments)
		{
			// Selects lines and writes ROAD as TVECTYPE, so the log lines speak of roads.
			Process(cells, arguments, "LINE", VectorType.ROAD.ToString());
		}
	}
}
