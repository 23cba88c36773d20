/*
 * Writes two vegetation classes, their split, a maximum density, and a minimum and maximum height
 * for each class onto the AutogenTile of every grid cell matching the filter. Cells are handled in
 * parallel, each with its own FilterEvaluator. A shared counter, raised with
 * Interlocked.Increment, gives the number of cells logged at the end.
 */
using System;
using System.Collections.Generic;
using EvviRex.Utils;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Utils;

namespace EvviRex.scenProc.Steps
{
    class SetAGNVegetationSettings : ProcStep
    {
        public SetAGNVegetationSettings() : base("Set the AGN vegetation settings for the selected grid cells.", new int[] { 7 }, SplitGridRequirement.After, ProcStepStatus.Normal)
        {
            AddArgumentDefinition(StepArgumentType.Filter, "filter", "Filter to select the cells for which the vegetation settings will be set.");
            AddArgumentDefinition(StepArgumentType.VegetationClass, "vegClass1", "The first vegetation class");
            AddArgumentDefinition(StepArgumentType.VegetationClass, "vegClass2", "The second vegetation class");
            AddArgumentDefinition(StepArgumentType.Number, "percentClass1", "The vegetation distribution between the two classes (value between 0.0 and 1.0).");
            AddArgumentDefinition(StepArgumentType.Number, "density", "The vegetation density (value between 0.0 and 1.0).");
            AddArgumentDefinition(StepArgumentType.Number2, "class1min;class1max", "The minimum and maximum vegetation height for the first class.");
            AddArgumentDefinition(StepArgumentType.Number2, "class2min;class2max", "The minimum and maximum vegetation height for the second class.");
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            //read args
            string filter = arguments[0];
            string vegClass1 = arguments[1];
            string vegClass2 = arguments[2];
            string percentVeg1 = arguments[3];
            string density = arguments[4];
            // Both height arguments must split on ';' into at least two parts, e.g. "5;12" gives a
            // minimum of 5 and a maximum of 12; any further parts are ignored.
            string[] class1Heights = arguments[5].Split(new char[] { ';' });
            string[] class2Heights = arguments[6].Split(new char[] { ';' });
            int numVeg = 0;

            RaiseEventLogMessage("Setting autogen vegetation settings...", Interfaces.EventLogLevel.Minimal);
            System.Threading.Tasks.Parallel.ForEach(cells, cell => 
            {
                if (new FilterEvaluator(filter, FilterEvaluator.FilterObjectType.GridCell).MatchesFilter(cell))
                {
                    System.Threading.Interlocked.Increment(ref numVeg);
                    cell.AutogenTile.VegetationClass1 = Convert.ToInt32(vegClass1);
                    cell.AutogenTile.VegetationClass2 = Convert.ToInt32(vegClass2);
                    // percentClass1 goes to PercentageVegetationClass1 and density to
                    // MaximumVegetationDensity, both as parsed, without being scaled.
                    cell.AutogenTile.PercentageVegetationClass1 = Converter.ToDouble(percentVeg1);
                    cell.AutogenTile.MaximumVegetationDensity = Converter.ToDouble(density);
                    cell.AutogenTile.VegetationClass1MinHeight = Converter.ToDouble(class1Heights[0]);
                    cell.AutogenTile.VegetationClass1MaxHeight = Converter.ToDouble(class1Heights[1]);
                    cell.AutogenTile.VegetationClass2MinHeight = Converter.ToDouble(class2Heights[0]);
                    cell.AutogenTile.VegetationClass2MaxHeight = Converter.ToDouble(class2Heights[1]);
                }
            });

            RaiseEventLogMessage(string.Format("Set vegetation settings for {0} cells", numVeg), Interfaces.EventLogLevel.Minimal);
        }
    }
}
