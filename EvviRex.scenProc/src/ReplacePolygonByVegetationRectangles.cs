/*
 * Covers every polygon that matches the filter with a jittered grid of axis-aligned squares of
 * side size, then replaces the polygon with those squares. Cells run in parallel. Within a cell,
 * the squares whose jittered centre falls inside the source polygon become new polygon features
 * that copy the polygon's attributes. New and replaced features are collected in per-cell lists
 * and applied to the cell only after all of its filtered features have been handled. The square
 * count is shared across cells and raised atomically for the final log message.
 */
using EvviRex.Interfaces;
using EvviRex.ObjectModel3D;
using EvviRex.scenProc;
using EvviRex.Utils;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace EvviRex.scenProc
{
    public class ReplacePolygonByVegetationRectangles : ProcStep
    {
        public override string Name()
        {
            return ("REPLACEPOLYGONBYVEGETATIONRECTANGLES");
        }

        public override string SampleLine()
        {
            return ("REPLACEPOLYGONBYVEGETATIONRECTANGLES|filter|size|overlap|random");
        }

        public override string DescriptionText()
        {
            return ("Replace polygons by rectangles, the created rectnagles will follow" + Environment.NewLine +
                "the shape of the polygon. Only polygons matching the filter will be" + Environment.NewLine +
                "processed. The size of the rectangle is given in degrees, the" + Environment.NewLine +
                "overlap as a percentage of the size (range 0.0-1.0) and the random" + Environment.NewLine +
                "shift is also given as a percentage of the size (range 0.0-1.0)");
        }

        public override ProcStepStatus Status()
        {
            return (ProcStepStatus.Normal);
        }

        public override string DepricatedReplacedBy()
        {
            return (string.Empty);
        }

        public override void Clean()
        {
        }

        public override int MinimumAttributes()
        {
            return (4);
        }

        public override int MaximumAttributes()
        {
            return (4);
        }

        public override ProcStep.SplitGridRequirement GetSplitGridRequirement()
        {
            return (ProcStep.SplitGridRequirement.None);
        }

        public override AttributeType GetAttributeType(int attributeNum)
        {
            switch (attributeNum)
            {
                case 0:
                    return (AttributeType.Filter);
                case 1:
                    return (AttributeType.Number);
                case 2:
                    return (AttributeType.Number);
                case 3:
                    return (AttributeType.Number);

                default:
                    break;
            }

            return (AttributeType.None);
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            string filter = arguments[0];
            // Numbers are parsed with the invariant culture, so a value such as 0.001 needs a dot
            // on every system locale. Size is in the same units as the feature coordinates.
            double size = Convert.ToDouble(arguments[1], CultureInfo.InvariantCulture);
            double overlap = Convert.ToDouble(arguments[2], CultureInfo.InvariantCulture);
            double random = Convert.ToDouble(arguments[3], CultureInfo.InvariantCulture);
            // One Random shared by all parallel cells; System.Random is not thread-safe, so calls
            // to it are made under a lock.
            Random rand = new Random();
            int numRect = 0;

            RaiseEventLogMessage(string.Format("Replacing polygons with vegetation rectangles for polygons that match filter {0}", filter), EventLogLevel.Minimal);

            RaiseProgressMessage(0, "Creating vegetation rectangles");
            Parallel.ForEach(cells, cell =>
            {
                List<BaseFeature> features = cell.FilteredFeatures(filter);
                List<BaseFeature> newFeatures = new List<BaseFeature>();
                List<BaseFeature> replacedFeatures = new List<BaseFeature>();
                foreach (BaseFeature feat in features)
                {
                    // The progress fraction is this feature's position within its own cell's
                    // filtered list. Parallel cells therefore report fractions that jump back and
                    // forth.
                    RaiseProgressMessage(Convert.ToDouble(features.IndexOf(feat))/Convert.ToDouble(features.Count), "Creating vegetation rectangles");
                    PolygonFeature poly = feat as PolygonFeature;
                    if (poly == null)
                    {
                        continue;
                    }
                    BoundingBox bb = feat.GetBoundingBox();
                    double xSize = bb.Size.x;
                    double ySize = bb.Size.y;
                    // Grid step before stretching: with size 0.001 and overlap 0.2 the step is 0.8
                    // × 0.001 = 0.0008. Overlap 0 places squares edge to edge. Both axes use the
                    // same formula.
                    double overlapSize = (1 - overlap) * size;
                    double yOverlapSize = (1 - overlap) * size;
                    // This is how many steps fit across the box. For a 0.01-wide box, 0.01 /
                    // 0.0008 gives 12.5.
                    double numX = xSize / overlapSize;
                    double numY = ySize / yOverlapSize;
                    // Spreads the centres so the first and last squares touch the box edges: (0.01
                    // - 0.001) / floor(11.5) = 0.009 / 11 gives about 0.000818. When numX is 2 or
                    // less the divisor is 0 or negative; a resulting non-positive step falls back
                    // to the unstretched grid step.
                    double xSpace = (xSize - size) / (Math.Floor(numX - 1));
                    double ySpace = (ySize - size) / (Math.Floor(numY - 1));
                    if (xSpace <= 0) xSpace = overlapSize;
                    if (ySpace <= 0) ySpace = yOverlapSize;

                    // The first centre sits half a square in from the box minimum, so the first
                    // square's edge lies on the box edge. Centres keep advancing while they stay
                    // below the box maximum.
                    for (double x = bb.min.x + 0.5 * size; x < bb.max.x; x += xSpace)
                    {
                        for (double y = bb.min.y + 0.5 * size; y < bb.max.y; y += ySpace)
                        {
							double xx, yy;
							lock (rand)
							{
								// The jitter is up to half a step either way, scaled by the random
								// fraction. With random 1.0 and step 0.0008, a centre can move up
								// to ±0.0004. With random 0, squares stay on the grid.
								xx = x + xSpace * random * (rand.NextDouble() - 0.5);
								yy = y + ySpace * random * (rand.NextDouble() - 0.5);
							}

                            Vector3d pos = new Vector3d(xx, yy, 0);
                            // Non-polygon features that match the filter are skipped above, so
                            // poly is a PolygonFeature here.
                            if (poly.IsInside(pos))
                            {
                                // The square is built counter-clockwise around the jittered centre
                                // and carries the source polygon's attributes.
                                PolygonFeature rect = new PolygonFeature();
                                poly.CopyAttributesTo(rect);
								rect.AddVertex(new Vector3d(xx - size * 0.5, yy - size * 0.5, 0));
								rect.AddVertex(new Vector3d(xx + size * 0.5, yy - size * 0.5, 0));
								rect.AddVertex(new Vector3d(xx + size * 0.5, yy + size * 0.5, 0));
								rect.AddVertex(new Vector3d(xx - size * 0.5, yy + size * 0.5, 0));
                                newFeatures.Add(rect);
                                Interlocked.Increment(ref numRect);
                            }
                        }
                    }
                    // The polygon is marked for removal even if none of its squares landed inside
                    // it, so a small polygon can vanish without a replacement. Features that are
                    // not polygons were skipped and stay in the cell.
                    replacedFeatures.Add(feat);
                }
                // Removal and addition happen only after every filtered feature of the cell has
                // been processed.
                foreach (BaseFeature feat in replacedFeatures)
                {
                    cell.Features.Remove(feat);
                }
                cell.Features.AddRange(newFeatures);
            });
			// Progress is set to 1 once all cells have finished.
			RaiseProgressMessage(1, "Creating vegetation rectangles");
			RaiseEventLogMessage(string.Format("Created {0} vegetation rectangles", numRect), EventLogLevel.Minimal);
        }
    }
}
