/*
 * Imports autogen (.agn) files from a folder into grid cells, optionally turning each autogen
 * object into a polygon feature. Process parses semicolon-separated options and, only when at
 * least one IMPORT option is given, switches AGNDecoder to those object categories. It maps each
 * file name to a cell and adds the decoded objects to the cell's AutogenTile, its feature list, or
 * both. ConvertToFeatures dispatches each object to a per-type converter. Placed objects become
 * rotated rectangles through CreatePolygonCenter, while polygon objects have their vertices
 * converted directly. ScanAttributes decodes the same files to record feature attribute values in
 * a shared summary dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRex.Autogen;
using EvviRex.Coordinates;
using EvviRex.Geometry;
using EvviRex.Interfaces;
using EvviRex.Utils;
using EvviRex.scenProc.DataModel;

namespace EvviRex.scenProc.Steps
{
    /// <summary>
    /// Pipeline step that loads AGN files and attaches their content to the grid cells their file
    /// names point to.
    /// </summary>
    public class ImportAGN : GenericImporter
    {
        /// <summary>
        /// Argument order is folder at index 0 and options at index 1; the options string is
        /// optional.
        /// </summary>
        public ImportAGN() : base("Import autogen files.",new int[] { 1, 2}, SplitGridRequirement.None) { 
            AddArgumentDefinition(Steps.StepArgumentType.Folder, "folder", "Folder to load AGN files from.");
            AddArgumentDefinition(Steps.StepArgumentType.AgnOptions, "options", 
@"Optional options. 
CREATEFEATURES: Not only import the AGN object but also create vector features that can be processed further.
ONLYCREATEFEATURES: Do not import the AGN objects, but only generate vector features from them.
EXISTINGCELLSONLY: Will only import AGN files that are within cell that already contain some data.
If none of the options below are specified all autogen objects are imported. With the options below only certain types of autogen can be imported:
IMPORTGENBUILDS:   Import generic autogen buildings.
IMPORTLIBOBJS:     Import library objects.
IMPORTRECVEGS:     Import rectangular vegetation objects.
IMPORTPOLYVEGS:    Import polygonal vegetation objects.
IMPORTPOLYBUILDS:  Import polygonal building objects.
IMPORTROWHOUSES:   Import row house objects. 
NOINVERSEDISTORTION: Do not correct the imported features for the distortion correction that was applied. Use this option for autogen that was not created with scenProc.");
          
        }

        public override void ScanAttributes(string[] arguments, bool quick)
        {
            // Shared singleton dictionary; every decoded feature's attribute values are added to
            // it.
            var attrdict = DataModel.AttributeSummaryDictionary.Instance.Dictionary;
            AGNDecoder decoder = new AGNDecoder();

            string foldername = StripQuotes(arguments[0]);

            bool createfeatures = false;
            
            if (arguments.Length > 1)
            {
                // Substring test on the raw options, so ONLYCREATEFEATURES also turns this on.
                // Process instead splits the string and matches whole options.
                createfeatures = arguments[1].Contains("CREATEFEATURES");
            }

            // Attributes exist only on converted features, so nothing is scanned unless feature
            // creation is requested.
            if (createfeatures)
            {
                foreach (string filename in System.IO.Directory.GetFiles(foldername, "*.agn"))
                {
                    var tile = decoder.Decode(filename);
                    var feats = ConvertToFeatures(tile);
                    foreach (var f in feats)
                    {
                        foreach (var attr in f.GetAttributes(false))
                        {
                            attrdict[attr].AddValue(f.GetAttribute(attr).StringValue());
                        }
                    }
                }
            }

        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            string foldername = StripQuotes(arguments[0]);

            bool createfeatures = false;
            bool onlycreatefeatures = false;
            bool existingcellonly = false;

            bool do_genbuilds  = false;
            bool do_libobjs    = false;
            bool do_rectvegs   = false;
            bool do_polyvegs   = false;
            bool do_polybuilds = false;
            bool do_rowhouses  = false;

            if (arguments.Length > 1)
            {
                // Options are split on ';' and matched as whole, case-sensitive words. For
                // example, "CREATEFEATURES;IMPORTLIBOBJS" sets createfeatures and do_libobjs and
                // leaves every other flag false.
                string[] options = arguments[1].Split(';');
                createfeatures = options.Contains("CREATEFEATURES");
                onlycreatefeatures = options.Contains("ONLYCREATEFEATURES");
                existingcellonly = options.Contains("EXISTINGCELLSONLY");
                                                                                

                do_genbuilds  = options.Contains("IMPORTGENBUILDS");
                do_libobjs    = options.Contains("IMPORTLIBOBJS");
                // Both spellings, IMPORTRECTVEGS and IMPORTRECVEGS, enable rectangular vegetation.
                do_rectvegs   = options.Contains("IMPORTRECTVEGS") || options.Contains("IMPORTRECVEGS");
                do_polyvegs   = options.Contains("IMPORTPOLYVEGS");
                do_polybuilds = options.Contains("IMPORTPOLYBUILDS");
                do_rowhouses  = options.Contains("IMPORTROWHOUSES");
            }

            int cntfeatures = 0;
            int cntautogen = 0;

            RaiseEventLogMessage(string.Format("Import AGN files from {0}", foldername), EventLogLevel.Detail);
            var decoder = new AGNDecoder();
            // The decoder's category switches are touched only if at least one type was requested.
            // With none requested, the decoder keeps its defaults, which the option text describes
            // as importing all autogen. When some are requested, every unrequested type is
            // switched off.
            if (do_genbuilds | do_libobjs | do_rectvegs | do_polyvegs | do_polybuilds | do_rowhouses)
            {
                decoder.DecodeGenBuild   = do_genbuilds;
                decoder.DecodeLibObj     = do_libobjs;
                decoder.DecodeRectVeg    = do_rectvegs;
                decoder.DecodePolyVeg    = do_polyvegs;
                decoder.DecodePolyBuild  = do_polybuilds;
                decoder.DecodeRowHouse   = do_rowhouses;
            }

            foreach (string filename in System.IO.Directory.GetFiles(foldername, "*.agn"))
            {
                // The cell name is the file name with every "an.agn" removed, so "12345an.agn"
                // becomes "12345".
                string name = System.IO.Path.GetFileName(filename).Replace("an.agn", "");
                // The file is skipped, without being decoded, when no cell matches.
                // existingcellonly is passed through to the lookup.
                var cell = GridCell.FindLocation(cells,name,existingcellonly);
                if (cell != null) { 
                    var tile = decoder.Decode(filename);
                    // ONLYCREATEFEATURES skips inserting objects into the autogen tile. If both
                    // feature options are given, only features are created.
                    if (!onlycreatefeatures)
                    {
                        cell.AutogenTile.InsertObjectsFrom(tile);
                        cntautogen += tile.NumberOfObjects;
                    }
                    if (createfeatures|| onlycreatefeatures){
                        var feats = ConvertToFeatures(tile);
                        cell.Features.AddRange(feats);
                        cntfeatures += feats.Count;
                    }
                }
            }
            RaiseEventLogMessage(string.Format("Loaded {0} autogen objects",cntautogen), EventLogLevel.Detail);
            RaiseEventLogMessage(string.Format("Loaded {0} features", cntfeatures), EventLogLevel.Detail);
        }

        /// <summary>
        /// Builds one polygon feature per recognised object type, tested in the order shown.
        /// Objects of any other type produce no feature.
        /// </summary>
        private List<BaseFeature> ConvertToFeatures(AGNTile tile)
        {
            List<BaseFeature> feats = new List<BaseFeature>();
            var objs = tile.GetObjects<AGNObject>();
            foreach (var obj in objs)
            {
                if (obj is AGNGenericBuilding)
                {
                    feats.Add(ConvertGenericBuilding(obj as AGNGenericBuilding,tile.LOD));
                } 
                else if(obj is AGNLibraryObject)
                {
                    feats.Add(ConvertLibraryObject(obj as AGNLibraryObject,tile.LOD));
                }
                else if(obj is AGNPolyBuilding)
                {
                    feats.Add(ConvertPolyBuilding(obj as AGNPolyBuilding, tile.LOD));
                }
                else if(obj is AGNPolyVegetation)
                {
                    feats.Add(ConvertPolyVegetation(obj as AGNPolyVegetation, tile.LOD));
                }
                else if(obj is AGNRectangularVegetation)
                {
                    feats.Add(ConvertRectangularVegetation(obj as AGNRectangularVegetation, tile.LOD));
                }
                else if(obj is AGNRowHouse)
                {
                    feats.Add(ConvertRowHouse(obj as AGNRowHouse, tile.LOD));
                }
            }
            return feats;
        }

        /// <summary>
        /// Treats pos as one corner of a rectangle spanned by offset.x along dirx and offset.y
        /// along diry. It shifts pos by half of each to reach the centre, then converts the centre
        /// to geographic coordinates using the tile's LOD.
        /// </summary>
        static PolygonFeature CreatePolygonCenter(Vector3d pos, Vector3d offset, string lod, Vector3d dirx, Vector3d diry)
        {
            var terrainLod = TerrainLOD.GetFromString(lod);

            var posreal = pos + 0.5 * offset.x * dirx + 0.5 * offset.y * diry;
            var ab = terrainLod.ToGeographicalCoordinatesCenter(posreal);
            // The X size is scaled by the cosine of the centre's y coordinate in degrees. For
            // example, with offset.x 1 at ab.y 60, the cosine is 0.5 and XSIZE is 813.865.
            double XSIZE = offset.x * 1627.73 * System.Math.Cos(ab.y * System.Math.PI / 180.0);
            double YSIZE = offset.y * 1220.8;
            // This is the rotation of dirx in degrees from the x axis. The rectangle is built
            // around the origin, rotated by its negative, and each corner is then converted to
            // latitude/longitude around the centre ab.
            double angle = System.Math.Atan2(dirx.y, dirx.x) * 180.0 / System.Math.PI;

            Polygon poly = new Polygon();
            poly.AddVertex(new Vertex(-0.5 * XSIZE, -0.5 * YSIZE, 0.0));
            poly.AddVertex(new Vertex(0.5 * XSIZE, -0.5 * YSIZE, 0.0));
            poly.AddVertex(new Vertex(0.5 * XSIZE, 0.5 * YSIZE, 0.0));
            poly.AddVertex(new Vertex(-0.5 * XSIZE, 0.5 * YSIZE, 0.0));
            poly = poly.Rotate(-angle);

            CoordinateConverter cco = new CoordinateConverter();
            Polygon poly2 = new Polygon();
            poly2.AddVertex(new Vertex(cco.FlatEarthXYZtoLatLongWGS84(poly.GetVertex(0).Coor, ab)));
            poly2.AddVertex(new Vertex(cco.FlatEarthXYZtoLatLongWGS84(poly.GetVertex(1).Coor, ab)));
            poly2.AddVertex(new Vertex(cco.FlatEarthXYZtoLatLongWGS84(poly.GetVertex(2).Coor, ab)));
            // Only four corners are added, with no repeated closing vertex.
            poly2.AddVertex(new Vertex(cco.FlatEarthXYZtoLatLongWGS84(poly.GetVertex(3).Coor, ab)));

            return new PolygonFeature(poly2);
        }

        BaseFeature ConvertRowHouse(AGNRowHouse obj, string lod)
        {
            Vector3d dirz = new Vector3d(0, 0, 1);
            Vector3d dirx = obj.Direction;
            // diry is z cross dirx, which turns dirx 90 degrees counterclockwise in the plane. For
            // example, dirx (1,0,0) gives diry (0,1,0).
            Vector3d diry = dirz.Cross(dirx);
            var feat = CreatePolygonCenter(obj.Position, obj.Offset, lod, dirx, diry);
            // Row houses get only the AGNTYPE attribute; no GUID is added.
            feat.AddAttribute("AGNTYPE", "AGNRowHouse");
            return feat;
        }

        BaseFeature ConvertRectangularVegetation(AGNRectangularVegetation obj, string lod)
        {
            Vector3d offset = new Vector3d();
            Vector3d dirz = new Vector3d(0, 0, 1);
            // The x direction is +x or -x depending on the sign of offset.x, and the width below
            // is made positive. For example, offset.x -2 gives dirx (-1,0,0), diry (0,-1,0) and
            // width 2.
            Vector3d dirx = new Vector3d(1*System.Math.Sign(obj.Offset.x), 0, 0);
            Vector3d diry = dirz.Cross(dirx);
            offset.x = System.Math.Abs(obj.Offset.x);
            offset.y = obj.Offset.y;
            var feat = CreatePolygonCenter(obj.Position, offset, lod, dirx, diry);
            feat.AddAttribute("GUID", obj.GUID.ToString());
            feat.AddAttribute("AGNTYPE", "AGNRectangularVegetation");
            return feat;
        }

        BaseFeature ConvertPolyVegetation(AGNPolyVegetation obj, string lod)
        {
            var terrainLod = TerrainLOD.GetFromString(lod);
            List<Vector3d> locs = new List<Vector3d>();
            foreach (var v in obj.Vertices)
            {
                locs.Add(terrainLod.ToGeographicalCoordinates(v));
            }
            // Requires at least one vertex. A copy of the first vertex is appended when the ring
            // is not already closed.
            if (locs[0] != locs[locs.Count - 1])
            {
                locs.Add(locs[0].Clone());
            }
            PolygonFeature feat = new PolygonFeature(locs);
            feat.AddAttribute("GUID", obj.GUID.ToString());
            feat.AddAttribute("AGNTYPE", "AGNPolyVegetation");
            return feat;
        }

        BaseFeature ConvertPolyBuilding(AGNPolyBuilding obj, string lod)
        {
            var terrainLod = TerrainLOD.GetFromString(lod);
            List<Vector3d> locs = new List<Vector3d>();
            foreach (var v in obj.Vertices)
            {
                locs.Add(terrainLod.ToGeographicalCoordinates(v));
            }
            // The first vertex is always appended again as the closing point, without checking
            // whether the ring is already closed.
            locs.Add(terrainLod.ToGeographicalCoordinates(obj.Vertices[0])); // Add a closing position.
            PolygonFeature feat = new PolygonFeature(locs);
            feat.AddAttribute("GUID", obj.GUID.ToString());
            // The extrusion depth is kept as an attribute.
            feat.AddAttribute("EXTRUSION", obj.ExtrusionDepth);
            feat.AddAttribute("AGNTYPE", "AGNPolyBuilding");
            return feat;
        }

        private BaseFeature ConvertLibraryObject(AGNLibraryObject obj, string lod)
        {
            Vector3d dirz = new Vector3d(0,0,1);
            Vector3d dirx = obj.Direction;
            Vector3d diry = dirz.Cross(dirx);
            var feat = CreatePolygonCenter(obj.Position, obj.Offset, lod, dirx, diry);
            feat.AddAttribute("GUID", obj.GUID.ToString());
            feat.AddAttribute("AGNTYPE", "AGNLibraryObject");
            return feat;
        }

        private BaseFeature ConvertGenericBuilding(AGNGenericBuilding obj, string lod)
        {
            Vector3d dirz = new Vector3d(0,0,1);
            Vector3d dirx = obj.Direction;
            Vector3d diry = dirz.Cross(dirx);
            var feat = CreatePolygonCenter(obj.Position, obj.Offset, lod, dirx, diry);
            feat.AddAttribute("GUID", obj.GUID.ToString());
            feat.AddAttribute("AGNTYPE", "AGNGenericBuilding");
            return feat;
        }


    }
}
