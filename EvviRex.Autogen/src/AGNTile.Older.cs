/*
 * Holds the settings of one autogen tile and a flat list of placed objects. ParseTXT builds a tile
 * from a text file of space-separated lines whose first token is either a setting keyword or an
 * object class name. WriteToConsole prints the same keyword layout, with objects shown through
 * their ToString. GetObjects<T> and GetObject<T> filter the list by runtime type, which is how the
 * encoder picks out each object kind.
 */
using EvviRex.FSUtils;
using System;
using System.Collections.Generic;
using System.IO;

namespace EvviRex.Autogen
{
    public class AGNTile
    {
        /// <summary>
        /// With these defaults, the encoder omits the GBTE and RHTE chunks, writes GBDD as 20, 0,
        /// 0, 0, and leaves the variant out of the file name.
        /// </summary>
        public AGNTile()
        {
            objects = new List<AGNObject>();
            GenericBuildingTexture = "Default";
            RowHouseTexture = "Default";
            Percentage12Floor = 1.0;
            Percentage35Floor = 0.0;
            Percentage68Floor = 0.0;
            Percentage912Floor = 0.0;
            Variant = -1;
            FSVersion = FSVersion.FS2004;
        }

        public FSVersion FSVersion { get; set; }
        /// <summary>
        /// Written by the encoder at the start of the output file name.
        /// </summary>
        public string LOD { get; set; }
        /// <summary>
        /// Any value of -1 or less means no variant; 0 and above are written in hex in the file
        /// name.
        /// </summary>
        public int Variant { get; set; }
        public string GenericBuildingTexture { get; set; }
        public string RowHouseTexture { get; set; }
        /// <summary>
        /// The encoder scales each of the four floor-band fractions by 20 and rounds to an int, so
        /// 0.5 becomes 10.
        /// </summary>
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

        /// <summary>
        /// Holds objects of every kind in insertion order; the encoder output for each kind follows
        /// this order.
        /// </summary>
        private readonly List<AGNObject> objects;

        public int NumberOfObjects => objects.Count;

        /// <summary>
        /// No null or duplicate check is made, so the same object added twice is listed and encoded
        /// twice.
        /// </summary>
        public void AddObject(AGNObject obj)
        {
            objects.Add(obj);
        }

        public void ClearObjects()
        {
            objects.Clear();
        }

        /// <summary>
        /// Appends the other tile's object references, not copies and not its settings, so both
        /// tiles then share those objects.
        /// </summary>
        public void InsertObjectsFrom(AGNTile otherTile)
        {
            objects.AddRange(otherTile.objects);
        }

        public static AGNTile ParseTXT(string filename)
        {
            var tile = new AGNTile();
            var sr = new StreamReader(filename);

            while (!sr.EndOfStream)
            {
                // Lines are trimmed first, so indented comments and trailing spaces are handled. A
                // line is skipped when it is empty or starts with #.
                var line = sr.ReadLine().Trim();
                if (!line.StartsWith("#") && line.Length > 0)
                {
                    // Only spaces separate tokens, and runs of spaces collapse; a tab inside a
                    // line stays part of a token.
                    var elem = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                    // Keywords are case-sensitive. A repeated keyword overwrites the earlier
                    // value, and a line with too few tokens throws IndexOutOfRangeException.
                    switch (elem[0])
                    {
                        case "Location":
                            tile.LOD = elem[1];
                            break;
                        case "Variant":
                            // Parsed as decimal here but written in hex in the output file name,
                            // so Variant 10 gives the suffix "a".
                            tile.Variant = Convert.ToInt32(elem[1]);
                            break;
                        case "GenericBuildingTexture":
                            tile.GenericBuildingTexture = elem[1];
                            break;
                        case "RowHouseTexture":
                            tile.RowHouseTexture = elem[1];
                            break;
                        case "BuildingHeights":
                            tile.Percentage12Floor = Convert.ToDouble(elem[1]);
                            tile.Percentage35Floor = Convert.ToDouble(elem[2]);
                            tile.Percentage68Floor = Convert.ToDouble(elem[3]);
                            tile.Percentage912Floor = Convert.ToDouble(elem[4]);
                            break;
                        case "VegetationClasses":
                            tile.VegetationClass1 = Convert.ToInt32(elem[1]);
                            tile.VegetationClass2 = Convert.ToInt32(elem[2]);
                            break;
                        case "VegetationDensity":
                            tile.PercentageVegetationClass1 = Convert.ToDouble(elem[1]);
                            tile.MaximumVegetationDensity = Convert.ToDouble(elem[2]);
                            break;
                        case "VegetationHeights":
                            tile.VegetationClass1MinHeight = Convert.ToDouble(elem[1]);
                            tile.VegetationClass1MaxHeight = Convert.ToDouble(elem[2]);
                            tile.VegetationClass2MinHeight = Convert.ToDouble(elem[3]);
                            tile.VegetationClass2MaxHeight = Convert.ToDouble(elem[4]);
                            break;
                        // Any other first token is taken as a class name in EvviRex.Autogen and
                        // instantiated by reflection. An unknown name throws, and a non-AGNObject
                        // type gives null before Parse.
                        default:
                            {
                                // Parse is called on a throwaway instance and returns a separate
                                // new object, which is the one added to the tile.
                                var obj = (Activator.
                                    CreateInstance("EvviRex.Autogen", "EvviRex.Autogen." + elem[0]
                                    ).Unwrap() as AGNObject).Parse(elem);
                                tile.AddObject(obj);
                                break;
                            }
                    }
                }
            }

            sr.Close();
            return tile;
        }

        /// <summary>
        /// Prints the settings in the keyword layout that ParseTXT reads, with Variant in decimal,
        /// then one line per object.
        /// </summary>
        public void WriteToConsole()
        {
            Console.WriteLine("Location {0}", LOD);
            Console.WriteLine("Variant {0}", Variant);
            Console.WriteLine("GenericBuildingTexture {0}", GenericBuildingTexture);
            Console.WriteLine("RowHouseTexture {0}", RowHouseTexture);
            Console.WriteLine("BuildingHeights {0} {1} {2} {3}",
                Percentage12Floor, Percentage35Floor, Percentage68Floor, Percentage912Floor);
            Console.WriteLine("VegetationClasses {0} {1}", VegetationClass1, VegetationClass2);
            Console.WriteLine("VegetationDensity {0} {1}", PercentageVegetationClass1, MaximumVegetationDensity);
            Console.WriteLine("VegetationHeights {0} {1} {2} {3}",
                VegetationClass1MinHeight, VegetationClass1MaxHeight, VegetationClass2MinHeight, VegetationClass2MaxHeight);

            foreach (var obj in objects)
            {
                Console.WriteLine(obj.ToString());
            }
        }

        /// <summary>
        /// Builds a new list on each call, in insertion order. T may be a base type, so
        /// GetObjects&lt;AGNObject&gt;() returns every object. Changing the returned list leaves
        /// the tile unchanged, but the objects themselves are shared.
        /// </summary>
        public List<AGNObject> GetObjects<T>()
        {
            var list = new List<AGNObject>();
            foreach (var obj in objects)
            {
                if (obj is T)
                {
                    list.Add(obj);
                }
            }
            return list;
        }

        /// <summary>
        /// Returns the first object of type T in insertion order, or null when none matches.
        /// </summary>
        public AGNObject GetObject<T>()
        {
            foreach (var obj in objects)
            {
                if (obj is T)
                {
                    return obj;
                }
            }
            return null;
        }
    }
}
