/*
 * Loads autogen (AGN) tiles from a folder and puts each one into the grid cell named by its file
 * name. It can also turn the decoded objects into polygon features with GUID and AGNTYPE
 * attributes for later steps. The option string chooses which object kinds the decoder reads, and
 * whether objects, features or both are kept. ConvertToFeatures hands each object to a converter
 * for its type. Centred objects go through CreatePolygonCenter, which builds a rotated rectangle
 * in local flat-earth coordinates and converts its corners to lat/long. Polygon objects have their
 * vertices converted directly. ScanAttributes reuses the same conversion to collect attribute
 * values without importing anything.
 */
using EvviRex.Utils;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EvviRex.scenProc.DataModel;
using EvviRex.Geometry;
using System;
using EvviRex.Autogen;
using EvviRex.Coordinates;
using EvviRex.Interfaces.Events;

namespace EvviRex.scenProc.Steps
{
    /// <summary>
    /// Reads in AGN files and converts them to features
    /// </summary>
    public class ImportAgn : GenericImporter
    {
        /// <summary>
        /// Create a new object
        /// </summary>
        public ImportAgn()
            : base("ImportAGN", "Import autogen files.", new int[] { 1, 2 }, SplitGridRequirement.None, ProcStepStatus.Normal)
        {
            AddArgumentDefinition(Arguments.StepArgumentType.Folder, "folder", "Folder to load AGN files from.");
            AddArgumentDefinition(Arguments.StepArgumentType.AgnOptions, "options", "Optional options. " +
                "CREATEFEATURES: Not only import the AGN object but also create vector features that can be processed further. " +
                "ONLYCREATEFEATURES: Do not import the AGN objects, but only generate vector features from them. " +
                "EXISTINGCELLSONLY: Will only import AGN files that are within cell that already contain some data. " +
                "If none of the options below are specified all autogen objects are imported. With the options below only certain types of autogen can be imported: " +
                "IMPORTGENBUILDS:   Import generic autogen buildings. " +
                "IMPORTLIBOBJS:     Import library objects. " +
                "IMPORTRECTVEGS:    Import rectangular vegetation objects. " +
                "IMPORTPOLYVEGS:    Import polygonal vegetation objects. " +
                "IMPORTPOLYBUILDS:  Import polygonal building objects. " +
                "IMPORTROWHOUSES:   Import row house objects. " +
                " NOINVERSEDISTORTION: Do not correct the imported features for the distortion correction that was applied. Use this option for autogen that was not created with scenProc.");
        }

