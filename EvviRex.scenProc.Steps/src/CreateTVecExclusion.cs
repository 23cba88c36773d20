/*
 * Registers the exclusion step, which takes a filter and a guid and hands the work to the shared
 * CreateTVecFeature.Process, limited to polygons.
 */
using System.Collections.Generic;

namespace EvviRex.scenProc.Steps
{
	public class CreateTVecExclusion : CreateTVecFeature
	{
		public CreateTVecExclusion() : base("CreateTVecExclusion",
			"Create exclusion terrain vector polygons from the selected features.",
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
			// The uppercase enum name becomes the TVECTYPE value, and its lowercase form is used
			// in the log text.
			Process(cells, arguments, "POLYGON", VectorType.EXCLUSION.ToString());
		}
	}
}
