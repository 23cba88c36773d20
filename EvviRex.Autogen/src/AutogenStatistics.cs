/*
 * Tallies autogen objects across tiles, keyed by object GUID within each category. Generate
 * decodes every .agn file in one folder with AgnDecoder and passes each tile to CountTile.
 * CountTile adds to the running dictionaries and never resets them. Print then writes one table
 * per category, looking each GUID up in a description dictionary. Row houses are kept only as one
 * total, and Print lists neither row houses nor polygon buildings; those counts are reachable only
 * through the properties.
 */
using System;
using System.Collections.Generic;
using System.IO;
using EvviRex.AutogenConfiguration;
using EvviRex.Utils.FS;

namespace EvviRex.Autogen;

public class AutogenStatistics
{
    /// <summary>
    /// Each dictionary maps a GUID to how many times it occurred across all tiles counted so far.
    /// </summary>
    private readonly Dictionary<Guid, int> genBuildCount;
    private readonly Dictionary<Guid, int> polyVegCount;
    private readonly Dictionary<Guid, int> rectVegCount;
    private readonly Dictionary<Guid, int> libObjCount;
    private readonly Dictionary<Guid, int> polyBuildCount;
    /// <summary>
    /// A single total with no per-GUID breakdown.
    /// </summary>
    private int rowHouseCount;

    /// <summary>
    /// Summed again on each access. For example, counts {A: 3, B: 2} give 5.
    /// </summary>
    public int NumberOfBuildings
    {
        get
        {
            var count = 0;
            foreach (var it in genBuildCount)
                count += it.Value;

            return count;
        }
    }

    public int NumberOfLibObject
    {
        get
        {
            var count = 0;
            foreach (var it in libObjCount)
                count += it.Value;

            return count;
        }
    }

    public int NumberOfPolyBuilding
    {
        get
        {
            var count = 0;
            foreach (var it in polyBuildCount)
                count += it.Value;

            return count;
        }
    }

    public int NumberOfPolyVegetation
    {
        get
        {
            var count = 0;
            foreach (var it in polyVegCount)
                count += it.Value;

            return count;
        }
    }

    public int NumberOfRowHouse => rowHouseCount;

    public int NumberOfRectVegetation
    {
        get
        {
            var count = 0;
            foreach (var it in rectVegCount)
                count += it.Value;

            return count;
        }
    }

    public AutogenStatistics()
    {
        genBuildCount = new Dictionary<Guid, int>();
        polyVegCount = new Dictionary<Guid, int>();
        rectVegCount = new Dictionary<Guid, int>();
        libObjCount = new Dictionary<Guid, int>();
        rowHouseCount = 0;
        polyBuildCount = new Dictionary<Guid, int>();
    }

    /// <summary>
    /// Directory.GetFiles with a pattern searches only the top folder, not subfolders. Counts add
    /// to any earlier totals, so running Generate twice on the same folder doubles them.
    /// </summary>
    public void Generate(string folder)
    {
        var decoder = new AgnDecoder();

        foreach (var file in Directory.GetFiles(folder, "*.agn"))
        {
            var tile = decoder.Decode(file);
            CountTile(tile);
        }
    }

    /// <summary>
    /// Each category is counted separately from a type-filtered list. An object that passes more
    /// than one type test is counted in each matching category. For example, a tile with two
    /// generic buildings of GUID A and one of GUID B adds A: 2 and B: 1.
    /// </summary>
    public void CountTile(AgnTile tile)
    {
        foreach (var it in tile.GetObjects<AgnGenericBuilding>())
        {
            if (!genBuildCount.ContainsKey(it.GUID))
                genBuildCount.Add(it.GUID, 1);
            else
                genBuildCount[it.GUID] += 1;
        }

        foreach (var it in tile.GetObjects<AgnPolyVegetation>())
        {
            if (!polyVegCount.ContainsKey(it.GUID))
                polyVegCount.Add(it.GUID, 1);
            else
                polyVegCount[it.GUID] += 1;
        }

        foreach (var it in tile.GetObjects<AgnRectangularVegetation>())
        {
            if (!rectVegCount.ContainsKey(it.GUID))
                rectVegCount.Add(it.GUID, 1);
            else
                rectVegCount[it.GUID] += 1;
        }

        foreach (var it in tile.GetObjects<AgnLibraryObject>())
        {
            if (!libObjCount.ContainsKey(it.GUID))
                libObjCount.Add(it.GUID, 1);
            else
                libObjCount[it.GUID] += 1;
        }

        // Only the number of row houses matters here; the loop variable itself is unused.
        foreach (var it in tile.GetObjects<AgnRowHouse>())
            rowHouseCount += 1;
        foreach (var it in tile.GetObjects<AgnPolyBuilding>())
        {
            if (!polyBuildCount.ContainsKey(it.GUID))
                polyBuildCount.Add(it.GUID, 1);
            else
                polyBuildCount[it.GUID] += 1;
        }
    }

