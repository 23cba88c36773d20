/*
 * Turns geo-referenced raster features into vector features by running a texture filter over each
 * image and either sampling white pixels as points or polygonizing white areas. Process loads the
 * filter configuration once, then walks every cell's raster features in order, reporting progress
 * per cell. Each detected feature gets the source file attribute plus the supplied attribute name
 * and value, and is added to the same cell's feature list. The detection mode stored in the filter
 * configuration decides which branch runs, and a failed filter load skips all detection but still
 * logs a final count of zero.
 */
using System;
using System.Collections.Generic;


namespace EvviRex.scenProc
{
	public class DetectFeatures : GenericImporter
	{

		public override string Name()
		{
			return "DETECTFEATURES";
		}

		public override string SampleLine()
		{
            return ("DETECTFEATURES|filter|tfcFile|attribute|value|options");
		}
		
		public override string DescriptionText()
		{
			return "Detect features from the images specified by the filter. The second" + Environment.NewLine +
                "attribute specifies the filename of the filter configuration to be" + Environment.NewLine +
                "used. This configuration can be made with the Texture Edtitor Tool." + Environment.NewLine +
                "The last two attributes specify the attribute name and value that" + Environment.NewLine +
                "should be added to the detected features. The last attribute specifies" + Environment.NewLine +
                "optional options. Possible options are:" + Environment.NewLine +
                "DONTPROCESHOLES: Do not process holes when reading features";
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
		}
		
		public override int MinimumAttributes()
		{
            return 4;
		}
		
		public override int MaximumAttributes()
		{
            return 5;
		}
		
		public override SplitGridRequirement GetSplitGridRequirement()
		{
			return SplitGridRequirement.After;
		}
		
		public override AttributeType GetAttributeType(int attributeNum)
		{
			switch(attributeNum)
			{
				case 0: return AttributeType.Filter;
                case 1: return AttributeType.Filename;
                case 2: return AttributeType.String;
                case 3: return AttributeType.String;
                case 4: return AttributeType.ImportOgrOptions;
				default: return AttributeType.None;
			}
		}
		
