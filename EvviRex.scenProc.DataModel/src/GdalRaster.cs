/*
 * Wraps one GDAL dataset and converts between it and Emgu CV images. A raster comes from a file,
 * from 8-bit images written into an in-memory dataset, or from DEM processing, and Reproject can
 * replace the held dataset with an in-memory WGS 84 copy. The geotransform links
 * latitude/longitude to pixels: GetPosition maps pixels to coordinates and GetPixel/GetPixelF map
 * back, and the reading, cropping, sizing and saving methods all go through them. Reads pick a
 * typed array path from band 1's data type and merge the bands into a one- to four-channel image.
 * DisposeGdalObject, which the finalizer also calls, releases the dataset.
 */
using EvviRex.Geometry;
using EvviRex.Utils;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using OSGeo.GDAL;
using OSGeo.OSR;
using System.Drawing;
using System.Drawing.Imaging;
using Attribute = OSGeo.GDAL.Attribute;
using Image = Emgu.CV.Image<Emgu.CV.Structure.Gray, byte>;

namespace EvviRex.scenProc.DataModel
{
    public class GdalRaster
    {
        /// <summary>
        /// The single dataset every member reads; the constructors and ReprojectDataset assign it.
        /// </summary>
        private Dataset _dataset;

        /// <summary>
        /// Set false, with the exception text in LoadErrorMessage, when the file constructor or
        /// ReprojectDataset catches an exception.
        /// </summary>
        public bool LoadedSuccessful { get; private set; }
        public string LoadErrorMessage { get; private set; }

        public GdalRaster(string filename)
        {
            LoadedSuccessful = true;
            LoadErrorMessage = string.Empty;
            try
            {
                // A .tif extension in any letter case opens with update access; any other
                // extension opens read-only.
                _dataset = OSGeo.GDAL.Gdal.Open(filename, ".tif".Equals(Path.GetExtension(filename), StringComparison.OrdinalIgnoreCase) ? Access.GA_Update : Access.GA_ReadOnly);
            }
            catch (Exception ex)
            {
                LoadedSuccessful = false;
                // On failure _dataset stays unassigned, so LoadedSuccessful must be tested before
                // other members are used.
                LoadErrorMessage = "Can't open file " + ex.Message;
            }
        }

        /// <summary>
        /// create a raster dataset from texture image data.
        /// last image in tex is transparancy, if more than 1 image exists.
        /// </summary>
        /// <param name="tex">image data</param>
        public GdalRaster(Image[] tex)
        {
            // Every image is taken to share the size and depth of tex[0]; an empty array throws
            // here.
            int w = tex[0].Size.Width;
            int h = tex[0].Size.Height;
            Driver memDriver = OSGeo.GDAL.Gdal.GetDriverByName("MEM");
            DepthType depth = tex[0].GetInputArray().GetDepth();
            if (depth == DepthType.Cv8U)
            {
                // One byte band per image, so band order follows array order and the last image
                // becomes the last band.
                _dataset = memDriver.Create($"tmp_raster", w, h, tex.Length, DataType.GDT_Byte, null);
                for (int index = 0; index < tex.Length; index++)
                {
                    Band ras = _dataset.GetRasterBand(index + 1);
                    byte[] buf = tex[index].Bytes;
                    // Pixel spacing 1 and line spacing RoundUp(w) read each row from the image
                    // buffer at 4-byte aligned row starts; for w = 10, rows begin every 12 bytes.
                    ras.WriteRaster(0, 0, w, h, buf, w, h, 1, RoundUp(w));
                }
            }
            else
            {
                // Only 8-bit unsigned images are accepted.
                throw new InvalidDataException("Unexpected depth " + depth);
            }
        }

        /// <summary>
        /// Wraps an already built dataset; DemProcessing uses it for its in-memory byte result.
        /// </summary>
        private GdalRaster(Dataset dataset)
        {
            LoadedSuccessful = true;
            LoadErrorMessage = string.Empty;
            _dataset = dataset;
        }

        /// <summary>
        /// Releases the dataset when the wrapper is collected, through the same method callers can
        /// invoke earlier.
        /// </summary>
        ~GdalRaster()
        {
            DisposeGdalObject();
        }

        /// <summary>
        /// release memory
        /// </summary>
        public void DisposeGdalObject()
        {
            _dataset?.Dispose();
        }

