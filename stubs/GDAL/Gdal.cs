// Stand-in for OSGeo GDAL/OGR/OSR C# bindings: the OSGeo.GDAL raster classes the project calls, each member
// handing on to the GDAL C API of Debian's libgdal.
using System.Runtime.InteropServices;
using OSGeo.OGR;
using static OSGeo.Native;

namespace OSGeo.GDAL
{
    /// <summary>An attribute of a multidimensional dataset; callers only name it in a using alias.</summary>
    public class Attribute
    {
    }

    public enum Access { GA_ReadOnly = 0, GA_Update = 1 }

    /// <summary>
    /// Only these two resampling methods exist in this stub; the bindings' ResampleAlg also names
    /// cubic, cubic spline, Lanczos, average, mode and more, and so do the values that
    /// GDALAutoCreateWarpedVRT accepts.
    /// </summary>
    public enum ResampleAlg { GRA_NearestNeighbour = 0, GRA_Bilinear = 1 }

    /// <summary>GDALDataType values. GDT_Int8 has GDAL 3.7's value; libgdal 3.6 never reports it.</summary>
    public enum DataType
    {
        /// <summary>
        /// The complex types of GDAL (GDT_CInt16 through GDT_CFloat64, values 8 to 11) have no name
        /// in this stub, unlike the bindings' DataType, so Band.DataType on a complex band gives an
        /// unnamed number.
        /// </summary>
        GDT_Unknown = 0, GDT_Byte = 1, GDT_UInt16 = 2, GDT_Int16 = 3, GDT_UInt32 = 4, GDT_Int32 = 5,
        GDT_Float32 = 6, GDT_Float64 = 7, GDT_UInt64 = 12, GDT_Int64 = 13, GDT_Int8 = 14
    }

    public static class Gdal
    {
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int GDALProgressFuncDelegate(double Complete, IntPtr Message, IntPtr Data);

        public static void AllRegister() => GDALAllRegister();

        public static void SetCacheMax(long bytes) => GDALSetCacheMax64(bytes);

        public static void SetConfigOption(string key, string value) => CPLSetConfigOption(key, value);

        /// <summary>From now on a failing raster call throws ApplicationException with GDAL's message.</summary>
        public static void UseExceptions() => Native.UseExceptions = true;

        public static int GetDriverCount() => GDALGetDriverCount();

        public static Driver GetDriver(int i) => Driver.Wrap(GDALGetDriver(i));

        public static Driver GetDriverByName(string name) => Driver.Wrap(GDALGetDriverByName(name));

        public static Dataset Open(string name, Access access) => Dataset.Wrap(Check(GDALOpen(FilePath(name), (int)access)));

        /// <summary>The warped VRT reads from src, so it keeps src alive.</summary>
        public static Dataset AutoCreateWarpedVRT(Dataset src, string srcWkt, string dstWkt, ResampleAlg alg, double maxError)
            => Dataset.Wrap(Check(GDALAutoCreateWarpedVRT(src.Handle, srcWkt, dstWkt, (int)alg, maxError, IntPtr.Zero)), src);

        /// <summary>Runs gdaldem (hillshade, slope, aspect, TRI, TPI, roughness, ...) into destName.</summary>
        public static Dataset wrapper_GDALDEMProcessing(string destName, Dataset src, string processing, string colorFilename,
            GDALDEMProcessingOptions options, GDALProgressFuncDelegate callback, string callbackData)
        {
            IntPtr data = Utf8(callbackData);
            try
            {
                if (callback != null) GDALDEMProcessingOptionsSetProgress(options.Handle, callback, data);
                IntPtr h = GDALDEMProcessing(FilePath(destName), src.Handle, processing, colorFilename, options.Handle, out _);
                GC.KeepAlive(callback);
                return Dataset.Wrap(Check(h));
            }
            finally
            {
                if (callback != null) GDALDEMProcessingOptionsSetProgress(options.Handle, null, IntPtr.Zero);
                Marshal.FreeHGlobal(data);
            }
        }

        /// <summary>Writes one polygon per connected area of equal pixel value to layer, the value into field.</summary>
        public static int Polygonize(Band band, Band mask, Layer layer, int field, string[] options,
            GDALProgressFuncDelegate callback, string callbackData)
        {
            IntPtr data = Utf8(callbackData);
            using var opts = new StringList(options);
            int err = GDALPolygonize(band.Handle, mask?.Handle ?? IntPtr.Zero, layer.Handle, field, opts.Ptr, callback, data);
            GC.KeepAlive(callback);
            Marshal.FreeHGlobal(data);
            Check(err != 0);
            return err;
        }
    }

