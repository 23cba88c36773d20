/*
 * Turns the single source cell into a regular grid of cells and distributes its features among
 * them. Process derives the cell width and height from the size argument and reads the optional
 * exclude filter and buffer. It hands the source cell to SplitCell and removes the source cell
 * afterwards. SplitCell first obtains one cell per grid position, then walks the features in
 * parallel. Rasters, polygons and lines are clipped to each cell they touch, and other features
 * are added whole. The agnGrid field is set only by the AGN size and changes how SplitCell obtains
 * cells.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRex.scenProc.DataModel;
using EvviRex.Geometry;
using BoundingBox = EvviRex.Geometry.BoundingBox;
using EvviRex.Coordinates;
using EvviRex.scenProc.Steps.Arguments;
using EvviRex.Utils;
using EvviRex.Autogen;
using System.Threading.Tasks;
using EvviRex.Interfaces.Events;
using System.Windows.Forms;

namespace EvviRex.scenProc.Steps
{
    /// <summary>
    /// SplitGrid
    /// </summary>
    public partial class SplitGrid : GenericImporter
    {
        /// <summary>
        /// Is this an FS AGN grid?
        /// </summary>
        private bool agnGrid = false;

        /// <summary>
        /// Constructor
        /// </summary>
        public SplitGrid() :
            base("SplitGrid", "Split the features based on the given grid size.",
                new int[] { 2, 3, 4 }, SplitGridRequirement.None, ProcStepStatus.Normal)
        {
            this.AddArgumentDefinition(StepArgumentType.GridSize, "size", "The size of the grid that the features will be split in. Use AGN for the autogen grid or LOD## or QMID## for a specific FS terrain LOD grid size (where ## is the LOD or QMID number) or AF2LEV## for a specific AF2 terrain level grid size.");
            this.AddArgumentDefinition(StepArgumentType.BoundingBox, "lonmin;lonmax;latmin;latmax", "Bounding box of the region for which the features should be split. Use * to process all features");
            this.AddArgumentDefinition(StepArgumentType.FilterOrNone, "filter", "Optional filter to specify features that should be exlcuded from splitting. These will be sorted to the grid cells based on the cell in which their center falls.");
            this.AddArgumentDefinition(StepArgumentType.Number, "buffer", "Optional buffer to be applied, this can be used to also include features in a gridcell that are within the buffer distance outside of it.");
        }

        /// <summary>
        /// Clean up the step
        /// </summary>
        public override void Clean()
        {
            // Process never sets agnGrid back to false. Without this reset, an AGN run would leave
            // the flag on for a later run with a different size.
            agnGrid = false;
        }

        /// <summary>
        /// Process the step
        /// </summary>
        /// <param name="cells">Grid cells</param>
        /// <param name="arguments">Arguments</param>
        public override void Process(List<GridCell> cells, string[] arguments)
        {
            double gridsizeX, gridsizeY;

            // AGN uses fixed sizes and sets agnGrid so that SplitCell fetches cells by tile name
            // instead of creating them.
            if (arguments[(int)Args.Size] == "AGN")
            {
                gridsizeX = 15.0 / 1024.0;
                gridsizeY = 11.25 / 1024.0;
                agnGrid = true;
            }
            else if (arguments[(int)Args.Size].StartsWith("LOD"))
            {
                // The digits after the prefix go through Convert.ToInt32, which throws when they
                // are not an integer.
                int lod = Convert.ToInt32(arguments[(int)Args.Size].Substring(3));
                // LOD n divides 120 and 90 by 2^n. For example, LOD5 gives 120/32 = 3.75 by 90/32
                // = 2.8125.
                gridsizeX = 120.0 / Math.Pow(2, lod);
                gridsizeY = 90.0 / Math.Pow(2, lod);
            }
            else if (arguments[(int)Args.Size].StartsWith("QMID"))
            {
                int qmid = Convert.ToInt32(arguments[(int)Args.Size].Substring(4));
                // QMID n gives the same size as LOD n-2 in this formula. For example, QMID7 gives
                // 3.75 by 2.8125, the same as LOD5.
                gridsizeX = 120.0 / Math.Pow(2, (qmid - 2));
                gridsizeY = 90.0 / Math.Pow(2, (qmid - 2));
            }
            else if (arguments[(int)Args.Size].StartsWith("AF2LEV"))
            {
                int level = Convert.ToInt32(arguments[(int)Args.Size].Substring(6));
                gridsizeX = EvviRex.Utils.AF2.TerrainLevel.GetTileSizeX(level);
                gridsizeY = EvviRex.Utils.AF2.TerrainLevel.GetTileSizeY(level);
            }
            else if (arguments[(int)Args.Size].Contains(";"))
            {
                // Two values separated by ';' set the width and the height. A single plain number
                // sets both, so "0.5" gives a 0.5 by 0.5 grid.
                string[] sizes = arguments[(int)Args.Size].Split(';');
                gridsizeX = Converter.ToDouble(sizes[0], 0.0, true);
                gridsizeY = Converter.ToDouble(sizes[1], 0.0, true);
            }
            else
            {
                gridsizeX = Converter.ToDouble(arguments[(int)Args.Size], 0.0, true);
                gridsizeY = gridsizeX;
            }


            string excludeFilter = String.Empty;
            // The filter and buffer are optional trailing arguments. Each is read only when the
            // array is long enough, and the value NONE leaves the filter empty.
            if (arguments.Length > (int)Args.ExcludeFilter && arguments[(int)Args.ExcludeFilter] != "NONE")
            {
                excludeFilter = arguments[(int)Args.ExcludeFilter];
            }

            double buffer = 0;
            if (arguments.Length > (int)Args.Buffer)
            {
                buffer = Converter.ToDouble(arguments[(int)Args.Buffer], 0.0, true);
            }

            RaiseEventLogMessage(String.Format("Splitting features in {0} x {1} grid...", gridsizeX, gridsizeY), EventLogLevel.Information);            

            // The cell found under the name "all" is the source whose features are distributed.
            GridCell cell = GridCell.FindLocation(cells, "all", false, false);
            ParseBoundingBox(arguments[(int)Args.BoundBox]);
            // If boundingBox is still null after parsing, the source cell's own bounds are used
            // instead.
            if (boundingBox == null)
                boundingBox = cell.GetBoundingBox();
            SplitCell(cells, cell, gridsizeX, gridsizeY, boundingBox, excludeFilter, buffer);
            // Removing the source cell leaves only the grid cells, which the final message counts.
            cells.Remove(cell);

            RaiseEventLogMessage(String.Format("Features divided in {0} cells", cells.Count), EventLogLevel.Information);
        }

        /// <summary>
        /// Split a cell
        /// </summary>
        /// <param name="cells">Grid cells</param>
        /// <param name="cell">Cell to split</param>
        /// <param name="gridSizeX">Gridsize in X direction</param>
        /// <param name="gridSizeY">Gridsize in Y direction</param>
        /// <param name="bbox">Bounding box</param>
        /// <param name="excludeFilter">Exclude filter</param>
        /// <param name="buffer">Buffer to apply to the gridsize</param>
        private void SplitCell(List<GridCell> cells, GridCell cell, double gridSizeX, double gridSizeY, BoundingBox bbox, string excludeFilter, double buffer)
        {
            // Grid indices are snapped outward, Floor for minima and Ceiling for maxima, so the
            // grid covers the whole box. For example, X from 0.3 to 1.2 with size 0.5 gives
            // indices 0 to 3, which is three columns: 0–0.5, 0.5–1.0 and 1.0–1.5.
            int minX = (int)Math.Floor(bbox.Min.X / gridSizeX);
            int maxX = (int)Math.Ceiling(bbox.Max.X / gridSizeX);
            int minY = (int)Math.Floor(bbox.Min.Y / gridSizeY);
            int maxY = (int)Math.Ceiling(bbox.Max.Y / gridSizeY);
            // numY is the number of cells per X column, and the later index calculation needs it.
            int numY = maxY - minY;
            int curObj = 0;            
            List<GridCell> newCells = new List<GridCell>();
            // skipCreateIfExists is true only when the source cell is the sole entry in cells. It
            // is passed to FindLocation for AGN cells.
            bool skipCreateIfExists = cells.Count == 1;

            for (int x = minX; x < maxX; x++)
            {
                for (int y = minY; y < maxY; y++)
                {
                    BoundingBox newBbox = new BoundingBox();
                    // Cell bounds sit at whole multiples of the grid size rather than being offset
                    // from the bounding box.
                    newBbox.Min = new Vector3D(x * gridSizeX, y * gridSizeY, 0.0);
                    newBbox.Max = new Vector3D((x + 1) * gridSizeX, (y + 1) * gridSizeY, 0.0);

                    GridCell newCell;

                    // An AGN cell is named after the level-15 terrain tile that holds the cell's
                    // center and is fetched through FindLocation by that name. Other grids create
                    // a new GridCell from the box and append it to cells.
                    if (agnGrid)
                    {
                        string cellName = TerrainLod.GetFromCenterCoordinate(newBbox.Center, 15).Name;
                        newCell = GridCell.FindLocation(cells, cellName, false, skipCreateIfExists);
                    }
                    else
                    {
                        newCell = new GridCell(newBbox);
                        cells.Add(newCell);
                    }

                    lock (newCells)
                    {
                        // newCells is filled with X in the outer loop and Y in the inner loop, and
                        // the col index below depends on this order.
                        newCells.Add(newCell);
                    }

                }
            }

            // numObj and curObj feed only the progress fraction.
            int numObj = cell.Features.Count;
            int lastProgress = -9999;

            FilterEvaluator filterEval = null;
            if (excludeFilter != String.Empty)
            {
                filterEval = new FilterEvaluator(excludeFilter, FilterEvaluator.FilterObjectType.Feature);
            }
            Parallel.ForEach(cell.Features, feat =>
                {
                    BoundingBox featBbox = feat.GetBoundingBox();
                    // A positive buffer grows the feature's box in X and Y, so the feature also
                    // reaches neighbouring cells within that distance. Zero or a negative value
                    // leaves the box unchanged.
                    if (buffer > 0.0)
                        featBbox = featBbox.Buffer(buffer, buffer, 0.0);
                    // The same outward Floor/Ceiling snapping gives the range of grid positions
                    // the feature's box touches.
                    int minXf = (int)Math.Floor(featBbox.Min.X / gridSizeX);
                    int maxXf = (int)Math.Ceiling(featBbox.Max.X / gridSizeX);
                    int minYf = (int)Math.Floor(featBbox.Min.Y / gridSizeY);
                    int maxYf = (int)Math.Ceiling(featBbox.Max.Y / gridSizeY);

                    for (int i = minXf; i < maxXf; i++)
                    {
                        for (int j = minYf; j < maxYf; j++)
                        {
                            // Positions outside the split box are skipped, so parts of a feature
                            // beyond the bounding box go to no cell.
                            if (i >= minX && i < maxX && j >= minY && j < maxY)
                            {
                                // For example, with minX 0, minY 0 and numY 3, grid position (2,1)
                                // gives row 2 and col 1 + 2*3 = 7, which is the eighth cell added
                                // to newCells.
                                int row = i - minX;
                                int col = j - minY + row * numY;
                                GridCell thisCell = newCells[col];
                                
                                // Features that match the exclude filter are not clipped. Each is
                                // added whole, and only to cells whose extent contains the center
                                // of its unbuffered bounding box.
                                bool excludeFeature = excludeFilter != String.Empty && filterEval.MatchesFilter(feat);

                                if (excludeFeature)
                                {
                                    if (thisCell.Extends.IsInside(feat.GetBoundingBox().Center))
                                    {

                                        // Parallel feature iterations can add to the same cell at
                                        // once, and List<T>.Add is not thread-safe, so the target
                                        // list is locked.
                                        lock (thisCell.Features)
                                        {
                                            thisCell.Features.Add(feat);
                                        }
                                    }
                                }
                                else if (feat is RasterFeature) // must replace raster and polygon in thisCell with intersected raster/polygon parts
                                {
                                    // Rasters are intersected with the cell extent grown by the
                                    // buffer, and parts with no vertices are dropped.
                                    foreach (BaseFeature feat2 in (feat as RasterFeature).Intersection(thisCell.Extends.Buffer(buffer, buffer, 0.0).AsNtsPolygon()))
                                    {
                                        if (feat2.NumberOfVertices(-1) > 0)
                                        {
                                            lock (thisCell.Features)
                                            {
                                                thisCell.Features.Add(feat2);
                                            }
                                        }
                                    }
                                }
                                else if (feat is PolygonFeature) // must replace raster and polygon in thisCell with intersected raster/polygon parts
                                {
                                    // Polygons are clipped the same way as rasters, and empty
                                    // parts are discarded.
                                    foreach (BaseFeature feat2 in (feat as PolygonFeature).Intersection(thisCell.Extends.Buffer(buffer, buffer, 0.0).AsNtsPolygon()))
                                    {
                                        if (feat2.NumberOfVertices(-1) > 0)
                                        {
                                            lock (thisCell.Features)
                                            {
                                                thisCell.Features.Add(feat2);
                                            }
                                        }
                                    }
                                }
                                else if( feat is LineFeature)
                                {
                                    // Line parts are added without the vertex check that rasters
                                    // and polygons get.
                                    foreach (BaseFeature feat2 in (feat as LineFeature).Intersection(thisCell.Extends.Buffer(buffer, buffer, 0.0).AsNtsPolygon()))
                                    {
                                        lock (thisCell.Features)
                                        {
                                           thisCell.Features.Add(feat2);
                                        }
                                    }
                                }
                                else if (feat != null)
                                {
                                    // Any other non-null feature is added whole to every cell its
                                    // box overlaps, so it can appear in several cells.
                                    lock (thisCell.Features)
                                    {
                                        thisCell.Features.Add(feat);
                                    }
                                }
                            }
                        }
                    }

                    // Starting lastProgress at -9999 makes the first feature report. After that, a
                    // report comes once curObj exceeds the last reported value by more than 250.
                    if (lastProgress < curObj - 250)
                    {
                        RaiseProgressMessage((Convert.ToDouble(curObj) / Convert.ToDouble(numObj)), "Splitting grid");
                        lastProgress = curObj;
                    }
                    curObj++;
                });
        }
    }

    
}
