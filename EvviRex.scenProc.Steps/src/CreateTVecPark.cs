/*
 * Registers the park step, which takes a filter and a guid and hands polygons with the PARK vector
 * name to the shared CreateTVecFeature.Process.
 */
using System.Collections.Generic;

namespace EvviRex.scenProc.Steps
{
	public class CreateTVecPark : CreateTVecFeature
	{
		public CreateTVecPark() : base("CreateTVecPark",
			"Create park terrain vector polygons from the selected features.",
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
			// Parks are taken from polygon features, so line features are not selected by this
			// step.
			Process(cells, arguments, "POLYGON", VectorType.PARK.ToString());
		}
	}
}
