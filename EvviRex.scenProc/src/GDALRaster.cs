/*
 * Wraps a GDAL dataset that is either built in memory from one channel of a TextureImage or opened
 * read-only from a file. It converts between geographic positions and pixel positions through the
 * dataset's six-value geotransform. A file-backed raster can read a pixel rectangle back as a
 * Bitmap or a TextureImage. A texture-backed raster can be georeferenced with SetULLR and traced
 * into polygons with Polygonize. The file constructor records failure in LoadedSuccessfull and
 * LoadErrorMessage instead of throwing, so callers check these before using the other members,
 * which read ds.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using EvviRex.TextureObject;
using OSGeo.GDAL;
using OSGeo.OGR;
using OSGeo.OSR;



namespace EvviRex.scenProc
{
    public class GDALRaster
    {
        /// <summary>
        /// Set by either constructor; the coordinate, image and polygon methods all read it.
        /// </summary>
        private OSGeo.GDAL.Dataset ds;

        public bool LoadedSuccessfull {get; set;}
        public string LoadErrorMessage {get; set;}

        #region properties

        public string GetProjectionRef()
        {
            return ds.GetProjectionRef();
        }
        #endregion properties

        /// <summary>
        /// The texture is flipped vertically before copying, which matches the flip GetTextureImage
        /// applies after reading, so both directions use the same row order.
        /// </summary>
        public GDALRaster(TextureImage tex, TextureChannel channel)
        {
            // convert to GDAL
            tex = tex.VerticalFlip();
            int width = tex.Size.Width;
            int height = tex.Size.Height;

            // new dataset in memory
            Gdal.AllRegister();
            Driver driver = Gdal.GetDriverByName("MEM");
            // Creates one byte band the size of the texture, with no creation options.
            ds = driver.Create("tmp_raster", width, height, 1, DataType.GDT_Byte, null);

            // copy texture to band 1
            Band band = ds.GetRasterBand(1);
            var channel_bytes = tex.GetChannelBytes(channel);
            // Copies the whole channel in one call; channel_bytes must hold width*height bytes row
            // by row, and spacing values of 0 let GDAL assume packed pixels and rows.
            band.WriteRaster(0, 0, width, height, channel_bytes, width, height, 0, 0);

        }

        public GDALRaster(string filename)
        {
            // The load starts out marked as a success; the projection check or any exception
            // changes that.
            LoadedSuccessfull = true;
            LoadErrorMessage = String.Empty;
            OSGeo.GDAL.Gdal.AllRegister();
            try
            {
                ds = OSGeo.GDAL.Gdal.Open(filename, Access.GA_ReadOnly);
                string proj = ds.GetProjectionRef();
                // Only a projection whose WKT starts with the geographic WGS 84 definition is
                // accepted, so a projected system that begins with PROJCS is rejected even though
                // ds stays open.
                if (!proj.StartsWith("GEOGCS[\"WGS 84"))
                {
                    LoadedSuccessfull = false;
                    LoadErrorMessage = "Projection is not WGS84 for " + filename;
                }
            } catch 
            {
                // Any exception from opening the file or reading its projection becomes this
                // general message.
                LoadedSuccessfull = false;               
                LoadErrorMessage = "Can't open " + filename;
            }


        }

        public LatLonPosition UpperLeft
        {
            get { return GetPosition(0, 0); }
        }

        /// <summary>
        /// Corners use pixel edges, so RasterYSize, one past the last row, gives the bottom edge of
        /// the image.
        /// </summary>
        public LatLonPosition LowerLeft
        {
            get { return GetPosition(0, ds.RasterYSize); }
        }
        public LatLonPosition UpperRight
        {
            get { return GetPosition(ds.RasterXSize, 0); }
        }
        public LatLonPosition LowerRight
        {
            get { return GetPosition(ds.RasterXSize, ds.RasterYSize); }
        }

        /// <summary>
        /// Applies the affine geotransform, so with (10, 0.5, 0, 50, 0, -0.25) pixel (4, 8) becomes
        /// longitude 12 and latitude 48.
        /// </summary>
        private LatLonPosition GetPosition(double x, double y)
        {
            double[] adfGeoTransform = new double[6];
            ds.GetGeoTransform(adfGeoTransform); 


            double geoX = adfGeoTransform[0] + adfGeoTransform[1] * x +
                          adfGeoTransform[2] * y;
            double geoY = adfGeoTransform[3] + adfGeoTransform[4] * x +
                          adfGeoTransform[5] * y;
            return new LatLonPosition() { Latitude = geoY, Longitude = geoX };

        }

        /// <summary>
        /// Inverts the transform using only entries 1 and 5, ignoring the rotation terms;
        /// Convert.ToInt32 rounds to the nearest integer, so with the transform above latitude 48.1
        /// gives row 7.6, which rounds to 8.
        /// </summary>
        private Point GetPixel(LatLonPosition coor)
        {
            double[] adfGeoTransform = new double[6];
            ds.GetGeoTransform(adfGeoTransform);
            int x = Convert.ToInt32(( coor.Longitude - adfGeoTransform[0] ) / adfGeoTransform[1]);
            int y = Convert.ToInt32(( coor.Latitude - adfGeoTransform[3] ) / adfGeoTransform[5]);

            return new Point() { X = x, Y = y };
        }


        /// <summary>
        /// Row numbers grow downward, so the width is ur.X - ll.X, the height is ll.Y - ur.Y, and
        /// reading starts at the top-left pixel (ll.X, ur.Y); the dataset needs at least three
        /// bands.
        /// </summary>
        private Image GetImage(Point ll, Point ur)
        {
            Band red_band = ds.GetRasterBand(1);
            Band green_band = ds.GetRasterBand(2);
            Band blue_band = ds.GetRasterBand(3);

            int w = ur.X - ll.X;
            int h = ll.Y - ur.Y;
            Bitmap bmp = new Bitmap(w, h, PixelFormat.Format32bppRgb);
            BitmapData bmd = bmp.LockBits(new Rectangle(0, 0, w, h),
                                                       ImageLockMode.ReadWrite,
                                                       PixelFormat.Format32bppRgb);
            try
            {
                int s = bmd.Stride;
                System.IntPtr Scan0 = bmd.Scan0;
                // Format32bppRgb keeps each pixel as blue, green, red and an unused byte, so bands
                // 3, 2 and 1 are written at byte offsets 0, 1 and 2, with a pixel spacing of 4 and
                // the bitmap stride as the row spacing.
                blue_band.ReadRaster(ll.X, ur.Y, w, h, Scan0, w, h, DataType.GDT_Byte, 4, s);
                green_band.ReadRaster(ll.X, ur.Y, w, h, new IntPtr(Scan0.ToInt64() + 1), w, h, DataType.GDT_Byte, 4, s);
                red_band.ReadRaster(ll.X, ur.Y, w, h, new IntPtr(Scan0.ToInt64() + 2), w, h, DataType.GDT_Byte, 4, s);
            }
            finally
            {
                // Unlocking in finally releases the bitmap's pixel buffer even when a read throws.
                bmp.UnlockBits(bmd);
            }

            return bmp;
        }

        public Image GetImage(LatLonPosition ll, LatLonPosition ur)
        {
            Point pll = GetPixel(ll);
            Point pur = GetPixel(ur);
            return GetImage(pll, pur);
        }
        public Image GetImage()
        {
            // The whole raster runs from lower-left (0, height) to upper-right (width, 0).
            return GetImage(new Point(0, ds.RasterYSize),
                     new Point(ds.RasterXSize, 0));
        }

        public TextureImage GetTextureImage()
        {
            return GetTextureImage(new Point(0, ds.RasterYSize),
                     new Point(ds.RasterXSize, 0));
        }

        public TextureImage GetTextureImage(LatLonPosition ll, LatLonPosition ur)
        {
            Point pll = GetPixel(ll);
            Point pur = GetPixel(ur);

            return GetTextureImage(pll, pur);
        }

        /// <summary>
        /// Reads bands 1 to 3 into separate packed planes, one byte per pixel, and flips the result
        /// back into texture row order at the end.
        /// </summary>
        public TextureImage GetTextureImage(Point ll, Point ur)
        {
                
            Band red_band = ds.GetRasterBand(1);
            Band green_band = ds.GetRasterBand(2);
            Band blue_band = ds.GetRasterBand(3);

            int w = ur.X - ll.X;
            int h = ll.Y - ur.Y;
            var tex = new TextureImage(w, h);

            byte[] red = new byte[w*h];
            byte[] green = new byte[w*h];
            byte[] blue = new byte[w*h];
            blue_band.ReadRaster(ll.X, ur.Y, w, h, blue, w, h, 1 , 0);
            green_band.ReadRaster(ll.X, ur.Y, w, h, green, w, h, 1, 0);
            red_band.ReadRaster(ll.X, ur.Y, w, h, red, w, h, 1, 0);
            tex.SetChannel(TextureChannel.Red, red);
            tex.SetChannel(TextureChannel.Green, green);
            tex.SetChannel(TextureChannel.Blue, blue);
            // A fourth band is used as alpha; any other band count gets a fully opaque alpha of
            // 255.
            if (ds.RasterCount == 4)
            {
                Band alpha_band = ds.GetRasterBand(4);
                byte[] alpha = new byte[w*h];
                alpha_band.ReadRaster(ll.X, ur.Y, w, h, alpha, w, h, 1, 0);
                tex.SetChannel(TextureChannel.Alpha, alpha);
            }
            else
            {
                tex.SetChannel(TextureChannel.Alpha, (byte)255);
            }
            
            tex = tex.VerticalFlip();
            return tex;
        }

        /// <summary>
        /// Builds a north-up transform from two corners, so a 1000x500 raster from (lat 52, lon 4)
        /// to (lat 51, lon 6) gets a pixel width of 0.002 and a pixel height of -0.002.
        /// </summary>
        public void SetULLR(LatLonPosition ul, LatLonPosition lr )
        {
            double[] adfGeoTransform = new double[6];
            /* top left x */
            adfGeoTransform[0] = ul.Longitude;
            /* w-e pixel resolution */
            adfGeoTransform[1] = (lr.Longitude - ul.Longitude) / ds.RasterXSize ;
            /* 0 */
            adfGeoTransform[2] = 0;
            /* top left y */
            adfGeoTransform[3] = ul.Latitude;
            /* 0 */
            adfGeoTransform[4] = 0;
            /* n-s pixel resolution (negative value) */
            adfGeoTransform[5] = (lr.Latitude - ul.Latitude) / ds.RasterYSize ;

            ds.SetGeoTransform(adfGeoTransform);
        }

        /// <summary>
        /// Traces connected regions of equal value in band 1 into polygons in an in-memory WGS 84
        /// layer, storing each region's value in field 0, "pixVal". No mask band is passed, and the
        /// coordinates come from the current geotransform, so SetULLR is called first for a
        /// texture-backed raster.
        /// </summary>
        public Layer Polygonize()
        {
            OSGeo.OGR.Ogr.RegisterAll();
            OSGeo.OGR.Driver drv = Ogr.GetDriverByName("Memory");
            DataSource ogrds = drv.CreateDataSource("tmp", null);
            SpatialReference sref = new SpatialReference("GEOGCS[\"WGS 84\",DATUM[\"WGS_1984\",SPHEROID[\"WGS 84\",6378137,298.257223563,AUTHORITY[\"EPSG\",\"7030\"]],AUTHORITY[\"EPSG\",\"6326\"]],PRIMEM[\"Greenwich\",0,AUTHORITY[\"EPSG\",\"8901\"]],UNIT[\"degree\",0.01745329251994328,AUTHORITY[\"EPSG\",\"9122\"]],AUTHORITY[\"EPSG\",\"4326\"]]");
            Layer layer = ogrds.CreateLayer("tmp", sref, wkbGeometryType.wkbPolygon, null);
            layer.CreateField(new FieldDefn("pixVal", FieldType.OFTInteger), 0);

            OSGeo.GDAL.Band band = ds.GetRasterBand(1);
            Gdal.Polygonize(band, null, layer, 0, null, null, null);

            return layer;
        }

        /// <summary>
        /// Returns the smallest non-zero absolute value among entries 1, 2, 4 and 5, so 0.002 and
        /// -0.001 give 0.001; if all of them are zero it returns Double.MaxValue.
        /// </summary>
        public double GetPixelSize()
        {
            double[] adfGeoTransform = new double[6];
            ds.GetGeoTransform(adfGeoTransform);
            //  0) x-coordenada superior esquerda * transform(0)
            //  1) Resolução espacial na direção X * transform(1)
            //  2) Rotação da imagem (0 se a imagem está “Norte para cima” ) * transform(2)
            //  3) y-coordenada superior esquerda * transform(3)
            //  4) Rotação da imagem (0 se a imagem está “Norte para cima” ) * transform(4)
            //  5) Resolução espacial na direção Y (Negativo, como o eixo das coordenadas é o inferior esquerdo) * transform(5)

            double result = Double.MaxValue;
            for (int i = 1; i < 6; ++i )
            {  
               if (i == 3) continue;
               double val = Math.Abs(adfGeoTransform[i]);
               if (val < result && val > 0) result = val;
            }
            
            return result;
        }

        public int Width
        {
            get { return ds.RasterXSize; }
        }
        public int Height
        {
            get { return ds.RasterYSize; }
        }

    }
}
