/*
 * Represents a georeferenced raster as a footprint polygon plus a GDALRaster handle, with
 * attributes and derived measures coming from BaseFeature. SetRasterFile loads the raster and, on
 * success, rebuilds the footprint from its four corners in longitude and latitude; SetULLR moves
 * the corners and rebuilds it again. Intersection clips the footprint against a grid polygon into
 * new features that reuse the same raster. The image properties ask the raster for the area
 * covered by the footprint's bounding box. Members that read gdalRaster need a raster assigned
 * first.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using EvviRex.ObjectModel3D;
using EvviRex.ObjectEditor;
using EvviRex.TextureObject;

namespace EvviRex.scenProc
{
    /*
     * Feature of raster type.
     * Actually no raster data is stored in this object, rather the GDALRaster object is used
     * as a handle for the raster.
     */
    public class RasterFeature : BaseFeature
    {
        /// <summary>
        /// Several features made by Intersection and Copy can refer to the same object.
        /// </summary>
        private GDALRaster gdalRaster;
        /// <summary>
        /// Footprint, with x as longitude and y as latitude.
        /// </summary>
        private Polygon poly;
        public RasterFeature()
            : base()
        {
            // FTYPE is set once here; later FTYPE additions are ignored by BaseFeature.
            this.AddAttribute("FTYPE", "RASTER", true);
            poly = new Polygon();
        }
        // The filename of the raster file
        public String FileName { get; set; }
        private void UpdatePolygon()
        {
            // A fresh polygon is needed, otherwise the corners would be appended to the previous
            // footprint.
            poly = new Polygon();
            // Corners are added starting at the lower left, then lower right, upper right and
            // upper left.
            this.AddVertex(new Vector3d(gdalRaster.LowerLeft.Longitude, gdalRaster.LowerLeft.Latitude, 0));
            this.AddVertex(new Vector3d(gdalRaster.LowerRight.Longitude, gdalRaster.LowerRight.Latitude, 0));
            this.AddVertex(new Vector3d(gdalRaster.UpperRight.Longitude, gdalRaster.UpperRight.Latitude, 0));
            this.AddVertex(new Vector3d(gdalRaster.UpperLeft.Longitude, gdalRaster.UpperLeft.Latitude, 0));
        }
        //Set the location and filename of the raster file.
        public bool SetRasterFile(String filename)
        {
            FileName = filename;
            gdalRaster = new GDALRaster(filename);
            // The footprint is rebuilt only for a raster that loaded; on failure the old footprint
            // stays and false is returned.
            if (gdalRaster.LoadedSuccessfull)
                UpdatePolygon();
            return gdalRaster.LoadedSuccessfull;
        }

        public override void Optimize()
        {
            poly.CleanPolygon();
        }
        //No changes are made to the underlying gdalrasters, so both the original and
        //the intersections are used from the same GDALRaster object
        public List<RasterFeature> Intersection(Polygon gridPoly)
        {
            List<RasterFeature> list = new List<RasterFeature>();
            BooleanOperator bo = new BooleanOperator(this.poly, gridPoly);
            // Each piece of the intersection becomes its own feature, carrying the source's
            // attributes and the same raster.
            foreach (Polygon feat in bo.Intersection)
            {
                RasterFeature rf = new RasterFeature();
                rf.gdalRaster = this.gdalRaster;
                this.CopyAttributesTo(rf);
                list.Add(rf);
                for (int i = 0; i < feat.NumVertices; i++)
                {
                    rf.AddVertex(feat.GetVertex(i).Coor);
                }
            }
            return list;
        }

        public override BaseFeature Copy(Vector3d offset, double rotation, Vector3d scale)
        {
            // Builds a new feature from the unchanged vertices, the attributes and the raster
            // handle.
            RasterFeature result = new RasterFeature();
            for (int i = 0; i < NumberOfVertices(); i++)
            {
                result.AddVertex(this.GetVertex(i));
            }
            this.CopyAttributesTo(result);
            result.gdalRaster = this.gdalRaster;

            return result;
        }

        public override BoundingBox GetBoundingBox()
        {
            return poly.GetBoundingBox();
        }

        public override Polygon GetMinimumAreaPolygon()
        {
            return poly;
        }

        //Use the shoelace formula to calculate the area of the polygon
        public override double GetArea()
        {
            // Shoelace sum over consecutive vertex pairs, in the vertices' own units (square
            // degrees for a footprint built from the raster corners). For the unit square
            // (0,0),(1,0),(1,1),(0,1) the terms are 0, 1, 1, 0, giving 2 * 0.5 = 1; Abs makes the
            // result independent of winding order.
            double area = 0;
            for (int i = 0; i < NumberOfVertices(); i++)
            {
                Vector3d v1 = GetVertex(i);
                Vector3d v2 = GetVertex(i + 1);
                area += v1.x * v2.y - v2.x * v1.y;
            }
            area *= 0.5;
            return Math.Abs(area);
        }

        public override int NumberOfVertices()
        {
            return poly.NumVertices;
        }

        public override void AddVertex(Vector3d pos)
        {
            poly.AddVertex(new Vertex(pos));
        }

        public override Vector3d GetVertex(int index)
        {
            return poly.GetVertex(index).Coor;
        }

        internal bool IsInside(Vector3d pos)
        {
            // Only an Inside result counts; any other InsidePolygon value returns false.
            return poly.IsInside(pos) == InsidePolygon.Inside;
        }
        // Return an image of this raster object. 
        // Internally the GDALRaster object will generate a properly sized and georeferenced image.
        public TextureImage TextureImage
        {
            get
            {
                // The bounding box's min corner gives the south-west position and its max corner
                // the north-east one; these are passed to the raster to cut and size the image.
                BoundingBox bb = GetBoundingBox();
                LatLonPosition min = new LatLonPosition();
                min.Latitude = bb.min.y;
                min.Longitude = bb.min.x;

                LatLonPosition max = new LatLonPosition();
                max.Latitude = bb.max.y;
                max.Longitude = bb.max.x;
                return gdalRaster.GetTextureImage(min, max);
            }
        }

        public System.Drawing.Image Image
        {
            get
            {
                // Same south-west and north-east corners as TextureImage, but the raster returns a
                // plain System.Drawing image.
                BoundingBox bb = GetBoundingBox();
                LatLonPosition min = new LatLonPosition();
                min.Latitude = bb.min.y;
                min.Longitude = bb.min.x;

                LatLonPosition max = new LatLonPosition();
                max.Latitude = bb.max.y;
                max.Longitude = bb.max.x;
                return gdalRaster.GetImage(min, max);
            }
        }

        public void SetULLR(LatLonPosition ul, LatLonPosition lr)
        {
            gdalRaster.SetULLR(ul, lr);
            // The footprint is rebuilt after the raster's corners change so the geometry measures
            // follow the new georeference.
            UpdatePolygon();
        }

        public int Width
        {
            get
            {
                // Read from the shared raster, so a clipped feature reports the whole raster's
                // value, not its own part.
                return gdalRaster.Width;
            }
        }
        public int Height
        {
            get
            {
                return gdalRaster.Height;
            }
        }
    }
}
