/*
 * Implements UNLOADXMLOBJECTS, a step with no arguments that empties the generated scenery of
 * every grid cell. Process visits the cells in parallel and adds each cell's effect and placement
 * counts to a shared total. It then clears that cell's scenery and reports progress. Once all
 * cells are done, it logs how many objects were removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EvviRex.scenProc;
using EvviRex.Interfaces;

namespace EvviRex.scenProc
{
    public class UnloadXMLObjects : ProcStep
    {
        public override string Name()
        {
            return "UNLOADXMLOBJECTS";
        }

        public override string SampleLine()
        {
            return "UNLOADXMLOBJECTS";
        }

        public override string DescriptionText()
        {
            return @"Unload all generated XML objects from memory. This
can be used to free memory when you don't need these
objects later on in your script or when you want to
write a different BGL with other objects";
        }

        public override ProcStepStatus Status()
        {
            return ProcStepStatus.Normal;
        }

        public override string DepricatedReplacedBy()
        {
            return string.Empty;
        }

        public override void Clean()
        {
        }

        public override int MinimumAttributes()
        {
            return 0;
        }

        public override int MaximumAttributes()
        {
            // With both limits at 0, Validate rejects any argument and logs "UNLOADXMLOBJECTS
            // requires 0 arguments".
            return 0;
        }

        public override SplitGridRequirement GetSplitGridRequirement()
        {
            return SplitGridRequirement.None;
        }

        public override AttributeType GetAttributeType(int attributeNum)
        {
            return AttributeType.None;
        }

        /// <summary>
        /// This returns an empty dictionary, the same result as the base implementation.
        /// </summary>
        public override Dictionary<string, List<string>> ScanAttributes(string[] arguments)
        {
            return new Dictionary<string, List<string>>();
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            RaiseEventLogMessage("Removing XML objects", EventLogLevel.Info);

            int removed = 0;
            int curCell = 0;
            int numCells = cells.Count;
            Parallel.ForEach(cells, cell =>
            {
                // The counts are read before ClearScenery, so the total covers what the cell held.
                // Interlocked keeps the shared total consistent across parallel cells.
                Interlocked.Add(ref removed, cell.Scenery.EffectList.Count + cell.Scenery.PlacementList.Count);
                cell.ClearScenery();
                // As in the other steps, the fraction uses curCell before it is incremented.
                RaiseProgressMessage(Convert.ToDouble(curCell) / Convert.ToDouble(numCells), "Removing XML objects");
                curCell++;
            });

            // The logged number is the sum of effects and placements over all cells.
            RaiseEventLogMessage(string.Format("Removed {0} XML objects", removed), EventLogLevel.Info);
        }
    }
}
