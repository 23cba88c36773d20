// Stand-in for OSGeo GDAL/OGR/OSR C# bindings: P/Invoke declarations of the GDAL C API (libgdal.so.32) and
// the string and error helpers the wrapper classes share.
using System.Runtime.InteropServices;
using System.Text;

namespace OSGeo
{
    internal static class Native
    {
        /// <summary>
        /// Emgu's GDAL bindings call their own wrapper libraries, while this stub calls the C API
        /// in one library file of this exact name. Where that file cannot be loaded, the first call
        /// to any of these functions throws DllNotFoundException.
        /// </summary>
        private const string Lib = "libgdal.so.32";

        /// <summary>Set by Gdal.UseExceptions: failing GDAL raster calls then throw ApplicationException.</summary>
        internal static bool UseExceptions;

        internal static string Str(IntPtr p)
        {
            if (p == IntPtr.Zero) return null;
            int n = 0;
            while (Marshal.ReadByte(p, n) != 0) n++;
            byte[] b = new byte[n];
            Marshal.Copy(p, b, 0, n);
            return Encoding.UTF8.GetString(b);
        }

        /// <summary>Reads a string GDAL allocated and frees it with VSIFree.</summary>
        internal static string TakeStr(IntPtr p)
        {
            string s = Str(p);
            if (p != IntPtr.Zero) VSIFree(p);
            return s;
        }

        /// <summary>File names as the Windows library takes them: backslashes become '/' here, as MONO_IOMAP does for
        /// managed file access.</summary>
        internal static string FilePath(string name) => Path.DirectorySeparatorChar == '/' ? name?.Replace('\\', '/') : name;

        internal static IntPtr Utf8(string s)
        {
            if (s == null) return IntPtr.Zero;
            byte[] b = Encoding.UTF8.GetBytes(s);
            IntPtr p = Marshal.AllocHGlobal(b.Length + 1);
            Marshal.Copy(b, 0, p, b.Length);
            Marshal.WriteByte(p, b.Length, 0);
            return p;
        }

        /// <summary>A NULL-terminated char** list for the option arguments; null stays NULL.</summary>
        internal sealed class StringList : IDisposable
        {
            private readonly IntPtr[] _items;
            internal readonly IntPtr Ptr;

            internal StringList(string[] items)
            {
                if (items == null) return;
                _items = items.Select(Utf8).ToArray();
                Ptr = Marshal.AllocHGlobal(IntPtr.Size * (_items.Length + 1));
                for (int i = 0; i <= _items.Length; i++)
                    Marshal.WriteIntPtr(Ptr, i * IntPtr.Size, i < _items.Length ? _items[i] : IntPtr.Zero);
            }

            public void Dispose()
            {
                if (_items == null) return;
                foreach (IntPtr p in _items) Marshal.FreeHGlobal(p);
                Marshal.FreeHGlobal(Ptr);
            }
        }

        /// <summary>Throws the last GDAL error message when a call failed and exceptions are on.</summary>
        internal static void Check(bool failed)
        {
            if (failed && UseExceptions)
            {
                string msg = Str(CPLGetLastErrorMsg());
                CPLErrorReset();
                throw new ApplicationException(string.IsNullOrEmpty(msg) ? "GDAL call failed" : msg);
            }
        }

        internal static IntPtr Check(IntPtr h)
        {
            Check(h == IntPtr.Zero);
            return h;
        }

        // cpl
        [DllImport(Lib)] internal static extern void VSIFree(IntPtr p);
        [DllImport(Lib)] internal static extern IntPtr CPLGetLastErrorMsg();
        [DllImport(Lib)] internal static extern void CPLErrorReset();
        [DllImport(Lib)] internal static extern void CPLSetConfigOption(string key, string value);