        /// <summary>
        /// get data type of the underlying raster data
        /// </summary>
        /// <returns></returns>
        public DataType GetDataType()
        {
            // Band 1's type stands for the whole raster; the read and save paths use it for every
            // band.
            return _dataset.GetRasterBand(1).DataType;
        }

        /// <summary>
        /// we need to project this raster to WGS84 (if it isn't already WGS84) so we can sure in the
        /// proper FS2020 coordinates.
        /// </summary>
        /// <param name="projection"></param>
        public void Reproject(string projection)
        {
            string actualPrj = _dataset.GetProjectionRef();
            // Reprojection is skipped when the projection WKT already starts with the WGS 84
            // geographic definition, or when the caller passes NOREPROJ.
            if (!actualPrj.StartsWith("GEOGCS[\"WGS 84") && projection != "NOREPROJ")
            {
                ReprojectDataset(projection);
            }
        }

        /// <summary>
        /// Rounds up to a multiple of 4, e.g. 10 gives 12 and 12 stays 12.
        /// </summary>
        private static int RoundUp(int n) => (n + 3) / 4 * 4;

        private void ReprojectDataset(string projection)
        {
            // Target coordinate system for the warp, as WKT with latitude and longitude axes.
            string reqWgs84 = "GEOGCS[\"WGS 84\",DATUM[\"WGS_1984\",SPHEROID[\"WGS 84\",6378137,298.257223563,AUTHORITY[\"EPSG\",\"7030\"]],AUTHORITY[\"EPSG\",\"6326\"]],PRIMEM[\"Greenwich\",0,AUTHORITY[\"EPSG\",\"8901\"]],UNIT[\"degree\",0.0174532925199433,AUTHORITY[\"EPSG\",\"9122\"]],AXIS[\"Latitude\",NORTH],AXIS[\"Longitude\",EAST],AUTHORITY[\"EPSG\",\"4326\"]]";
            string srcPrj = _dataset.GetProjectionRef();
            // A PROJ.4 string overrides the dataset's own projection as the warp source; an empty
            // string or AUTODETECT keeps the projection read from the data.
            if (projection != string.Empty && projection != "AUTODETECT")
            {
                SpatialReference outRef = new(string.Empty);
                outRef.ImportFromProj4(projection);
                outRef.ExportToWkt(out srcPrj, null);
            }
            try
            {
                // Builds a warped virtual dataset using bilinear resampling and a maximum
                // approximation error of 0.125 pixels.
                Dataset wkt = OSGeo.GDAL.Gdal.AutoCreateWarpedVRT(_dataset, srcPrj, reqWgs84, ResampleAlg.GRA_Bilinear, 0.125);
                Driver memDriver = OSGeo.GDAL.Gdal.GetDriverByName("MEM");
                // Copying through the MEM driver moves the warped pixels into memory and replaces
                // the held dataset.
                _dataset = memDriver.CreateCopy("mem_reproj", wkt, 1, null, null, null);
            }
            catch (Exception ex)
            {
                // A failed warp keeps the previous dataset and records the error.
                LoadedSuccessful = false;
                LoadErrorMessage = ex.Message;
            }
        }

        /// <summary>
        /// Progress callback for DEM processing; returning 1 tells GDAL to continue.
        /// </summary>
        private int WaitForFinish(double complete, IntPtr message, IntPtr data)
        {
            return 1;
        }

