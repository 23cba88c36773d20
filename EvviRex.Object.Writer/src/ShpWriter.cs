/*
 * Writes a PolygonZ shapefile plus its dBASE table, with one footprint polygon per placement whose
 * model the scenery holds. The footprint is the model's bounding box in x and y, rotated by the
 * placement heading and converted from flat-earth offsets around the placement to longitude and
 * latitude. Every vertex is given the placement altitude. Each polygon gets a fresh braced,
 * upper-case GUID in the Uuid column and Guid.Empty in the Guid column, in the record with the
 * same index as the shape.
 */
using EvviRex.Coordinates;
using EvviRex.Geometry;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using MapTools;

namespace EvviRex.Object.Writer
{
    /// <summary>
    /// Writes the flatten polygons shp2vec compiles (BglXFlatWriter): one 3D polygon per placement,
    /// the model's footprint turned by the heading at the placement's altitude, with the Uuid and
    /// Guid attributes of the AirportBounds and Texture blocks.
    /// </summary>
    public class ShpWriter : SceneryWriter
    {
        /// <summary>
        /// Registers the shp extension for the single SHP format, with a one-element
        /// representation-support array left at its default.
        /// </summary>
        public ShpWriter() : base(["shp"], ["Flatten polygon shapefile"], [ShortFormat.SHP], new MultipleRepresentationSupport[1])
        {
        }

        protected override void WriteFormat(string filename, Scenery scenery, ShortFormat format)
        {
            var converter = new CoordinateConverter();
            IntPtr shp = ShapeLib.SHPCreate(filename, ShapeLib.ShapeType.PolygonZShape);
            // The attribute table goes next to the shapefile, with the same name and a .dbf
            // extension.
            IntPtr dbf = ShapeLib.DBFCreate(Path.ChangeExtension(filename, ".dbf"));
            // A width of 38 fits a braced GUID: 32 hex digits, 4 hyphens and 2 braces.
            int uuidField = ShapeLib.DBFAddField(dbf, "Uuid", ShapeLib.DBFFieldType.FTString, 38, 0);
            int guidField = ShapeLib.DBFAddField(dbf, "Guid", ShapeLib.DBFFieldType.FTString, 38, 0);
            // Record counter for the dBASE rows. It advances only with written shapes, so row n
            // belongs to shape n.
            int shape = 0;
            foreach (var placement in scenery.PlacementList.Where(scenery.ContainsObjectModel))
            {
                var box = scenery.GetObjectModel(placement).GetBoundingBox();
                // The heading in degrees is turned into radians for Math.Cos and Math.Sin.
                double heading = placement.Heading * Math.PI / 180;
                // A closed clockwise ring (the shapefile outer ring order).
                double[] x = [box.Min.X, box.Min.X, box.Max.X, box.Max.X, box.Min.X];
                double[] y = [box.Min.Y, box.Max.Y, box.Max.Y, box.Min.Y, box.Min.Y];
                double[] lon = new double[5], lat = new double[5], alt = new double[5];
                for (int i = 0; i < 5; i++)
                {
                    // Rotates the box corner by the heading. At 90 degrees, a corner at x 1, y 0
                    // goes to east 0, north -1, and a corner at x 0, y 1 goes to east 1, north 0.
                    var east = x[i] * Math.Cos(heading) + y[i] * Math.Sin(heading);
                    var north = -x[i] * Math.Sin(heading) + y[i] * Math.Cos(heading);
                    // The east and north offsets are converted around the placement, whose
                    // longitude and latitude are passed as the X and Y of the origin vector.
                    var position = converter.FlatEarthXYZtoLatLongWGS84(new Vector3D(east, north, 0),
                        new Vector3D(placement.Longitude, placement.Latitude, 0));
                    lon[i] = position.X;
                    lat[i] = position.Y;
                    alt[i] = placement.Altitude;
                }

                IntPtr polygon = ShapeLib.SHPCreateSimpleObject(ShapeLib.ShapeType.PolygonZShape, 5, lon, lat, alt);
                // Index -1 appends the polygon as a new shape, and the native object is released
                // right after writing.
                ShapeLib.SHPWriteObject(shp, -1, polygon);
                ShapeLib.SHPDestroyObject(polygon);
                ShapeLib.DBFWriteStringAttribute(dbf, shape, uuidField, Guid.NewGuid().ToString("B").ToUpper());
                ShapeLib.DBFWriteStringAttribute(dbf, shape, guidField, Guid.Empty.ToString("B"));
                shape++;
            }

            // Closing the handles finishes the shape and attribute files.
            ShapeLib.SHPClose(shp);
            ShapeLib.DBFClose(dbf);
        }
    }
}
