using EvviRex.Utils.FS;
using EvviRex.Object.DataModel;
using EvviRex.Object.Reader;
using MapTools;
using System;
using System.Collections.Generic;
using System.IO;

namespace EvviRex.ObjectConverter
{
    //! Converts placement files to a shapefile
    /*!
     * Each placement is converted to a line in the shapefile with all the related data.
     */
    public class Placement2ShpConverter
    {
        /// <summary>
        /// Filled from both library folders; consulted only when a guid is not found among the
        /// scenery folder's own objects.
        /// </summary>
        private Dictionary<Guid, string> libraryObjDict;      //!< Stores the guid to name conversion
        private readonly ObjectReaderFactory _objectReaderFactory;


        // Constructors
        public Placement2ShpConverter(ObjectReaderFactory objectReaderFactory)
        {
            _objectReaderFactory = objectReaderFactory;
        }


        // Methods
        //! Scans the specified folder for objects (bgl files) and stores the objects in the object dictionary
        /*!
         * \param folder the folder to be scanned
         * \param objDict the output dictionary
         */
        private void ScanFolderForObjects(string folder, Dictionary<Guid, string> objDict)
        {
            // Statistics reader used only to map guids to model names, separate from the placement
            // reader.
            BglXStatsReader bi = new BglXStatsReader();
            // A missing folder is silently skipped and leaves the dictionary unchanged.
            if (Directory.Exists(folder))
            {
                foreach (string fileName in Directory.GetFiles(folder, "*.bgl"))
                {
                    List<ObjectStatistics> statList = bi.ReadStatistics(fileName);
                    foreach (ObjectStatistics stat in statList)
                    {
                        // The first file that defines a guid wins; later definitions of the same
                        // guid are ignored.
                        if (!objDict.ContainsKey(stat.Guid))
                            objDict.Add(stat.Guid, Path.GetFileNameWithoutExtension(stat.Name).ToLower());
                    }
                }
            }
        }

