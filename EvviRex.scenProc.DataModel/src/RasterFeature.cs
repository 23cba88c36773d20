/*
 * Ties a polygon feature to a GdalRaster. The polygon is the raster footprint, rebuilt from the
 * raster's upper-left and lower-right corners whenever those change, and clipping narrows that
 * footprint. Data is loaded with SetRasterFile or SetImage, and one of the two must run before the
 * members that dereference _gdalRaster. After loading, pixels can be read over a bounding box or
 * sampled at a point, with optional bilinear blending, and the raster can be reprojected or saved.
 * Copies, intersection pieces and DemProcessing results are given the same _gdalRaster reference
 * as their source, except that DemProcessing replaces it on the copy.
 */
using Emgu.CV;
using Emgu.CV.Structure;
using NetTopologySuite.Geometries;
using OSGeo.GDAL;
using EvviRex.Geometry;
using System;
using System.IO;
using System.Collections.Generic;
using OSGeo.OSR;
using Polygon = NetTopologySuite.Geometries.Polygon;

namespace EvviRex.scenProc.DataModel
{
    public class RasterFeature : PolygonFeature
    {
        /// <summary>
        /// Null until a loader runs, unless it was assigned from a source feature by Copy,
        /// Intersection or DemProcessing.
        /// </summary>
        private GdalRaster _gdalRaster;

        public RasterFeature()
        {

        }

        /// <summary>
        /// Used by Copy and Intersection, which then assign the source's raster to the new feature.
        /// </summary>
        private RasterFeature(Polygon inputPolygon)
            : base(inputPolygon)
        {
        }

        public string FileName { get; private set; }


        public DataType GetDataType()
        {
            return _gdalRaster.GetDataType();
        }

        public string GdalLoadErrorMessage()
        {
            return _gdalRaster.LoadErrorMessage;
        }

        /// <summary>
        /// The footprint is clipped by the polygon implementation, which returns an empty list on
        /// failure. Each resulting piece is wrapped as a RasterFeature over the same raster and
        /// given this feature's attributes.
        /// </summary>
        public List<BaseFeature> Intersection(Polygon subPoly)
        {

            var intersections = base.Intersection(subPoly);

            var rasterFeats = new List<BaseFeature>();
            foreach (var feature in intersections)
            {
                var rasterFeat = new RasterFeature((feature as PolygonFeature).Polygon) {_gdalRaster = _gdalRaster};
                CopyAttributesTo(rasterFeat);
                rasterFeats.Add(rasterFeat);
            }

            return rasterFeats;

        }

        /// <summary>
        /// Routes calls made through the base type to the raster version, so callers get
        /// RasterFeatures rather than plain polygons.
        /// </summary>
        public override List<BaseFeature> Intersection(PolygonFeature poly)
        {
            return Intersection(poly.Polygon);
        }


        /// <summary>
        /// Each gray image is one band of an in-memory raster. The FileName "empty" marks it as not
        /// file-backed, and bbox fixes its corners before the footprint is rebuilt.
        /// </summary>
        public void SetImage(Image<Gray,byte>[] img, BoundingBox bbox)
        {
            FileName = "empty";
            _gdalRaster = new GdalRaster(img);
            _gdalRaster.SetUllr(bbox);

            UpdatePolygonFromUllr();
        }

        /// <summary>
        /// With memClip set, the current pixels are first read over this feature's bounding box and
        /// split into gray bands; only 8-bit RGB or RGBA data is accepted, anything else throws.
        /// The bands become a new in-memory raster placed on the bounding box projected into the
        /// target projection. The raster is then reprojected, the footprint is rebuilt from its new
        /// corners, and with memClip the footprint is intersected with bbox as passed in.
        /// </summary>
        public void ReprojectRaster(string projection, bool memClip, BoundingBox bbox)
        {
            if (memClip)
            {
                var rasterData = GetRasterData();
                var img = rasterData as Image<Rgb, byte>;
                var img2 = rasterData as Image<Rgba, byte>;
                Image<Gray, byte>[] split;

                if (img != null)
                {
                    split = img.Split();  
                }
                else if (img2 != null)
                {
                    split = img2.Split(); 
                }
                else
                {
                    throw new InvalidDataException($"image type {rasterData.GetType()} not expected");
                }



                //ensure we clip the image in memory with adjusted bounding box

                var img3 = new GdalRaster(split);
                img3.SetUllr(GetProjectedBoundingBox(bbox, projection));
                _gdalRaster = img3;
  
            }
            _gdalRaster.Reproject(projection);   
            UpdatePolygonFromUllr();
            
            
            if (memClip)
            {
                //clip
                Polygon = (Polygon)Polygon.Intersection(bbox.AsNtsPolygon());
            }
            // The footprint may have been replaced twice above, so the cached box must be rebuilt.
            UpdateBoundingBox = true;
        }

