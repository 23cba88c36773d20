/*
 * Imports the raster sources listed in a resample INF file as RasterFeature objects in the cell
 * found for the location "all". Process reads the configuration, skips MultiSource entries,
 * resolves relative source paths against the INF's folder and loads each file that exists. GeoTIFF
 * sources keep the extent read from the file, while other sources are placed from the INF's corner
 * and pixel-size values.
 */
using System;
using System.Collections.Generic;

using System.IO;

namespace EvviRex.scenProc
{
	public class ImportINF : GenericImporter
	{

		public override String Name()
		{
			return "IMPORTINF";
		}
		
		public override String SampleLine()
		{
			return ("IMPORTINF|filename");
		}
		
		public override string DescriptionText()
		{
			return "Import raster files thought resample INF file";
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
			return 1;
		}
		
		public override int MaximumAttributes()
		{
			return 1;
		}
		
		public override SplitGridRequirement GetSplitGridRequirement()
		{
			return SplitGridRequirement.None;
		}
		
		public override AttributeType GetAttributeType(int attributeNum)
		{
			switch(attributeNum)
			{
				case 0: return AttributeType.Filename;
				default: return AttributeType.None;
			}
		}
		
		public override void Process(List<GridCell> cells, string[] arguments)
		{
			string filename = StripQuotes(arguments[0]);


			

			GridCell cell = GridCell.FindLocation(cells, "all");
			this.RaiseEventLogMessage(String.Format("Reading resample INF file {0}",filename), EvviRex.Interfaces.EventLogLevel.Medium);
			this.RaiseProgressMessage(0.0, "Reading INF");
			
			ResampleConfiguration resampleConfig = new ResampleConfiguration(filename);
            int j = 0;
            int createdFeatures = 0;
			// Progress counts every source, including skipped ones, and is reported before j is
			// incremented, so the first report is 0.
			int totalSources = resampleConfig.GetNumSources();
			foreach(ResampleSource source in resampleConfig.GetSources())
			{
				this.RaiseProgressMessage(Convert.ToDouble(j)/Convert.ToDouble(totalSources), "Reading INF");
				j++;
                if (source.Type == "MultiSource")
                {
                    continue;
                }

                String file = source.GetFilename();
                // A path without a drive colon is treated as relative to the INF file: INF
                // "D:\data\res.inf" and source "img.bmp" give "D:\data\img.bmp"; if the INF path
                // has no directory part, GetDirectoryName returns an empty string and the source
                // name is used as given.
                if (!file.Contains(":"))
                {
                    String path = Path.GetDirectoryName(filename);
                    if (path != string.Empty)
                    {
                        file = String.Format("{0}\\{1}", path, file);
                    }
                }

                // Missing files are logged as errors and skipped, so the import continues with the
                // next source.
                if (!File.Exists(file))
                {
                    this.RaiseEventLogMessage("Failed to locate file " + file, EvviRex.Interfaces.EventLogLevel.Error);
                    continue;
                }
				RasterFeature rasterFeature = new RasterFeature();
                // A GeoTIFF takes its extent from the file, so it must load; other sources take
                // theirs from the INF and need no WGS84 georeference.
                if (!rasterFeature.SetRasterFile(file) && source.Type == "GeoTIFF")
                {
                    this.RaiseEventLogMessage("Failed to load raster file " + file, EvviRex.Interfaces.EventLogLevel.Error);
                    continue;
                }
				
				// The INF gives the upper-left corner and the size of one pixel; the second corner
				// is that corner moved south by yDim times the height and east by xDim times the
				// width. For Lat 52, Lon 4, yDim and xDim 0.0001 and an image 2000 wide and 1000
				// high, the corners are 52/4 and 51.9/4.2.
				if (source.Type != "GeoTIFF")
				{
					LatLonPosition ul = new LatLonPosition();
					ul.Latitude = source.Lat;
					ul.Longitude = source.Lon;
					LatLonPosition ll = new LatLonPosition();
					ll.Latitude = source.Lat - source.yDim * rasterFeature.Height;
					ll.Longitude = source.Lon + source.xDim * rasterFeature.Width;							
					rasterFeature.SetULLR(ul, ll);
				}
				rasterFeature.SetFileAttribute(file);
                cell.Features.Add(rasterFeature);
                // Counted only after the feature is added, so skipped sources and missing files
                // are not in the logged total.
                createdFeatures++;
			}
			
			this.RaiseEventLogMessage(String.Format("Read {0} features from file", createdFeatures), EvviRex.Interfaces.EventLogLevel.Medium);
			this.RaiseProgressMessage(1.0, "Reading INF");
		}
		
		

	}
}