        public GdalRaster DemProcessing(GdalDemProcessing operation, bool convertByte, double scale, double offset)
        {
            // The DEM result is written to a temporary .tif file under the scenProc temp folder.
            TempFolder.EnsureExists("scenProc", false);
            string filename = TempFolder.TempFile("tif", "scenProc");
            // The enum value's name is passed as the processing mode; slope also gets a -s option,
            // and every mode computes edge pixels.
            Dataset dst = OSGeo.GDAL.Gdal.wrapper_GDALDEMProcessing(filename, _dataset, operation.ToString(), null, operation == GdalDemProcessing.slope ? new GDALDEMProcessingOptions(["-s", "111120", "-compute_edges"]) : new GDALDEMProcessingOptions(["-compute_edges"]), WaitForFinish, null);
            Band dstBand = dst.GetRasterBand(1);
            // Float results are rescaled to bytes only on request; other types, or convertByte
            // false, return the temporary file reopened as a raster.
            if (convertByte && dstBand.DataType == DataType.GDT_Float32)
            {
                float[] buf = new float[dstBand.XSize * dstBand.YSize];
                dstBand.ReadRaster(0, 0, dstBand.XSize, dstBand.YSize, buf, dstBand.XSize, dstBand.YSize, 0, 0);
                byte[] conv = new byte[dstBand.XSize * dstBand.YSize];
                for (int i = 0; i < buf.Length; i++)
                {
                    // Pixels equal to -9999 map to 255, the no-data value set on the byte band
                    // below.
                    if (buf[i] == -9999)
                    {
                        conv[i] = 255;
                    }
                    else
                    {
                        // Scaled values are clamped to 0..254 so that 255 stays reserved; e.g. 30
                        // with scale 2 and offset 10 gives 70, while a result of -20 gives 0.
                        conv[i] = Convert.ToByte(Math.Max(0, Math.Min(254, buf[i] * scale + offset)));
                    }
                }

                Dataset convDatatset = OSGeo.GDAL.Gdal.GetDriverByName("MEM").Create("mem", dstBand.XSize, dstBand.YSize, 1, DataType.GDT_Byte, null);
                double[] transform = new double[6];
                // The geotransform is copied from the source dataset, so the byte raster keeps the
                // input's pixel grid.
                _dataset.GetGeoTransform(transform);
                convDatatset.SetGeoTransform(transform);
                // The projection is set to WGS 84 whatever the source's projection is.
                convDatatset.SetProjection(
                    "GEOGCS[\"WGS 84\",DATUM[\"WGS_1984\",SPHEROID[\"WGS 84\",6378137,298.257223563,AUTHORITY[\"EPSG\",\"7030\"]],AUTHORITY[\"EPSG\",\"6326\"]],PRIMEM[\"Greenwich\",0,AUTHORITY[\"EPSG\",\"8901\"]],UNIT[\"degree\",0.01745329251994328,AUTHORITY[\"EPSG\",\"9122\"]],AUTHORITY[\"EPSG\",\"4326\"]]");
                Band convBand = convDatatset.GetRasterBand(1);
                convBand.WriteRaster(0, 0, dstBand.XSize, dstBand.YSize, conv, dstBand.XSize, dstBand.YSize, 0, 0);
                convBand.SetNoDataValue(255);
                // dst is closed once its pixels have been copied into the in-memory byte dataset.
                dst.Dispose();
                return new GdalRaster(convDatatset);
            }
            dst.Dispose();
            // Reopening the written file gives a GdalRaster that owns its own dataset; the .tif
            // name means it opens with update access.
            return new GdalRaster(filename);
        }

        /// <summary>
        /// The corners apply the geotransform at the raster's outer edges, using the full width and
        /// height rather than the last pixel index.
        /// </summary>
        public LatLonPosition UpperLeft => GetPosition(0, 0);
        public LatLonPosition LowerLeft => GetPosition(0, _dataset.RasterYSize);
        public LatLonPosition UpperRight => GetPosition(_dataset.RasterXSize, 0);
        public LatLonPosition LowerRight => GetPosition(_dataset.RasterXSize, _dataset.RasterYSize);

        /// <summary>
        /// Affine geotransform: with transform [10, 0.01, 0, 50, 0, -0.01], pixel (100, 200) maps
        /// to longitude 11 and latitude 48.
        /// </summary>
        private LatLonPosition GetPosition(double x, double y)
        {
            double[] geoTransform = new double[6];
            _dataset.GetGeoTransform(geoTransform);

            double xGeo = geoTransform[0] + geoTransform[1] * x + geoTransform[2] * y;
            double yGeo = geoTransform[3] + geoTransform[4] * x + geoTransform[5] * y;
            LatLonPosition ret = new()
            {
                Latitude = yGeo,
                Longitude = xGeo
            };
            return ret;
        }

        /// <summary>
        /// Inverse mapping that ignores rotation terms 2 and 4 and floors to the containing pixel;
        /// with the transform above, longitude 11.005 and latitude 47.995 give pixel (100, 200).
        /// </summary>
        private Point GetPixel(LatLonPosition coordinate)
        {
            double[] geoTransform = new double[6];
            _dataset.GetGeoTransform(geoTransform);
            Point p = new()
            {
                X = Convert.ToInt32(Math.Floor((coordinate.Longitude - geoTransform[0]) / geoTransform[1])),
                Y = Convert.ToInt32(Math.Floor((coordinate.Latitude - geoTransform[3]) / geoTransform[5]))
            };
            return p;
        }

