using EvviRex.Geometry;

namespace EvviRex.Coordinates;

/// <summary>
/// EGM96 geoid height above the WGS84 ellipsoid, read from the 15' grid egm96_15.gtx of proj-data
/// (a .gtx file: big-endian header lat0, lon0, dlat, dlon as doubles, rows, cols as ints, then
/// float32 heights row by row from the south).
/// </summary>
public class Geoid
{
    private static readonly Lazy<Geoid> instance = new(() => new Geoid(FindGrid()));

    public static Geoid Instance => instance.Value;

    private readonly double lat0, lon0, dlat, dlon;
    private readonly int rows, cols;
    private readonly float[] heights;

    public Geoid(string gtxFile)
    {
        using var reader = new BinaryReader(File.OpenRead(gtxFile));
        lat0 = ReadDouble(reader);
        lon0 = ReadDouble(reader);
        dlat = ReadDouble(reader);
        dlon = ReadDouble(reader);
        rows = ReadInt(reader);
        cols = ReadInt(reader);
        heights = new float[rows * cols];
        for (int i = 0; i < heights.Length; i++)
            heights[i] = BitConverter.ToSingle(ReadBigEndian(reader, 4), 0);
    }

    private static string FindGrid()
    {
        const string name = "egm96_15.gtx";
        var folders = new[] { AppContext.BaseDirectory, Environment.GetEnvironmentVariable("PROJ_DATA"), Environment.GetEnvironmentVariable("PROJ_LIB"), "/usr/share/proj" };
        return folders.Where(f => !string.IsNullOrEmpty(f)).Select(f => Path.Combine(f, name)).FirstOrDefault(File.Exists)
            ?? throw new FileNotFoundException("EGM96 geoid grid not found (install proj-data or set PROJ_DATA)", name);
    }

    private static byte[] ReadBigEndian(BinaryReader reader, int count)
    {
        var bytes = reader.ReadBytes(count);
        if (BitConverter.IsLittleEndian)
            Array.Reverse(bytes);
        return bytes;
    }

    private static double ReadDouble(BinaryReader reader) => BitConverter.ToDouble(ReadBigEndian(reader, 8), 0);

    private static int ReadInt(BinaryReader reader) => BitConverter.ToInt32(ReadBigEndian(reader, 4), 0);

    /// <summary>
    /// Geoid height in metres at pos (X = longitude, Y = latitude, in radians), interpolated
    /// bilinearly between the four surrounding grid nodes.
    /// </summary>
    public double GetGeoidAlt(Vector3D pos)
    {
        double r = (pos.Y * 180 / Math.PI - lat0) / dlat;
        double c = (pos.X * 180 / Math.PI - lon0) / dlon;
        r = Math.Max(0, Math.Min(rows - 1, r));
        c = ((c % cols) + cols) % cols;

        int r0 = Math.Min((int)r, rows - 2);
        int c0 = (int)c;
        int c1 = (c0 + 1) % cols;
        double fr = r - r0, fc = c - c0;

        double south = heights[r0 * cols + c0] * (1 - fc) + heights[r0 * cols + c1] * fc;
        double north = heights[(r0 + 1) * cols + c0] * (1 - fc) + heights[(r0 + 1) * cols + c1] * fc;
        return south * (1 - fr) + north * fr;
    }
}
