// Stand-in for OSGeo GDAL/OGR/OSR C# bindings: the OSGeo.OGR vector classes the project calls, each member
// handing on to the OGR C API of Debian's libgdal. OGR calls report failure by null or an error code.
using OSGeo.OSR;
using static OSGeo.Native;

namespace OSGeo.OGR
{
    /// <summary>OGRwkbGeometryType values: plain, 2.5D (high bit set) and ISO ZM.</summary>
    public enum wkbGeometryType
    {
        wkbUnknown = 0, wkbPoint = 1, wkbLineString = 2, wkbPolygon = 3, wkbMultiPoint = 4, wkbMultiLineString = 5,
        wkbMultiPolygon = 6, wkbGeometryCollection = 7, wkbLinearRing = 101,
        wkbPoint25D = unchecked((int)0x80000001), wkbLineString25D = unchecked((int)0x80000002),
        wkbPolygon25D = unchecked((int)0x80000003), wkbMultiPoint25D = unchecked((int)0x80000004),
        wkbMultiLineString25D = unchecked((int)0x80000005), wkbMultiPolygon25D = unchecked((int)0x80000006),
        wkbGeometryCollection25D = unchecked((int)0x80000007),
        wkbPointZM = 3001, wkbLineStringZM = 3002, wkbPolygonZM = 3003, wkbMultiPointZM = 3004,
        wkbMultiLineStringZM = 3005, wkbMultiPolygonZM = 3006, wkbGeometryCollectionZM = 3007
    }

    public enum FieldType { OFTInteger = 0, OFTReal = 2, OFTString = 4, OFTInteger64 = 12 }

    public static class Ogr
    {
        public const string ODrCCreateDataSource = "CreateDataSource";
        public const string ODrCDeleteDataSource = "DeleteDataSource";

        public static void RegisterAll() => OGRRegisterAll();

        public static int GetDriverCount() => OGRGetDriverCount();

        public static Driver GetDriver(int i) => Driver.Wrap(OGRGetDriver(i));

        public static Driver GetDriverByName(string name) => Driver.Wrap(OGRGetDriverByName(name));

        /// <summary>update 1 opens for writing; null when no driver can open the file.</summary>
        public static DataSource Open(string name, int update) => DataSource.Wrap(OGROpen(FilePath(name), update, IntPtr.Zero));
    }

    /// <summary>A registered vector driver; owned by the driver manager.</summary>
    public class Driver
    {
        internal readonly IntPtr Handle;

        private Driver(IntPtr h) => Handle = h;

        internal static Driver Wrap(IntPtr h) => h == IntPtr.Zero ? null : new Driver(h);

        public string name => GetName();

        public string GetName() => Str(OGR_Dr_GetName(Handle));

        public bool TestCapability(string cap) => OGR_Dr_TestCapability(Handle, cap) != 0;

        public DataSource Open(string name, int update) => DataSource.Wrap(OGR_Dr_Open(Handle, FilePath(name), update));

        public DataSource CreateDataSource(string name, string[] options)
        {
            using var opts = new StringList(options);
            return DataSource.Wrap(OGR_Dr_CreateDataSource(Handle, FilePath(name), opts.Ptr));
        }

        public int DeleteDataSource(string name) => OGR_Dr_DeleteDataSource(Handle, FilePath(name));
    }

    /// <summary>An open vector data source; Dispose flushes and closes it.</summary>
    public class DataSource : IDisposable
    {
        internal IntPtr Handle;

        private DataSource(IntPtr h) => Handle = h;

        internal static DataSource Wrap(IntPtr h) => h == IntPtr.Zero ? null : new DataSource(h);

        public Driver GetDriver() => Driver.Wrap(OGR_DS_GetDriver(Handle));

        public int GetLayerCount() => OGR_DS_GetLayerCount(Handle);

        public Layer GetLayerByIndex(int i) => Layer.Wrap(OGR_DS_GetLayer(Handle, i), this);

