/*
 * Copies one AGN file for each grid cell that matches a cell filter, from a source folder into a
 * target folder. The three arguments are read by position as the filter, the source folder and the
 * target folder. Cells are handled in parallel, and the file name comes from the cell's level-15
 * terrain tile.
 */
using EvviRex.Autogen;
using EvviRex.Interfaces;
using EvviRex.scenProc.DataModel;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace EvviRex.scenProc.Steps
{
    /// <summary>
    /// Copy the AGN file, if it exist, for a given grid cell from one folder to another.
    /// </summary>
    public class CopyAGN : ProcStep
    {
        #region Constructor
        public CopyAGN() : base("Copy the AGN file for this gridcell from one folder to another.", new int[] { 3 }, SplitGridRequirement.None)
        {
            AddArgumentDefinition(StepArgumentType.Filter, "filter", "Filter to select cells to process");
            AddArgumentDefinition(StepArgumentType.Folder, "from", "The folder to copy the AGN files from.");
            AddArgumentDefinition(StepArgumentType.Folder, "to", "The folder to copy the AGN files to.");
        }
        #endregion
        #region Public Methods
        public override void Process(List<GridCell> cells, string[] arguments)
        {
            string filter = arguments[0];
            string fromFolder = arguments[1];
            string toFolder = arguments[2];
            RaiseEventLogMessage($"copying AGN files from {fromFolder} to {toFolder}", EventLogLevel.Notice);
            // Each parallel iteration builds its own FilterEvaluator from the filter text, so no
            // evaluator instance is shared between threads.
            Parallel.ForEach(cells, (cell) =>
            {
                FilterEvaluator filterEvaluator = new FilterEvaluator(filter, FilterEvaluator.FilterObjectType.GridCell);
                if (filterEvaluator.MatchesFilter(cell))
                {
                    // The tile name gets "an" appended and then the agn extension, so a tile named
                    // X gives Xan.agn in both folders.
                    string agnName = TerrainLOD.GetFromCenterCoordinate(cell.Extends.Center, 15).Name + "an";
                    string sourcePath = Path.Combine(fromFolder, Path.ChangeExtension(agnName, "agn"));
                    string destPath = Path.Combine(toFolder, Path.ChangeExtension(agnName, "agn"));
                    // A cell with no source file is skipped without any message, and an existing
                    // destination file is overwritten.
                    if (File.Exists(sourcePath))
                    {
                        File.Copy(sourcePath, destPath, true);
                    }
                }
            });
        }
        #endregion
    }
}