        /// <summary>
        /// Scans all *.agn files within a certain folder, without importing the objects. 
        /// Requires the CREATEFEATURES option to work.
        /// </summary>
        public override void ScanAttributes(string[] arguments, bool quick)
        {
            // Shared attribute summary. The indexer lookup below expects every attribute name
            // produced by conversion to be a key already.
            var attrDictionary = DataModel.AttributeSummaryDictionary.Instance.Dictionary;
            AgnDecoder decoder = new AgnDecoder();

            string folder = StripQuotes(arguments[0]);
            bool createFeatures = false;
            // Here the option is matched by substring, so "ONLYCREATEFEATURES" also enables
            // scanning. Process instead splits on ';' and matches whole option names.
            if (arguments.Length > 1) createFeatures = arguments[1].Contains("CREATEFEATURES");

            if (createFeatures)
            {
                // Only the top level of the folder is searched; AGN files in subfolders are not
                // read.
                foreach (var f in Directory.GetFiles(folder, "*.agn"))
                {
                    AgnTile tile = decoder.Decode(f);
                    foreach (BaseFeature bf in ConvertToFeatures(tile))
                    {                   
                        foreach (var attrName in bf.GetAttributes(false))
                        {
                            attrDictionary[attrName].AddValue(bf.GetAttribute(attrName).StringValue());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Process function
        /// </summary>
        public override void Process(List<GridCell> cells, string[] arguments)
        {
            string folder = StripQuotes(arguments[0]);
            bool createFeatures = false;
            bool onlyCreateFeatures = false;
            bool onlyExistingCells = false;

            // autogen import options
            bool importGenBuilds = false;
            bool importLibObjs = false;
            bool importRectVegs = false;
            bool importPolyVegs = false;
            bool importPolyBuilds = false;
            bool importRowHouses = false;

            if (arguments.Length > 1)
            {
                // Options must match exactly and are case-sensitive: "createfeatures" or a token
                // with surrounding spaces is ignored.
                string[] options = arguments[1].Split(';');
                createFeatures = options.Contains("CREATEFEATURES");
                onlyCreateFeatures = options.Contains("ONLYCREATEFEATURES");
                onlyExistingCells = options.Contains("EXISTINGCELLSONLY");
                importGenBuilds = options.Contains("IMPORTGENBUILDS");
                importLibObjs = options.Contains("IMPORTLIBOBJS");
                importRectVegs = options.Contains("IMPORTRECTVEGS");
                importPolyVegs = options.Contains("IMPORTPOLYVEGS");
                importPolyBuilds = options.Contains("IMPORTPOLYBUILDS");
                importRowHouses = options.Contains("IMPORTROWHOUSES");
            }

            int totalFeatures = 0;
            int totalObjects = 0;

            RaiseEventLogMessage($"Import AGN files from {folder}", EventLogLevel.Information);
            AgnDecoder decoder = new AgnDecoder();
            // The decoder flags are set only when at least one IMPORT option is given. Otherwise
            // the decoder keeps its own defaults, which the argument description says import all
            // object types.
            if (importGenBuilds | importLibObjs | importRectVegs | importPolyVegs | importPolyBuilds | importRowHouses)
            {
                decoder.DecodeGenBuild = importGenBuilds;
                decoder.DecodeLibObj = importLibObjs;
                decoder.DecodeRectVeg = importRectVegs;
                decoder.DecodePolyVeg = importPolyVegs;
                decoder.DecodePolyBuild = importPolyBuilds;
                decoder.DecodeRowHouse = importRowHouses;
            }
            foreach (var f in Directory.GetFiles(folder, "*.agn"))
            {
                // Removing "an.agn" from the file name gives the cell name passed to FindLocation;
                // a file named "<cell>an.agn" maps to "<cell>".
                string fileBaseName = Path.GetFileName(f).Replace("an.agn", "");
                // When no cell is returned, the file is skipped without being decoded.
                GridCell cell = GridCell.FindLocation(cells, fileBaseName, onlyExistingCells, false);
                if (cell != null)
                {
                    AgnTile tile = decoder.Decode(f);
                    // ONLYCREATEFEATURES stops objects from being inserted, and still produces
                    // features because the condition below includes it.
                    if (!onlyCreateFeatures) 
                    { 
                        cell.AutogenTile.InsertObjectsFrom(tile);
                        totalObjects += tile.NumberOfObjects;
                    }
                    if (createFeatures | onlyCreateFeatures)
                    {
                        var features = ConvertToFeatures(tile);
                        cell.Features.AddRange(features);
                        totalFeatures += features.Count;
                    }
                }
            }

            
            RaiseEventLogMessage($"Loaded {totalObjects} autogen objects", EventLogLevel.Information);
            RaiseEventLogMessage($"Loaded {totalFeatures} features", EventLogLevel.Information);
        }
        
        /// <summary>
        /// Objects of any other type are skipped silently. The tile's LOD string is passed on so
        /// that each converter can map LOD positions to geographic coordinates.
        /// </summary>
        List<BaseFeature> ConvertToFeatures(AgnTile tile)
        {
            // Create features from AGN objects
            List<BaseFeature> features = new List<BaseFeature>();
            foreach (AgnObject o in tile.GetObjects<AgnObject>())
            {
                if (o is AgnGenericBuilding)
                {
                    features.Add(ConvertGenericBuilding(o as AgnGenericBuilding, tile.LOD));
                }
                else if (o is AgnLibraryObject)
                {
                    features.Add(ConvertLibraryObject(o as AgnLibraryObject, tile.LOD));
                }
                else if (o is AgnPolyBuilding)
                {
                    features.Add(ConvertPolyBuilding(o as AgnPolyBuilding, tile.LOD));
                }
                else if (o is AgnPolyVegetation)
                {
                    features.Add(ConvertPolyVegetation(o as AgnPolyVegetation, tile.LOD));
                }
                else if (o is AgnRectangularVegetation)
                {
                    features.Add(ConvertRectangularVegetation(o as AgnRectangularVegetation, tile.LOD));
                }
                else if (o is AgnRowHouse)
                {
                    features.Add(ConvertRowHouse(o as AgnRowHouse, tile.LOD));
                }
            }
            return features;
        }

        /// <summary>
        /// For AGN objects that are created with respect to the center, creates 
        /// a rectangular polygon centered on that location. The polygon is sized
        /// for use with hte red MGL convertor. Orientation of the rectangle is set
        /// to the direction specified by dirx.
        /// </summary>
        /// <param name="pos">Position of the center where to create the rectangle. In LOD coordinates.</param>
        /// <param name="offset">Width and height of the rectangle.</param>
        /// <param name="lod">Current level of detail setting.</param>
        static PolygonFeature CreatePolygonCenter(Vector3D pos, Vector3D offset, string lod, Vector3D dirx, Vector3D diry)
        {
            TerrainLod tLod = TerrainLod.GetFromString(lod);
            // The reference point is pos moved by half of offset along dirx and diry; offset (2,4)
            // moves it 1 along dirx and 2 along diry. That point's lat/long becomes the origin of
            // the local rectangle.
            Vector3D p = pos + 0.5 * offset.X * dirx + 0.5 * offset.Y * diry;
            Vector3D latLon = tLod.ToGeographicalCoordinatesCenter(p);
            // Scales the LOD-unit size by fixed factors, and the X size also by the cosine of
            // latitude; at 60° an offset.X of 1 gives about 813.9.
            double worldOffsetX = offset.X * 1627.73 * Math.Cos(latLon.Y / 180 * Math.PI);
            double worldOffsetY = offset.Y * 1220.8;
            // Determine the heading angle of the object
            double hdg = Math.Atan2(dirx.Y, dirx.X) * 180.0 / Math.PI;
            
            // Axis-aligned rectangle centred on the local origin, with corners in
            // counter-clockwise order, then rotated by the negative heading.
            Polygon poly = new Polygon();
            poly.AddVertex(new Vertex(-0.5 * worldOffsetX, -0.5 * worldOffsetY));
            poly.AddVertex(new Vertex(0.5 * worldOffsetX, -0.5 * worldOffsetY));
            poly.AddVertex(new Vertex(0.5 * worldOffsetX, 0.5 * worldOffsetY));
            poly.AddVertex(new Vertex(-0.5 * worldOffsetX, 0.5 * worldOffsetY));
            poly = poly.Rotate(-hdg);

            // Each corner is treated as an offset from latLon and converted to WGS84. The ring is
            // not closed with a repeated vertex here, unlike the vertex-based converters.
            CoordinateConverter cc = new CoordinateConverter();
            Polygon geoPoly = new Polygon();
            geoPoly.AddVertex(new Vertex(cc.FlatEarthXYZtoLatLongWGS84(poly.GetVertex(0).Coor, latLon)));
            geoPoly.AddVertex(new Vertex(cc.FlatEarthXYZtoLatLongWGS84(poly.GetVertex(1).Coor, latLon)));
            geoPoly.AddVertex(new Vertex(cc.FlatEarthXYZtoLatLongWGS84(poly.GetVertex(2).Coor, latLon)));
            geoPoly.AddVertex(new Vertex(cc.FlatEarthXYZtoLatLongWGS84(poly.GetVertex(3).Coor, latLon)));

            var feat = new PolygonFeature(geoPoly);
            return feat;

        }

        static BaseFeature ConvertRowHouse(AgnRowHouse obj, string lod)
        {
            Vector3D dirz = new Vector3D(0,0,1);
            Vector3D dirx = obj.Direction;
            // z × x gives the horizontal perpendicular 90° counter-clockwise from dirx: (1,0,0)
            // yields (0,1,0).
            Vector3D diry = dirz.Cross(dirx);

            PolygonFeature feat = CreatePolygonCenter(obj.Position, obj.Offset, lod, dirx, diry);

            // Row houses get no GUID attribute, unlike the other object types.
            feat.AddAttribute("AGNTYPE", "AGNRowHouse");
            return feat;
        }

        static BaseFeature ConvertRectangularVegetation(AgnRectangularVegetation obj, string lod)
        {
            Vector3D offset = new Vector3D();
            Vector3D dirz = new Vector3D(0, 0, 1);
            // The sign of Offset.X picks the facing direction and the width becomes its absolute
            // value. Offset.X = -3 gives dirx (-1,0,0), diry (0,-1,0), width 3 and a heading of
            // 180.
            Vector3D dirx = new Vector3D(Math.Sign(obj.Offset.X) * 1, 0, 0);
            Vector3D diry = dirz.Cross(dirx);
            offset.X = Math.Abs(obj.Offset.X);
            offset.Y = obj.Offset.Y;

            PolygonFeature feat = CreatePolygonCenter(obj.Position, offset, lod, dirx, diry);

            feat.AddAttribute("GUID", obj.GUID.ToString());
            feat.AddAttribute("AGNTYPE", "AGNRectangularVegetation");
            return feat;
        }

        static BaseFeature ConvertPolyVegetation(AgnPolyVegetation obj, string lod)
        {
            TerrainLod tLod = Autogen.TerrainLod.GetFromString(lod);

            List<Vector3D> latLongVertices = new List<Vector3D>();
            foreach (Vector3D v in obj.Vertices)
            {
                latLongVertices.Add(tLod.ToGeographicalCoordinates(v));
            }
            // Appends a copy of the first vertex only when the converted ring is not already
            // closed.
            if (latLongVertices[0] != latLongVertices[latLongVertices.Count-1])
                latLongVertices.Add(latLongVertices[0].Clone());    // make sure rings are closed

            PolygonFeature feat = new PolygonFeature(latLongVertices);
            feat.AddAttribute("GUID", obj.GUID.ToString());
            feat.AddAttribute("AGNTYPE", "AGNPolyVegetation");
            return feat;
        }

        static BaseFeature ConvertPolyBuilding(AgnPolyBuilding obj, string lod)
        {
            TerrainLod tLod = Autogen.TerrainLod.GetFromString(lod);

            List<Vector3D> latLongVertices = new List<Vector3D>();
            foreach (Vector3D v in obj.Vertices)
            {
                latLongVertices.Add(tLod.ToGeographicalCoordinates(v));
            }
            // Poly buildings always repeat the first vertex, without the check used for poly
            // vegetation.
            latLongVertices.Add(tLod.ToGeographicalCoordinates(obj.Vertices[0]));   // make sure rings are closed

            PolygonFeature feat = new PolygonFeature(latLongVertices);
            feat.AddAttribute("GUID", obj.GUID.ToString());
            // EXTRUSION carries the decoded extrusion depth unchanged, so later steps can read the
            // building height from it.
            feat.AddAttribute("EXTRUSION", obj.ExtrusionDepth);
            feat.AddAttribute("AGNTYPE", "AGNPolyBuilding");
            return feat;
        }

        static BaseFeature ConvertLibraryObject(AgnLibraryObject obj, string lod)
        {
            Vector3D dirz = new Vector3D(0, 0, 1);
            Vector3D dirx = obj.Direction;
            Vector3D diry = dirz.Cross(dirx);

            PolygonFeature feat = CreatePolygonCenter(obj.Position, obj.Offset, lod, dirx, diry);

            feat.AddAttribute("GUID", obj.GUID.ToString());
            feat.AddAttribute("AGNTYPE", "AGNLibraryObject");
            return feat;
        }

        static BaseFeature ConvertGenericBuilding(AgnGenericBuilding obj, string lod)
        {
            Vector3D dirz = new Vector3D(0, 0, 1);
            Vector3D dirx = obj.Direction;
            Vector3D diry = dirz.Cross(dirx);            

            PolygonFeature feat = CreatePolygonCenter(obj.Position, obj.Offset, lod, dirx, diry);

            feat.AddAttribute("GUID", obj.GUID.ToString());
            feat.AddAttribute("AGNTYPE", "AGNGenericBuilding");
            return feat;
        }

    }
}
