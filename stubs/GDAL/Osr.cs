// Stand-in for OSGeo GDAL/OGR/OSR C# bindings: the OSGeo.OSR classes the project calls, handing on to the
// OGR spatial reference C API of Debian's libgdal (PROJ underneath). Every SpatialReference made here takes
// x = easting/longitude, y = northing/latitude, the order in which the callers pass coordinates.
using static OSGeo.Native;

namespace OSGeo.OSR
{
    public static class Osr
    {
        public static CoordinateTransformation CreateCoordinateTransformation(SpatialReference src, SpatialReference dst,
            CoordinateTransformationOptions options) => CoordinateTransformation.Wrap(OCTNewCoordinateTransformation(src.Handle, dst.Handle));
    }

    /// <summary>Options of a transformation; the callers pass none.</summary>
    public class CoordinateTransformationOptions
    {
    }

    public class SpatialReference
    {
        private const int OAMS_TRADITIONAL_GIS_ORDER = 0;
        internal IntPtr Handle;

        /// <summary>wkt may be empty for a blank reference that an Import call fills.</summary>
        public SpatialReference(string wkt) : this(OSRNewSpatialReference(wkt))
        {
            OSRSetAxisMappingStrategy(Handle, OAMS_TRADITIONAL_GIS_ORDER);
        }

        private SpatialReference(IntPtr h) => Handle = h;

        /// <summary>Takes a reference of its own on h (a layer's reference), so it outlives the layer.</summary>
        internal static SpatialReference Share(IntPtr h)
        {
            if (h == IntPtr.Zero) return null;
            OSRReference(h);
            return new SpatialReference(h);
        }

        ~SpatialReference()
        {
            if (Handle != IntPtr.Zero) OSRRelease(Handle);
        }

        public int ImportFromProj4(string proj4) => OSRImportFromProj4(Handle, proj4);

        public int ExportToProj4(out string proj4)
        {
            int err = OSRExportToProj4(Handle, out IntPtr p);
            proj4 = TakeStr(p) ?? string.Empty;
            return err;
        }

        public int ExportToWkt(out string wkt) => ExportToWkt(out wkt, null);

        public int ExportToWkt(out string wkt, string[] options)
        {
            using var opts = new StringList(options);
            int err = OSRExportToWktEx(Handle, out IntPtr p, opts.Ptr);
            wkt = TakeStr(p) ?? string.Empty;
            return err;
        }
    }

    public class CoordinateTransformation
    {
        internal IntPtr Handle;

        public CoordinateTransformation(SpatialReference src, SpatialReference dst)
            : this(OCTNewCoordinateTransformation(src.Handle, dst.Handle))
        {
        }

        private CoordinateTransformation(IntPtr h) => Handle = h;

        internal static CoordinateTransformation Wrap(IntPtr h) => h == IntPtr.Zero ? null : new CoordinateTransformation(h);

        ~CoordinateTransformation()
        {
            if (Handle != IntPtr.Zero) OCTDestroyCoordinateTransformation(Handle);
        }

        /// <summary>Transforms point in place: x, y and, when given, z (else z = 0).</summary>
        public void TransformPoint(double[] point)
        {
            double x = point[0], y = point[1], z = point.Length > 2 ? point[2] : 0;
            OCTTransform(Handle, 1, ref x, ref y, ref z);
            point[0] = x;
            point[1] = y;
            if (point.Length > 2) point[2] = z;
        }
    }
}