    private void PrintGenericBuilding()
    {
        // Each Print method builds its own description dictionary on every call, from a fixed
        // FsVersion rather than from the tiles.
        var dict = ((SimPropAutogenConfiguration)new RoofDescriptions(FsVersion.FSX)).GetObjectDictionary();
        var numBuilding = 0;
        Console.WriteLine("Generic buildings");
        foreach (var it in genBuildCount)
        {
            // A Guid's default ToString has no braces, so they are added here to form the key. For
            // example, a GUID 1234…ef becomes "{1234…ef}".
            var id = $"{{{it.Key}}}";
            // GUIDs without a description print only the count and the GUID.
            if (dict.ContainsKey(id))
                Console.WriteLine("{0}\t{1}\t{2}", it.Value, it.Key, dict[id]);
            else
                Console.WriteLine("{0}\t{1}", it.Value, it.Key);
            // The printed total matches NumberOfBuildings.
            numBuilding += it.Value;
        }

        Console.WriteLine("Total: {0}", numBuilding);
        Console.WriteLine("");
    }

    private void PrintPolygonalVegetation()
    {
        // Both vegetation tables take their names from AutogenDescriptions; generic buildings use
        // RoofDescriptions instead.
        var dict = ((SimPropAutogenConfiguration)new AutogenDescriptions(FsVersion.FSX)).GetObjectDictionary();
        var numVeg = 0;
        Console.WriteLine("Polygonal vegetation");
        foreach (var it in polyVegCount)
        {
            var id = $"{{{it.Key}}}";
            if (dict.ContainsKey(id))
                Console.WriteLine("{0}\t{1}\t{2}", it.Value, it.Key, dict[id]);
            else
                Console.WriteLine("{0}\t{1}", it.Value, it.Key);
            numVeg += it.Value;
        }

        Console.WriteLine("Total: {0}", numVeg);
        Console.WriteLine("");
    }

    private void PrintRectangularVegetation()
    {
        var dict = ((SimPropAutogenConfiguration)new AutogenDescriptions(FsVersion.FSX)).GetObjectDictionary();
        var numVeg = 0;
        Console.WriteLine("Rectangular vegetation");
        foreach (var it in rectVegCount)
        {
            var id = $"{{{it.Key}}}";
            if (dict.ContainsKey(id))
                Console.WriteLine("{0}\t{1}\t{2}", it.Value, it.Key, dict[id]);
            else
                Console.WriteLine("{0}\t{1}", it.Value, it.Key);
            numVeg += it.Value;
        }

        Console.WriteLine("Total: {0}", numVeg);
        Console.WriteLine("");
    }

    private void PrintLibraryObjects()
    {
        // Library object names come from DefaultXml rather than from an autogen description class.
        var dict = new DefaultXml(FsVersion.FSX).GetObjectDictionary();
        var numLib = 0;
        Console.WriteLine("Library objects");
        foreach (var it in libObjCount)
        {
            var id = $"{{{it.Key}}}";
            if (dict.ContainsKey(id))
                Console.WriteLine("{0}\t{1}\t{2}", it.Value, it.Key, dict[id]);
            else
                Console.WriteLine("{0}\t{1}", it.Value, it.Key);
            numLib += it.Value;
        }

        Console.WriteLine("Total: {0}", numLib);
        Console.WriteLine("");
    }

    /// <summary>
    /// The folder only labels the header. Nothing is read here, so Generate or CountTile must run
    /// first.
    /// </summary>
    public void Print(string folder)
    {
        Console.WriteLine("Autogen statistics for folder: " + folder);
        Console.WriteLine("");
        PrintGenericBuilding();
        PrintPolygonalVegetation();
        PrintRectangularVegetation();
        PrintLibraryObjects();
    }
}
