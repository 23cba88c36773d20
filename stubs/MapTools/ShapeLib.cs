// Stand-in for MapTools (ShapeLib): the shapelib C functions (shapefil.h) that the callers use,
// handed on to Debian's shapelib (libshp.so.2). Handles and shape objects stay native IntPtrs.
using System.Runtime.InteropServices;

namespace MapTools
{
    /// <summary>
    /// P/Invoke entry points into libshp.so.2 that open, create and close shapefiles and DBF
    /// tables, write simple shape objects, and write string or double attributes.
    /// </summary>
    public static class ShapeLib
    {
        private const string Lib = "libshp.so.2";

        /// <summary>Shape types of shapefil.h (SHPT_*); the callers name the point type both ways.</summary>
        public enum ShapeType
        {
            PointShape = 1,
            ArcShape = 3,
            PolygonShape = 5,
            PolygonZShape = 15,
            SHPT_POINT = PointShape
        }

        public enum DBFFieldType { FTString = 0, FTInteger = 1, FTDouble = 2, FTLogical = 3, FTDate = 4, FTInvalid = 5 }

        [DllImport(Lib)] public static extern IntPtr SHPOpen([MarshalAs(UnmanagedType.LPUTF8Str)] string shapeFile, string access);
        [DllImport(Lib)] public static extern IntPtr SHPCreate([MarshalAs(UnmanagedType.LPUTF8Str)] string shapeFile, ShapeType shapeType);
        [DllImport(Lib)] public static extern void SHPClose(IntPtr hSHP);
        [DllImport(Lib)] public static extern IntPtr SHPCreateSimpleObject(ShapeType shapeType, int vertices, double[] x, double[] y, double[] z);
        [DllImport(Lib)] public static extern int SHPWriteObject(IntPtr hSHP, int shape, IntPtr psObject);
        [DllImport(Lib)] public static extern void SHPDestroyObject(IntPtr psObject);

        [DllImport(Lib)] public static extern IntPtr DBFOpen([MarshalAs(UnmanagedType.LPUTF8Str)] string dbfFile, string access);
        [DllImport(Lib)] public static extern IntPtr DBFCreate([MarshalAs(UnmanagedType.LPUTF8Str)] string dbfFile);
        [DllImport(Lib)] public static extern void DBFClose(IntPtr hDBF);
        [DllImport(Lib)] public static extern int DBFAddField(IntPtr hDBF, string fieldName, DBFFieldType type, int width, int decimals);
        [DllImport(Lib)] public static extern int DBFWriteStringAttribute(IntPtr hDBF, int shape, int field,
            [MarshalAs(UnmanagedType.LPUTF8Str)] string value);
        [DllImport(Lib)] public static extern int DBFWriteDoubleAttribute(IntPtr hDBF, int shape, int field, double value);
    }
}
