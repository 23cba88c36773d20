/*
 * Loads georeferenced images as raster features into the "all" cell. For each matched image,
 * Process looks for a text file with the same name and a .txt extension. ParseGeoTxt reads the
 * GEOGRAPHIC section of that file into a bounding box, which sets the image's corner positions.
 * Images without a usable text file are skipped with a warning.
 */
using System.IO;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;
using EvviRex.Geometry;
using BoundingBox = EvviRex.Geometry.BoundingBox;
using EvviRex.Utils;

namespace EvviRex.scenProc.Steps;

public class ImportSBuilder : GenericImporter
{
   public ImportSBuilder() : base("ImportSBuilder", "Import SBuilder saved images as raster features.", [1], SplitGridRequirement.None, ProcStepStatus.Normal)
   {
      AddArgumentDefinition(StepArgumentType.FilenameWildcard, "filename", "SBuilder images to load.");
   }
   public override void Process(List<GridCell> cells, string[] arguments)
   {
      string filename = ProcStep.StripQuotes(arguments[0]);

      var files = ParseFiles(filename, false);
      int numberNotRead = 0;
      var cell = GridCell.FindLocation(cells, "all", false, false);

      RaiseEventLogMessage("Reading SBuilder images " + filename, EvviRex.Interfaces.Events.EventLogLevel.Information);
      // Progress is only reported at the start and the end, not for each image.
      RaiseProgressMessage(0, "Reading SBuilder");
      foreach (var file in files)
      {
         // The georeferencing file shares the image's path and only the extension changes, so
         // a.bmp pairs with a.txt.
         string geoTxtFilename = Path.ChangeExtension(file, ".txt");
         if (File.Exists(geoTxtFilename))
         {
            RasterFeature feature = new RasterFeature();
            feature.SetRasterFile(file, false, null, "");
            var bbox = ParseGeoTxt(geoTxtFilename);
            if (bbox != null)
            {
               // Upper-left is the north-west corner and lower-right the south-east corner, taken
               // from the box's max and min values.
               LatLonPosition ul = new LatLonPosition() { Latitude = bbox.Max.Y, Longitude = bbox.Min.X };
               LatLonPosition lr = new LatLonPosition() { Latitude = bbox.Min.Y, Longitude = bbox.Max.X };
               feature.SetUllr(ul, lr);
               feature.SetFileAttribute(file);
               cell.Features.Add(feature);
            }
            else
            {
               RaiseEventLogMessage("Failed to parse TXT file with geo-referencing, skipping image " + file, EvviRex.Interfaces.Events.EventLogLevel.Warning);
               numberNotRead++;
            }
         }
         else
         {
            RaiseEventLogMessage("Missing TXT file with geo-referencing, skipping image " + file, EvviRex.Interfaces.Events.EventLogLevel.Warning);
            numberNotRead++;
         }
      }
      // The count is the number of matched files minus the skipped images, so it equals the images
      // added.
      RaiseEventLogMessage($"Read {files.Count - numberNotRead} features", EvviRex.Interfaces.Events.EventLogLevel.Information);
      RaiseProgressMessage(1, "Reading SBuilder");
   }

   /// <summary>
   /// Reads the North, South, West and East keys of the GEOGRAPHIC section, case-sensitively; a
   /// line like North=52.5 splits into the key and its value. Exactly four recognised lines are
   /// required, so more or fewer, such as an extra North line, gives null.
   /// </summary>
   private static BoundingBox? ParseGeoTxt(string filename)
   {
      BoundingBox bbox = new BoundingBox();
      int counter = 0;
      foreach (var line in IniReader.ReadSectionValues(filename, "GEOGRAPHIC"))
      {
         var elements = line.Split('=');
         switch (elements[0])
         {
            case "North":
               bbox.Max.Y = Converter.ToDouble(elements[1], 0, true);
               counter++;
               break;
            case "South":
               bbox.Min.Y = Converter.ToDouble(elements[1], 0, true);
               counter++;
               break;
            case "West":
               bbox.Min.X = Converter.ToDouble(elements[1], 0, true);
               counter++;
               break;
            case "East":
               bbox.Max.X = Converter.ToDouble(elements[1], 0, true);
               counter++;
               break;
         }
      }
      if (counter != 4)
      {
         return null;
      }

      return bbox;
   }
}