        /// <summary>
        /// The projection "NOREPROJ" returns the box unchanged. Otherwise the box polygon is
        /// transformed from WGS84 latitude/longitude into the given proj4 projection, and its new
        /// envelope is returned; because the transformed shape need not be axis-aligned, this
        /// envelope can be larger than the transformed corners alone suggest.
        /// </summary>
        private static BoundingBox GetProjectedBoundingBox(BoundingBox boundingBox, string projection)
        {
            if (projection == "NOREPROJ")
            {
                return boundingBox;
            }

            var geo = new PolygonFeature(boundingBox.AsNtsPolygon());

            //reproj to use projection
            // Create source and destination SRS  
            SpatialReference sourceSrs = new SpatialReference("");
            sourceSrs.ImportFromProj4("+proj=latlong +datum=WGS84");

            SpatialReference destinationSrs = new SpatialReference("");
            destinationSrs.ImportFromProj4(projection);

            CoordinateTransformation coordinateTransformation = Osr.CreateCoordinateTransformation(sourceSrs, destinationSrs, null);
            geo.ReProject(coordinateTransformation);

            return geo.GetBoundingBox();
        }

        /// <summary>
        /// Returns whether GDAL loaded the file. On failure FileName is still set but the footprint
        /// is left untouched. With applyBoundingBox, boundingBox must not be null. When the clip
        /// does not give a single Polygon, the `as` cast yields null and the footprint becomes an
        /// empty polygon.
        /// </summary>
        public bool SetRasterFile(string filename, bool applyBoundingBox = false, BoundingBox boundingBox = null, string projection = "")
        {
            FileName = filename;

            _gdalRaster = new GdalRaster(filename);

            if (_gdalRaster.LoadedSuccessful)
            {

                _gdalRaster.CheckGeoReferencing();
                UpdatePolygonFromUllr();


                if (applyBoundingBox)
                {
                    var asP = Polygon.Intersection(GetProjectedBoundingBox(boundingBox, projection).AsNtsPolygon()) as Polygon;
                    
                    if (asP != null)
                        Polygon = asP;
                    else
                        Polygon = Polygon.Empty;
                }
                return true;
            }

            // Reached only after a failed load, so this is always false.
            return _gdalRaster.LoadedSuccessful;
        }

        /// <summary>
        /// The copy gets its own deep-copied footprint but the same raster reference as the source.
        /// </summary>
        public override BaseFeature Copy (bool copyAttributes = true)
        {
            var raster = new RasterFeature(Polygon) { _gdalRaster = _gdalRaster };
            if (copyAttributes)
            {
                CopyAttributesTo(raster);
            }
            return raster;
        }

        /// <summary>
        /// pos.X is read as longitude and pos.Y as latitude. Without interpolation the pixel at
        /// that position is read, and a null read gives success false and an empty array. With
        /// interpolation success is always true: four neighbouring samples are blended with weights
        /// taken from the bilinear factor, offset is added per channel, and doubleOutput can force
        /// double values. The plain path passes offset to the conversion instead, and the
        /// interpolated path passes 0.0, so offset is never added twice.
        /// </summary>
        public object[] SamplePixel(Vector3D pos, out bool success, bool interpolate = false, bool doubleOutput = false, double offset = 0.0)
        {

            // assumes the Z is height

           // initialise the return position of the sample position

           var position = new LatLonPosition
           {
               Latitude = pos.Y,
               Longitude = pos.X
           };

           // if the interpolation flag is set then

