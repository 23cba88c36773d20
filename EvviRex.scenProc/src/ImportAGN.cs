/*
 * Reads autogen (.agn) files from a folder into grid cells and can also turn their objects into
 * vector features. Process matches each file to a cell by its file name and decodes it with
 * AGNDecoder. It then merges the decoded objects into that cell's AutogenTile and, when
 * CREATEFEATURES is given, appends the features that ConvertToFeatures builds. ScanAttributes
 * decodes and converts every file in the folder the same way, without matching cells, to list each
 * attribute and its distinct values. The converters map each object's tile-local position,
 * direction and offset to geographic coordinates through the TerrainLOD named by the tile's LOD
 * string.
 */
using System;
using System.Collections.Generic;
using System.IO;

using EvviRex.Autogen;
using EvviRex.Interfaces;
using EvviRex.ObjectModel3D;

namespace EvviRex.scenProc
{
    /// <summary>
    /// Importer step with one required attribute, the folder, and one optional attribute, the
    /// options string, as MinimumAttributes, MaximumAttributes and GetAttributeType declare.
    /// </summary>
    public class ImportAGN : GenericImporter
    {


        #region ProcStep Members

        public override string Name()
        {
            return "IMPORTAGN";
        }
        public override string SampleLine()
        {
            return "IMPORTAGN|folder|options";
        }

        public override string DescriptionText()
        {
            return "Import existing autogen files. The folder specifies from with texture" + Environment.NewLine +
                "folder the AGN files should be read. The following options can be" + Environment.NewLine +
                "specified:" + Environment.NewLine +
                "CREATEFEATURES: Not only import the AGN object but also create" + Environment.NewLine +
                "                vector features that can be processed further" + Environment.NewLine +
                "EXISTINGCELLSONLY: Will only import AGN files that are within" + Environment.NewLine +
                "                   cell that already contain some data";
        }

        public override ProcStepStatus Status()
        {
            return ProcStepStatus.Normal;
        }

        public override string DepricatedReplacedBy()
        {
            return string.Empty;
        }
        public override void Clean()
        {
        }

        public override int MinimumAttributes()
        {
            return 1;
        }
        public override int MaximumAttributes()
        {
            return 2;
        }
        #endregion

        public override ProcStep.SplitGridRequirement GetSplitGridRequirement()
        {
            return ProcStep.SplitGridRequirement.None;
        }


        public override AttributeType GetAttributeType(int attributeNum)
        {
            switch (attributeNum)
            {
                case 0:
                    return AttributeType.Folder;
                case 1:
                    return AttributeType.AgnOptions;
            }
            return AttributeType.None;
        }

        /// <summary>
        /// Decodes every .agn file in the folder, whatever cells exist, and converts all their
        /// objects to features, so attributes are gathered even from files Process would skip; the
        /// options attribute is not read here.
        /// </summary>
        public override Dictionary<string, List<string>> ScanAttributes(string[] arguments)
        {
            Dictionary<string, List<string>> attributes = new Dictionary<string, List<string>>();

            AGNDecoder decoder = new AGNDecoder();

            string tileFolder = StripQuotes(arguments[0]);
            foreach (string file in System.IO.Directory.GetFiles(tileFolder, "*.agn"))
            {
                AGNTile tile = decoder.Decode(file);

                List<BaseFeature> features = ConvertToFeatures(tile);

                foreach (BaseFeature feat in features)
                {

                    // Each attribute name is keyed once, and a value is added only if that key's
                    // list does not already hold it, so each list keeps distinct values in
                    // first-seen order.
                    foreach (string attr in feat.GetAttributes(false))
                    {
                        if (!attributes.ContainsKey(attr))
                        {
                            attributes.Add(attr, new List<string>());
                        }
                        String val = feat.GetAttribute(attr);
                        if (!attributes[attr].Contains(val))
                        {
                            attributes[attr].Add(val);
                        }
                    }
                }
            }
            return attributes;
        }


