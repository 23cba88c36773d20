/*
 * Registers the stream step, which takes a filter and a guid and hands line features with the
 * STREAM vector name to the shared CreateTVecFeature.Process.
 */
using System.Collections.Generic;

namespace EvviRex.scenProc.Steps
{
	public class CreateTVecStream : CreateTVecFeature
	{
		public CreateTVecStream() : base("CreateTVecStream",
			"Create stream terrain vector lines from the selected features.",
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
			// STREAM is written as TVECTYPE, and its lowercase plural streams appears in the log
			// text.
			Process(cells, arguments, "LINE", VectorType.STREAM.ToString());
		}
	}
}