        /// <summary>
        /// Same mapping without flooring, giving fractional pixel coordinates such as (100.5,
        /// 200.5).
        /// </summary>
        private PointF GetPixelF(LatLonPosition coordinate)
        {
            double[] geoTransform = new double[6];
            _dataset.GetGeoTransform(geoTransform);
            PointF p = new()
            {
                X = Convert.ToSingle((coordinate.Longitude - geoTransform[0]) / geoTransform[1]),
                Y = Convert.ToSingle((coordinate.Latitude - geoTransform[3]) / geoTransform[5])
            };
            return p;
        }

        /// <summary>
        /// Here ll is the top-left pixel and ur the bottom-right one, so width and height are
        /// positive only when ur lies right of and below ll.
        /// </summary>
        private System.Drawing.Image GetImage(Point ll, Point ur)
        {
            // Bands 1 to 3 are read, so the raster needs at least three bands.
            Band blue = _dataset.GetRasterBand(1);
            Band green = _dataset.GetRasterBand(2);
            Band red = _dataset.GetRasterBand(3);
            int width = ur.X - ll.X;
            int height = ur.Y - ll.Y;
            Bitmap mapBitmap = new(width, height, PixelFormat.Format32bppRgb);
            BitmapData bmp = mapBitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, mapBitmap.PixelFormat);
            try
            {
                int stride = bmp.Stride;
                IntPtr ptr = bmp.Scan0;
                // Each band is read straight into the locked bitmap memory with pixel spacing 4
                // and the bitmap's stride. The red variable fills byte 0, green byte 1 and blue
                // byte 2 of each 4-byte pixel.
                red.ReadRaster(ll.X, ll.Y, width, height, ptr, width, height, DataType.GDT_Byte, 4, stride);
                green.ReadRaster(ll.X, ll.Y, width, height, new IntPtr(ptr.ToInt64() + 1), width, height, DataType.GDT_Byte, 4, stride);
                blue.ReadRaster(ll.X, ll.Y, width, height, new IntPtr(ptr.ToInt64() + 2), width, height, DataType.GDT_Byte, 4, stride);
            }
            finally
            {
                // Unlocking in finally leaves the bitmap unlocked even when a read throws.
                mapBitmap.UnlockBits(bmp);
            }

            return mapBitmap;
        }

        public System.Drawing.Image GetImage(LatLonPosition ll, LatLonPosition ur)
        {
            Point pll = GetPixel(ll);
            Point pur = GetPixel(ur);
            // The lower-left point maps to the larger row, so the rectangle's top-left is (pll.X,
            // pur.Y) and its bottom-right is (pur.X, pll.Y).
            return GetImage(new Point(pll.X, pur.Y), new Point(pur.X, pll.Y));
        }

        public System.Drawing.Image GetImage()
        {
            // The whole raster, from pixel (0, 0) to the full width and height.
            return GetImage(new Point(0, 0), new Point(_dataset.RasterXSize, _dataset.RasterYSize));
        }

        /// <summary>
        /// Fraction of the position within its pixel along x and y, each in [0, 1); e.g. pixel
        /// coordinate (100.3, 200.8) gives (0.3, 0.8).
        /// </summary>
        public Vector3D GetBilinearFactor(LatLonPosition pos)
        {
            Point p = GetPixel(pos);
            PointF pF = GetPixelF(pos);
            Vector3D ret = new(pF.X - p.X, pF.Y - p.Y, 0);
            return ret;
        }

        public IInputArray GetRasterData(LatLonPosition ll, LatLonPosition ur)
        {
            // A point query reads the single pixel containing the point; the Point overload widens
            // an empty range to one pixel.
            if (ll == ur)
            {
                Point pPoint = GetPixel(ll);
                return GetRasterData(pPoint, pPoint);
            }
            else
            { return GetRasterData(GetPixel(ll), GetPixel(ur)); }
        }

