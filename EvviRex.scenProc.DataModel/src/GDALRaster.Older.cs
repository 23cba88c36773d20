/*
 * Wraps one GDAL dataset, opened read-only from a file or built in memory from 8-bit Emgu.CV band
 * images, and converts between geographic positions and pixel positions through the dataset's
 * geotransform. Reads take a window of pixels and return either Emgu.CV images whose depth follows
 * band 1's data type and whose channel count follows the band count, or a 32-bit Bitmap from the
 * first three bands. SaveImage crops a bounding box into an in-memory WGS84 dataset and copies it
 * to a file in any named GDAL format. All members share the single dataset field, which Reproject
 * can replace. Row numbers are taken to grow as latitude falls (negative pixel height), and
 * CheckGeoReferencing sets that up for rasters without georeferencing.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using EvviRex.Geometry;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using OSGeo.GDAL;
using OSGeo.OSR;

namespace EvviRex.scenProc.DataModel
{
    /// <summary>
    /// GDAL Raster that encapsulates the handling of data with Emgu.CV
    /// </summary>
    public class GDALRaster
    {
        /// <summary>
        /// The dataset every member reads; it stays null when opening fails, is replaced by a
        /// reprojected in-memory copy, and is released by Dispose.
        /// </summary>
        private Dataset ds;

        /// <summary>
        /// True if the raster could be loaded successfully
        /// </summary>
        public bool LoadedSuccessfull { get; set; }

        /// <summary>
        /// A message displaying exception message occured during raster loading process
        /// </summary>
        public string LoadErrorMessage { get; set; }

        /// <summary>
        /// Creates a new GDALRaster from an existing file
        /// </summary>
        /// <param name="filename">The filename of the input raster</param>
        public GDALRaster(string filename)
        {
            // Success is assumed first and only the catch below clears it, so callers must check
            // LoadedSuccessfull before touching the raster.
            LoadedSuccessfull = true;
            LoadErrorMessage = string.Empty;
            try
            {
                // Errors raised by Gdal.Open land in the catch; the dataset field then stays null
                // and the message keeps the exception text.
                ds = Gdal.Open(filename, Access.GA_ReadOnly);
            }
            catch (Exception e)
            {
                LoadedSuccessfull = false;
                LoadErrorMessage = string.Format("Can't open file {0}", e.Message);
            }
        }

        /// <summary>
        /// Creates a new GDALRaster from Emgu.CV image data
        /// </summary>
        /// <param name="tex">Emgu.CV image 2d array as source of one or more bands</param>
        public GDALRaster(Image<Gray, Byte>[] tex) //Singleband or multiband image from array of bytes
        {
            // The size of the first image sets the size of every band, so all images are expected
            // to share one width and height.
            int width = tex[0].Size.Width;
            int height = tex[0].Size.Height;

            // The MEM driver keeps the dataset in memory only; the name passed to Create is not a
            // file on disk.
            Driver drv = Gdal.GetDriverByName("MEM");
            DepthType depth = tex[0].GetInputArray().GetDepth();
            // Only 8-bit images are accepted; any other depth throws instead of building a
            // dataset.
            if (depth == DepthType.Cv8U)
            {
                // Create the dataset.
                ds = drv.Create("tmp_raster", width, height, tex.Length, DataType.GDT_Byte, null);

                // Add data to each band.
                for (int i = 0; i < tex.Length; i++)
                {
                    // GDAL band numbers start at 1, so image i fills band i + 1.
                    Band band = ds.GetRasterBand(i + 1);
                    byte[] data = tex[i].Bytes;
                    // The line spacing is the width rounded up to a multiple of four bytes, so the
                    // byte buffer is read as padded rows; for width 5 each row starts 8 bytes
                    // after the previous one.
                    band.WriteRaster(0, 0, width, height, data, width, height, 1, RoundUp(width));
                }
            }
            else
            {
                throw new Exception("Unexpected depth " + depth.ToString());
            }
        }

        /// <summary>
        /// Rounds up to the next multiple of four using integer division: 5 gives (5 + 3) / 4 * 4 =
        /// 8, while 8 stays 8.
        /// </summary>
        private int RoundUp(int n)
        {
            return (n + 3) / 4 * 4;
        }

        /// <summary>
        /// Destructor: Disposes the GDAL raster
        /// </summary>
        ~GDALRaster()
        {
            // The finalizer releases the native dataset when the object is collected without an
            // explicit Dispose call.
            Dispose();
        }

        /// <summary>
        /// Disposes the GDAL raster
        /// </summary>
        public void Dispose()
        {
            // The null check covers a raster whose file could not be opened.
            if (ds != null)
            {
                ds.Dispose();
            }
        }

        /// <summary>
        /// Reprojects the GDAL raster from WGS84 lat lon into a different projection defined by the input string (PROJ4/Grass notation)
        /// </summary>
        /// <param name="projection">The PROJ4/Grass notation of the new projection</param>
        /// <example> <c>Reproject("+units=m +proj=stere +lat_0=90 +lat_ts=70 +lon_0=-45 +k=1 +x_0=0 +y_0=0 +datum=WGS84 +ellps=WGS84")</c></example>
        public void Reproject(string projection)
        {
            //Atempt to identify weater the raster is already in WGS84
            string currentProj = ds.GetProjectionRef();
            // The dataset is left untouched when its projection WKT already begins with the WGS 84
            // geographic system, or when the caller passes "NOREPROJ".
            if (!(currentProj.StartsWith("GEOGCS[\"WGS 84") || projection == "NOREPROJ"))
            {
                ReprojectDataset(projection);
            }
        }

        /// <summary>
        /// Warps the dataset into WGS84 latitude and longitude and makes the warped result the new
        /// dataset.
        /// </summary>
        private void ReprojectDataset(string projection)
        {
            string wgsSRS = "GEOGCS[\"WGS 84\",DATUM[\"WGS_1984\",SPHEROID[\"WGS 84\",6378137,298.257223563,AUTHORITY[\"EPSG\",\"7030\"]],AUTHORITY[\"EPSG\",\"6326\"]],PRIMEM[\"Greenwich\",0,AUTHORITY[\"EPSG\",\"8901\"]],UNIT[\"degree\",0.0174532925199433,AUTHORITY[\"EPSG\",\"9122\"]],AUTHORITY[\"EPSG\",\"4326\"]]";

            // With an empty projection string the dataset's own projection is treated as the
            // source system.
            string sourceSRS = ds.GetProjectionRef();
            if (projection != String.Empty)
            {
                // A non-empty Proj4 string overrides the dataset's projection: it is parsed and
                // converted to WKT because AutoCreateWarpedVRT takes WKT.
                SpatialReference sourceSR = new SpatialReference(String.Empty);
                sourceSR.ImportFromProj4(projection);
                sourceSR.ExportToWkt(out sourceSRS);
            }
            //Old projection create with autocreate warped VRT
            try
            {
                // The warped VRT resamples bilinearly, with the transformer's approximation error
                // held to 0.125 pixel.
                Dataset vrt = Gdal.AutoCreateWarpedVRT(ds, sourceSRS, wgsSRS, ResampleAlg.GRA_Bilinear, 0.125);

                Driver drv = Gdal.GetDriverByName("MEM");
                // Copying into MEM computes the warp once, so later reads do not re-warp the
                // virtual dataset.
                ds = drv.CreateCopy("mem_reproj", vrt, 1, null, null, null);
            }
            catch (Exception e)
            {
                // A failed warp keeps the earlier dataset and reports the error through the load
                // flags.
                LoadedSuccessfull = false;
                LoadErrorMessage = e.Message;
            }
        }

        /// <summary>
        /// Gets the upper left corner GPS coordinates of the image
        /// </summary>
        public LatLonPosition UpperLeft
        {
            get
            {
                // Pixel (0, 0) is the outer corner of the top-left pixel.
                return GetPosition(0, 0);
            }
        }

        /// <summary>
        /// Gets the lower left corner GPS coordinates of the image
        /// </summary>
        public LatLonPosition LowerLeft
        {
            // Passing the raster size, not size minus one, gives the outer edge of the last row
            // and column.
            get { return GetPosition(0, ds.RasterYSize); }
        }

        /// <summary>
        /// Gets the upper right corner GPS coordinates of the image
        /// </summary>
        public LatLonPosition UpperRight
        {
            get { return GetPosition(ds.RasterXSize, 0); }
        }

        /// <summary>
        /// Gets the lower right corner GPS coordinates of the image
        /// </summary>
        public LatLonPosition LowerRight
        {
            get { return GetPosition(ds.RasterXSize, ds.RasterYSize); }
        }

        /// <summary>
        /// Applies the affine geotransform: longitude = gt0 + gt1*x + gt2*y and latitude = gt3 +
        /// gt4*x + gt5*y. With gt = [10, 0.5, 0, 50, 0, -0.5], pixel (4, 2) maps to longitude 12,
        /// latitude 49.
        /// </summary>
        public LatLonPosition GetPosition(double x, double y)
        {
            double[] gt = new double[6];
            ds.GetGeoTransform(gt);

            double xp = gt[0] + gt[1] * x + gt[2] * y;
            double yp = gt[3] + gt[4] * x + gt[5] * y;

            return new LatLonPosition() { Latitude = yp, Longitude = xp };
        }

        /// <summary>
        /// Inverts the geotransform using only the origin and pixel size, ignoring the rotation
        /// terms, and floors to whole pixels. With gt = [10, 0.5, 0, 50, 0, -0.5], longitude 12.3
        /// and latitude 48.9 give x = floor(4.6) = 4 and y = floor(2.2) = 2.
        /// </summary>
        public Point GetPixel(LatLonPosition coor)
        {
            double[] gt = new double[6];
            ds.GetGeoTransform(gt);
            return new Point() { X = (Convert.ToInt32(Math.Floor((coor.Longitude - gt[0]) / gt[1]))), Y = (Convert.ToInt32(Math.Floor((coor.Latitude - gt[3]) / (gt[5])))) };
        }

        /// <summary>
        /// Same inversion as GetPixel but without flooring, so the fractional position inside the
        /// pixel is kept; the example above gives (4.6, 2.2).
        /// </summary>
        public PointF GetPixelF(LatLonPosition coor)
        {
            double[] gt = new double[6];
            ds.GetGeoTransform(gt);
            return new PointF() { X = (Convert.ToSingle((coor.Longitude - gt[0]) / gt[1])), Y = (Convert.ToSingle((coor.Latitude - gt[3]) / (gt[5]))) };
        }

        /// <summary>
        /// Takes a pixel window by its top-left and bottom-right corners, despite the parameter
        /// names, and requires at least three bands.
        /// </summary>
        private System.Drawing.Image GetImage(Point ll, Point ur)
        {
            Band b1 = ds.GetRasterBand(1);
            Band b2 = ds.GetRasterBand(2);
            Band b3 = ds.GetRasterBand(3);
            int w = ur.X - ll.X;
            int h = ur.Y - ll.Y;
            // Format32bppRgb stores each pixel in memory as blue, green, red and one unused byte.
            Bitmap ret = new Bitmap(w, h, PixelFormat.Format32bppRgb);

            BitmapData bits = ret.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadWrite, PixelFormat.Format32bppRgb);
            try
            {
                int stride = bits.Stride;
                IntPtr buf = bits.Scan0;

                // Each band is read with a pixel spacing of 4 and the bitmap stride as line
                // spacing, straight into the locked bits. Bytes offset 0, 1 and 2 receive bands 3,
                // 2 and 1, so band 1 becomes red and band 3 blue.
                b3.ReadRaster(ll.X, ll.Y, w, h, buf, w, h, DataType.GDT_Byte, 4, stride);
                b2.ReadRaster(ll.X, ll.Y, w, h, new IntPtr(buf.ToInt64() + 1), w, h, DataType.GDT_Byte, 4, stride);
                b1.ReadRaster(ll.X, ll.Y, w, h, new IntPtr(buf.ToInt64() + 2), w, h, DataType.GDT_Byte, 4, stride);
            }
            finally
            {
                // Unlocking in finally keeps the bitmap usable even when a read throws.
                ret.UnlockBits(bits);
            }

            return ret;
        }

        public System.Drawing.Image GetImage(LatLonPosition ll, LatLonPosition ur)
        {
            Point llP = GetPixel(ll);
            Point urP = GetPixel(ur);
            // The south-west corner has the larger row number, so the top-left pixel is (west
            // column, north row) and the bottom-right is (east column, south row).
            return GetImage(new Point(llP.X, urP.Y), new Point(urP.X, llP.Y));
        }

        public System.Drawing.Image GetImage()
        {
            return GetImage(new Point(0, 0), new Point(ds.RasterXSize, ds.RasterYSize));
        }

        /// <summary>
        /// Returns the fractional part of the pixel position in x and y, each in [0, 1) for
        /// north-up rasters; the earlier example gives (0.6, 0.2).
        /// </summary>
        public Vector3d GetBilinearFactor(LatLonPosition pos)
        {
            Point pixPos = GetPixel(pos);
            PointF pixPosF = GetPixelF(pos);
            return new Vector3d(pixPosF.X - pixPos.X, pixPosF.Y - pixPos.Y, 0);
        }

        public IImage GetRasterData(LatLonPosition ll, LatLonPosition ur)
        {
            // When both corners match, the pixel is found once; the point overload then widens the
            // empty window to a single pixel.
            if (ur == ll)
            {
                Point p = GetPixel(ll);
                return GetRasterData(p, p);
            }
            return GetRasterData(GetPixel(ll), GetPixel(ur));
        }

        /// <summary>
        /// Collects the four pixels nearest the position for bilinear sampling, each returned as a
        /// separate one-pixel image.
        /// </summary>
        public IImage[] GetRasterData2x2(LatLonPosition ll)
        {
            IImage[] ret = new IImage[4];
            Point p = GetPixel(ll);
            Vector3d bilinearFactor = GetBilinearFactor(ll);

            // A fraction below 0.5 puts the position in the left or top half of its pixel, so the
            // 2x2 block starts one pixel earlier. With pixel (4, 2) and fraction (0.6, 0.2), xOff
            // is 0 and yOff is -1, giving pixels (4,1), (4,2), (5,1) and (5,2).
            int xOff = bilinearFactor.x < 0.5 ? -1 : 0;
            int yOff = bilinearFactor.y < 0.5 ? -1 : 0;

            Point[] ps = new Point[4];
            // Order: top-left, the one below it, the one to its right, then the diagonal.
            ps[0] = new Point(p.X + xOff, p.Y + yOff);
            ps[1] = new Point(p.X + xOff, p.Y + yOff + 1);
            ps[2] = new Point(p.X + xOff + 1, p.Y + yOff);
            ps[3] = new Point(p.X + xOff + 1, p.Y + yOff + 1);
            for (int i = 0; i < 4; ++i)
            {
                // Clamping into the raster repeats the edge pixels for positions near the border
                // instead of reading outside.
                ps[i].X = Math.Max(0, Math.Min(ps[i].X, ds.RasterXSize - 1));
                ps[i].Y = Math.Max(0, Math.Min(ps[i].Y, ds.RasterYSize - 1));
                ret[i] = GetRasterData(ps[i], ps[i]);
            }
            return ret;
        }

        /// <summary>
        /// The window is given by its south-west pixel ll, which has the larger row, and its
        /// north-east pixel ur. Any exception, including an unsupported band count, makes the
        /// method return null.
        /// </summary>
        public IImage GetRasterData(Point ll, Point ur)
        {
            try
            {
                // A zero-width or zero-height window grows to one pixel so that a single point
                // still yields data.
                if (ur.X - ll.X == 0)
                {
                    ur.X = ll.X + 1;
                }
                if (ll.Y - ur.Y == 0)
                {
                    ll.Y = ur.Y + 1;
                }
                // Each edge is clamped to the raster, where the right and bottom limits are
                // exclusive bounds equal to the raster size.
                if (ll.X < 0)
                {
                    ll.X = 0;
                }
                if (ll.Y > ds.RasterYSize)
                {
                    ll.Y = ds.RasterYSize;
                }
                if (ur.X > ds.RasterXSize)
                {
                    ur.X = ds.RasterXSize;
                }
                if (ur.Y < 0)
                {
                    ur.Y = 0;
                }

                // The type of band 1 chooses the pixel type for all bands; types not listed leave
                // the image null.
                DataType dataType = ds.GetRasterBand(1).DataType;
                int width = ur.X - ll.X;
                int height = ll.Y - ur.Y;

                IImage image = null;

                switch (dataType)
                {
                    case DataType.GDT_Byte:
                    {
                        // The read starts at the top-left pixel of the window, which is ll's
                        // column and ur's row.
                        Image<Gray, Byte>[] dataArray = CreateDataArrayByte(width, height, ll.X, ur.Y);
                        image = ConstructCVImage(dataArray);
                        break;
                    }
                    case DataType.GDT_Int16:
                    {
                        Image<Gray, Int16>[] dataArray = CreateDataArrayShort(width, height, ll.X, ur.Y);
                        image = ConstructCVImage(dataArray);
                        break;
                    }
                    case DataType.GDT_Int32:
                    {
                        Image<Gray, Int32>[] dataArray = CreateDataArrayInt(width, height, ll.X, ur.Y);
                        image = ConstructCVImage(dataArray);
                        break;
                    }
                    case DataType.GDT_Float32:
                    {
                        Image<Gray, float>[] dataArray = CreateDataArrayFloat(width, height, ll.X, ur.Y);
                        image = ConstructCVImage(dataArray);
                        break;
                    }
                    case DataType.GDT_Float64:
                    {
                        Image<Gray, double>[] dataArray = CreateDataArrayDouble(width, height, ll.X, ur.Y);
                        image = ConstructCVImage(dataArray);
                        break;
                    }
                }
                return image;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Reads every band of the window into its own single-channel image; the four siblings
        /// below follow the same steps for wider types.
        /// </summary>
        private Image<Gray, byte>[] CreateDataArrayByte(int width, int height, int offsetX, int offsetY)
        {
            int numBands = ds.RasterCount;
            Image<Gray, byte>[] dataArray = new Image<Gray, byte>[numBands];
            for (int b = 0; b < numBands; ++b)
            {
                Band data = ds.GetRasterBand(b + 1);
                Byte[] datab = new byte[width * height];
                // A line spacing of 0 lets GDAL use the packed default of width times pixel size,
                // so rows sit back to back.
                data.ReadRaster(offsetX, offsetY, width, height, datab, width, height, 1, 0);
                Byte[,,] ret = new Byte[height, width, 1];
                // Buffer.BlockCopy counts bytes, so the element count is scaled by the element
                // size in the wider siblings (2, 4 or 8). Row-major order lets the flat buffer
                // fill the [height, width, 1] array directly.
                Buffer.BlockCopy(datab, 0, ret, 0, datab.Length);
                dataArray[b] = new Image<Gray, byte>(ret);
            }
            return dataArray;
        }

        private Image<Gray, Int16>[] CreateDataArrayShort(int width, int height, int offsetX, int offsetY)
        {
            int numBands = ds.RasterCount;
            Image<Gray, Int16>[] dataArray = new Image<Gray, Int16>[numBands];
            for (int b = 0; b < numBands; ++b)
            {
                Band data = ds.GetRasterBand(b + 1);
                Int16[] dataInt16 = new Int16[width * height];
                // Pixel spacing 2 matches the size of Int16.
                data.ReadRaster(offsetX, offsetY, width, height, dataInt16, width, height, 2, 0);
                Int16[,,] ret = new Int16[height, width, 1];
                Buffer.BlockCopy(dataInt16, 0, ret, 0, dataInt16.Length * 2);
                dataArray[b] = new Image<Gray, Int16>(ret);
            }
            return dataArray;
        }

        private Image<Gray, Int32>[] CreateDataArrayInt(int width, int height, int offsetX, int offsetY)
        {
            int numBands = ds.RasterCount;
            Image<Gray, Int32>[] dataArray = new Image<Gray, Int32>[numBands];
            for (int b = 0; b < numBands; ++b)
            {
                Band data = ds.GetRasterBand(b + 1);
                Int32[] dataInt32 = new Int32[width * height];
                // Pixel spacing 4 matches the size of Int32.
                data.ReadRaster(offsetX, offsetY, width, height, dataInt32, width, height, 4, 0);
                Int32[,,] ret = new Int32[height, width, 1];
                Buffer.BlockCopy(dataInt32, 0, ret, 0, dataInt32.Length * 4);
                dataArray[b] = new Image<Gray, Int32>(ret);
            }
            return dataArray;
        }

        private Image<Gray, float>[] CreateDataArrayFloat(int width, int height, int offsetX, int offsetY)
        {
            int numBands = ds.RasterCount;
            Image<Gray, float>[] dataArray = new Image<Gray, float>[numBands];
            for (int b = 0; b < numBands; ++b)
            {
                Band data = ds.GetRasterBand(b + 1);
                float[] dataFloat = new float[width * height];
                // Pixel spacing 4 matches the size of float.
                data.ReadRaster(offsetX, offsetY, width, height, dataFloat, width, height, 4, 0);
                float[,,] ret = new float[height, width, 1];
                Buffer.BlockCopy(dataFloat, 0, ret, 0, dataFloat.Length * 4);
                dataArray[b] = new Image<Gray, float>(ret);
            }
            return dataArray;
        }

        private Image<Gray, double>[] CreateDataArrayDouble(int width, int height, int offsetX, int offsetY)
        {
            int numBands = ds.RasterCount;
            Image<Gray, double>[] dataArray = new Image<Gray, double>[numBands];
            for (int b = 0; b < numBands; ++b)
            {
                Band data = ds.GetRasterBand(b + 1);
                double[] datad = new double[width * height];
                // Pixel spacing 8 matches the size of double.
                data.ReadRaster(offsetX, offsetY, width, height, datad, width, height, 8, 0);
                double[,,] ret = new double[height, width, 1];
                Buffer.BlockCopy(datad, 0, ret, 0, datad.Length * 8);
                dataArray[b] = new Image<Gray, double>(ret);
            }
            return dataArray;
        }

        /// <summary>
        /// Merges the per-band images into one multi-channel image chosen by band count: 1 Gray, 2
        /// Ab, 3 Rgb, 4 Rgba. Any other count throws.
        /// </summary>
        private IImage ConstructCVImage<T>(Image<Gray, T>[] dataArray) where T: new()
        {
            if (dataArray.Length == 1)
            {
                return new Image<Gray, T>(dataArray);
            }
            else if (dataArray.Length == 2)
            {
                return new Image<Ab, T>(dataArray);
            }
            else if (dataArray.Length == 3)
            {
                return new Image<Rgb, T>(dataArray);
            }
            else if (dataArray.Length == 4)
            {
                return new Image<Rgba, T>(dataArray);
            }
            throw new Exception("unexpected band count");
        }

        /// <summary>
        /// Crops the bounding box, read as longitude in x and latitude in y, to at most numBand
        /// bands and writes it through the named format's driver. A mask applies only to Float32
        /// data.
        /// </summary>
        public void SaveImage(string filename, string format, BoundingBox bbox, int numBand, Image<Gray, Byte> noDataMask = null, float noDataValue = -9999)
        {
            LatLonPosition latlon1 = new LatLonPosition();
            latlon1.Latitude = bbox.min.y; latlon1.Longitude = bbox.min.x;
            LatLonPosition latlon2 = new LatLonPosition();
            latlon2.Latitude = bbox.max.y; latlon2.Longitude = bbox.max.x;
            // The minimum corner gives the left column and bottom row, and the maximum corner the
            // right column and top row, so the height is llP.Y - urP.Y.
            Point llP = GetPixel(latlon1);
            Point urP = GetPixel(latlon2);
            int w = urP.X - llP.X;
            int h = llP.Y - urP.Y;

            Driver drv = Gdal.GetDriverByName("MEM");
            DataType dataType = ds.GetRasterBand(1).DataType;
            // The in-memory copy keeps the source's data type and takes the smaller of the source
            // band count and numBand.
            Dataset ds2 = drv.Create("mem", w, h, System.Math.Min(ds.RasterCount, numBand), dataType, null);
            // The georeferencing comes from the bounding box itself, so the output covers the
            // requested extent rather than the pixel-aligned one.
            SetULLR(bbox, ds2);
            ds2.SetProjection("GEOGCS[\"WGS 84\",DATUM[\"WGS_1984\",SPHEROID[\"WGS 84\",6378137,298.257223563,AUTHORITY[\"EPSG\",\"7030\"]],AUTHORITY[\"EPSG\",\"6326\"]],PRIMEM[\"Greenwich\",0,AUTHORITY[\"EPSG\",\"8901\"]],UNIT[\"degree\",0.01745329251994328,AUTHORITY[\"EPSG\",\"9122\"]],AUTHORITY[\"EPSG\",\"4326\"]]");

            for (int i = 0; i < System.Math.Min(ds.RasterCount, numBand); ++i)
            {
                Band bandRaster1 = ds.GetRasterBand(i + 1);
                if (dataType == DataType.GDT_Byte)
                {
                    byte[] buf = new byte[w * h];
                    // Pixel and line spacing of 0 let GDAL use the packed default layout for both
                    // the read and the write.
                    bandRaster1.ReadRaster(llP.X, urP.Y, w, h, buf, w, h, 0, 0);
                    Band bandRaster2 = ds2.GetRasterBand(i + 1);
                    bandRaster2.WriteRaster(0, 0, w, h, buf, w, h, 0, 0);
                }
                else if (dataType == DataType.GDT_Int16)
                {
                    Int16[] buf = new Int16[w * h];
                    bandRaster1.ReadRaster(llP.X, urP.Y, w, h, buf, w, h, 0, 0);
                    Band bandRaster2 = ds2.GetRasterBand(i + 1);
                    bandRaster2.WriteRaster(0, 0, w, h, buf, w, h, 0, 0);
                }
                else if (dataType == DataType.GDT_Int32)
                {
                    Int32[] buf = new Int32[w * h];
                    bandRaster1.ReadRaster(llP.X, urP.Y, w, h, buf, w, h, 0, 0);
                    Band bandRaster2 = ds2.GetRasterBand(i + 1);
                    bandRaster2.WriteRaster(0, 0, w, h, buf, w, h, 0, 0);
                }
                else if (dataType == DataType.GDT_Float32)
                {
                    float[] buf = new float[w * h];
                    bandRaster1.ReadRaster(llP.X, urP.Y, w, h, buf, w, h, 0, 0);
                    Band bandRaster2 = ds2.GetRasterBand(i + 1);
                    if (noDataMask != null)
                    {
                        // Positions where the mask holds 0 are given noDataValue before the band
                        // is written.
                        byte[,,] maskData = noDataMask.Data;
                        SetNoDataValue(buf, maskData, noDataValue, w, h);
                    }
                    bandRaster2.WriteRaster(0, 0, w, h, buf, w, h, 0, 0);
                }
                else if (dataType == DataType.GDT_Float64)
                {
                    double[] buf = new double[w * h];
                    bandRaster1.ReadRaster(llP.X, urP.Y, w, h, buf, w, h, 0, 0);
                    Band bandRaster2 = ds2.GetRasterBand(i + 1);
                    bandRaster2.WriteRaster(0, 0, w, h, buf, w, h, 0, 0);
                }
                else
                {
                    throw new Exception("Unexpected data type: " + dataType.ToString());
                }
            }

            Driver drv2 = Gdal.GetDriverByName(format);
            // CreateCopy writes the file; this is how formats that support only copying, not
            // direct creation, can still be produced.
            Dataset ds3 = drv2.CreateCopy(filename, ds2, 1, null, null, null);

            ds2.Dispose();
            ds3.Dispose();
        }

        /// <summary>
        /// Sets masked pixels, those whose mask value is zero, to noDataValue in the flat buffer.
        /// </summary>
        private void SetNoDataValue(float[] buf, byte[,,] maskData, float noDataValue, int xSize, int ySize)
        {
            for (int y = 0; y < xSize; y++)
            {
                for (int x = 0; x < ySize; x++)
                {
                    if (maskData[x, y, 0] == 0)
                    {
                        buf[x * xSize + y] = noDataValue;
                    }
                }
            }
        }

        public void SetULLR(LatLonPosition ul, LatLonPosition lr)
        {
            SetULLR(ul, lr, ds);
        }

        /// <summary>
        /// Builds a north-up geotransform from two corners, with pixel size equal to extent divided
        /// by raster size and no rotation. For ul (10, 50), lr (12, 49) on a 200 x 100 raster, gt1
        /// = 0.01 and gt5 = -0.01.
        /// </summary>
        public static void SetULLR(LatLonPosition ul, LatLonPosition lr, Dataset dataSet)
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

        public void SetULLR(BoundingBox bbox)
        {
            SetULLR(bbox, ds);
        }

        /// <summary>
        /// The upper-left corner is (min x, max y) and the lower-right is (max x, min y), so the
        /// latitude step comes out negative.
        /// </summary>
        public static void SetULLR(BoundingBox bbox, Dataset dataSet)
        {
            LatLonPosition ul = new LatLonPosition();
            ul.Latitude = bbox.max.y; ul.Longitude = bbox.min.x;
            LatLonPosition lr = new LatLonPosition();
            lr.Latitude = bbox.min.y; lr.Longitude = bbox.max.x;
            SetULLR(ul, lr, dataSet);
        }

        /// <summary>
        /// The pixel count between the box's west and east edges, found through GetPixel.
        /// </summary>
        public int Width(BoundingBox bbox)
        {
            LatLonPosition latlon1 = new LatLonPosition();
            latlon1.Latitude = bbox.min.y; latlon1.Longitude = bbox.min.x;
            LatLonPosition latlon2 = new LatLonPosition();
            latlon2.Latitude = bbox.max.y; latlon2.Longitude = bbox.max.x;
            Point llP = GetPixel(latlon1);
            Point urP = GetPixel(latlon2);
            return (urP.X - llP.X);
        }

        /// <summary>
        /// Rows grow as latitude falls, so the south row minus the north row is positive.
        /// </summary>
        public int Height(BoundingBox bbox)
        {
            LatLonPosition latlon1 = new LatLonPosition();
            latlon1.Latitude = bbox.min.y; latlon1.Longitude = bbox.min.x;
            LatLonPosition latlon2 = new LatLonPosition();
            latlon2.Latitude = bbox.max.y; latlon2.Longitude = bbox.max.x;
            Point llP = GetPixel(latlon1);
            Point urP = GetPixel(latlon2);
            return llP.Y - urP.Y;
        }

        public void CheckGeoReferencing()
        {
            double[] geoTransform = new double[6];
            ds.GetGeoTransform(geoTransform);
            // (0, 1, 0, 0, 0, 1) is the geotransform GDAL reports for a raster without
            // georeferencing.
            if (geoTransform[0] == 0 && geoTransform[1] == 1 && geoTransform[2] == 0 &&
                geoTransform[3] == 0 && geoTransform[4] == 0 && geoTransform[5] == 1)
            {
                //Dataset defaults are not geocoded yet, do some sensible assumptions.
                geoTransform[5] = -1;
                // Flipping the pixel height to -1 makes row numbers grow as the y coordinate
                // falls, matching the north-up layout the bounding-box methods expect; row 10 then
                // sits at y = -10.
                ds.SetGeoTransform(geoTransform);
            }
        }
    }
}
