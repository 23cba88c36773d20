/*
 * Replaces each selected polygon with a jittered grid of axis-aligned squares of a given size that
 * fill its bounding box. Only squares whose centre falls inside the polygon are kept, and each
 * gets a copy of the polygon's attributes. Cells run in parallel; within a cell the originals are
 * removed and the squares added after all filtered features are processed.
 */
using EvviRex.Geometry;
using BoundingBox = EvviRex.Geometry.BoundingBox;
using EvviRex.Interfaces.Events;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;
using EvviRex.Utils;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace EvviRex.scenProc.Steps
{
    /// <summary>
    /// Replace polygon outlines with a grid of rectangular polygons to place trees in.
    /// </summary>
    public class ReplacePolygonByVegetationRectangles : ProcStep
    {
        public ReplacePolygonByVegetationRectangles() : base("ReplacePolygonByVegetationRectangles",
                                                              "Place rectangular vegetation polygons inside a polygon.", new int[] { 4 },
                                                              SplitGridRequirement.None, ProcStepStatus.Normal)
        {
            AddArgumentDefinition(StepArgumentType.Filter, "filter", "Filter to select the features that will be replaced by vegetation rectangles.");
            AddArgumentDefinition(StepArgumentType.Number, "size", "The size of the rectangles to create in degrees.");
            AddArgumentDefinition(StepArgumentType.Number, "overlap", "The overlap between the rectangles (between 0.0 and 1.0).");
            AddArgumentDefinition(StepArgumentType.Number, "random", "The amount of randomness for the rectangles (between 0.0 and 1.0).");
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            string filter = FilterEvaluator.LimitFilterToFeatureType(arguments[0], "POLYGON");
            double size = Converter.ToDouble(arguments[1]);
            double overlap = Converter.ToDouble(arguments[2]);
            double random = Converter.ToDouble(arguments[3]);

            int numRect = 0;
            RaiseEventLogMessage($"Replacing polygons with vegetation rectangles for polygons that match filter {filter}", EventLogLevel.Information);
            RaiseProgressMessage(0.0, "Creating vegetation rectangles");
            int curCell = 0;
            int numCells = cells.Count;
            FilterEvaluator filterEval = new(filter, FilterEvaluator.FilterObjectType.Feature);

            Parallel.ForEach(cells, cell =>
            {
                List<BaseFeature> featsVeg = cell.FilteredFeatures(filterEval);
                List<BaseFeature> rects = [];
                List<BaseFeature> removedFeat = [];
                foreach (BaseFeature feat in featsVeg)
                {
                    PolygonFeature featPoly = feat as PolygonFeature;
                    BoundingBox bb = feat.GetBoundingBox();
                    double xSize = bb.Size.X;
                    double ySize = bb.Size.Y;
                    // The nominal spacing is the square size reduced by the overlap. Example: size
                    // 0.003 with overlap 0.2 gives 0.0024.
                    double step = size * (1.0 - overlap);
                    double vStep = size * (1.0 - overlap);
                    double numColRaw = xSize / step;
                    double numRowRaw = ySize / vStep;
                    // The column count is rounded up and the step is shrunk so the columns divide
                    // the box evenly. Example: a width of 0.01 gives 4.17, rounded up to 5, so the
                    // step is 0.002. A zero-width box gives 0/0 = NaN, and an overlap of 1 gives a
                    // step of 0. Either way the loop below is skipped.
                    double xStep = xSize / Math.Ceiling(numColRaw);
                    double yStep = ySize / Math.Ceiling(numRowRaw);
                    // The first centre sits half a square in from the box corner.
                    double x = bb.Min.X + 0.5 * size;

                    while (x < bb.Max.X && xStep > 0 && yStep > 0)
                    {
                        double y = bb.Min.Y + 0.5 * size;
                        while (y < bb.Max.Y)
                        {
                            // The jitter moves each centre by at most half a step times random in
                            // each direction, so random 0 gives a regular grid.
                            double xRand = x + xStep * random * (RandomHelper.Instance.NextDouble() - 0.5);
                            double yRand = y + yStep * random * (RandomHelper.Instance.NextDouble() - 0.5);
                            Vector3D center = new Vector3D(xRand, yRand, 0.0);
                            if (featPoly.IsInside(center))
                            {
                                PolygonFeature rect = new([new Vector3D(xRand - 0.5 * size, yRand - 0.5 * size, 0.0), new Vector3D(xRand + 0.5 * size, yRand - 0.5 * size, 0.0),
                                    new Vector3D(xRand + 0.5 * size, yRand + 0.5 * size, 0.0), new Vector3D(xRand - 0.5 * size, yRand + 0.5 * size, 0.0), new Vector3D(xRand - 0.5 * size, yRand - 0.5 * size, 0.0)]);
                                featPoly.CopyAttributesTo(rect);
                                rects.Add(rect);
                                Interlocked.Increment(ref numRect);
                            }
                            y += yStep;
                        }
                        x += xStep;
                    }

                    // Every filtered feature is removed, even one that produced no squares.
                    removedFeat.Add(feat);
                }

                foreach (BaseFeature feat in removedFeat)
                {
                    cell.Features.Remove(feat);
                }
                cell.Features.AddRange(rects);

                RaiseProgressMessage(Convert.ToDouble(curCell) / Convert.ToDouble(numCells), "Creating vegetation rectangles");
                curCell++;
            });

            RaiseProgressMessage(1.0, "Creating vegetation rectangles");
            RaiseEventLogMessage($"Created {numRect} vegetation rectangles", EventLogLevel.Information);
        }
    }
}