		public override void Process(List<GridCell> cells, string[] arguments)
		{
            string filter =         arguments[0];
            string filterFile =     StripQuotes(arguments[1]);
            string attributeName =  arguments[2];
            string attributeValue = arguments[3];

            // Handle options
            bool processHoles = true;
            // Options are matched by substring, so DONTPROCESHOLES anywhere in the fifth argument
            // turns off hole processing; only the polygon branch uses this flag.
            if (arguments.Length > 4 && arguments[4].Contains("DONTPROCESHOLES"))
            {
                processHoles = false;
            }

			RaiseEventLogMessage("Starting feature detection...", 
                EvviRex.Interfaces.EventLogLevel.Medium);

            // Number of detected features
            int foundFeatures = 0;

            // Load the filter
            TextureFilter texFilter = TextureFilter.Load(filterFile);
            // A null result means the configuration could not be loaded; no cell is processed in
            // that case.
            if (texFilter == null)
            {
                RaiseEventLogMessage("Failed to load texture filter configuration file " +
                    filterFile, EvviRex.Interfaces.EventLogLevel.Error);
            }
            else
            {
            foreach (GridCell cell in cells)
            {
                // Get filtered features
                var features = cell.FilteredFeatures("FTYPE=RASTER;" + filter);

                // Loop thought the features and detect the features
                var j = -1;
                // The FTYPE=RASTER clause is prepended to the user filter, and the loop body
                // treats each result as a RasterFeature.
                var features2Process = features.Count;
                foreach (BaseFeature feature in features)
                {
                    j++;
                    // Progress is the fraction of this cell's features already handled, so it
                    // restarts from 0 for each cell; j starts at -1 so the first report is 0.
                    RaiseProgressMessage(Convert.ToDouble(j) / Convert.ToDouble(features2Process),
                        "Detecting features");
                    var rasterFeature = feature as RasterFeature;


                    // Create the texture image, apply the filter
                    var texImage = rasterFeature.TextureImage;
                    // Images with a zero width or height are skipped without detection or logging.
                    if ((texImage.Size.Width == 0) || (texImage.Size.Height == 0))
                    {
                        continue;
                    }
                    else
                    {
                        // Apply the filter
                        var filteredImage = texFilter.AppyToImage(texImage);

                        // Get bounding box
                        var bBox = rasterFeature.GetBoundingBox();

                        // Detection mode is point
                        if (texFilter.DetectionMode == DetectionMode.Point)
                        {
                            // Calculate pixel size
                            var lonSize = bBox.Size.x / filteredImage.Size.Width;
                            // Map units per pixel in each direction: a bounding box 0.01 wide over
                            // a 1000-pixel-wide image gives 0.00001 per pixel.
                            var latSize = bBox.Size.y / filteredImage.Size.Height;

                            // Iteration through all pixels
                            var halfSearchDim = texFilter.PointDistance / 2;
                            // Samples a regular grid rather than every pixel: with PointDistance
                            // 10 the sampled indexes are 5, 15, 25 and so on, so at most one point
                            // comes from each 10 by 10 block.
                            for (int y = halfSearchDim; y < filteredImage.Size.Width; y += texFilter.PointDistance)
                            {
                                for (int x = halfSearchDim; x < filteredImage.Size.Height; x += texFilter.PointDistance)
                                {
                                    // Check if white
                                    var pix = filteredImage.GetPixel(x, y);
                                    // Only the red channel is tested, and only a value of exactly
                                    // 255 counts as a detection.
                                    if (pix.r == 255)
                                    {
                                        // Create point feature
                                        var foundPoint = new PointFeature();

                                        // Calculate position
                                        var lat = bBox.min.y + latSize *
                                            (x + texFilter.PointDistanceVariation * 
                                            (1.0 - 2.0 * EvviRex.Utils.RandomHelper.Instance.NextDouble()));
                                        // Each coordinate is moved by up to PointDistanceVariation
                                        // pixels in either direction before conversion to map
                                        // units: 1 minus twice a random draw between 0 and 1 lies
                                        // between -1 and 1, so a variation of 3 shifts the point
                                        // by at most 3 pixels.
                                        var lon = bBox.min.x + lonSize *
                                            (y + texFilter.PointDistanceVariation *
                                            (1.0 - 2.0 * EvviRex.Utils.RandomHelper.Instance.NextDouble()));
                                        // The vertex is built with longitude as x and latitude as
                                        // y, at zero height.
                                        foundPoint.AddVertex(new ObjectModel3D.Vector3d(lon, lat, 0));

                                        // Add attributes
                                        foundPoint.SetFileAttribute(rasterFeature.FileName);
                                        // Every detected point carries the raster's file attribute
                                        // and the one attribute from the arguments, so later steps
                                        // can filter on that name and value.
                                        foundPoint.AddAttribute(attributeName, attributeValue);

                                        // Add to cell
                                        cell.Features.Add(foundPoint);

                                        foundFeatures++;
                                    }
                                }
                            }
                        }
                        // Detection mode is blobs (polygons)
                        else
                        {
                            // Convert image to GDAL raster
                            var gdalRaster = new GDALRaster(filteredImage, TextureObject.TextureChannel.Green);
                            // Set the extent of the tile
                            var ul = new LatLonPosition();
                            // Blob detection works on the green channel of the filtered image. The
                            // upper-left corner is the box's maximum latitude with its minimum
                            // longitude and the lower-right corner is the opposite pair, which
                            // gives GDAL the raster's extent before polygonizing.
                            ul.Latitude = bBox.max.y;
                            ul.Longitude = bBox.min.x;
                            var lr = new LatLonPosition();
                            lr.Latitude = bBox.min.y;
                            lr.Longitude = bBox.max.x;
                            gdalRaster.SetULLR(ul, lr);
                            // Polygonize it
                            var ogrLayer = gdalRaster.Polygonize();
                            // One feature is read before the attribute filter is set, and
                            // ResetReading then rewinds the layer so the reader starts from the
                            // beginning of the filtered layer.
                            ogrLayer.GetNextFeature();
                            // Keeps only features whose pixVal is 255, the same value the point
                            // branch tests for.
                            ogrLayer.SetAttributeFilter("pixVal=255");
                            ogrLayer.ResetReading();

                            // Read OGR features
                            var ogrReader = new ImportOGR();
                            // Holes are kept or dropped according to the option parsed above, and
                            // the raster's pixel size is passed on to the reader.
                            var polyFeatures = ogrReader.ReadFeaturesFromLayer(ogrLayer, 
                                processHoles, false, gdalRaster.GetPixelSize());
                            foreach (var f in polyFeatures)
                            {
                                // Set the attribtues and add to cell
                                f.SetFileAttribute(rasterFeature.FileName);
                                // Polygons get the same file attribute and user attribute as
                                // points and are counted one by one as they are added to the cell.
                                f.AddAttribute(attributeName, attributeValue);
                                cell.Features.Add(f);
                                foundFeatures++;
                            }
                        }
                    }
                }
            }
            }

            // Reports the total over all cells and both detection modes; it is also logged, as 0,
            // when the filter failed to load.
            RaiseEventLogMessage(String.Format("Added {0} features", foundFeatures), 
                EvviRex.Interfaces.EventLogLevel.Medium);
			
		}
		
	}
}