        public override void Process(List<GridCell> cells, string[] arguments)
        {
            string tileFolder = StripQuotes(arguments[0]);
            bool createFeatures = false;
            bool existingCellsOnly = false;

            // Options are matched as substrings, so a single string containing both words turns
            // both flags on; with no second attribute both stay false.
            if (arguments.Length > 1)
            {
                string options = arguments[1];
                createFeatures = options.Contains("CREATEFEATURES");
                existingCellsOnly = options.Contains("EXISTINGCELLSONLY");
            }
            int numFeatures = 0;
            int numAgnObjects = 0;

            this.RaiseEventLogMessage(String.Format("Import AGN files from {0}", tileFolder), EventLogLevel.Info);

            AGNDecoder decoder = new AGNDecoder();

            foreach (string file in System.IO.Directory.GetFiles(tileFolder, "*.agn"))
            {
                string name = Path.GetFileName(file);
                // Derives the cell name by deleting the an.agn text, e.g. abcan.agn gives abc;
                // Replace removes every occurrence of that text, not only the ending.
                name = name.Replace("an.agn", "");

                // When the lookup returns null the file is neither decoded nor counted;
                // existingCellsOnly is passed on to decide which cells qualify.
                GridCell gridCell = GridCell.FindLocation(cells, name, existingCellsOnly);
                if (null != gridCell)
                {
                    AGNTile tile = decoder.Decode(file);
                    // Objects are merged into the cell's autogen tile in every case; the features
                    // built below are an additional, separate output.
                    gridCell.AutogenTile.InsertObjectsFrom(tile);
                    numAgnObjects += tile.NumberOfObjects;

                    if (createFeatures)
                    {
                        List<BaseFeature> features = ConvertToFeatures(tile);
                        gridCell.Features.AddRange(features);
                        numFeatures += features.Count;
                    }
                }
            }
            this.RaiseEventLogMessage(String.Format("Loaded {0} autogen objects", numAgnObjects), EventLogLevel.Info);
            this.RaiseEventLogMessage(String.Format("Loaded {0} features", numFeatures), EventLogLevel.Info);

        }

        /// <summary>
        /// Dispatches on runtime type in the order shown, so the first matching is-test wins, and
        /// objects of any other type are left out; the result can therefore be shorter than the
        /// tile's object count. Each converter receives the tile's LOD string to choose the
        /// coordinate conversion.
        /// </summary>
        private List<BaseFeature> ConvertToFeatures(AGNTile tile)
        {
            List<BaseFeature> result = new List<BaseFeature>();
            foreach (AGNObject obj in tile.GetObjects<AGNObject>())
            {
                if (obj is AGNGenericBuilding)
                {
                    result.Add(ConvertGenericBuilding(obj as AGNGenericBuilding, tile.LOD));
                }
                else if (obj is AGNLibraryObject)
                {
                    result.Add(ConvertLibraryObject(obj as AGNLibraryObject, tile.LOD));
                }
                else if (obj is AGNPolyBuilding)
                {
                    result.Add(ConvertPolyBuilding(obj as AGNPolyBuilding, tile.LOD));
                }
                else if (obj is AGNPolyVegetation)
                {
                    result.Add(ConvertPolyVegetation(obj as AGNPolyVegetation, tile.LOD));
                }
                else if (obj is AGNRectangularVegetation)
                {
                    result.Add(ConvertRectangularVegetation(obj as AGNRectangularVegetation, tile.LOD));
                }
                else if (obj is AGNRowHouse)
                {
                    result.Add(ConvertRowHouse(obj as AGNRowHouse, tile.LOD));
                }
            }

            return result;
        }

        /// <summary>
        /// Builds a four-corner rectangle starting at pos, running along dirx by offset.x and along
        /// diry by offset.y; offset.z is not used. Example: pos (0,0,0), dirx (1,0,0), diry (0,1,0)
        /// and offset (4,2) give corners (0,0,0), (4,0,0), (4,2,0) and (0,2,0), each converted with
        /// ToGeographicalCoordinatesCenter.
        /// </summary>
        private static PolygonFeature CreatePolygonCenter(Vector3d pos, Vector3d offset, string lod, Vector3d dirx, Vector3d diry)
        {
            PolygonFeature feat = new PolygonFeature();
            TerrainLOD terrainLod = TerrainLOD.GetFromString(lod);

            Vector3d v1 = pos;
            Vector3d v2 = pos + (dirx * offset.x);
            Vector3d v3 = pos + (dirx * offset.x) + (diry * offset.y);
            Vector3d v4 = pos + (diry * offset.y);

            feat.AddVertex(terrainLod.ToGeographicalCoordinatesCenter(v1));
            feat.AddVertex(terrainLod.ToGeographicalCoordinatesCenter(v2));
            feat.AddVertex(terrainLod.ToGeographicalCoordinatesCenter(v3));
            feat.AddVertex(terrainLod.ToGeographicalCoordinatesCenter(v4));
            return feat;
        }

        private BaseFeature ConvertRowHouse(AGNRowHouse obj, string lod)
        {
            Vector3d diry = new Vector3d(0, 0, 1);
            Vector3d dirx = obj.Direction;
            // The second axis is (0,0,1) crossed with Direction, which gives a vector
            // perpendicular to both; ConvertGenericBuilding builds its rectangle the same way.
            Vector3d dirz = diry.Cross(dirx);

            PolygonFeature feat = CreatePolygonCenter(obj.Position, obj.Offset, lod, dirx, dirz);

            // Unlike the other converters, only AGNTYPE is written here and no GUID attribute.
            feat.AddAttribute("AGNTYPE", "AGNRowHouse");
            return feat;
        }

