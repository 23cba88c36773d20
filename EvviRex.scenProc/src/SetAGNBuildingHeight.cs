/*
 * For every grid cell whose centre passes the filter, this step writes four building-height shares
 * into the cell's autogen tile. The host can use the metadata methods (name, sample line, argument
 * count and argument types) to check a script line, then calls Process with the cells and the two
 * arguments. Process visits the cells in parallel and counts the ones it changes for the closing
 * log message.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using System.Windows.Forms;
using EvviRex.ObjectWriter;
using EvviRex.Interfaces;
using EvviRex.ObjectModel3D;
using EvviRex.TextureLoader;
using EvviRex.Utils;


namespace EvviRex.scenProc
{


    class SetAGNBuildingHeight : ProcStep
    {
        public override string Name()
        {
            return "SETAGNBUILDINGHEIGHT";
        }

        public override string SampleLine()
        {
            return "SETAGNBUILDINGHEIGHT|filter|heights";
        }

        public override string DescriptionText()
        {
            return "Specify the height distribution of autogen buildings." + Environment.NewLine +
                "The filter can be used to test if the centre of the" + Environment.NewLine +
                "tile is within certain features. Or use * to set" + Environment.NewLine +
                "the height distribution on all tiles. The heights" + Environment.NewLine +
                "are given as 4 values between 0.0 and 1.0, seperated" + Environment.NewLine +
                "by semicolons";
        }

        public override ProcStepStatus Status() { return ProcStepStatus.Normal; }

        public override string DepricatedReplacedBy() { return string.Empty; }

        public override void Clean()
        {
            return; // not required for processing line
        }

        public override int MinimumAttributes()
        {
            return 2;
        }

        public override int MaximumAttributes()
        {
            return 2;
        }

        public override SplitGridRequirement GetSplitGridRequirement() { return SplitGridRequirement.After; }

        /// <summary>
        /// Attribute 0 is the filter string and attribute 1 is the semicolon list. Any other index
        /// gives None, which fits the fixed count of two set by MinimumAttributes and
        /// MaximumAttributes.
        /// </summary>
        public override AttributeType GetAttributeType(int attributeNum)
        {
            switch (attributeNum)
            {
                case 0:
                    return AttributeType.Filter;
                case 1:
                    return AttributeType.Number4;
                default:
                    return AttributeType.None;
            }
        }

        public override void Process
            (List<GridCell> cells,
            string[] arguments)
        {
            string filter = arguments[0];
            // The split must give at least four parts, because indices 0 to 3 are read below; any
            // extra parts are ignored. For "0.4;0.3;0.2;0.1", "0.4" goes to Percentage12Floor and
            // "0.1" to Percentage912Floor.
            string[] buildingSettings = arguments[1].Split(';');
            int numCell = 0;

            RaiseEventLogMessage("Setting autogen building heigth...", EventLogLevel.Information);

            // Cells are handled at the same time on several threads. Each one writes only its own
            // AutogenTile, so the counter is the only shared state.
            Parallel.ForEach(cells, cell =>
            {
                if (cell.CenterIsWithin(filter))
                {
                    // Interlocked keeps the count exact while several threads match cells at once,
                    // where a plain increment could lose updates.
                    Interlocked.Increment(ref numCell);

                    // Each part is converted again for every matching cell, and every matching
                    // cell receives the same four values.
                    cell.AutogenTile.Percentage12Floor = Converter.ToDouble(buildingSettings[0]);
                    cell.AutogenTile.Percentage35Floor = Converter.ToDouble(buildingSettings[1]);
                    cell.AutogenTile.Percentage68Floor = Converter.ToDouble(buildingSettings[2]);
                    cell.AutogenTile.Percentage912Floor = Converter.ToDouble(buildingSettings[3]);
                }
            });

            // Parallel.ForEach returns only after all cells are done, so numCell holds the final
            // count here.
            RaiseEventLogMessage(string.Format("Set autogen building heigth for {0} cells", numCell), EventLogLevel.Information);
        }
    }
}