        public Layer GetLayerByName(string name) => Layer.Wrap(OGR_DS_GetLayerByName(Handle, name), this);

        public Layer CreateLayer(string name, SpatialReference srs, wkbGeometryType type, string[] options)
        {
            using var opts = new StringList(options);
            return Layer.Wrap(OGR_DS_CreateLayer(Handle, name, srs?.Handle ?? IntPtr.Zero, (int)type, opts.Ptr), this);
        }

        public void Dispose()
        {
            if (Handle != IntPtr.Zero) OGR_DS_Destroy(Handle);
            Handle = IntPtr.Zero;
        }
    }

    /// <summary>A layer of a data source; keeps its data source alive.</summary>
    public class Layer
    {
        internal readonly IntPtr Handle;
        private readonly DataSource _ds;

        private Layer(IntPtr h, DataSource ds)
        {
            Handle = h;
            _ds = ds;
        }

        internal static Layer Wrap(IntPtr h, DataSource ds) => h == IntPtr.Zero ? null : new Layer(h, ds);

        public string GetName() => Str(OGR_L_GetName(Handle));

        public FeatureDefn GetLayerDefn() => new FeatureDefn(OGR_L_GetLayerDefn(Handle), this);

        /// <summary>null after the last feature that passes the filters.</summary>
        public Feature GetNextFeature() => Feature.Wrap(OGR_L_GetNextFeature(Handle));

        public void ResetReading() => OGR_L_ResetReading(Handle);

        /// <summary>-1 when the count is unknown and force is 0.</summary>
        public int GetFeatureCount(int force) => (int)OGR_L_GetFeatureCount(Handle, force);

        public SpatialReference GetSpatialRef() => SpatialReference.Share(OGR_L_GetSpatialRef(Handle));

        public int SetAttributeFilter(string filter) => OGR_L_SetAttributeFilter(Handle, filter);

        public void SetSpatialFilterRect(double minX, double minY, double maxX, double maxY)
            => OGR_L_SetSpatialFilterRect(Handle, minX, minY, maxX, maxY);

        public int CreateField(FieldDefn field, int approxOk) => OGR_L_CreateField(Handle, field.Handle, approxOk);

        public int CreateFeature(Feature feature) => OGR_L_CreateFeature(Handle, feature.Handle);
    }

    /// <summary>The field list of a layer (owned by the layer).</summary>
    public class FeatureDefn
    {
        internal readonly IntPtr Handle;
        private readonly object _owner;

        internal FeatureDefn(IntPtr h, object owner)
        {
            Handle = h;
            _owner = owner;
        }

        public int GetFieldCount() => OGR_FD_GetFieldCount(Handle);

        public FieldDefn GetFieldDefn(int i) => FieldDefn.Ref(OGR_FD_GetFieldDefn(Handle, i), this);

        public int GetFieldIndex(string name) => OGR_FD_GetFieldIndex(Handle, name);
    }

    /// <summary>A field definition: made by the caller (and freed with it) or borrowed from a definition.</summary>
    public class FieldDefn
    {
        internal IntPtr Handle;
        private readonly bool _owned;
        private readonly object _owner;

        public FieldDefn(string name, FieldType type)
        {
            Handle = OGR_Fld_Create(name, (int)type);
            _owned = true;
        }

        private FieldDefn(IntPtr h, object owner)
        {
            Handle = h;
            _owner = owner;
        }

        internal static FieldDefn Ref(IntPtr h, object owner) => h == IntPtr.Zero ? null : new FieldDefn(h, owner);

        ~FieldDefn()
        {
            if (_owned && Handle != IntPtr.Zero) OGR_Fld_Destroy(Handle);
        }

        public string GetName() => Str(OGR_Fld_GetNameRef(Handle));

        public FieldType GetFieldType() => (FieldType)OGR_Fld_GetType(Handle);

