/*
 * Writes Aerofly FS 2 scenery files for every grid cell in parallel. The cell's objects go to a
 * TSC file, and features whose _AF2_VEC attribute marks them as plant, building, light or xref go
 * to a cultivation TOC file that the TSC refers to. The cultivation file is written first, and the
 * union of all selected features' bounding boxes is handed to the TSC together with the TOC name.
 * A cell with none of those features gets a TSC without a cultivation reference.
 */
using EvviRex.Geometry;
using BoundingBox = EvviRex.Geometry.BoundingBox;
using EvviRex.Interfaces.Events;
using EvviRex.Object.DataModel;
using EvviRex.Object.Writer;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;
using EvviRex.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace EvviRex.scenProc.Steps
{
    public class ExportTsc : ProcStep
    {
        public ExportTsc() : base("ExportTSC", "Export a TSC file for Aerofly FS 2 containing the objects and cultivation items that have been created.", new int[] { 2 }, SplitGridRequirement.None, ProcStepStatus.Normal, "None")
        {
            AddArgumentDefinition(StepArgumentType.Folder, "folder", "Folder to create the TSC files.");
            AddArgumentDefinition(StepArgumentType.BaseFilename, "basename", "Base filename for the TSC files.");
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            string folder = arguments[0];
            string basename = arguments[1];
            RaiseEventLogMessage(string.Format("Writing TSC files to folder {0} with basename {1}", folder, basename), EventLogLevel.Information);

            // The four evaluators are created once and shared by all parallel cell tasks.
            FilterEvaluator filterEvalPlant = new FilterEvaluator("_AF2_VEC=\"PLANT\"", FilterEvaluator.FilterObjectType.Feature);
            FilterEvaluator filterEvalBuilding = new FilterEvaluator("_AF2_VEC=\"BUILDING\"", FilterEvaluator.FilterObjectType.Feature);
            FilterEvaluator filterEvalLight = new FilterEvaluator("_AF2_VEC=\"LIGHT\"", FilterEvaluator.FilterObjectType.Feature);
            FilterEvaluator filterEvalXRef = new FilterEvaluator("_AF2_VEC=\"XREF\"", FilterEvaluator.FilterObjectType.Feature);

            // Cells run concurrently, so their file names only differ when there are several cells
            // and the names carry each cell's extent.
            Parallel.ForEach(cells, (cell) =>
            {
                string basenameCellCells = basename;
                // With several cells the name gets the cell's min and max corners, each formatted
                // from Y then X: basename scene gives scene_<min>_<max>.tsc and
                // scene_<min>_<max>_cultivation.toc. With one cell the plain basename is used.
                if (cells.Count > 1)
                {
                    basenameCellCells += string.Format("_{0}_{1}", CoordinateString.CoordinateToStringDdMm(cell.Extends.Min.Y, cell.Extends.Min.X), CoordinateString.CoordinateToStringDdMm(cell.Extends.Max.Y, cell.Extends.Max.X));
                }
                // The TOC name is taken before .tsc is appended; it is written under folder but
                // passed to the TSC writer as a bare file name.
                string toc = basenameCellCells + "_cultivation.toc";
                basenameCellCells += ".tsc";

                var plants = cell.FilteredFeatures(filterEvalPlant);
                var buildings = cell.FilteredFeatures(filterEvalBuilding);
                var lights = cell.FilteredFeatures(filterEvalLight);
                var xrefs = cell.FilteredFeatures(filterEvalXRef);
                if (plants.Count > 0 || buildings.Count > 0 || lights.Count > 0 || xrefs.Count > 0)
                {
                    WriteCultivationFile(plants, buildings, lights, xrefs, Path.Combine(folder, toc));
                    TscWriter.WriteTscFile(cell.Scenery, folder, basenameCellCells, CalculateBBox(plants, buildings, lights, xrefs), toc);
                }
                else
                {
                    TscWriter.WriteTscFile(cell.Scenery, folder, basenameCellCells);
                }
            });

            // Parallel.ForEach returns only after every cell is done, so this message follows all
            // writes.
            RaiseEventLogMessage("Finished writing TSC files.", EventLogLevel.Information);
        }

        /// <summary>
        /// Unions the boxes of feats into bbox. A null bbox is seeded from the first feature, which
        /// is then unioned again without changing the result. An empty list returns bbox unchanged,
        /// possibly null.
        /// </summary>
        private static BoundingBox CalculateBBox(List<BaseFeature> feats, BoundingBox bbox)
        {
            if (feats.Count > 0)
            {
                if (bbox == null)
                {
                    bbox = feats[0].GetBoundingBox();
                }
                foreach (var f in feats)
                {
                    bbox += f.GetBoundingBox();
                }
            }
            return bbox;
        }

        /// <summary>
        /// Chains the four groups; the result is null only when all of them are empty, which
        /// Process never passes because it first checks that at least one group has features.
        /// </summary>
        private BoundingBox CalculateBBox(List<BaseFeature> plants, List<BaseFeature> buildings, List<BaseFeature> lights, List<BaseFeature> xrefs)
        {
            BoundingBox bbox = null;

            bbox = CalculateBBox(plants, bbox);
            bbox = CalculateBBox(buildings, bbox);
            bbox = CalculateBBox(lights, bbox);
            bbox = CalculateBBox(xrefs, bbox);

            return bbox;
        }

        /// <summary>
        /// Writes the nested bracket text format: a file node named after the TOC file, a
        /// cultivation node in lonlat coordinates, then one list per non-empty group in the order
        /// plants, buildings, lights, xrefs. Elements are numbered from 0 within each list.
        /// </summary>
        public static void WriteCultivationFile(List<BaseFeature> plants, List<BaseFeature> buildings, List<BaseFeature> lights, List<BaseFeature> xrefs, string filename)
        {
            var writer = new StreamWriter(filename);

            writer.WriteLine("<[file][][{0}]", Path.GetFileNameWithoutExtension(filename));
            writer.WriteLine("  <[cultivation][][]");
            writer.WriteLine("    <[string8][coordinate_system][lonlat]>");

            // Plants
            if (plants.Count > 0)
            {
                int cnt = 0;
                writer.WriteLine("    <[list_plant][plant_list][]");
                foreach (var f in plants)
                {
                    // A plant is placed at its first vertex.
                    Vector3D vertex = f.GetVertex(0, -1);
                    writer.WriteLine("      <[plant][element][{0}]", cnt++);
                    writer.WriteLine("        <[vector3_float64][position][{0} {1} {2}]>", Converter.ToString(vertex.X, false), Converter.ToString(vertex.Y, false), Converter.ToString(vertex.Z, false));
                    writer.WriteLine("        <[vector2_float32][height_range][{0} {1}]>", Converter.ToString(f.GetAttribute("_AF2_MINH").DoubleValue(0), false), Converter.ToString(f.GetAttribute("_AF2_MAXH").DoubleValue(0), false));
                    writer.WriteLine("        <[string8][group][{0}]>", f.GetAttribute("_AF2_GROUP").StringValue());
                    writer.WriteLine("        <[string8][species][{0}]>", f.GetAttribute("_AF2_SPECIES").StringValue());
                    writer.WriteLine("      >");
                }
                writer.WriteLine("    >");
            }

            // Buildings
            if (buildings.Count > 0)
            {
                int cnt = 0;
                writer.WriteLine("    <[list_building][building_list][]");
                foreach (var f in buildings)
                {

                    var poly = f as PolygonFeature;

                    // Each building feature must be a PolygonFeature with at least four local
                    // vertices; its position is the center of its bounding box.
                    Vector3D center = poly.GetBoundingBox().Center;                                                          // position
                    List<Vector3D> vertices = poly.LocalVertices();
                    // The heading follows the longer of the edges from vertex 0 to vertex 1 and
                    // from vertex 0 to vertex 3, in degrees from Atan2, ranging from -180 to 180.
                    // Edges (10,0) and (0,4) give 0, edges (3,0) and (0,20) give 90, and equal
                    // lengths pick the second edge.
                    Vector3D deltaX = vertices[1] - vertices[0];
                    Vector3D deltaY = vertices[3] - vertices[0];
                    Vector3D dir;
                    if (deltaX.Length() > deltaY.Length()) 
                    {
                        dir = deltaX.Normalize();
                    }
                    else
                    {
                        dir = deltaY.Normalize();                                                                            // direction
                    }
                    double direction = Math.Atan2(dir.Y, dir.X) * 180.0 / Math.PI;
                    // Length and width come from special attributes, not from the vertices.
                    double length = poly.GetSpecialAttributes("FLENGTH").DoubleValue(0);                    // length          
                    double width = poly.GetSpecialAttributes("FWIDTH").DoubleValue(0);                      // width

                    writer.WriteLine("      <[building][element][{0}]", cnt++);
                    writer.WriteLine("        <[vector3_float64][position][{0} {1} {2}]>", Converter.ToString(center.X, false), Converter.ToString(center.Y, false), Converter.ToString(center.Z, false));
                    writer.WriteLine("        <[float32][direction][{0}]>", Converter.ToString(direction, false));
                    writer.WriteLine("        <[float32][length][{0}]>", Converter.ToString(length, false));
                    writer.WriteLine("        <[float32][width][{0}]>", Converter.ToString(width, false));
                    writer.WriteLine("        <[int32][floors][{0}]>", f.GetAttribute("_AF2_FLOORS").DoubleValue(0));
                    writer.WriteLine("        <[string8][roof][{0}]>", f.GetAttribute("_AF2_ROOF").StringValue());
                    writer.WriteLine("        <[string8][usage][{0}]>", f.GetAttribute("_AF2_USAGE").StringValue());
                    writer.WriteLine("      >");
                }
                writer.WriteLine("    >");
            }

            // Lights
            if (lights.Count > 0)
            {
                int cnt = 0;
                writer.WriteLine("    <[list_light][light_list][]");
                foreach (var f in lights)
                {
                    Vector3D vertex = f.GetVertex(0, -1);

                    writer.WriteLine("      <[light][element][{0}]", cnt++);
                    writer.WriteLine("        <[vector3_float64][position][{0} {1} {2}]>", Converter.ToString(vertex.X, false), Converter.ToString(vertex.Y, false), Converter.ToString(vertex.Z, false));
                    // Color channels and intensity are copied from attributes. The flashing vector
                    // holds the _AF2_PERIOD, _AF2_ALTFLASH and _AF2_DURATION values with a fixed 0
                    // as the fourth value, and every light is put in group 0.
                    writer.WriteLine("        <[vector3_float32][color][{0} {1} {2}]>", Converter.ToString(f.GetAttribute("_AF2_COLR").DoubleValue(0), false), Converter.ToString(f.GetAttribute("_AF2_COLG").DoubleValue(0), false), Converter.ToString(f.GetAttribute("_AF2_COLB").DoubleValue(0), false));
                    writer.WriteLine("        <[float32][intensity][{0}]>", Converter.ToString(f.GetAttribute("_AF2_INTEN").DoubleValue(0), false));
                    writer.WriteLine("        <[vector4_float32][flashing][{0} {1} {2} 0]>", Converter.ToString(f.GetAttribute("_AF2_PERIOD").DoubleValue(0), false), Converter.ToString(f.GetAttribute("_AF2_ALTFLASH").DoubleValue(0), false), Converter.ToString(f.GetAttribute("_AF2_DURATION").DoubleValue(0), false));
                    writer.WriteLine("        <[uint32][group_index][0]>");
                    writer.WriteLine("      >");
                }
                writer.WriteLine("    >");
            }

            // XRefs
            if (xrefs.Count > 0)
            {
                int cnt = 0;
                writer.WriteLine("    <[list_xref][xref_list][]");
                foreach (var f in xrefs)
                {
                    Vector3D vertex = f.GetVertex(0, -1);

                    writer.WriteLine("      <[xref][element][{0}]", cnt++);
                    writer.WriteLine("        <[string8][name][{0}]>", f.GetAttribute("_AF2_OBJ").StringValue());
                    writer.WriteLine("        <[vector3_float64][position][{0} {1} {2}]>", Converter.ToString(vertex.X, false), Converter.ToString(vertex.Y, false), Converter.ToString(vertex.Z, false));
                    // The heading is written as the attribute's raw string, not passed through
                    // Converter like the other numbers.
                    writer.WriteLine("        <[float32][direction][{0}]>", f.GetAttribute("_AF2_HDG").StringValue());
                    writer.WriteLine("      >");
                }
                writer.WriteLine("    >");
            }

            // Closes the cultivation and file nodes opened at the top.
            writer.WriteLine("  >");
            writer.WriteLine(">");

            writer.Close();
        }
    }
}
