/*
 * For each grid cell whose centre passes the filter, this step sets the generic building texture
 * name on the cell's autogen tile. Process takes the filter and a base filename and visits the
 * cells in parallel. It copies the same name into each matching tile and logs how many tiles it
 * changed, while cells that do not match are left as they were.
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


    class SetAGNBuildingTexture : ProcStep
    {
        public override string Name()
        {
            return "SETAGNBUILDINGTEXTURE";
        }

        public override string SampleLine()
        {
            return "SETAGNBUILDINGTEXTURE|filter|texture";
        }

        public override string DescriptionText()
        {
            return "Specify the texture to use for the autogen buildings. Do" + Environment.NewLine +
                "not include the extension, only the base filename." + Environment.NewLine +
                "The filter can be used to test if the centre of the" + Environment.NewLine +
                "tile is within certain features. Or use * to set" + Environment.NewLine +
                "the texture on all tiles.";
        }

        public override ProcStepStatus Status(){ return ProcStepStatus.Normal; }

        public override string DepricatedReplacedBy() { return string.Empty; }

        public override void  Clean()
        {
            return; // not required for processing line
        }

        public override int  MinimumAttributes()
        {
            return 2;
        }

        public override int  MaximumAttributes()
        {
            return 2;
        }

        public override SplitGridRequirement GetSplitGridRequirement() { return SplitGridRequirement.After; }

        /// <summary>
        /// Attribute 0 is the filter and attribute 1 is the texture base filename. Any other index
        /// gives None, which fits the fixed count of two.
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
            // The name is stored exactly as given, and no extension is added or stripped here. For
            // example, "brick01" is written as "brick01".
            string buildingTex = arguments[1];
            int numTex = 0;

            RaiseEventLogMessage(string.Format("Setting autogen building texture to {0}", buildingTex), EventLogLevel.Information);

            // Do the process on each cell.
            Parallel.ForEach(cells, cell =>
                        {
                            // A cell whose centre fails the filter is skipped, and its
                            // GenericBuildingTexture stays unchanged.
                            if (cell.CenterIsWithin(filter))
                            {
                                // Matching cells are counted from many threads, so the increment
                                // is atomic to keep the total exact.
                                Interlocked.Increment(ref numTex);
                                
                                // Every matching tile gets a reference to the same string value.
                                cell.AutogenTile.GenericBuildingTexture = buildingTex;
                            }
                        });

            // The count is read after Parallel.ForEach has returned, so every increment has
            // already happened.
            RaiseEventLogMessage(string.Format("Set autogen texture for {0} cells", numTex), EventLogLevel.Information);
        }
    }
}
