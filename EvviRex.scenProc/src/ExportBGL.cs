/*
 * Writes the scenery collected in each grid cell to its own BGL file in the given folder, with one
 * writer call per cell, run in parallel over the cells. The file name is built from the folder,
 * the base name and the cell's index in the list, so every cell gets a distinct file. The version
 * argument picks the numeric mode passed to the writer.
 */
using System;
using System.Collections.Generic;
using EvviRex.Interfaces;
using EvviRex.ObjectModel3D;
using System.Threading.Tasks;

namespace EvviRex.scenProc
{
    /// <summary>
    /// EvviRex Processing Step
    /// 
    /// EXPORTBGL
    /// 
    /// Export the created xml objects to bgl's
    /// 
    /// Example:
    /// EXPORTBGL|fsversion|basename|folder|options
    /// </summary>
    public class ExportBGL : ProcStep
    {
        public override string Name() { return "EXPORTBGL"; }
        public override string SampleLine() { return "EXPORTBGL|fsversion|basename|folder|options"; }
        public override string DescriptionText() 
        { return @"Export the created objects to BGL files with the
given base name in the given folder. The last attribute
specifies optional options. The possible values are:
KEEPXML: Keep the XML files"; }
        public override ProcStepStatus Status() { return ProcStepStatus.Normal; }
        public override string DepricatedReplacedBy() { return string.Empty; }

        public override void Clean()
        {
        }
        
        public override int MinimumAttributes() { return 3; }
        public override int MaximumAttributes() { return 4; }

        public override SplitGridRequirement GetSplitGridRequirement() { return SplitGridRequirement.None; }
		
		/// <summary>
		/// Positions 0 to 3 map to version, base name, folder and options; any other position is
		/// None.
		/// </summary>
		public override AttributeType GetAttributeType(int attributeNum) 
        {
            switch (attributeNum)
            {
                case 0: return AttributeType.FSVersion;
                case 1: return AttributeType.String;
                case 2: return AttributeType.Folder;
                case 3: return AttributeType.ExportBglOptions;
            }
            return AttributeType.None; 
        }
		
		public override void Process(List<GridCell> cells, string[] arguments) 
		{
            // Fetch the FSXVersion
            string fsversion = arguments[0];

            // Parse the basename of the bgl's
            string basename = arguments[1];

            // Parse the folder where the bgl will be stored
            string folder = arguments[2].Trim('"');

            // Check if we want to keep the XML
            bool keepXML = false;

            // The optional fourth argument is scanned for KEEPXML as a substring; without that
            // argument keepXML stays false.
            if (arguments.Length > 3)
            {
                if (arguments[3].Contains("KEEPXML"))
                {
                    keepXML = true;
                }
            }

            ObjectWriter.ObjectWriterSettingsWrapper settings = new ObjectWriter.ObjectWriterSettingsWrapper();
            settings.KeepXML = keepXML;

            RaiseEventLogMessage(string.Format("Exporting with basename {0} to folder {1}", basename, folder), EventLogLevel.Info);
            
            Parallel.ForEach(cells, cell =>
            {
                // cells.IndexOf gives this cell's position, so with base name "obj" and folder
                // "scenery" the third cell writes scenery\obj_2.bgl; quotes were trimmed from the
                // folder so they do not end up inside the path.
                string bglname = string.Format("{0}\\{1}_{2}.bgl", folder, basename, cells.IndexOf(cell));

                // Only the exact strings "FSX" and "P3D v2" select modes 1 and 2; any other
                // version text, including a different spelling, falls back to mode 0.
                if (fsversion == "FSX")
                {
                    ObjectWriter.BGLXWriter bglxwriter = new ObjectWriter.BGLXWriter();
                    bglxwriter.Write(bglname, cell.Scenery, 1);
                }
                else if (fsversion == "P3D v2")
                {
                    ObjectWriter.BGLXWriter bglxwriter = new ObjectWriter.BGLXWriter();
                    bglxwriter.Write(bglname, cell.Scenery, 2);
                }
                else
                {
                    ObjectWriter.BGLXWriter bglxwriter = new ObjectWriter.BGLXWriter();
                    bglxwriter.Write(bglname, cell.Scenery, 0);
                }
            });
        }
    }
}