        public int GetWidth() => OGR_Fld_GetWidth(Handle);

        public int GetPrecision() => OGR_Fld_GetPrecision(Handle);

        public void SetWidth(int width) => OGR_Fld_SetWidth(Handle, width);

        public void SetPrecision(int precision) => OGR_Fld_SetPrecision(Handle, precision);
    }

    /// <summary>A feature the caller owns; freed when collected.</summary>
    public class Feature
    {
        internal IntPtr Handle;

        public Feature(FeatureDefn defn) => Handle = OGR_F_Create(defn.Handle);

        private Feature(IntPtr h) => Handle = h;

        internal static Feature Wrap(IntPtr h) => h == IntPtr.Zero ? null : new Feature(h);

        ~Feature()
        {
            if (Handle != IntPtr.Zero) OGR_F_Destroy(Handle);
        }

        public int GetFieldCount() => OGR_F_GetFieldCount(Handle);

        public FieldDefn GetFieldDefnRef(int i) => FieldDefn.Ref(OGR_F_GetFieldDefnRef(Handle, i), this);

        public string GetFieldAsString(int i) => Str(OGR_F_GetFieldAsString(Handle, i));

        public int GetFieldAsInteger(int i) => OGR_F_GetFieldAsInteger(Handle, i);

        public double GetFieldAsDouble(int i) => OGR_F_GetFieldAsDouble(Handle, i);

        /// <summary>The feature's own geometry (null if it has none); valid while the feature lives.</summary>
        public Geometry GetGeometryRef() => Geometry.Ref(OGR_F_GetGeometryRef(Handle), this);

        /// <summary>Stores a copy of geometry.</summary>
        public int SetGeometry(Geometry geometry) => OGR_F_SetGeometry(Handle, geometry?.Handle ?? IntPtr.Zero);

        public void SetField(int i, int value) => OGR_F_SetFieldInteger(Handle, i, value);

        public void SetField(int i, double value) => OGR_F_SetFieldDouble(Handle, i, value);

        public void SetField(int i, string value) => OGR_F_SetFieldString(Handle, i, value);
    }

    /// <summary>A geometry the caller made (freed with it) or a part borrowed from a feature or geometry.</summary>
    public class Geometry
    {
        internal IntPtr Handle;
        private readonly bool _owned;
        private readonly object _owner;

        public Geometry(wkbGeometryType type)
        {
            Handle = OGR_G_CreateGeometry((int)type);
            _owned = true;
        }

        private Geometry(IntPtr h, object owner)
        {
            Handle = h;
            _owner = owner;
        }

        internal static Geometry Ref(IntPtr h, object owner) => h == IntPtr.Zero ? null : new Geometry(h, owner);

        ~Geometry()
        {
            if (_owned && Handle != IntPtr.Zero) OGR_G_DestroyGeometry(Handle);
        }

        public void AddPoint(double x, double y, double z) => OGR_G_AddPoint(Handle, x, y, z);

        /// <summary>Adds a copy of other (a ring to a polygon, a part to a collection).</summary>
        public int AddGeometry(Geometry other) => OGR_G_AddGeometry(Handle, other.Handle);

        public int GetGeometryCount() => OGR_G_GetGeometryCount(Handle);

        public Geometry GetGeometryRef(int i) => Ref(OGR_G_GetGeometryRef(Handle, i), this);

        public wkbGeometryType GetGeometryType() => (wkbGeometryType)OGR_G_GetGeometryType(Handle);

        public int GetPointCount() => OGR_G_GetPointCount(Handle);

        /// <summary>Writes x, y and z of point i into the first elements of point.</summary>
        public void GetPoint(int i, double[] point)
        {
            OGR_G_GetPoint(Handle, i, out double x, out double y, out double z);
            double[] xyz = [x, y, z];
            Array.Copy(xyz, point, Math.Min(3, point.Length));
        }
    }
}