    /// <summary>Parsed gdaldem command-line options.</summary>
    public class GDALDEMProcessingOptions : IDisposable
    {
        internal IntPtr Handle;

        public GDALDEMProcessingOptions(string[] options)
        {
            using var argv = new StringList(options);
            Handle = Check(GDALDEMProcessingOptionsNew(argv.Ptr, IntPtr.Zero));
        }

        ~GDALDEMProcessingOptions() => Dispose();

        public void Dispose()
        {
            if (Handle != IntPtr.Zero) GDALDEMProcessingOptionsFree(Handle);
            Handle = IntPtr.Zero;
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>A registered GDAL driver; owned by the driver manager.</summary>
    public class Driver
    {
        internal readonly IntPtr Handle;

        private Driver(IntPtr h) => Handle = h;

        internal static Driver Wrap(IntPtr h) => h == IntPtr.Zero ? null : new Driver(h);

        public string ShortName => Str(GDALGetDriverShortName(Handle));

        public string GetMetadataItem(string name, string domain) => Str(GDALGetMetadataItem(Handle, name, domain));

        public Dataset Create(string name, int xSize, int ySize, int bands, DataType type, string[] options)
        {
            using var opts = new StringList(options);
            return Dataset.Wrap(Check(GDALCreate(Handle, FilePath(name), xSize, ySize, bands, (int)type, opts.Ptr)));
        }

        public Dataset CreateCopy(string name, Dataset src, int strict, string[] options,
            Gdal.GDALProgressFuncDelegate callback, string callbackData)
        {
            using var opts = new StringList(options);
            IntPtr data = Utf8(callbackData);
            IntPtr h = GDALCreateCopy(Handle, FilePath(name), src.Handle, strict, opts.Ptr, callback, data);
            GC.KeepAlive(callback);
            Marshal.FreeHGlobal(data);
            return Dataset.Wrap(Check(h));
        }
    }

    /// <summary>An open raster dataset; Dispose closes it and writes pending changes.</summary>
    public class Dataset : IDisposable
    {
        internal IntPtr Handle;
        private readonly Dataset _source;

        private Dataset(IntPtr h, Dataset source)
        {
            Handle = h;
            _source = source;
        }

        internal static Dataset Wrap(IntPtr h, Dataset source = null) => h == IntPtr.Zero ? null : new Dataset(h, source);

        public int RasterXSize => GDALGetRasterXSize(Handle);

        public int RasterYSize => GDALGetRasterYSize(Handle);

        public int RasterCount => GDALGetRasterCount(Handle);

        public Band GetRasterBand(int i) => Band.Wrap(Check(GDALGetRasterBand(Handle, i)), this);

        /// <summary>Fills gt[0..5]; a dataset without georeference gives (0,1,0,0,0,1).</summary>
        public void GetGeoTransform(double[] gt) => GDALGetGeoTransform(Handle, gt);

        public int SetGeoTransform(double[] gt)
        {
            int err = GDALSetGeoTransform(Handle, gt);
            Check(err != 0);
            return err;
        }

        public string GetProjectionRef() => Str(GDALGetProjectionRef(Handle));

        public int SetProjection(string wkt)
        {
            int err = GDALSetProjection(Handle, wkt);
            Check(err != 0);
            return err;
        }

        /// <summary>
        /// Dataset has no finalizer in this stub, unlike the bindings' Dataset, which closes itself
        /// when collected. A dataset that is never disposed therefore stays open here and its
        /// pending writes are never flushed.
        /// </summary>
        public void Dispose()
        {
            if (Handle != IntPtr.Zero) GDALClose(Handle);
            Handle = IntPtr.Zero;
        }
    }

    /// <summary>One band of a dataset; keeps its dataset alive.</summary>
    public class Band
    {
        internal readonly IntPtr Handle;
        private readonly Dataset _dataset;

        private Band(IntPtr h, Dataset ds)
        {
            Handle = h;
            _dataset = ds;
        }

        internal static Band Wrap(IntPtr h, Dataset ds) => h == IntPtr.Zero ? null : new Band(h, ds);

        public int XSize => GDALGetRasterBandXSize(Handle);

        public int YSize => GDALGetRasterBandYSize(Handle);

        public DataType DataType => (DataType)GDALGetRasterDataType(Handle);

        public int SetNoDataValue(double value)
        {
            int err = GDALSetRasterNoDataValue(Handle, value);
            Check(err != 0);
            return err;
        }

        public int ReadRaster(int x, int y, int w, int h, IntPtr buf, int bufX, int bufY, DataType bufType, int pixelSpace, int lineSpace)
            => IO(0, x, y, w, h, buf, bufX, bufY, bufType, pixelSpace, lineSpace);

        public int ReadRaster(int x, int y, int w, int h, byte[] buf, int bufX, int bufY, int pixelSpace, int lineSpace)
            => IO(0, x, y, w, h, buf, bufX, bufY, DataType.GDT_Byte, pixelSpace, lineSpace);

        public int ReadRaster(int x, int y, int w, int h, short[] buf, int bufX, int bufY, int pixelSpace, int lineSpace)
            => IO(0, x, y, w, h, buf, bufX, bufY, DataType.GDT_Int16, pixelSpace, lineSpace);

        public int ReadRaster(int x, int y, int w, int h, int[] buf, int bufX, int bufY, int pixelSpace, int lineSpace)
            => IO(0, x, y, w, h, buf, bufX, bufY, DataType.GDT_Int32, pixelSpace, lineSpace);

        public int ReadRaster(int x, int y, int w, int h, float[] buf, int bufX, int bufY, int pixelSpace, int lineSpace)
            => IO(0, x, y, w, h, buf, bufX, bufY, DataType.GDT_Float32, pixelSpace, lineSpace);

        public int ReadRaster(int x, int y, int w, int h, double[] buf, int bufX, int bufY, int pixelSpace, int lineSpace)
            => IO(0, x, y, w, h, buf, bufX, bufY, DataType.GDT_Float64, pixelSpace, lineSpace);

        public int WriteRaster(int x, int y, int w, int h, byte[] buf, int bufX, int bufY, int pixelSpace, int lineSpace)
            => IO(1, x, y, w, h, buf, bufX, bufY, DataType.GDT_Byte, pixelSpace, lineSpace);

        public int WriteRaster(int x, int y, int w, int h, short[] buf, int bufX, int bufY, int pixelSpace, int lineSpace)
            => IO(1, x, y, w, h, buf, bufX, bufY, DataType.GDT_Int16, pixelSpace, lineSpace);

        public int WriteRaster(int x, int y, int w, int h, int[] buf, int bufX, int bufY, int pixelSpace, int lineSpace)
            => IO(1, x, y, w, h, buf, bufX, bufY, DataType.GDT_Int32, pixelSpace, lineSpace);

        public int WriteRaster(int x, int y, int w, int h, float[] buf, int bufX, int bufY, int pixelSpace, int lineSpace)
            => IO(1, x, y, w, h, buf, bufX, bufY, DataType.GDT_Float32, pixelSpace, lineSpace);

        public int WriteRaster(int x, int y, int w, int h, double[] buf, int bufX, int bufY, int pixelSpace, int lineSpace)
            => IO(1, x, y, w, h, buf, bufX, bufY, DataType.GDT_Float64, pixelSpace, lineSpace);

        private int IO(int rw, int x, int y, int w, int h, Array buf, int bufX, int bufY, DataType type, int pixelSpace, int lineSpace)
        {
            GCHandle pin = GCHandle.Alloc(buf, GCHandleType.Pinned);
            try
            {
                return IO(rw, x, y, w, h, pin.AddrOfPinnedObject(), bufX, bufY, type, pixelSpace, lineSpace);
            }
            finally
            {
                pin.Free();
            }
        }

        /// <summary>Pixel and line spacing are in bytes; 0 means packed.</summary>
        private int IO(int rw, int x, int y, int w, int h, IntPtr buf, int bufX, int bufY, DataType type, int pixelSpace, int lineSpace)
        {
            int err = GDALRasterIO(Handle, rw, x, y, w, h, buf, bufX, bufY, (int)type, pixelSpace, lineSpace);
            GC.KeepAlive(_dataset);
            Check(err != 0);
            return err;
        }
    }
}
