/*
 * Writes one fixed set of autogen vegetation parameters onto each grid cell that matches a cell
 * filter. Before the loop, Process only reads the arguments and splits the two height ranges on
 * ';'. Numeric conversion happens for each matching cell inside a parallel loop, and an
 * interlocked counter feeds the closing log message.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading.Tasks;
using System.Threading;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;
using EvviRex.Interfaces.Events;
using EvviRex.Utils;

namespace EvviRex.scenProc.Steps
{
    /// <summary>
    /// SetAGNVegetationSettings
    /// </summary>
    partial class SetAgnVegetationSettings : ProcStep
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SetAgnVegetationSettings() :
            base("SetAGNVegetationSettings", "Set the AGN vegetation settings for the selected grid cells.",
                new int[] { 7 }, SplitGridRequirement.After, ProcStepStatus.Normal, "None")
        {
            this.AddArgumentDefinition(StepArgumentType.Filter, "filter", "Filter to select the cells for which the vegetation settings will be set.");
            this.AddArgumentDefinition(StepArgumentType.VegetationClass, "vegClass1", "The first vegetation class");
            this.AddArgumentDefinition(StepArgumentType.VegetationClass, "vegClass2", "The second vegetation class");
            // The 0.0 to 1.0 range is only described here. Process passes the parsed value on
            // without clamping it.
            this.AddArgumentDefinition(StepArgumentType.Number, "percentClass1", "The vegetation distribution between the two classes (value between 0.0 and 1.0).");
            this.AddArgumentDefinition(StepArgumentType.Number, "density", "The vegetation density (value between 0.0 and 1.0).");
            // A Number2 argument carries two values joined by ';'. Process splits it into the
            // minimum and maximum height.
            this.AddArgumentDefinition(StepArgumentType.Number2, "class1min;class1max", "The minimum and maximum vegetation height for the first class.");
            this.AddArgumentDefinition(StepArgumentType.Number2, "class2min;class2max", "The minimum and maximum vegetation height for the second class.");
        }

        /// <summary>
        /// Process the step
        /// </summary>
        /// <param name="cells">Grid cells</param>
        /// <param name="arguments">Arguments</param>
        public override void Process(List<GridCell> cells, string[] arguments)
        {
            string filter = arguments[(int)Args.Filter];
            string vegClass1 = arguments[(int)Args.VegClass1];
            string vegClass2 = arguments[(int)Args.VegClass2];
            string percentVeg1 = arguments[(int)Args.PercentVeg1];
            string density = arguments[(int)Args.Density];
            // Each height argument needs at least two ';'-separated parts. With fewer parts, the
            // [1] index throws inside the loop for the first matching cell. For example, "2;8"
            // gives a minimum of 2 and a maximum of 8.
            string[] class1Heights = arguments[(int)Args.Class1Heights].Split(';');
            string[] class2Heights = arguments[(int)Args.Class2Heights].Split(';');
            int numVeg = 0;

            RaiseEventLogMessage("Setting autogen vegetation settings...", EventLogLevel.Information);
            
            Parallel.ForEach(cells, cell =>
                {
                    // A new evaluator is built per cell, so parallel iterations do not share one.
                    FilterEvaluator filterEval = new FilterEvaluator(filter, FilterEvaluator.FilterObjectType.Cell);

                    if (filterEval.MatchesFilter(cell))
                    {
                        // Interlocked keeps the count exact while several threads match cells at
                        // once.
                        Interlocked.Increment(ref numVeg);
                        cell.AutogenTile.VegetationClass1 = Convert.ToInt32(vegClass1);
                        cell.AutogenTile.VegetationClass2 = Convert.ToInt32(vegClass2);
                        // The same argument strings are converted again for every matching cell,
                        // so each matched tile receives identical values.
                        cell.AutogenTile.PercentageVegetationClass1 = Converter.ToDouble(percentVeg1, 0.0, true);
                        cell.AutogenTile.MaximumVegetationDensity = Converter.ToDouble(density, 0.0, true);
                        cell.AutogenTile.VegetationClass1MinHeight = Converter.ToDouble(class1Heights[0], 0.0, true);
                        cell.AutogenTile.VegetationClass1MaxHeight = Converter.ToDouble(class1Heights[1], 0.0, true);
                        cell.AutogenTile.VegetationClass2MinHeight = Converter.ToDouble(class2Heights[0], 0.0, true);
                        cell.AutogenTile.VegetationClass2MaxHeight = Converter.ToDouble(class2Heights[1], 0.0, true);
                    }
                });

            // The count is read after the parallel loop has completed, so it includes every
            // matching cell.
            RaiseEventLogMessage(String.Format("Set vegetation settings for {0} cells", numVeg), EventLogLevel.Information);
        }
    }
}
