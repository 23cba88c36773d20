using EvviRex.Geometry;
using EvviRex.Object.DataModel;
using EvviRex.Utils;

namespace EvviRex.Object.Writer;

/// <summary>
/// Writes an Aerofly FS 2 scenery (.tsc) file in the simulator's bracketed text format: the object
/// placements of a scenery, each named by its custom object name, and optionally the cultivation
/// TOC file that holds the plants, buildings, lights and xrefs of the same area with its bounding
/// box.
/// </summary>
public static class TscWriter
{
    public static void WriteTscFile(Scenery scenery, string folder, string basename, BoundingBox bbox = null, string tocName = null)
    {
        using var writer = new StreamWriter(Path.Combine(folder, basename));
        writer.WriteLine("<[file][][]");
        writer.WriteLine("  <[tmscenery][][]");
        writer.WriteLine("    <[string8][coordinate_system][lonlat]>");
        if (tocName != null)
        {
            writer.WriteLine("    <[string8][cultivation][{0}]>", tocName);
        }
        if (bbox != null)
        {
            writer.WriteLine("    <[vector4_float64][cultivation_bounds][{0} {1} {2} {3}]>", Converter.ToString(bbox.Min.X), Converter.ToString(bbox.Min.Y), Converter.ToString(bbox.Max.X), Converter.ToString(bbox.Max.Y));
        }

        writer.WriteLine("    <[list_tmsimulator_scenery_object][object_list][]");
        int cnt = 0;
        foreach (ObjectPlacement placement in scenery.PlacementList)
        {
            // Placements of objects without a custom name keep their GUID as geometry name.
            string name = scenery.CustomObjects.TryGetValue(placement.GUID, out string objName) ? objName : placement.GUID.ToString();
            writer.WriteLine("      <[tmsimulator_scenery_place_simple][element][{0}]", cnt++);
            writer.WriteLine("        <[string8][geometry][{0}]>", name);
            writer.WriteLine("        <[vector3_float64][position][{0} {1} {2}]>", Converter.ToString(placement.Longitude), Converter.ToString(placement.Latitude), Converter.ToString(placement.Altitude));
            writer.WriteLine("        <[float64][direction][{0}]>", Converter.ToString(placement.Heading));
            writer.WriteLine("      >");
        }
        writer.WriteLine("    >");
        writer.WriteLine("  >");
        writer.WriteLine(">");
    }
}