        /// <summary>
        /// Returns the four pixels around a position, each as its own image, for bilinear
        /// interpolation.
        /// </summary>
        public IInputArray[] GetRasterData2x2(LatLonPosition ll)
        {
            IInputArray[] ret = new IInputArray[4];
            Point ul = GetPixel(ll);
            Vector3D nearest = GetBilinearFactor(ll);

            // A position in the left or upper half of its pixel moves the 2x2 block one pixel left
            // or up, so the block's pixel centres enclose the position; e.g. fraction (0.3, 0.8)
            // gives dx = -1 and dy = 0.
            int dx = nearest.X < 0.5 ? -1 : 0;
            int dy = nearest.Y < 0.5 ? -1 : 0;

            Point[] pts = new Point[4];
            // The order relative to the block start is (x, y), (x, y+1), (x+1, y), (x+1, y+1).
            pts[0] = new Point(ul.X + dx + 0, ul.Y + dy + 0);
            pts[1] = new Point(ul.X + dx + 0, ul.Y + dy + 1);
            pts[2] = new Point(ul.X + dx + 1, ul.Y + dy + 0);
            pts[3] = new Point(ul.X + dx + 1, ul.Y + dy + 1);

            for (int i = 0; i < 4; i++)
            {
                // Clamping to the raster edges repeats the edge pixels instead of reading outside
                // the raster.
                pts[i].X = Math.Max(0, Math.Min(pts[i].X, _dataset.RasterXSize - 1));
                pts[i].Y = Math.Max(0, Math.Min(pts[i].Y, _dataset.RasterYSize - 1));
                ret[i] = GetRasterData(pts[i], pts[i]);
            }
            return ret;
        }

        /// <summary>
        /// ll is the bottom-left pixel (larger row) and ur the top-right one (smaller row); the
        /// read starts at column ll.X, row ur.Y.
        /// </summary>
        public IInputArray? GetRasterData(Point ll, Point ur)
        {
            try
            {
                // A zero-width or zero-height range grows to one pixel, and then the corners are
                // clamped to the raster bounds.
                if (ur.X - ll.X == 0) { ur.X = ll.X + 1; }
                if (ll.Y - ur.Y == 0) { ll.Y = ur.Y + 1; }
                if (ll.X < 0) { ll.X = 0; }
                if (ll.Y > _dataset.RasterYSize) { ll.Y = _dataset.RasterYSize; }
                if (ur.X > _dataset.RasterXSize) { ur.X = _dataset.RasterXSize; }
                if (ur.Y < 0) { ur.Y = 0; }

                DataType t = GetDataType();

                int width = ur.X - ll.X;
                int height = ll.Y - ur.Y;

                // Data types other than the five handled ones leave ret null.
                IInputArray? ret = null;
                switch (t)
                {
                    case DataType.GDT_Byte: ret = ConstructCvImage(CreateDataArrayByte(width, height, ll.X, ur.Y)); break;
                    case DataType.GDT_Int16: ret = ConstructCvImage(CreateDataArrayShort(width, height, ll.X, ur.Y)); break;
                    case DataType.GDT_Int32: ret = ConstructCvImage(CreateDataArrayInt(width, height, ll.X, ur.Y)); break;
                    case DataType.GDT_Float32: ret = ConstructCvImage(CreateDataArrayFloat(width, height, ll.X, ur.Y)); break;
                    case DataType.GDT_Float64: ret = ConstructCvImage(CreateDataArrayDouble(width, height, ll.X, ur.Y)); break;
                }
                return ret;
            }
            catch
            {
                // Any exception during the read yields null instead of propagating.
                return null;
            }
        }

        /// <summary>
        /// Reads each band into a flat row-major buffer, then copies it into a [row, column,
        /// channel] array that the Emgu image wraps as one grayscale channel.
        /// </summary>
        private Image[] CreateDataArrayByte(int width, int height, int offsetX, int offsetY)
        {
            int bandCount = _dataset.RasterCount;
            var dataArray = new Image[bandCount];
            for (var i = 0; i < bandCount; i++)
            {
                Band band = _dataset.GetRasterBand(i + 1);
                var data = new byte[width * height];
                // Pixel spacing 1 byte, with line spacing 0 selecting the default for a tightly
                // packed buffer.
                band.ReadRaster(offsetX, offsetY, width, height, data, width, height, 1, 0);
                var rasterData = new byte[height, width, 1];
                // BlockCopy counts bytes; for byte data that equals the element count.
                Buffer.BlockCopy(data, 0, rasterData, 0, data.Length);
                dataArray[i] = new Image(rasterData);
            }

            return dataArray;
        }

