/*
 * Writes the features of each non-empty grid cell that match a filter into up to four shapefiles
 * per cell: _a for polygons, _r for rasters, _l for lines and _p for points. Each file is named
 * folder\basename_index_suffix. For each cell, Process first tests which kinds of feature match,
 * then calls OpenFiles, AddDBFAttributes, WriteFeature for every match and finally CloseFiles, all
 * with the same four flags. The native handle fields and attributeIndexDict are shared state that
 * is valid only between opening and closing one cell's files. Clean zeroes them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using MapTools;
using EvviRex.Interfaces;

namespace EvviRex.scenProc
{
    public class ExportSHP : ProcStep
    {
        /// <summary>
        /// Maps each attribute name to the column index from the last DBFAddField call made for it.
        /// One map serves all of the cell's open .dbf files.
        /// </summary>
        private Dictionary<string, int> attributeIndexDict;
        /// <summary>
        /// A, L, P and R hold the polygon, line, point and raster handles. They are meaningful only
        /// while OpenFiles has opened that kind for the current cell.
        /// </summary>
        private IntPtr hShpA;
        private IntPtr hShpL;
        private IntPtr hShpP;
        private IntPtr hShpR;
        private IntPtr hDbfA;
        private IntPtr hDbfL;
        private IntPtr hDbfP;
        private IntPtr hDbfR;

        public override string Name()
        {
            return "EXPORTSHP";
        }

        public override string SampleLine()
        {
            return "EXPORTSHP|filter|basename|folder|options";
        }

        public override string DescriptionText()
        {
            return "Export the features that match the given filter to" + Environment.NewLine +
                "shapefiles. Maximum four shapefiles will be created with" + Environment.NewLine +
                "the basename, one for points, lines, polygons and rasters." + Environment.NewLine +
                "The last argument are optional options. The possible values" + Environment.NewLine +
                "are listed below:" + Environment.NewLine +
                "  APPENDFILES:    Don't create new files, but append to" + Environment.NewLine + 
                "                  existing ones." + Environment.NewLine + 
                "  ADDSPECIALATTR: Add the special attributes to the created" + Environment.NewLine +
                "                  shapefiles";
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
            attributeIndexDict = null;
            hShpA = IntPtr.Zero;
            hShpL = IntPtr.Zero;
            hShpP = IntPtr.Zero;
            hShpR = IntPtr.Zero;
            hDbfA = IntPtr.Zero;
            hDbfL = IntPtr.Zero;
            hDbfP = IntPtr.Zero;
            hDbfR = IntPtr.Zero;
        }

        public override int MinimumAttributes()
        {
            // Filter, basename and folder are required. The options string is optional.
            return 3;
        }

        public override int MaximumAttributes()
        {
            return 4;
        }

        public override ProcStep.SplitGridRequirement GetSplitGridRequirement()
        {
            return ProcStep.SplitGridRequirement.None;
        }

        public override AttributeType GetAttributeType(int attributeNum)
        {
            switch (attributeNum)
            {
                case 0: return AttributeType.Filter;
                case 1: return AttributeType.BaseFilename;
                case 2: return AttributeType.Folder;
                case 3: return AttributeType.ExportShpOptions;
            }

            return AttributeType.None;
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            string filter = arguments[0];
            string basename = arguments[1];
            // Quotes are stripped from the folder only. The filter and the basename are used
            // exactly as given.
            string folder = StripQuotes(arguments[2]);
            bool append = false;
            bool addSpecialAttributes = false;
            
            // Options are found by substring search, so "APPENDFILES,ADDSPECIALATTR" enables both,
            // with any separator and in any order.
            if (arguments.Length > 3)
            {
                append = arguments[3].Contains("APPENDFILES");
                addSpecialAttributes = arguments[3].Contains("ADDSPECIALATTR");
            }
            RaiseEventLogMessage(string.Format("Writing SHP file {0}", basename), EventLogLevel.Message);

            bool hasPolygons, hasLines, hasPoints, hasRasters;

            //Write out also the grid cell cells
            foreach (GridCell cell in cells)
            {
                // A cell without features gets no files. Its index is still used up, so with an
                // empty cell 1 the files are numbered 0 and 2.
                if (cell.Features.Count > 0)
                {
                    // "*" needs its own branch because FilteredFeatures recognises it only as the
                    // whole filter. "*;FTYPE=..." would hand "*" to FilterRule.Parse as a rule.
                    if (filter == "*")
                    {
                        hasPolygons = cell.FilteredFeatures("FTYPE=POLYGON").Count > 0;
                        hasLines = cell.FilteredFeatures("FTYPE=LINE").Count > 0;
                        hasPoints = cell.FilteredFeatures("FTYPE=POINT").Count > 0;
                        hasRasters = cell.FilteredFeatures("FTYPE=RASTER").Count > 0;
                    }
                    else
                    {
                        // Joining with ';' makes the user filter and the type rule both apply. For
                        // example, "ROAD=1" becomes "ROAD=1;FTYPE=LINE".
                        hasPolygons = cell.FilteredFeatures(string.Format("{0};FTYPE=POLYGON", filter)).Count > 0;
                        hasLines = cell.FilteredFeatures(string.Format("{0};FTYPE=LINE", filter)).Count > 0;
                        hasPoints = cell.FilteredFeatures(string.Format("{0};FTYPE=POINT", filter)).Count > 0;
                        hasRasters = cell.FilteredFeatures(string.Format("{0};FTYPE=RASTER", filter)).Count > 0;
                    }

                    // The cell's position in the list, found by IndexOf, becomes part of every
                    // file name for that cell.
                    OpenFiles(folder, basename, cells.IndexOf(cell),
                        hasPolygons, hasLines, hasPoints, hasRasters, append);

                    AddDBFAttributes(cell, hasPolygons, hasLines, hasPoints, hasRasters, addSpecialAttributes);

                    int fc = 0;
                    // The progress denominator counts every feature in the cell, not only the ones
                    // that match the filter.
                    int ftCount = cell.Features.Count;
                    foreach (BaseFeature feat in cell.FilteredFeatures(filter))
                    {
                        RaiseProgressMessage((double)fc / (double)ftCount, "Exporting SHP");
                        WriteFeature(feat, addSpecialAttributes);
                        fc++;
                    }

                    CloseFiles(hasPolygons, hasLines, hasPoints, hasRasters);
                }
            }
        }

        private void WriteFeature(BaseFeature feat, bool specialAttributes)
        {
            // Features with no vertices are skipped and get neither a shape nor a .dbf record.
            int vs = feat.NumberOfVertices();
            if (vs > 0)
            {
                int ifvs = vs;
                // Shapefile polygon rings are closed, so polygons get one extra point, read as
                // vertex index vs. A 4-vertex square is written with 5 points.
                if (feat is PolygonFeature)
                    ifvs++;
                double[] x = new double[ifvs];
                double[] y = new double[ifvs];
                double[] z = new double[ifvs];

                for (int v = 0; v < ifvs; v++)
                {
                    EvviRex.ObjectModel3D.Vector3d vec = feat.GetVertex(v);
                    x[v] = vec.x;
                    y[v] = vec.y;
                    // Z is always written as 0, so heights are not exported.
                    z[v] = 0;
                }
                if (feat is PolygonFeature)
                {
                    // Index -1 makes SHPWriteObject append a new shape and return its index. That
                    // index is then used as the .dbf record number, so geometry and attribute rows
                    // stay aligned. The object is destroyed as soon as it is written.
                    IntPtr hObjA = ShapeLib.SHPCreateSimpleObject(ShapeLib.ShapeType.PolygonShape, ifvs, x, y, z);

                    int shapeIdxA = ShapeLib.SHPWriteObject(hShpA, -1, hObjA);
                    ShapeLib.SHPDestroyObject(hObjA);
                    foreach (string attr in feat.GetAttributes(specialAttributes))
                    {
                        // Every attribute is written as a string, and its column comes from
                        // attributeIndexDict. A name missing from that map throws
                        // KeyNotFoundException.
                        ShapeLib.DBFWriteStringAttribute(hDbfA, shapeIdxA, attributeIndexDict[attr],
                            feat.GetAttribute(attr));
                    }
                }
                else if (feat is LineFeature)
                {
                    IntPtr hObjL = ShapeLib.SHPCreateSimpleObject(ShapeLib.ShapeType.ArcShape, ifvs, x, y, z);

                    int shapeIdxL = ShapeLib.SHPWriteObject(hShpL, -1, hObjL);
                    ShapeLib.SHPDestroyObject(hObjL);
                    foreach (string attr in feat.GetAttributes(specialAttributes))
                    {
                        ShapeLib.DBFWriteStringAttribute(hDbfL, shapeIdxL, attributeIndexDict[attr],
                            feat.GetAttribute(attr));
                    }
                }
                else if (feat is RasterFeature)
                {
                    // Raster features are written as polygon shapes, but into their own _r files.
                    IntPtr hObjR = ShapeLib.SHPCreateSimpleObject(ShapeLib.ShapeType.PolygonShape, ifvs, x, y, z);

                    int shapeIdxR = ShapeLib.SHPWriteObject(hShpR, -1, hObjR);
                    ShapeLib.SHPDestroyObject(hObjR);
                    foreach (string attr in feat.GetAttributes(specialAttributes))
                    {
                        ShapeLib.DBFWriteStringAttribute(hDbfR, shapeIdxR, attributeIndexDict[attr],
                            feat.GetAttribute(attr));
                    }
                }
                else
                {
                    // Any feature that is not a polygon, line or raster ends up in the point file.
                    IntPtr hObjP = ShapeLib.SHPCreateSimpleObject(ShapeLib.ShapeType.PointShape, ifvs, x, y, z);

                    int shapeIdxP = ShapeLib.SHPWriteObject(hShpP, -1, hObjP);
                    ShapeLib.SHPDestroyObject(hObjP);
                    foreach (string attr in feat.GetAttributes(specialAttributes))
                    {
                        ShapeLib.DBFWriteStringAttribute(hDbfP, shapeIdxP, attributeIndexDict[attr],
                            feat.GetAttribute(attr));
                    }

                }
            }
        }

        /// <summary>
        /// Defines the same column set in every .dbf opened for this cell. Each column is a
        /// 64-character string field with 0 decimals, taken from the cell's combined attribute
        /// list.
        /// </summary>
        private void AddDBFAttributes(GridCell cell, bool polygon, bool line, bool point, bool raster, bool specialAttr)
        {
            //Compile a list of all avaliable attributes
            attributeIndexDict = new Dictionary<string, int>();
            List<string> list = cell.GetAttributeList(specialAttr);
            int idx;
            foreach (string key in list)
            {
                // dBase field names hold at most 10 characters, so longer names are only warned
                // about and then shortened.
                if (key.Length > 10)
                {
                    RaiseEventLogMessage(string.Format("The name of attribute {0} is more" + 
                        " than 10 characters and will be truncated in the shapefile", 
                        key), EventLogLevel.Warning);
                }
                // The index stays -1 when no kind of file is open.
                idx = -1;
                if (polygon)
                {
                    idx = ShapeLib.DBFAddField(hDbfA, key, ShapeLib.DBFFieldType.FTString, 64, 0);
                }
                if (line)
                {
                    idx = ShapeLib.DBFAddField(hDbfL, key, ShapeLib.DBFFieldType.FTString, 64, 0);
                }
                if (point)
                {
                    idx = ShapeLib.DBFAddField(hDbfP, key, ShapeLib.DBFFieldType.FTString, 64, 0);
                }
                if (raster)
                {
                    idx = ShapeLib.DBFAddField(hDbfR, key, ShapeLib.DBFFieldType.FTString, 64, 0);
                }
                attributeIndexDict.Add(key, idx);
            }
        }

        /// <summary>
        /// Must receive the same flags OpenFiles got, so that each handle that was opened is closed
        /// once.
        /// </summary>
        private void CloseFiles(bool polygon, bool line, bool point, bool raster)
        {
            if (polygon)
            {
                ShapeLib.SHPClose(hShpA);
                ShapeLib.DBFClose(hDbfA);
            }
            if (line)
            {
                ShapeLib.SHPClose(hShpL);
                ShapeLib.DBFClose(hDbfL);
            }
            if (point)
            {
                ShapeLib.SHPClose(hShpP);
                ShapeLib.DBFClose(hDbfP);
            }
            if (raster)
            {
                ShapeLib.SHPClose(hShpR);
                ShapeLib.DBFClose(hDbfR);
            }
        }

        private IntPtr OpenSHPFile(string filename, ShapeLib.ShapeType type, bool append)
        {
            // Appends only when the .shp already exists, opening it read/write with "rb+". In that
            // case the requested shape type is not used and no .prj is written.
            if (append && File.Exists(filename + ".shp"))
            {
                return ShapeLib.SHPOpen(filename, "rb+");
            }

            // A new shapefile always gets a fresh .prj beside it.
            CreatePRJ(filename);

            return ShapeLib.SHPCreate(filename, type);
        }

        private IntPtr OpenDBFFile(string filename, bool append)
        {
            // The same rule as OpenSHPFile: reopen an existing .dbf for append, otherwise create a
            // new one.
            if (append && File.Exists(filename + ".dbf"))
            {
                return ShapeLib.DBFOpen(filename, "rb+");
            }

            return ShapeLib.DBFCreate(filename);
        }

        private void OpenFiles(string folder, string basename, int index, bool polygon, bool line, bool point, 
            bool raster, bool append)
        {
            if (polygon)
            {
                // For example, folder "out", basename "roads" and index 2 give "out\roads_2_a".
                // The .shp, .dbf and .prj extensions are added to that base.
                string fileA = string.Format("{0}\\{1}_{2}_a", folder, basename, index);
                hShpA = OpenSHPFile(fileA, ShapeLib.ShapeType.PolygonShape, append);
                hDbfA = OpenDBFFile(fileA, append);
            }
            if (raster)
            {
                string fileR = string.Format("{0}\\{1}_{2}_r", folder, basename, index);
                hShpR = OpenSHPFile(fileR, ShapeLib.ShapeType.PolygonShape, append);
                hDbfR = OpenDBFFile(fileR, append);
            }
            if (line)
            {
                string fileL = string.Format("{0}\\{1}_{2}_l", folder, basename, index);
                hShpL = OpenSHPFile(fileL, ShapeLib.ShapeType.ArcShape, append);
                hDbfL = OpenDBFFile(fileL, append);
            }
            if (point)
            {
                string fileP = string.Format("{0}\\{1}_{2}_p", folder, basename, index);
                hShpP = OpenSHPFile(fileP, ShapeLib.ShapeType.PointShape, append);
                hDbfP = OpenDBFFile(fileP, append);
            }
        }

        private void CreatePRJ(string prjName)
        {
            // StreamWriter overwrites any existing .prj. The WKT text declares WGS 84 geographic
            // coordinates in degrees.
            using (StreamWriter sw = new StreamWriter(prjName + ".prj"))
            {
                sw.WriteLine("GEOGCS[\"GCS_WGS_1984\",DATUM[\"D_WGS_1984\",SPHEROID[\"WGS_1984\",6378137,298.257223563]],PRIMEM[\"Greenwich\",0],UNIT[\"Degree\",0.017453292519943295]]");
                sw.Close();
            }
        }
    }
}
