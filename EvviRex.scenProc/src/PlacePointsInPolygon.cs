using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvviRex.Interfaces;
using EvviRex.ObjectModel3D;

namespace EvviRex.scenProc
{
    /// <summary>
    /// This procedure takes all polygons, and replaces them by a multitude of points (and filters on the processed polygons)
    /// </summary>
	public class PlacePointsInPolygon : ProcStep
	{
        public override string Name() { return "PLACEPOINTSINPOLYGON"; }
        public override string SampleLine() { return "PLACEPOINTSINPOLYGON|filter|stepx;stepx|randomx;randomy"; }
        public override string DescriptionText() { return @"Replace polygons by points, the new points will be created inside
the shape of the polygon. Only polygons matching the filter will be
processed. The step specifies the distance between the points (in
degrees). Random specifies how much of the size the points can
randomly be shifted (range 0.0-1.0)"; }
        public override ProcStepStatus Status() { return ProcStepStatus.Normal; }
        public override string DepricatedReplacedBy() { return string.Empty; }

        public override void Clean()
        {
        }
	
		public override int  MinimumAttributes() {return 3;}
		public override int  MaximumAttributes() {return 3;}
		
		public override SplitGridRequirement GetSplitGridRequirement() {return SplitGridRequirement.None;}
		
		public override AttributeType GetAttributeType(int attributeNum) 
		{
			switch (attributeNum) 
			{
			case 0 : return AttributeType.Filter;
            case 1 : return AttributeType.Number2;
            case 2 : return AttributeType.Number2;
			}
			return AttributeType.None;
		}
		
		public override void Process(List<GridCell> cells, string[] arguments) 
		{
			// Fetch the filter.
            string filter = arguments[0];

            // Get the size of the boxes from the second argument
            string[] argSize = arguments[1].Split(';');
            // Both parts of the step argument must be present and greater than zero; zero or a
            // negative value would make the grid loops never end.
            double sizex = Convert.ToDouble(argSize[0]);
            double sizey = Convert.ToDouble(argSize[1]);

            // Get the randomize factor
            string[] argRand = arguments[2].Split(';');
            // Random factors are fractions of the step: 1.0 lets a point move up to half a step
            // either way, 0.0 keeps the points on a regular grid.
            double randomx = Convert.ToDouble(argRand[0]);
            double randomy = Convert.ToDouble(argRand[1]);
            Random rand = new Random();

            int numPoint = 0;
			
			RaiseEventLogMessage(string.Format("Replacing polygons with points for polygons that match filter {0}", filter), EventLogLevel.Info);
            RaiseProgressMessage(0.0, "Creating points");

            // Cells are handled in parallel, so the point count goes through Interlocked, while
            // the new and deleted lists belong to a single cell.
            Parallel.ForEach(cells, cell =>
                {
                    List<BaseFeature> features = cell.FilteredFeatures(filter);
                    List<BaseFeature> newFeatures = new List<BaseFeature>();
                    List<BaseFeature> deleteFeatures = new List<BaseFeature>();
                    
                    foreach (BaseFeature feat in features)
                    {
                        // Update progress bar
                        RaiseProgressMessage(Convert.ToDouble(features.IndexOf(feat)) / Convert.ToDouble(features.Count), "Creating points");
                        
                        // The filter has to select only polygons; any other feature type leaves
                        // poly null, and IsInside then fails.
                        PolygonFeature poly = feat as PolygonFeature;
                        BoundingBox boundingBox = feat.GetBoundingBox();

                        // Create points at a grid in the bounding box
                        for (double x = boundingBox.min.x; x < boundingBox.max.x; x += sizex)
                        {
                            // Points start at the minimum corner of the bounding box and stop
                            // before the maximum, so a box smaller than one step gets a single
                            // candidate point.
                            for (double y = boundingBox.min.y; y < boundingBox.max.y; y += sizey)
                            {
                                // Shift the point from the center
                                double tx, ty;
                                lock (rand)
                                {
                                    tx = x + randomx * sizex * (rand.NextDouble() - 0.5);
                                    ty = y + randomy * sizey * (rand.NextDouble() - 0.5);
                                }

                                // Check if the point is "inside"
                                Vector3d vertex = new Vector3d(tx, ty, 0.0);
                                // A shifted point may fall outside the polygon even when its grid
                                // position lies inside, and then it is dropped.
                                if (poly.IsInside(vertex))
                                {
                                    // Make sure to copy all the attributes
                                    PointFeature newPoint = new PointFeature();
                                    poly.CopyAttributesTo(newPoint);
                                
                                    // Add new initial vertex
                                    newPoint.AddVertex(vertex);

                                    // Add feature to new feature list
                                    newFeatures.Add(newPoint);

                                    // Keep count
                                    System.Threading.Interlocked.Increment(ref numPoint);
                                }
                            }
                        }

                        // Since we are going to replace it, delete this polygon feature
                        deleteFeatures.Add(feat);
                    }

                    // Now remove the polygons that were replaced
                    foreach (BaseFeature feat in deleteFeatures)
                    {
                        // Every matched polygon is removed, even one that got no points, so small
                        // polygons can vanish without leaving anything behind.
                        cell.Features.Remove(feat);
                    }

                    // Finally add the new point features
                    cell.Features.AddRange(newFeatures);
                });
		
            RaiseProgressMessage(1.0, "Creating points");
			RaiseEventLogMessage(string.Format("Created {0} points", numPoint), EventLogLevel.Info);
        }
	}
}