        /// <summary>
        /// Same layout as the byte path with 2-byte elements, so the copy length is the count times
        /// 2.
        /// </summary>
        private Image<Gray, short>[] CreateDataArrayShort(int width, int height, int offsetX, int offsetY)
        {
            int bandCount = _dataset.RasterCount;
            var dataArray = new Image<Gray, short>[bandCount];
            for (var i = 0; i < bandCount; i++)
            {
                Band band = _dataset.GetRasterBand(i + 1);
                var data = new short[width * height];
                band.ReadRaster(offsetX, offsetY, width, height, data, width, height, 2, 0);
                var rasterData = new short[height, width, 1];
                Buffer.BlockCopy(data, 0, rasterData, 0, data.Length * 2);
                dataArray[i] = new Image<Gray, short>(rasterData);
            }

            return dataArray;
        }

        /// <summary>
        /// Same layout with 4-byte integers.
        /// </summary>
        private Image<Gray, int>[] CreateDataArrayInt(int width, int height, int offsetX, int offsetY)
        {
            int bandCount = _dataset.RasterCount;
            var dataArray = new Image<Gray, int>[bandCount];
            for (var i = 0; i < bandCount; i++)
            {
                Band band = _dataset.GetRasterBand(i + 1);
                var data = new int[width * height];
                band.ReadRaster(offsetX, offsetY, width, height, data, width, height, 4, 0);
                var rasterData = new int[height, width, 1];
                Buffer.BlockCopy(data, 0, rasterData, 0, data.Length * 4);
                dataArray[i] = new Image<Gray, int>(rasterData);
            }

            return dataArray;
        }

        /// <summary>
        /// Same layout with 4-byte floats.
        /// </summary>
        private Image<Gray, float>[] CreateDataArrayFloat(int width, int height, int offsetX, int offsetY)
        {
            int bandCount = _dataset.RasterCount;
            var dataArray = new Image<Gray, float>[bandCount];
            for (var i = 0; i < bandCount; i++)
            {
                Band band = _dataset.GetRasterBand(i + 1);
                var data = new float[width * height];
                band.ReadRaster(offsetX, offsetY, width, height, data, width, height, 4, 0);
                var rasterData = new float[height, width, 1];
                Buffer.BlockCopy(data, 0, rasterData, 0, data.Length * 4);
                dataArray[i] = new Image<Gray, float>(rasterData);
            }

            return dataArray;
        }

        /// <summary>
        /// Same layout with 8-byte doubles.
        /// </summary>
        private Image<Gray, double>[] CreateDataArrayDouble(int width, int height, int offsetX, int offsetY)
        {
            int bandCount = _dataset.RasterCount;
            var dataArray = new Image<Gray, double>[bandCount];
            for (var i = 0; i < bandCount; i++)
            {
                Band band = _dataset.GetRasterBand(i + 1);
                var data = new double[width * height];
                band.ReadRaster(offsetX, offsetY, width, height, data, width, height, 8, 0);
                var rasterData = new double[height, width, 1];
                Buffer.BlockCopy(data, 0, rasterData, 0, data.Length * 8);
                dataArray[i] = new Image<Gray, double>(rasterData);
            }

            return dataArray;
        }

        /// <summary>
        /// Merges the band images into one image with as many channels as bands; zero bands or more
        /// than four throws.
        /// </summary>
        private static IInputArray ConstructCvImage<T>(Image<Gray, T>[] dataArray) where T : new()
        {
            return dataArray.Length switch
            {
                1 => new Image<Gray, T>(dataArray),
                2 => new Image<Ab, T>(dataArray),
                3 => new Image<Rgb, T>(dataArray),
                4 => new Image<Rgba, T>(dataArray),
                _ => throw new InvalidDataException("unexpected band count"),
            };
        }

