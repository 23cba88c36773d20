/*
 * Holds one tile's settings and objects: building textures, building-height shares, vegetation
 * classes and heights, and a list of AgnObject entries. ParseTXT fills a tile from a text file.
 * Known keywords set properties, and any other keyword becomes an object created by reflection.
 * WriteToConsole prints the settings under the same keywords, then each object. GetObjects and the
 * count properties filter the shared list by type at each call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EvviRex.Utils.FS;

namespace EvviRex.Autogen;

public class AgnTile
{
    /// <summary>
    /// Stores references only; InsertObjectsFrom adds another tile's object instances to this list
    /// without copying them, so both tiles then hold the same objects.
    /// </summary>
    private readonly List<AgnObject> objects;

    public AgnTile()
    {
        objects = new List<AgnObject>();

        // Until a file overrides them, the whole building-height share sits in the 1–2 floor
        // bucket and Variant stays at -1.
        GenericBuildingTexture = "Default";
        RowHouseTexture = "Default";
        Percentage12Floor = 1;
        Percentage35Floor = 0;
        Percentage68Floor = 0;
        Percentage912Floor = 0;
        Variant = -1;
        FsVersion = FsVersion.FS2004;
    }

    public FsVersion FsVersion { get; set; }
    public string LOD { get; set; }
    public int Variant { get; set; }
    public string GenericBuildingTexture { get; set; }
    public string RowHouseTexture { get; set; }
    public double Percentage12Floor { get; set; }
    public double Percentage35Floor { get; set; }
    public double Percentage68Floor { get; set; }
    public double Percentage912Floor { get; set; }
    public int VegetationClass1 { get; set; }
    public int VegetationClass2 { get; set; }
    public double PercentageVegetationClass1 { get; set; }
    public double MaximumVegetationDensity { get; set; }
    public double VegetationClass1MinHeight { get; set; }
    public double VegetationClass1MaxHeight { get; set; }
    public double VegetationClass2MinHeight { get; set; }
    public double VegetationClass2MaxHeight { get; set; }

    public bool ContainsObjects()
    {
        return objects.Count > 0;
    }

    public int NumberOfObjects => objects.Count;
    /// <summary>
    /// Counted with a type test on every access, so the cost grows with the list length.
    /// </summary>
    public int NumberOfBuildings => objects.Count(item => item is AgnGenericBuilding);
    /// <summary>
    /// Rectangular and polygonal vegetation are counted together as one total.
    /// </summary>
    public int NumberOfVegetation => objects.Count(item => item is AgnRectangularVegetation or AgnPolyVegetation);

    public void AddObject(AgnObject obj)
    {
        objects.Add(obj);
    }

    public void ClearObjects()
    {
        objects.Clear();
    }

    public void InsertObjectsFrom(AgnTile otherTile)
    {
        objects.AddRange(otherTile.objects);
    }

    /// <summary>
    /// Blank lines and lines starting with '#' are skipped. Other lines are split on spaces with
    /// empty entries dropped, so runs of spaces act as one separator. Keyword lines with too few
    /// fields throw IndexOutOfRangeException. For example, "BuildingHeights 0.5 0.3 0.2 0" sets the
    /// four height shares in order.
    /// </summary>
    public static AgnTile ParseTXT(string filename)
    {
        var it = new AgnTile();
        var file = new StreamReader(filename);
        while (!file.EndOfStream)
        {
            // EndOfStream is checked first, so ReadLine never returns null here and Trim is always
            // safe.
            var line = file.ReadLine().Trim();
            if (line.StartsWith("#") || line.Length <= 0) continue;

            string[] spl = {" "};
            var arr = line.Split(spl, StringSplitOptions.RemoveEmptyEntries);
            switch (arr[0])
            {
                case "Location":
                    it.LOD = arr[1];
                    break;
                case "Variant":
                    it.Variant = Convert.ToInt32(arr[1]);
                    break;
                case "GenericBuildingTexture":
                    it.GenericBuildingTexture = arr[1];
                    break;
                case "RowHouseTexture":
                    it.RowHouseTexture = arr[1];
                    break;
                case "BuildingHeights":
                    it.Percentage12Floor = Convert.ToDouble(arr[1]);
                    it.Percentage35Floor = Convert.ToDouble(arr[2]);
                    it.Percentage68Floor = Convert.ToDouble(arr[3]);
                    it.Percentage912Floor = Convert.ToDouble(arr[4]);
                    break;
                case "VegetationClasses":
                    it.VegetationClass1 = Convert.ToInt32(arr[1]);
                    it.VegetationClass2 = Convert.ToInt32(arr[2]);
                    break;
                case "VegetationDensity":
                    it.PercentageVegetationClass1 = Convert.ToDouble(arr[1]);
                    it.MaximumVegetationDensity = Convert.ToDouble(arr[2]);
                    break;
                case "VegetationHeights":
                    it.VegetationClass1MinHeight = Convert.ToDouble(arr[1]);
                    it.VegetationClass1MaxHeight = Convert.ToDouble(arr[2]);
                    it.VegetationClass2MinHeight = Convert.ToDouble(arr[3]);
                    it.VegetationClass2MaxHeight = Convert.ToDouble(arr[4]);
                    break;
                // Any other keyword is taken as a class name in the EvviRex.Autogen assembly,
                // e.g. "AgnGenericBuilding ...". An unknown name throws, and a type that is not an
                // AgnObject leaves rr null. The whole split line, keyword included, goes to Parse.
                default:
                    var handle = Activator.CreateInstance("EvviRex.Autogen", "EvviRex.Autogen." + arr[0]);
                    var rr = handle.Unwrap() as AgnObject;
                    // The tile stores the AgnObject that Parse returns, which need not be the
                    // instance just created.
                    it.AddObject(rr.Parse(arr));
                    break;
            }
        }
        file.Close();

        return it;
    }

    /// <summary>
    /// Settings lines use the same keywords and field order that ParseTXT reads; objects print
    /// through their own ToString.
    /// </summary>
    public void WriteToConsole()
    {
        Console.WriteLine("Location {0}", LOD);
        Console.WriteLine("Variant {0}", Variant);
        Console.WriteLine("GenericBuildingTexture {0}", GenericBuildingTexture);
        Console.WriteLine("RowHouseTexture {0}", RowHouseTexture);
        Console.WriteLine("BuildingHeights {0} {1} {2} {3}", Percentage12Floor, Percentage35Floor,
            Percentage68Floor, Percentage912Floor);
        Console.WriteLine("VegetationClasses {0} {1}", VegetationClass1, VegetationClass2);
        Console.WriteLine("VegetationDensity {0} {1}", PercentageVegetationClass1, MaximumVegetationDensity);
        Console.WriteLine("VegetationHeights {0} {1} {2} {3}", VegetationClass1MinHeight, VegetationClass1MaxHeight,
            VegetationClass2MinHeight, VegetationClass2MaxHeight);
        foreach (var it in objects) Console.WriteLine(it.ToString());
    }

    /// <summary>
    /// The result is a new List&lt;AgnObject&gt;, not List&lt;T&gt;, and keeps list order. Because
    /// 'is T' also matches subclasses, a derived object is returned for its base type too.
    /// </summary>
    public List<AgnObject> GetObjects<T>()
    {
        var res = new List<AgnObject>();
        foreach (var it in objects)
            if (it is T)
                res.Add(it);

        return res;
    }
}
