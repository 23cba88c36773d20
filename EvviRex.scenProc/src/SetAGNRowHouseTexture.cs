/*
 * For each grid cell whose centre passes the filter, this step sets the row-house texture name on
 * the cell's autogen tile. Process reads the filter and a base filename and checks the cells in
 * parallel. It writes the same name into each matching tile and logs the number of tiles it
 * changed.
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



namespace EvviRex.scenProc
{


    class SetAGNRowHouseTexture : ProcStep
    {
        public override string Name()
        {
            return "SETAGNROWHOUSETEXTURE";
        }

        public override string SampleLine()
        {
            return "SETAGNROWHOUSETEXTURE|filter|texture";
        }

        public override string DescriptionText()
        {
            return "Specify the texture to use for the autogen rowhouses." + Environment.NewLine +
                "Do not include the extension, only the base filename." + Environment.NewLine +
                "The filter can be used to test if the centre of the" + Environment.NewLine +
                "tile is within certain features. Or use * to set" + Environment.NewLine +
                "the texture on all tiles.";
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
        /// Attribute 0 is the filter and attribute 1 is the row-house texture base filename. Any
        /// other index gives None, which fits the fixed count of two.
        /// </summary>
        public override AttributeType GetAttributeType(int attributeNum)
        {
            switch (attributeNum)
            {
                case 0:
                    return AttributeType.Filter;
                case 1:
                    return AttributeType.BaseFilename;
                default:
                    return AttributeType.None;
            }
        }

        public override void Process
            (List<GridCell> cells,
            string[] arguments)
        {
            string filter = arguments[0];
            // The name is used as given, with no extension handling here. For example, "rows02" is
            // stored as "rows02".
            string rowHouseTex = arguments[1];
            int numTex = 0;

            RaiseEventLogMessage(string.Format("Setting autogen rowhouse texture to {0}", rowHouseTex), EventLogLevel.Information);

            // Do the process on each cell.
            Parallel.ForEach(cells, cell =>
            {
                // Cells whose centre falls outside the filter keep their current RowHouseTexture.
                if (cell.CenterIsWithin(filter))
                {
                    // Atomic increment, because several threads may match cells at the same time.
                    Interlocked.Increment(ref numTex);

                    cell.AutogenTile.RowHouseTexture = rowHouseTex;
                }
            });

            // The wording matches the building-texture step's closing message, so only the earlier
            // "Setting autogen rowhouse texture" line tells the two apart in the log.
            RaiseEventLogMessage(string.Format("Set autogen texture for {0} cells", numTex), EventLogLevel.Information);
        }
    }
}