        /// <summary>
        /// save the raster to a file.
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="format"></param>
        /// <param name="bbox"></param>
        /// <param name="numBand"></param>
        /// <param name="noDataMask">given a grayscale value per pixel this determines if the resulting pixel will be NO DATA.
        /// if provided the mask must be the same size as the image or NULL exception.
        /// if value is 0 then output is no data.
        /// Works only for FLOAT32 geotiff</param>
        /// <param name="noDataValue">value to write into pixel where nodata is determined.
        /// (element of noDataMask is zero)</param>
        public void SaveImage(string filename, string format, BoundingBox bbox, int numBand,
            Image? noDataMask = null, float noDataValue = -9999.0f)
        {
            // bbox.Min is taken as the south-west corner and Max as the north-east; in pixels, min
            // gets the larger row and max the smaller.
            LatLonPosition minBbox = new LatLonPosition()
            {
                Latitude = bbox.Min.Y,
                Longitude = bbox.Min.X
            };
            LatLonPosition maxBbox = new LatLonPosition()
            {
                Latitude = bbox.Max.Y,
                Longitude = bbox.Max.X
            };
            Point min = GetPixel(minBbox);
            Point max = GetPixel(maxBbox);
            // E.g. with 0.01-degree pixels, a bbox 1 degree wide and 0.5 high gives width 100 and
            // height 50.
            int width = max.X - min.X;
            int height = min.Y - max.Y;
            Driver memDriver = OSGeo.GDAL.Gdal.GetDriverByName("MEM");
            DataType bufferType = GetDataType();
            Dataset resultDataset =
                memDriver.Create("mem", width, height, Math.Min(_dataset.RasterCount, numBand), bufferType, null);
            // Georeferences the copy so that its corners are the bbox corners.
            SetUllr(bbox, resultDataset);
            resultDataset.SetProjection(
                "GEOGCS[\"WGS 84\",DATUM[\"WGS_1984\",SPHEROID[\"WGS 84\",6378137,298.257223563,AUTHORITY[\"EPSG\",\"7030\"]],AUTHORITY[\"EPSG\",\"6326\"]],PRIMEM[\"Greenwich\",0,AUTHORITY[\"EPSG\",\"8901\"]],UNIT[\"degree\",0.01745329251994328,AUTHORITY[\"EPSG\",\"9122\"]],AUTHORITY[\"EPSG\",\"4326\"]]");
            for (var i = 0; i < Math.Min(_dataset.RasterCount, numBand); i++)
            {
                Band ras = _dataset.GetRasterBand(i + 1);
                if (bufferType == DataType.GDT_Byte)
                {
                    var buf = new byte[width * height];
                    // Reads the window starting at column min.X and row max.Y, the top edge.
                    ras.ReadRaster(min.X, max.Y, width, height, buf, width, height, 0, 0);
                    resultDataset.GetRasterBand(i + 1).WriteRaster(0, 0, width, height, buf, width, height, 0, 0);
                }
                else if (bufferType == DataType.GDT_Int16)
                {
                    var buf = new short[width * height];
                    ras.ReadRaster(min.X, max.Y, width, height, buf, width, height, 0, 0);
                    resultDataset.GetRasterBand(i + 1).WriteRaster(0, 0, width, height, buf, width, height, 0, 0);
                }
                else if (bufferType == DataType.GDT_Int32)
                {
                    var buf = new int[width * height];
                    ras.ReadRaster(min.X, max.Y, width, height, buf, width, height, 0, 0);
                    resultDataset.GetRasterBand(i + 1).WriteRaster(0, 0, width, height, buf, width, height, 0, 0);
                }
                else if (bufferType == DataType.GDT_Float32)
                {
                    var buf = new float[width * height];
                    ras.ReadRaster(min.X, max.Y, width, height, buf, width, height, 0, 0);
                    Band band = resultDataset.GetRasterBand(i + 1);
                    // The no-data mask is applied only on this float path.
                    if (noDataMask != null)
                    {
                        byte[,,] maskData = noDataMask.Data;
                        SetNoDataValue(buf, maskData, noDataValue, width, height);
                    }
                    band.WriteRaster(0, 0, width, height, buf, width, height, 0, 0);
                }
                else if (bufferType == DataType.GDT_Float64)
                {
                    var buf = new double[width * height];
                    ras.ReadRaster(min.X, max.Y, width, height, buf, width, height, 0, 0);
                    resultDataset.GetRasterBand(i + 1).WriteRaster(0, 0, width, height, buf, width, height, 0, 0);
                }
                else
                {
                    throw new InvalidDataException("Unexpected data type: " + bufferType);
                }
            }

            // The creation option requests pixel-interleaved output; format names the driver that
            // writes the file.
            var options = new string[] { "INTERLEAVE=PIXEL" };
            Dataset gtiff = OSGeo.GDAL.Gdal.GetDriverByName(format).CreateCopy(filename, resultDataset, 1, options, null, null);
            // Disposing both datasets flushes and closes the output file.
            resultDataset.Dispose();
            gtiff.Dispose();
        }

        /// <summary>
        /// Reads the mask at [row, column, 0], so it must cover at least width by height pixels;
        /// each zero mask pixel sets that buffer pixel to noDataValue.
        /// </summary>
        private static void SetNoDataValue(float[] buf, byte[,,] maskData, float noDataValue, int xSize, int ySize)
        {
            for (int x = 0; x < xSize; x++)
            {
                for (int y = 0; y < ySize; y++)
                {
                    if (maskData[y, x, 0] == 0)
                    {
                        buf[y * xSize + x] = noDataValue;
                    }
                }
            }
        }

