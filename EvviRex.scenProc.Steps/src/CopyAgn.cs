/*
 * Copies one AGN file for each grid cell that passes the filter, from the source folder to the
 * target folder. The file name comes from the TerrainLod entry at the cell's center. Cells are
 * handled in parallel, and a cell with no source file is skipped without a message.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using EvviRex.Autogen;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;

namespace EvviRex.scenProc.Steps
{
    public class CopyAgn : ProcStep
    {
        public CopyAgn()
            : base("CopyAGN", "Copy the AGN file for this gridcell from one folder to another.",
                new [] { 3 }, SplitGridRequirement.None, ProcStepStatus.Normal, "None")
        {
            // The order of these definitions matches the indexes Process reads: filter at 0, from
            // at 1, to at 2.
            AddArgumentDefinition(StepArgumentType.Filter, "filter", "Filter to select cells to process");
            AddArgumentDefinition(StepArgumentType.Folder, "from", "The folder to copy the AGN files from.");
            AddArgumentDefinition(StepArgumentType.Folder, "to", "The folder to copy the AGN files to.");
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            string filter = arguments[0];
            string fromFolder = arguments[1];
            string toFolder = arguments[2];

            RaiseEventLogMessage($"copying AGN files from {fromFolder} to {toFolder}");

            Parallel.ForEach(cells, (GridCell cell) =>
            {
                // A new evaluator is built for each cell, so the parallel tasks share no
                // evaluator.
                FilterEvaluator filterEvaluator = new FilterEvaluator(filter, FilterEvaluator.FilterObjectType.Cell);
                if (!filterEvaluator.MatchesFilter(cell))
                {
                    return;
                }

                string terrainModelName = TerrainLod.GetFromCenterCoordinate(cell.Extends.Center).Name + "an";

                // Both folders use the same name, so the copy keeps the file name.
                string fromFilename = Path.Combine(fromFolder, Path.ChangeExtension(terrainModelName, ".agn"));
                string toFilename = Path.Combine(toFolder, Path.ChangeExtension(terrainModelName, ".agn"));

                if (File.Exists(fromFilename))
                {
                    // An existing target file is replaced.
                    File.Copy(fromFilename, toFilename, overwrite: true);
                }
            });
        }

    }
}