        private BaseFeature ConvertRectangularVegetation(AGNRectangularVegetation obj, string lod)
        {
            Vector3d offset = new Vector3d();
            Vector3d dirx00 = new Vector3d(0, 0, 1);
            // A negative Offset.x flips the first axis to (-1,0,0) while offset.x is made
            // positive, so the rectangle still runs from Position toward negative x. For example,
            // Offset.x of -10 gives the axis (-1,0,0) and a width of 10. When Offset.x is 0,
            // Math.Sign returns 0, both axes become zero and all four corners equal Position.
            Vector3d diry00 = new Vector3d(1 * Math.Sign(obj.Offset.x), 0, 0);
            Vector3d dirz00 = dirx00.Cross(diry00);
            offset.x = Math.Abs(obj.Offset.x);
            offset.y = obj.Offset.y;

            // diry00 is passed as the first axis and dirz00, which is (0,0,1) crossed with it, as
            // the second.
            PolygonFeature feat = CreatePolygonCenter(obj.Position, offset, lod, diry00, dirz00);

            feat.AddAttribute("GUID", obj.GUID.ToString());
            feat.AddAttribute("AGNTYPE", "AGNRectangularVegetation");

            return feat;
        }

        private BaseFeature ConvertPolyVegetation(AGNPolyVegetation obj, string lod)
        {
            PolygonFeature feat = new PolygonFeature();
            TerrainLOD terrainLod = TerrainLOD.GetFromString(lod);

            // Vertices go through ToGeographicalCoordinates, whereas the rectangle and point
            // converters use ToGeographicalCoordinatesCenter.
            foreach (Vector3d p in obj.Vertices)
            {
                feat.AddVertex(terrainLod.ToGeographicalCoordinates(p));
            }

            feat.AddAttribute("GUID", obj.GUID.ToString());

            feat.AddAttribute("AGNTYPE", "AGNPolyVegetation");

            return feat;
        }

        private BaseFeature ConvertPolyBuilding(AGNPolyBuilding obj, string lod)
        {
            PolygonFeature feat = new PolygonFeature();
            TerrainLOD terrainLod = TerrainLOD.GetFromString(lod);

            foreach (Vector3d p in obj.Vertices)
            {
                feat.AddVertex(terrainLod.ToGeographicalCoordinates(p));
            }

            feat.AddAttribute("GUID", obj.GUID.ToString());
            // EXTRUSION carries the object's extrusion depth as text alongside the footprint.
            feat.AddAttribute("EXTRUSION", obj.ExtrusionDepth.ToString());
            feat.AddAttribute("AGNTYPE", "AGNPolyBuilding");

            return feat;
        }

        private BaseFeature ConvertLibraryObject(AGNLibraryObject obj, string lod)
        {
            PointFeature feat = new PointFeature();
            TerrainLOD terrainLod = TerrainLOD.GetFromString(lod);

            Vector3d diry = new Vector3d(0, 0, 1);
            Vector3d dirx = obj.Direction;
            // The cross product is taken in the reverse order to the building converters, giving
            // the opposite perpendicular, so subtracting it below moves the point the same way
            // that adding their second axis would.
            Vector3d dirz = dirx.Cross(diry);

            // Places the point at the middle of the footprint: half of Offset.x along Direction
            // and half of Offset.y across it.
            Vector3d objPos = obj.Position + dirx * .5 * obj.Offset.x - dirz * .5 * obj.Offset.y;
            // HDG is the angle between Direction and (0,1,0) reduced by 180, stored as text.
            double hdg = obj.Direction.AngleWith(new Vector3d(0, 1, 0)) - 180;
            feat.AddVertex(terrainLod.ToGeographicalCoordinatesCenter(objPos));
            feat.AddAttribute("GUID", obj.GUID.ToString());
            feat.AddAttribute("HDG", hdg.ToString());
            feat.AddAttribute("AGNTYPE", "AGNLibraryObject");

            return feat;
        }

        private BaseFeature ConvertGenericBuilding(AGNGenericBuilding obj, string lod)
        {
            Vector3d diry = new Vector3d(0, 0, 1);
            Vector3d dirx = obj.Direction;
            Vector3d dirz = diry.Cross(dirx);

            PolygonFeature feat = CreatePolygonCenter(obj.Position, obj.Offset, lod, dirx, dirz);

            feat.AddAttribute("GUID", obj.GUID.ToString());
            feat.AddAttribute("AGNTYPE", "AGNGenericBuilding");
            return feat;
        }
    }
}
