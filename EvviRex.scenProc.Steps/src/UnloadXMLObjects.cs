/*
 * Empties the placed objects from every grid cell in parallel and logs how many were removed. Each
 * cell's effect and placement counts are added to a shared tally before its scenery is cleared,
 * and a second shared counter drives progress reporting.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using EvviRex.LicenseHelper;
using EvviRex.scenProc.DataModel;
using EvviRex.AutogenConfiguration;
using EvviRex.FSUtils;
using EvviRex.scenProc.Graphics;
using EvviRex.scenProc.Steps.Arguments;
using EvviRex.Interfaces;
using EvviRex.Autogen;
using EvviRex.Geometry;
using EvviRex.Geometry.sceneryObjects;
using EvviRex.Coordinates;
using EvviRex.Utils.AF2;
using EvviRex.Utils;
using GeoAPI.Geometries;
using System.Collections.Concurrent;
using NetTopologySuite.Geometries;
using EvviRex.ObjectConverter;

namespace EvviRex.scenProc.Steps
{
    /// <summary>
    /// Unloads all XML-objects in a scenery
    /// </summary>
    public class UnloadXMLObjects : ProcStep
    {
        /// <summary>
        /// Create UnloadXMLObjects processing step
        /// </summary>
        public UnloadXMLObjects() : base("Unload all created XML objects from memory.", new int[] { 0 }, SplitGridRequirement.None, ProcStepStatus.Normal, ProductFeatures.Free, "None")
        {
        }

        /// <summary>
        /// Main step function
        /// </summary>
        /// <param name="cells">Cells to process</param>
        /// <param name="arguments">Step argument</param>
        public override void Process(List<GridCell> cells, String[] arguments)
        {
            RaiseEventLogMessage("Removing XML objects", EventLogLevel.info);

            int removed = 0;
            int curCell = 0;
            int numCells = cells.Count;

            // An empty cell list runs no iterations, so the progress division never happens and
            // zero is logged.
            Parallel.ForEach(cells, (cell) =>
            {
                // Counts must be read before ClearScenery empties the lists, and Interlocked keeps
                // concurrent additions from being lost.
                _ = Interlocked.Add(ref removed, cell.Scenery.EffectList.Count + cell.Scenery.PlacementList.Count);
                cell.ClearScenery();
                // This uses the counter before this cell's increment, so the fraction stays below
                // 1, for example at most 0.75 for four cells.
                RaiseProgressMessage(Convert.ToDouble(curCell) / Convert.ToDouble(numCells), "Removing XML objects");
                Interlocked.Increment(ref curCell);
            });

            RaiseEventLogMessage(String.Format("Removed {0} XML objects", removed), EventLogLevel.info);
        }
    }
}