        /// <summary>
        /// calculate and update upper-left and lower-right coordinates when already loaded.
        /// </summary>
        /// <param name="ul"></param>
        /// <param name="lr"></param>
        public void SetUllr(LatLonPosition ul, LatLonPosition lr)
        {
            SetUllr(ul, lr, _dataset);
        }

        /// <summary>
        /// Builds a north-up transform with no rotation, where pixel size is the corner difference
        /// divided by the raster size; e.g. ul (lon 10, lat 50) and lr (11, 49.5) on 100 by 50
        /// pixels give 0.01 and -0.01.
        /// </summary>
        private static void SetUllr(LatLonPosition ul, LatLonPosition lr, Dataset dataSet)
        {
            double[] geoTransform = new double[6];
            geoTransform[0] = ul.Longitude;
            geoTransform[1] = (lr.Longitude - ul.Longitude) / dataSet.RasterXSize;
            geoTransform[2] = 0;
            geoTransform[3] = ul.Latitude;
            geoTransform[4] = 0;
            geoTransform[5] = (lr.Latitude - ul.Latitude) / dataSet.RasterYSize;
            dataSet.SetGeoTransform(geoTransform);
        }

        /// <summary>
        /// calculate and update upper-left and lower-right coordinates when already loaded.
        /// </summary>
        /// <param name="bbox"></param>
        public void SetUllr(BoundingBox bbox)
        {
            SetUllr(bbox, _dataset);
        }

        /// <summary>
        /// Upper-left is (Min.X, Max.Y) and lower-right is (Max.X, Min.Y), taking X as longitude
        /// and Y as latitude.
        /// </summary>
        private static void SetUllr(BoundingBox bbox, Dataset dataSet)
        {
            LatLonPosition ul = new()
            {
                Latitude = bbox.Max.Y,
                Longitude = bbox.Min.X
            };
            LatLonPosition lr = new()
            {
                Latitude = bbox.Min.Y,
                Longitude = bbox.Max.X
            };
            SetUllr(ul, lr, dataSet);
        }
        /// <summary>
        /// returns width of the specified bounding box. based on geo referencing.
        /// </summary>
        /// <param name="bbox"></param>
        /// <returns></returns>
        public int Width(BoundingBox bbox)
        {
            LatLonPosition min = new()
            {
                Latitude = bbox.Min.Y,
                Longitude = bbox.Min.X
            };
            LatLonPosition max = new()
            {
                Latitude = bbox.Max.Y,
                Longitude = bbox.Max.X
            };
            Point minPixel = GetPixel(min);
            Point maxPixel = GetPixel(max);
            // The column difference of the corners uses the same floored mapping as SaveImage, so
            // it equals the width SaveImage writes for this bbox.
            return maxPixel.X - minPixel.X;
        }

        /// <summary>
        /// returns height of the specified bounding box. based on geo referencing.
        /// </summary>
        /// <param name="bbox"></param>
        /// <returns></returns>
        public int Height(BoundingBox bbox)
        {
            LatLonPosition min = new()
            {
                Latitude = bbox.Min.Y,
                Longitude = bbox.Min.X
            };
            LatLonPosition max = new()
            {
                Latitude = bbox.Max.Y,
                Longitude = bbox.Max.X
            };
            Point minPixel = GetPixel(min);
            Point maxPixel = GetPixel(max);
            // Row of the southern corner minus row of the northern corner, because rows grow
            // southward when the pixel height is negative.
            return minPixel.Y - maxPixel.Y;
        }

        /// <summary>
        /// check if the raster has a valid geo reference and fix if possible
        /// </summary>
        public void CheckGeoReferencing()
        {
            double[] geoRef = new double[6];
            _dataset.GetGeoTransform(geoRef);
            // GDAL reports the identity transform (0, 1, 0, 0, 0, 1) for rasters without
            // georeferencing. Setting the pixel height to -1 makes y fall as rows go down, a
            // north-up layout in pixel units.
            if (geoRef[0] == 0 && geoRef[1] == 1 && geoRef[2] == 0 && geoRef[3] == 0 && geoRef[4] == 0 &&
                geoRef[5] == 1)
            {
                geoRef[5] = -1;
                _dataset.SetGeoTransform(geoRef);
            }
        }
    }
}