        // gdal
        [DllImport(Lib)] internal static extern void GDALAllRegister();
        [DllImport(Lib)] internal static extern void GDALSetCacheMax64(long bytes);
        [DllImport(Lib)] internal static extern int GDALGetDriverCount();
        [DllImport(Lib)] internal static extern IntPtr GDALGetDriver(int i);
        [DllImport(Lib)] internal static extern IntPtr GDALGetDriverByName(string name);
        [DllImport(Lib)] internal static extern IntPtr GDALGetDriverShortName(IntPtr drv);
        [DllImport(Lib)] internal static extern IntPtr GDALGetMetadataItem(IntPtr obj, string name, string domain);
        [DllImport(Lib)] internal static extern IntPtr GDALOpen(string name, int access);
        [DllImport(Lib)] internal static extern IntPtr GDALCreate(IntPtr drv, string name, int x, int y, int bands, int type, IntPtr options);
        [DllImport(Lib)] internal static extern IntPtr GDALCreateCopy(IntPtr drv, string name, IntPtr src, int strict, IntPtr options, GDAL.Gdal.GDALProgressFuncDelegate progress, IntPtr data);
        [DllImport(Lib)] internal static extern void GDALClose(IntPtr ds);
        [DllImport(Lib)] internal static extern IntPtr GDALGetRasterBand(IntPtr ds, int i);
        [DllImport(Lib)] internal static extern int GDALGetRasterXSize(IntPtr ds);
        [DllImport(Lib)] internal static extern int GDALGetRasterYSize(IntPtr ds);
        [DllImport(Lib)] internal static extern int GDALGetRasterCount(IntPtr ds);
        [DllImport(Lib)] internal static extern int GDALGetGeoTransform(IntPtr ds, [Out] double[] gt);
        [DllImport(Lib)] internal static extern int GDALSetGeoTransform(IntPtr ds, double[] gt);
        [DllImport(Lib)] internal static extern IntPtr GDALGetProjectionRef(IntPtr ds);
        [DllImport(Lib)] internal static extern int GDALSetProjection(IntPtr ds, string wkt);
        [DllImport(Lib)] internal static extern int GDALGetRasterBandXSize(IntPtr band);
        [DllImport(Lib)] internal static extern int GDALGetRasterBandYSize(IntPtr band);
        [DllImport(Lib)] internal static extern int GDALGetRasterDataType(IntPtr band);
        [DllImport(Lib)] internal static extern int GDALSetRasterNoDataValue(IntPtr band, double value);
        [DllImport(Lib)] internal static extern int GDALRasterIO(IntPtr band, int rw, int x, int y, int w, int h, IntPtr buf, int bufX, int bufY, int bufType, int pixelSpace, int lineSpace);
        [DllImport(Lib)] internal static extern IntPtr GDALAutoCreateWarpedVRT(IntPtr src, string srcWkt, string dstWkt, int resampleAlg, double maxError, IntPtr options);
        [DllImport(Lib)] internal static extern IntPtr GDALDEMProcessingOptionsNew(IntPtr argv, IntPtr forBinary);
        [DllImport(Lib)] internal static extern void GDALDEMProcessingOptionsFree(IntPtr options);
        [DllImport(Lib)] internal static extern void GDALDEMProcessingOptionsSetProgress(IntPtr options, GDAL.Gdal.GDALProgressFuncDelegate progress, IntPtr data);
        [DllImport(Lib)] internal static extern IntPtr GDALDEMProcessing(string dest, IntPtr src, string processing, string colorFile, IntPtr options, out int usageError);
        [DllImport(Lib)] internal static extern int GDALPolygonize(IntPtr band, IntPtr mask, IntPtr layer, int field, IntPtr options, GDAL.Gdal.GDALProgressFuncDelegate progress, IntPtr data);