        //! Converts the placements in the sceneryfolder to a shapefile
        /*!
         * \param sceneryfolder the folder to be scanned for placements (bgl files)
         * \param shpfile the output shapefile
         * \param libraryfolder the folder to be scanned to specify the objects' names (bgl files)
         */
        public void ConvertPlacement2SHP(string sceneryfolder, string shpfile, string libraryfolder1, string libraryfolder2)
        {
            Dictionary<Guid, string> objDict = new Dictionary<Guid, string>();                   // Guid to objectname dictionary
            libraryObjDict = new Dictionary<Guid, string>();
            // Scenery names go into their own dictionary so they take priority over library names
            // for the same guid.
            ScanFolderForObjects(sceneryfolder, objDict);                                        // Scan Scenery (BGL) folder
            // Both library folders share one dictionary, so a guid found in the first folder keeps
            // that name.
            ScanFolderForObjects(libraryfolder1, libraryObjDict);                                // Scan Library (BGL) folder
            ScanFolderForObjects(libraryfolder2, libraryObjDict);                                // Scan PackageLibrary (BGL) folder

            // SHPCreate and DBFCreate derive the .shp/.shx and .dbf names from the same base path,
            // keeping the record indices aligned.
            IntPtr hSHP = ShapeLib.SHPCreate(shpfile, ShapeLib.ShapeType.SHPT_POINT);                //Prepare the shp file
            IntPtr hDBF = ShapeLib.DBFCreate(shpfile);                                      //Create the attributes

            // The .prj marks the points as WGS84 degrees, matching the longitude and latitude
            // written as x and y.
            using (StreamWriter writer = new StreamWriter(Path.ChangeExtension(shpfile, ".prj")))  // Write the projection
            {
                writer.WriteLine("GEOGCS[\"GCS_WGS_1984\",DATUM[\"D_WGS_1984\",SPHEROID[\"WGS_1984\",6378137,298.257223563]],PRIMEM[\"Greenwich\",0],UNIT[\"Degree\",0.017453292519943295]]");
                writer.Close();
            }

            // All fields must be added before any record is written; the returned indices are used
            // for every attribute write below.
            int fAlt = ShapeLib.DBFAddField(hDBF, "alt", ShapeLib.DBFFieldType.FTDouble, 16, 6);//Create record fields
            int fAltIsAgl = ShapeLib.DBFAddField(hDBF, "altIsAgl", ShapeLib.DBFFieldType.FTString, 10, 0);
            int fAoo = ShapeLib.DBFAddField(hDBF, "aoo", ShapeLib.DBFFieldType.FTDouble, 16, 6);
            int fPitch = ShapeLib.DBFAddField(hDBF, "pitch", ShapeLib.DBFFieldType.FTDouble, 16, 6);
            int fBank = ShapeLib.DBFAddField(hDBF, "bank", ShapeLib.DBFFieldType.FTDouble, 16, 6);
            int fComplexity = ShapeLib.DBFAddField(hDBF, "imageComplexity", ShapeLib.DBFFieldType.FTString, 32, 0);
            int fScale = ShapeLib.DBFAddField(hDBF, "Scale", ShapeLib.DBFFieldType.FTDouble, 16, 6);
            int fGuid = ShapeLib.DBFAddField(hDBF, "guid", ShapeLib.DBFFieldType.FTString, 40, 0);
            int fObjCode = ShapeLib.DBFAddField(hDBF, "code", ShapeLib.DBFFieldType.FTString, 64, 0);
            int fModelname = ShapeLib.DBFAddField(hDBF, "Model", ShapeLib.DBFFieldType.FTString, 128, 0);
            int fScalX = ShapeLib.DBFAddField(hDBF, "SCALx", ShapeLib.DBFFieldType.FTDouble, 16, 6);
            int fScalY = ShapeLib.DBFAddField(hDBF, "SCALy", ShapeLib.DBFFieldType.FTDouble, 16, 6);
            int fScalZ = ShapeLib.DBFAddField(hDBF, "SCALz", ShapeLib.DBFFieldType.FTDouble, 16, 6);

            ObjectReader bglReader = _objectReaderFactory.CreateReader(ObjectReaderType.BglX);
            // Unlike ScanFolderForObjects this throws if the scenery folder does not exist.
            foreach (string fileName in Directory.GetFiles(sceneryfolder, "*.bgl"))   //For all bgl files excluding model files
            {
                // Files the placement reader cannot parse, such as model-only files, are skipped.
                if (bglReader.CanRead(fileName))
                {
                    Scenery sceneryFile = bglReader.Read(fileName, null);		      // Read the bgl file
                    foreach (ObjectPlacement placement in sceneryFile.PlacementList)    //For each placement
                    {
                        double[] x = new double[1];                                                     //Prepare its shp info
                        double[] y = new double[1];
                        double[] z = new double[1];

                        x[0] = placement.Longitude; y[0] = placement.Latitude; z[0] = placement.Altitude;
                        // A point carries longitude as x and latitude as y, with altitude as z.
                        IntPtr psShape = ShapeLib.SHPCreateSimpleObject(ShapeLib.ShapeType.SHPT_POINT, 1, x, y, z);          // Create shp object
                        // Index -1 appends a new shape; the returned index is reused as the DBF
                        // record number so the geometry and attributes stay paired.
                        int idx = ShapeLib.SHPWriteObject(hSHP, -1, psShape);                                       // Write it to the shp file
                        ShapeLib.SHPDestroyObject(psShape);

                        Guid guid = placement.GUID;
                        string modelName = null;
                        // Only resolved names get a Model value with an .flt suffix; unresolved
                        // placements leave Model empty.
                        if (objDict.ContainsKey(guid))       // found the name in the specific folder
                        {
                            modelName = objDict[guid];
                            ShapeLib.DBFWriteStringAttribute(hDBF, idx, fModelname, string.Format("{0}.flt", modelName));       // Write the objects name
                        }
                        else if (libraryObjDict.ContainsKey(guid))   // found the name in the library folder
                        {
                            modelName = libraryObjDict[guid];
                            ShapeLib.DBFWriteStringAttribute(hDBF, idx, fModelname, string.Format("{0}.flt", modelName));       // Write the objects name
                        }
                        else
                        {
                            // Unknown guids use the guid text as the code, so every record still
                            // has a code.
                            modelName = guid.ToString();
                        }

                        ShapeLib.DBFWriteStringAttribute(hDBF, idx, fObjCode, modelName);                                       // Write the objects code
                        ShapeLib.DBFWriteDoubleAttribute(hDBF, idx, fAoo, placement.Heading);                                   // Write the info of the record
                        ShapeLib.DBFWriteDoubleAttribute(hDBF, idx, fPitch, placement.Pitch);
                        ShapeLib.DBFWriteDoubleAttribute(hDBF, idx, fBank, placement.Roll);
                        ShapeLib.DBFWriteDoubleAttribute(hDBF, idx, fAlt, z[0]);
                        ShapeLib.DBFWriteStringAttribute(hDBF, idx, fAltIsAgl, placement.AltIsAgl.ToString());
                        ShapeLib.DBFWriteStringAttribute(hDBF, idx, fComplexity, placement.Complexity.ToString());
                        ShapeLib.DBFWriteDoubleAttribute(hDBF, idx, fScale, placement.Scale);
                        // Placements have one uniform scale, so the same value fills Scale and all
                        // three axis fields.
                        ShapeLib.DBFWriteDoubleAttribute(hDBF, idx, fScalX, placement.Scale);
                        ShapeLib.DBFWriteDoubleAttribute(hDBF, idx, fScalY, placement.Scale);
                        ShapeLib.DBFWriteDoubleAttribute(hDBF, idx, fScalZ, placement.Scale);
                        ShapeLib.DBFWriteStringAttribute(hDBF, idx, fGuid, placement.GUID.ToString());
                    }
                }
            }

            // Both handles must be closed or the header and record counts are not flushed to disk.
            ShapeLib.SHPClose(hSHP);            //Close the shp file
            ShapeLib.DBFClose(hDBF);            // Close the attributes
        }

    }
}
