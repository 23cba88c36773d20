/*
 * Exports each grid cell's scenery to a TSC file. When the cell also holds features whose _AF2_VEC
 * attribute marks them as plants, buildings, lights or xrefs, it first writes a companion
 * cultivation file and passes that file's name to the TSC file. Process handles the cells in
 * parallel: for each cell it derives file names, filters the cell's features into four lists, and
 * hands those lists to WriteCultivationFile. It also hands them to the two CalculateBBox
 * overloads, which merge the features' bounding boxes into the extent given to TSCWriter. The four
 * filter evaluators are built once and shared by every parallel iteration.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvviRex.Coordinates;
using EvviRex.Geometry;
using EvviRex.Interfaces;
using EvviRex.ObjectEditor;
using EvviRex.ObjectReader;
using EvviRex.ObjectWriter;
using EvviRex.scenProc.DataModel;
using EvviRex.Utils;

namespace EvviRex.scenProc.Steps
{
    /// <summary>
    /// Pipeline step that takes two arguments, an output folder and a base filename, and writes one
    /// TSC file per grid cell.
    /// </summary>
    public class ExportTSC: ProcStep
    {
        /// <summary>
        /// The order of the AddArgumentDefinition calls sets the argument indices that Process
        /// reads: folder at 0 and basename at 1.
        /// </summary>
        public ExportTSC() : base("Export a TSC file for Aerofly FS 2 containing the objects and cultivation items that have been created.",new int[] { 2 }, SplitGridRequirement.None)
        {
            AddArgumentDefinition(StepArgumentType.Folder, "folder", "Folder to create the TSC files.");
            AddArgumentDefinition(StepArgumentType.BaseFilename, "basename", "Base filename for the TSC files.");
        }

        public override void Process(List<GridCell> cells,string[] arguments)
        {
            // Indices follow the argument definitions in the constructor.
            string folder = arguments[0];
            string basename = arguments[1];

            RaiseEventLogMessage(string.Format("Writing TSC files to folder {0} with basename {1}", folder, basename), EventLogLevel.Detail);

            // Each filter matches features whose _AF2_VEC attribute equals one category word. The
            // filters are created once here rather than inside the per-cell loop.
            var filterEvalPlant = new FilterEvaluator("_AF2_VEC=\"PLANT\"");
            var filterEvalBuilding = new FilterEvaluator("_AF2_VEC=\"BUILDING\"");
            var filterEvalLight= new FilterEvaluator("_AF2_VEC=\"LIGHT\"");
            var filterEvalXRef = new FilterEvaluator("_AF2_VEC=\"XREF\"");
            

            // Cells are processed concurrently. Each iteration builds its own names, feature lists
            // and TSCWriter, so completion order is not fixed.
            Parallel.ForEach(cells, cell =>
            {
                string combasename = basename;
                // With a single cell the base name is used unchanged. With several cells, the
                // cell's minimum and maximum corners are appended in DDMM form (y passed before x)
                // so each cell gets distinct file names, giving basename_<min>_<max>.
                if (cells.Count > 1)
                {
                    combasename = combasename +string.Format("_{0}_{1}", CoordinateString.CoordinateToStringDDMM(cell.Extends.min.y, cell.Extends.min.x), CoordinateString.CoordinateToStringDDMM(cell.Extends.max.y, cell.Extends.max.x));
                }
                // The cultivation name has no folder part. It is combined with the folder only
                // when the file is written, and is passed bare to the TSC writer as a reference.
                string cultifile = combasename + "_cultivation.toc";
                string tsifile = combasename + ".tsc";

                var plantfeats = cell.FilteredFeatures(filterEvalPlant); 
                var buildingfeats = cell.FilteredFeatures(filterEvalBuilding); 
                var lightfeats = cell.FilteredFeatures(filterEvalLight);
                var xreffeats = cell.FilteredFeatures(filterEvalXRef);

                TSCWriter tscw = new TSCWriter();
                // If at least one category list is non-empty, the cultivation file is written and
                // the TSC file receives the merged extent and the cultivation name. Otherwise the
                // TSC file is written without them. Because this branch guarantees at least one
                // feature, CalculateBBox never returns null here.
                if (plantfeats.Count > 0 || buildingfeats.Count > 0 || lightfeats.Count > 0 || xreffeats.Count > 0)
                {
                    WriteCultivationFile(plantfeats, buildingfeats, lightfeats, xreffeats, System.IO.Path.Combine(folder, cultifile));
                    tscw.WriteTSCFile(cell.Scenery, folder, tsifile, CalculateBBox(plantfeats,buildingfeats,lightfeats,xreffeats), cultifile);
                }
                else
                {
                    tscw.WriteTSCFile(cell.Scenery, folder, tsifile);
                }
            });
            RaiseEventLogMessage("Finished writing TSC files.",EventLogLevel.Detail);
      
        }

        /// <summary>
        /// Grows bbox to cover every feature in feats. A null bbox is seeded from the first
        /// feature's box before the loop adds each feature's box with the BoundingBox + operator.
        /// An empty list returns bbox unchanged, which may still be null.
        /// </summary>
        private BoundingBox CalculateBBox(List<BaseFeature> feats, BoundingBox bbox)
        {
            if (feats.Count > 0)
            {
                if (bbox == null)
                {
                    bbox = feats[0].GetBoundingBox();
                }
                foreach (var f in feats)
                {
                    bbox = bbox + f.GetBoundingBox();
                }
            }
            return bbox;
        }

        /// <summary>
        /// Chains the single-list overload over all four lists, carrying the running box from one
        /// call to the next. The result is null only when all four lists are empty.
        /// </summary>
        private BoundingBox CalculateBBox(List<BaseFeature> plants, 
            List<BaseFeature> buildings, 
            List<BaseFeature> lights, 
            List<BaseFeature> xrefs)
        {
            BoundingBox bbox = null;
            bbox = CalculateBBox(plants, bbox);
            bbox = CalculateBBox(buildings, bbox);
            bbox = CalculateBBox(lights, bbox);
            bbox = CalculateBBox(xrefs, bbox);

            return bbox;;
        }

        /// <summary>
        /// Write the cultivation file that is needed for a tsc file
        /// </summary>
        /// <param name="plants">Plants</param>
        /// <param name="buildings">Buildings</param>
        /// <param name="lights">Lights</param>
        /// <param name="xrefs">Xrefs</param>
        /// <param name="filename">Filename to write the file to.</param>
        public static void WriteCultivationFile(List<BaseFeature> plants, 
            List<BaseFeature> buildings, 
            List<BaseFeature> lights, 
            List<BaseFeature> xrefs, 
            string filename)
        {
            // The writer creates or overwrites the file and is closed at the end of the method.
            var sw = new System.IO.StreamWriter(filename);

            // The file uses nested <[type][name][value] blocks closed by a lone ">"; a line that
            // ends in ">" is a complete leaf value. The file element takes the file name without
            // its extension.
            sw.WriteLine("<[file][][{0}]",System.IO.Path.GetFileNameWithoutExtension(filename));
            sw.WriteLine("  <[cultivation][][]");
            sw.WriteLine("    <[string8][coordinate_system][lonlat]>"); // This choice was made while cultivation items are only possitioned using the lon lat system.
            

            // Each category list is emitted only when non-empty. Its counter numbers the elements
            // from 0, restarting for each list.
            if (plants.Count > 0)
            {
                int counter = 0;
                sw.WriteLine("    <[list_plant][plant_list][]");
                foreach (var plant in plants)
                {
                    // A plant's position is its first vertex, written as x y z.
                    var pos = plant.GetVertex(0);
                    sw.WriteLine("      <[plant][element][{0}]", counter);
                    counter = counter + 1;

                    sw.WriteLine("        <[vector3_float64][position][{0} {1} {2}]>", Converter.ToString(pos.x), Converter.ToString(pos.y), Converter.ToString(pos.z));
                    // Height range is written as the min then max attribute values, each read with
                    // DoubleValue(0).
                    sw.WriteLine("        <[vector2_float32][height_range][{0} {1}]>", Converter.ToString(plant.GetAttribute("_AF2_MINH").DoubleValue(0)), Converter.ToString(plant.GetAttribute("_AF2_MAXH").DoubleValue(0)));
                    sw.WriteLine("        <[string8][group][{0}]>", plant.GetAttribute("_AF2_GROUP").StringValue());
                    sw.WriteLine("        <[string8][species][{0}]>", plant.GetAttribute("_AF2_SPECIES").StringValue());
                    sw.WriteLine("      >");
                }
                sw.WriteLine("    >");
            }
            if (buildings.Count > 0)
            {
                int counter = 0;
                sw.WriteLine("    <[list_building][building_list][]");
                foreach (var building in buildings)
                {
                    // Requires each building to be a PolygonFeature with at least four local
                    // vertices, since vertices 0, 1 and 3 are read below.
                    PolygonFeature poly = building as PolygonFeature;
                    var pos = poly.GetBoundingBox().Center;
                    var vertices = poly.LocalVertices();
                    // The two sides meeting at vertex 0 are compared, and the direction follows
                    // the longer one; on a tie axis2 is used. Example: axis1 (10,0) and axis2
                    // (0,4) give dir (1,0) and angle 0; axis2 (0,12) instead gives dir (0,1) and
                    // angle 90.
                    Vector3d axis1 = vertices[1] - vertices[0];
                    Vector3d axis2 = vertices[3] - vertices[0];
                    Vector3d dir;
                    if (axis1.Length() > axis2.Length())
                    {
                        dir = axis1.Normalize();
                    }
                    else
                    {
                        dir = axis2.Normalize();
                    }
                    // Converts the direction to degrees measured from the x axis, in the range
                    // -180 to 180.
                    double angle = System.Math.Atan2(dir.y, dir.x) * 180.0 / System.Math.PI;

                    // Length and width come from the FLENGTH and FWIDTH special attributes, not
                    // from the measured side lengths.
                    Attributes attr = building;
                    double length = attr.GetSpecialAttributes("FLENGTH").DoubleValue(0);
                    double width = attr.GetSpecialAttributes("FWIDTH").DoubleValue(0);
                    
                    sw.WriteLine("      <[building][element][{0}]", counter);
                    counter = counter + 1;

                    sw.WriteLine("        <[vector3_float64][position][{0} {1} {2}]>", Converter.ToString(pos.x), Converter.ToString(pos.y), Converter.ToString(pos.z));
                    sw.WriteLine("        <[float32][direction][{0}]>",Converter.ToString(angle));
                    sw.WriteLine("        <[float32][length][{0}]>", Converter.ToString(length));
                    sw.WriteLine("        <[float32][width][{0}]>", Converter.ToString(width));
                    sw.WriteLine("        <[int32][floors][{0}]>", building.GetAttribute("_AF2_FLOORS").DoubleValue(0));
                    sw.WriteLine("        <[string8][roof][{0}]>", building.GetAttribute("_AF2_ROOF").StringValue());
                    sw.WriteLine("        <[string8][usage][{0}]>", building.GetAttribute("_AF2_USAGE").StringValue());
                    sw.WriteLine("      >");
                    
                }
                sw.WriteLine("    >");
            }
            if (lights.Count > 0)
            {
                int counter = 0;
                sw.WriteLine("    <[list_light][light_list][]");
                foreach (var light in lights)
                {
                    var pos = light.GetVertex(0);
                    sw.WriteLine("      <[light][element][{0}]", counter);
                    counter = counter + 1;

                    sw.WriteLine("        <[vector3_float64][position][{0} {1} {2}]>", Converter.ToString(pos.x), Converter.ToString(pos.y), Converter.ToString(pos.z));
                    sw.WriteLine("        <[vector3_float32][color][{0} {1} {2}]>", Converter.ToString(light.GetAttribute("_AF2_COLR").DoubleValue(0)), 
                                                                                   Converter.ToString(light.GetAttribute("_AF2_COLG").DoubleValue(0)), 
                                                                                   Converter.ToString(light.GetAttribute("_AF2_COLB").DoubleValue(0)));
                    sw.WriteLine("        <[float32][intensity][{0}]>", Converter.ToString(light.GetAttribute("_AF2_INTEN").DoubleValue(0)));
                    // The flashing vector takes period, alternate flash and duration from
                    // attributes; its fourth component is always written as 0, and group_index is
                    // always 0.
                    sw.WriteLine("        <[vector4_float32][flashing][{0} {1} {2} 0]>", Converter.ToString(light.GetAttribute("_AF2_PERIOD").DoubleValue(0)),
                                                                                      Converter.ToString(light.GetAttribute("_AF2_ALTFLASH").DoubleValue(0)),
                                                                                      Converter.ToString(light.GetAttribute("_AF2_DURATION").DoubleValue(0)));
                    sw.WriteLine("        <[uint32][group_index][0]>");
                    sw.WriteLine("      >");
                }
                sw.WriteLine("    >");
            }
            if (xrefs.Count > 0)
            {
                int counter = 0;
                sw.WriteLine("    <[list_xref][xref_list][]");
                foreach (var xref in xrefs)
                {
                    // An xref's position is its first vertex.
                    var pos = xref.GetVertex(0);
                    sw.WriteLine("      <[xref][element][{0}]", counter);
                    counter = counter + 1;

                    sw.WriteLine("        <[string8][name][{0}]>", xref.GetAttribute("_AF2_OBJ").StringValue());
                    sw.WriteLine("        <[vector3_float64][position][{0} {1} {2}]>", Converter.ToString(pos.x), Converter.ToString(pos.y), Converter.ToString(pos.z));
                    // Heading is written as the attribute's string value, without numeric
                    // conversion.
                    sw.WriteLine("        <[float32][direction][{0}]>",xref.GetAttribute("_AF2_HDG").StringValue());
                    sw.WriteLine("      >");
                }
                sw.WriteLine("    >");
            }
            // These close the cultivation and file blocks opened at the top.
            sw.WriteLine("  >");
            sw.WriteLine(">");
            sw.Close();
        


        }

       

      
    }
}