        // ogr
        [DllImport(Lib)] internal static extern void OGRRegisterAll();
        [DllImport(Lib)] internal static extern int OGRGetDriverCount();
        [DllImport(Lib)] internal static extern IntPtr OGRGetDriver(int i);
        [DllImport(Lib)] internal static extern IntPtr OGRGetDriverByName(string name);
        [DllImport(Lib)] internal static extern IntPtr OGROpen(string name, int update, IntPtr driverOut);
        [DllImport(Lib)] internal static extern IntPtr OGR_Dr_GetName(IntPtr drv);
        [DllImport(Lib)] internal static extern int OGR_Dr_TestCapability(IntPtr drv, string cap);
        [DllImport(Lib)] internal static extern IntPtr OGR_Dr_Open(IntPtr drv, string name, int update);
        [DllImport(Lib)] internal static extern IntPtr OGR_Dr_CreateDataSource(IntPtr drv, string name, IntPtr options);
        [DllImport(Lib)] internal static extern int OGR_Dr_DeleteDataSource(IntPtr drv, string name);
        [DllImport(Lib)] internal static extern void OGR_DS_Destroy(IntPtr ds);
        [DllImport(Lib)] internal static extern IntPtr OGR_DS_GetDriver(IntPtr ds);
        [DllImport(Lib)] internal static extern int OGR_DS_GetLayerCount(IntPtr ds);
        [DllImport(Lib)] internal static extern IntPtr OGR_DS_GetLayer(IntPtr ds, int i);
        [DllImport(Lib)] internal static extern IntPtr OGR_DS_GetLayerByName(IntPtr ds, string name);
        [DllImport(Lib)] internal static extern IntPtr OGR_DS_CreateLayer(IntPtr ds, string name, IntPtr srs, int type, IntPtr options);
        [DllImport(Lib)] internal static extern IntPtr OGR_L_GetName(IntPtr layer);
        [DllImport(Lib)] internal static extern IntPtr OGR_L_GetLayerDefn(IntPtr layer);
        [DllImport(Lib)] internal static extern IntPtr OGR_L_GetNextFeature(IntPtr layer);
        [DllImport(Lib)] internal static extern void OGR_L_ResetReading(IntPtr layer);
        [DllImport(Lib)] internal static extern long OGR_L_GetFeatureCount(IntPtr layer, int force);
        [DllImport(Lib)] internal static extern IntPtr OGR_L_GetSpatialRef(IntPtr layer);
        [DllImport(Lib)] internal static extern int OGR_L_SetAttributeFilter(IntPtr layer, string query);
        [DllImport(Lib)] internal static extern void OGR_L_SetSpatialFilterRect(IntPtr layer, double minX, double minY, double maxX, double maxY);
        [DllImport(Lib)] internal static extern int OGR_L_CreateField(IntPtr layer, IntPtr field, int approxOk);
        [DllImport(Lib)] internal static extern int OGR_L_CreateFeature(IntPtr layer, IntPtr feature);
        [DllImport(Lib)] internal static extern int OGR_FD_GetFieldCount(IntPtr defn);
        [DllImport(Lib)] internal static extern IntPtr OGR_FD_GetFieldDefn(IntPtr defn, int i);
        [DllImport(Lib)] internal static extern int OGR_FD_GetFieldIndex(IntPtr defn, string name);
        [DllImport(Lib)] internal static extern IntPtr OGR_Fld_Create(string name, int type);
        [DllImport(Lib)] internal static extern void OGR_Fld_Destroy(IntPtr field);
        [DllImport(Lib)] internal static extern IntPtr OGR_Fld_GetNameRef(IntPtr field);
        [DllImport(Lib)] internal static extern int OGR_Fld_GetType(IntPtr field);
        [DllImport(Lib)] internal static extern int OGR_Fld_GetWidth(IntPtr field);
        [DllImport(Lib)] internal static extern int OGR_Fld_GetPrecision(IntPtr field);
        [DllImport(Lib)] internal static extern void OGR_Fld_SetWidth(IntPtr field, int width);
        [DllImport(Lib)] internal static extern void OGR_Fld_SetPrecision(IntPtr field, int precision);
        [DllImport(Lib)] internal static extern IntPtr OGR_F_Create(IntPtr defn);
        [DllImport(Lib)] internal static extern void OGR_F_Destroy(IntPtr feature);
        [DllImport(Lib)] internal static extern int OGR_F_GetFieldCount(IntPtr feature);
        [DllImport(Lib)] internal static extern IntPtr OGR_F_GetFieldDefnRef(IntPtr feature, int i);
        [DllImport(Lib)] internal static extern IntPtr OGR_F_GetFieldAsString(IntPtr feature, int i);
        [DllImport(Lib)] internal static extern int OGR_F_GetFieldAsInteger(IntPtr feature, int i);
        [DllImport(Lib)] internal static extern double OGR_F_GetFieldAsDouble(IntPtr feature, int i);
        [DllImport(Lib)] internal static extern IntPtr OGR_F_GetGeometryRef(IntPtr feature);
        [DllImport(Lib)] internal static extern int OGR_F_SetGeometry(IntPtr feature, IntPtr geometry);
        [DllImport(Lib)] internal static extern void OGR_F_SetFieldInteger(IntPtr feature, int i, int value);
        [DllImport(Lib)] internal static extern void OGR_F_SetFieldDouble(IntPtr feature, int i, double value);
        [DllImport(Lib)] internal static extern void OGR_F_SetFieldString(IntPtr feature, int i, string value);
        [DllImport(Lib)] internal static extern IntPtr OGR_G_CreateGeometry(int type);
        [DllImport(Lib)] internal static extern void OGR_G_DestroyGeometry(IntPtr geometry);
        [DllImport(Lib)] internal static extern void OGR_G_AddPoint(IntPtr geometry, double x, double y, double z);
        [DllImport(Lib)] internal static extern int OGR_G_AddGeometry(IntPtr geometry, IntPtr other);
        [DllImport(Lib)] internal static extern int OGR_G_GetGeometryCount(IntPtr geometry);
        [DllImport(Lib)] internal static extern IntPtr OGR_G_GetGeometryRef(IntPtr geometry, int i);
        [DllImport(Lib)] internal static extern int OGR_G_GetGeometryType(IntPtr geometry);
        [DllImport(Lib)] internal static extern int OGR_G_GetPointCount(IntPtr geometry);
        [DllImport(Lib)] internal static extern void OGR_G_GetPoint(IntPtr geometry, int i, out double x, out double y, out double z);

        // osr
        [DllImport(Lib)] internal static extern IntPtr OSRNewSpatialReference(string wkt);
        [DllImport(Lib)] internal static extern int OSRReference(IntPtr srs);
        [DllImport(Lib)] internal static extern void OSRRelease(IntPtr srs);
        [DllImport(Lib)] internal static extern void OSRSetAxisMappingStrategy(IntPtr srs, int strategy);
        [DllImport(Lib)] internal static extern int OSRImportFromProj4(IntPtr srs, string proj4);
        [DllImport(Lib)] internal static extern int OSRExportToProj4(IntPtr srs, out IntPtr result);
        [DllImport(Lib)] internal static extern int OSRExportToWktEx(IntPtr srs, out IntPtr result, IntPtr options);
        [DllImport(Lib)] internal static extern IntPtr OCTNewCoordinateTransformation(IntPtr src, IntPtr dst);
        [DllImport(Lib)] internal static extern void OCTDestroyCoordinateTransformation(IntPtr ct);
        [DllImport(Lib)] internal static extern int OCTTransform(IntPtr ct, int count, ref double x, ref double y, ref double z);
    }
}