           if (interpolate == true)
           {
               // set success to true

               success = true;

               // sample the raster data

               var rasterData = _gdalRaster.GetRasterData2x2(position);

               // determine the bilinear factor

               var bilinearFactor = _gdalRaster.GetBilinearFactor(position);

               // calculate the various weighting factors

               var weighting = new Vector3D
               {
                   X = (bilinearFactor.X < 0.5) ? (0.5 - bilinearFactor.X) : (1.5 - bilinearFactor.X),
                   Y = (bilinearFactor.Y < 0.5) ? (0.5 - bilinearFactor.Y) : (1.5 - bilinearFactor.Y)
               };

               // create a bilear sample of the raster data

               var value = rasterData[0].GetMaxValue().ToArray();

               var rHS = rasterData[1].GetMaxValue().ToArray();
               var lHS = rasterData[2].GetMaxValue().ToArray();

               var diag = rasterData[3].GetMaxValue().ToArray();

               var n = new double[value.Length];
               var s = new double[value.Length];
               var d = new double[value.Length];

               // Worked example: a factor X of 0.2 gives weighting.X 0.3, so n = 0.3·value +
               // 0.7·lHS; a factor of 0.7 gives 0.8. Y blends n and s the same way.
               for (int i = 0; i < value.Length; i++)
               {
                   // find the northern/southern contributions

                   n[i] = (value[i] * weighting.X) + (lHS[i] * (1.0 - weighting.X));
                   s[i] = (rHS[i] * weighting.X) + (diag[i] * (1.0 - weighting.X));

                   // find the value in the alighned direction

                   d[i] = (n[i] * weighting.Y) + (s[i] * (1.0 - weighting.Y));

                   // move up by height offset

                   d[i] += offset;
               }

               // convert the result to an object array

               return
               OpenCvHelper.ScalarToObjectArray(d.DoubleArrayToScalar(), rasterData[0].GetInputArray().GetChannels(), doubleOutput ? typeof(double) : rasterData[0].GetDataType(), 0.0);
           }
           else
           {

               // read the values of the image data at the tiff file at that point (which should be a 1-pix by 1-pix data input)

               var value = _gdalRaster.GetRasterData(position, position);

               if (value == null)
               {
                   success = false;
                   return Array.Empty<object>();
               }
               else
               {
                   success = true;

                   return
                   OpenCvHelper.ScalarToObjectArray(value.GetMaxValue(), value.GetInputArray().GetChannels(), value.GetDataType(), offset);
               }
           }
        }

        public IInputArray GetRasterData()
        {
            return GetRasterData(GetBoundingBox());
        }

        /// <summary>
        /// Min is used as the lower-left corner and Max as the upper-right when reading from the
        /// raster.
        /// </summary>
        public IInputArray GetRasterData(BoundingBox bbox)
        {
            var min = new LatLonPosition()
            {
                Latitude = bbox.Min.Y,
                Longitude = bbox.Min.X,
            };

            var max = new LatLonPosition()
            {
                Latitude = bbox.Max.Y,
                Longitude = bbox.Max.X,
            };

            return _gdalRaster.GetRasterData(min, max);
        }

        public void SetUllr(LatLonPosition ul, LatLonPosition lr)
        {
            _gdalRaster.SetUllr(ul, lr);
            UpdatePolygonFromUllr();
        }

        /// <summary>
        /// ll and ur hold the raster's UpperLeft and LowerRight corners. Min takes the upper-left
        /// longitude and the lower-right latitude, and Max the reverse. For example, UL (lon 10,
        /// lat 50) and LR (lon 11, lat 49) give Min (10, 49) and Max (11, 50). The cache flag is
        /// reset because the polygon is replaced.
        /// </summary>
        private void UpdatePolygonFromUllr()
        {
            
            var ll = _gdalRaster.UpperLeft;
            var ur = _gdalRaster.LowerRight;

            var bbox = new BoundingBox
            {
                Min = { X = ll.Longitude, Y = ur.Latitude },
                Max = { X = ur.Longitude, Y = ll.Latitude }
            };

            Polygon = bbox.AsNtsPolygon();
            UpdateBoundingBox = true;
        }

        /// <summary>
        /// Asked of the raster for the current bounding box, so clipping the footprint changes the
        /// result.
        /// </summary>
        public int Width
        {
            get
            {
                return _gdalRaster.Width(GetBoundingBox());
            }
        }

        public int Height
        {
            get
            {
                return _gdalRaster.Height(GetBoundingBox());
            }
        }

        /// <summary>
        /// Only the region under the current bounding box is written.
        /// </summary>
        public void SaveImage(String filename, string format, int numBand=4, Image<Gray, byte> noDataMask = null, float noDataValue = -9999)
        {
            
            _gdalRaster.SaveImage(filename, format, GetBoundingBox(), numBand, noDataMask, noDataValue);
        }

        /// <summary>
        /// Returns this same instance unchanged, not a simplified copy.
        /// </summary>
        public override List<BaseFeature> Simplify(double tolerance)
        {
            return new List<BaseFeature> {this};
        }

        /// <summary>
        /// The copy receives a new raster produced from this one; this feature's own raster
        /// reference is left as it was.
        /// </summary>
        public RasterFeature DemProcessing(GdalDemProcessing operation, bool convertByte, double scale, double offset)
        {
            var feat = Copy(true) as RasterFeature;
            feat._gdalRaster = _gdalRaster.DemProcessing(operation, convertByte, scale, offset);

            return feat;
        }

        public void DisposeGdalObject()
        {
            _gdalRaster.DisposeGdalObject();
        }

        protected override AttributeString GetFeatureTypeAttribute()
        {
            return new AttributeString("RASTER");
        }
    }
}
