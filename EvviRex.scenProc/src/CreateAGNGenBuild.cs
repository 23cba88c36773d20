/*
 * Turns filtered polygon features in each grid cell into rectangular generic autogen buildings
 * that carry a roof GUID. Process reads the filter, roof GUID and optional key=value options into
 * the shared options dictionary, then handles cells in parallel. For each polygon it takes the
 * minimum-area rectangle, optionally cuts it into pieces by a length-to-width limit, and rotates
 * it by a lateral distortion offset. It then expresses the rectangle in the local coordinates of
 * the terrain LOD tile at the cell center. The resulting origin, unit direction and extent are
 * attached to the cell's autogen tile. ParseAdditionalOptions has to fill the dictionary before
 * the parallel loop starts, because every cell worker reads it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using EvviRex.ObjectModel3D;
using EvviRex.Autogen;
using EvviRex.Coordinates;
using EvviRex.Utils;
using EvviRex.Interfaces;

namespace EvviRex.scenProc
{
    class CreateAGNGenBuild : ProcStep
    {
        /// <summary>
        /// Rebuilt on each Process call and filled from the third argument; the cell workers only
        /// read it, looking up the MAXRATIO key.
        /// </summary>
        private Dictionary<string, string> optionsDict;

        public override string Name()
        {
            return "CREATEAGNGENBUILD";
        }

        public override string SampleLine()
        {
            return "CREATEAGNGENBUILD|filter|roofGuid|options";
        }

        public override string DescriptionText()
        {
            return "Create rectangular autogen buildings for all features that"+System.Environment.NewLine+
                   "match the given filter. The roof will have the type specified"+System.Environment.NewLine+
                   "by roofGuid. Optionally additional options can be given."+System.Environment.NewLine+
                   "Supported options are:"+System.Environment.NewLine+
                   "MAXRATIO: maximum ratio between length and width of building"+System.Environment.NewLine+
                   "          buildings outside of this ratio will be split into"+System.Environment.NewLine+
                   "          multiple buidlings";
        }

        public override ProcStepStatus Status()
        {
            return ProcStepStatus.Normal;
        }

        public override String DepricatedReplacedBy()
        {
            return string.Empty;
        }

        public override void Clean()
        {
        }


        /// <summary>
        /// The filter and roof GUID are required, and the options string is optional.
        /// </summary>
        public override int MinimumAttributes()
        {
            return 2;
        }

        public override int MaximumAttributes()
        {
            return 3;
        }

        public override SplitGridRequirement GetSplitGridRequirement()
        {
            return SplitGridRequirement.After;
        }

        /// <summary>
        /// Maps argument positions to their expected kinds; any index past 2 reports None.
        /// </summary>
        public override AttributeType GetAttributeType(int attributeNum)
        {
            switch (attributeNum)
            {
                case 0:
                    return AttributeType.Filter;
                case 1:
                    return AttributeType.RoofGUID;
                case 2:
                    return AttributeType.BuildingOptions;
                default:
                    return AttributeType.None;
            }
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            string filter = arguments[0];
            Guid roofGuid = ParseGuid(arguments[1]);
            // A new dictionary per run keeps options from an earlier run from leaking in. Without
            // a third argument it stays empty, and ratio splitting is off.
            optionsDict = new Dictionary<string,string>();
            if (arguments.Length > 2)
            {
                ParseAdditionalOptions(arguments[2]);
            }
            // Sums buildings over all cells for the closing log message.
            int createdAutogen = 0;          

            RaiseEventLogMessage(String.Format("Creating autogen generic buildings with filter {0}...", filter), EventLogLevel.Info);
            int numCells = cells.Count;
            // Each cell reports curCell / numCells before incrementing it, so with 4 cells the
            // reported fractions are 0, 0.25, 0.5 and 0.75.
            int curCell = 0;
            Parallel.ForEach(cells, (cell) =>
            {
                List<BaseFeature> polyFeats;

                // A filter of * adds no user condition. Either way only polygon features with
                // width and length over 1 are taken, and a user filter is spliced in between the
                // type and size conditions with semicolons.
                if (filter == "*")
                {
                    polyFeats = cell.FilteredFeatures("FTYPE=POLYGON;FWIDTH>1;FLENGTH>1");
                }
                else
                {
                    polyFeats = cell.FilteredFeatures("FTYPE=POLYGON;" + filter + ";FWIDTH>1;FLENGTH>1");
                }

                // Option keys are matched case-sensitively, so the key must be exactly MAXRATIO. A
                // value of 3 means any rectangle whose long side exceeds three times its short
                // side gets split.
                bool doMaxRatio = optionsDict.ContainsKey("MAXRATIO");
                double maxRatio = 0.0;
                if (doMaxRatio) maxRatio = Converter.ToDouble(optionsDict["MAXRATIO"]);
                List<Polygon> bldPolys = GetBuildingPolygons(polyFeats, doMaxRatio, maxRatio);

                if (bldPolys.Count > 0)
                {
                    // One LOD tile is picked from the cell center and serves every building in the
                    // cell.
                    TerrainLOD lod = TerrainLOD.GetFromCoordinate(cell.Extends.Center);

                    foreach (Polygon bld in bldPolys)
                    {
                        // The rotation offset is applied before conversion. Vertex 0 is then the
                        // origin, vertex 1 lies along the first edge, and vertex 2 is the opposite
                        // corner.
                        double rotOffset = LateralDistortion.DetermineRotationOffset(bld);
                        Polygon rotBld = bld.Rotate(rotOffset);

                        Vector3d rotZero = rotBld.GetVertex(0).Coor;
                        Vector3d rotX = rotBld.GetVertex(1).Coor;
                        Vector3d rotXY = rotBld.GetVertex(2).Coor;

                        Vector3d posLocalZero = lod.ToLocalCoordinatesCenter(rotZero);
                        Vector3d posLocalX = lod.ToLocalCoordinatesCenter(rotX);
                        Vector3d posLocalXY = lod.ToLocalCoordinatesCenter(rotXY);

                        // dirLocal is the unit vector along the first edge, and up crossed with it
                        // gives the perpendicular axis in the local plane. Projecting the diagonal
                        // from vertex 0 to vertex 2 onto these axes splits it into length and
                        // signed width. For a 20 by 8 rectangle this gives x = 20 and y = ±8,
                        // depending on the corner order.
                        Vector3d dirLocal = (posLocalX - posLocalZero).Normalize();
                        Vector3d posLocalUp = new Vector3d(0, 0, 1);
                        Vector3d posLocalLeft = posLocalUp.Cross(dirLocal);

                        Vector3d posLocalXYFromZero = posLocalXY - posLocalZero;
                        Vector3d ofsLocal = new Vector3d();
                        ofsLocal.x = posLocalXYFromZero.Dot(dirLocal);
                        ofsLocal.y = posLocalXYFromZero.Dot(posLocalLeft);

                        // The origin, direction and extent are passed to the building; the counter
                        // feeds only the log message.
                        AddAGNBuilding(cell, roofGuid, posLocalZero, dirLocal, ofsLocal);
                        createdAutogen++;
                    }
                }

                RaiseProgressMessage(Convert.ToDouble(curCell) / Convert.ToDouble(numCells), "Creating AGNGenBuild");
                curCell++;
            });

            RaiseEventLogMessage(String.Format("Created {0} autogen objects", createdAutogen), EventLogLevel.Info);
        }

        /// <summary>
        /// Returns one rectangle per feature, or several when splitting applies. Vertex 0 is a
        /// corner, vertex 1 its neighbour along one side and vertex 3 its neighbour along the
        /// other, so len and wid are the two side lengths.
        /// </summary>
        private List<Polygon> GetBuildingPolygons(List<BaseFeature> polyFeats, bool doMaxRatio, double maxRatio)
        {
            List<Polygon> bldPolys = new List<Polygon>();
            foreach (BaseFeature bf in polyFeats)
            {
                PolygonFeature pf = bf as PolygonFeature;
                Polygon minAreaRect = pf.GetMinimumAreaPolygon();

                if (doMaxRatio)
                {
                    Vector3d rotZero = minAreaRect.GetVertex(0).Coor;
                    Vector3d rotX = minAreaRect.GetVertex(1).Coor;
                    Vector3d rotXY = minAreaRect.GetVertex(3).Coor;

                    double len = (rotX - rotZero).Length();
                    double wid = (rotXY - rotZero).Length();
                    double len2wid = len / wid;

                    // Example with maxRatio 3, len 100 and wid 10: the ratio of 10 exceeds 3, so
                    // pieceCount = ceil(100 / 30) = 4. Each piece is then 25 by 10, a ratio of
                    // 2.5, which stays within the limit.
                    if (len2wid > maxRatio)
                    {
                        // Split along X-axis
                        int pieceCount = Convert.ToInt32(Math.Ceiling(len / (maxRatio * wid)));
                        Vector3d stepX = (rotX - rotZero) / (double)pieceCount;
                        Vector3d stepY = (rotXY - rotZero);

                        // Each piece keeps the corner order of the source rectangle, so Process
                        // reading vertices 0, 1 and 2 still gets origin, length neighbour and
                        // opposite corner.
                        for (int i = 0; i < pieceCount; i++)
                        {
                            Vector3d v0 = rotZero + (double)(i) * stepX;
                            Vector3d v1 = rotZero + (double)(i + 1) * stepX;
                            Vector3d v2 = rotZero + (double)(i + 1) * stepX + stepY;
                            Vector3d v3 = rotZero + (double)(i) * stepX + stepY;

                            Polygon bld = new Polygon();
                            bld.AddVertex(new Vertex(v0));
                            bld.AddVertex(new Vertex(v1));
                            bld.AddVertex(new Vertex(v2));
                            bld.AddVertex(new Vertex(v3));
                            bldPolys.Add(bld);
                        }
                    }
                    else if (len2wid < (1 / maxRatio))
                    {
                        // Split along Y-axis
                        int pieceCount = Convert.ToInt32(Math.Ceiling(wid / (maxRatio * len)));
                        // This is the mirror case, where the width side is too long. With len 10,
                        // wid 50 and maxRatio 2 the ratio is 0.2, below 0.5. That gives pieceCount
                        // = ceil(50 / 20) = 3 pieces, each 10 by about 16.7, stacked along the
                        // width side.
                        Vector3d stepX = (rotX - rotZero);
                        Vector3d stepY = (rotXY - rotZero) / (double)pieceCount;

                        for (int i = 0; i < pieceCount; i++)
                        {
                            Vector3d v0 = rotZero + (double)i * stepY;
                            Vector3d v1 = rotZero + (double)i * stepY + stepX;
                            Vector3d v2 = rotZero + (double)(i + 1) * stepY + stepX;
                            Vector3d v3 = rotZero + (double)(i + 1) * stepY;

                            Polygon bld = new Polygon();
                            bld.AddVertex(new Vertex(v0));
                            bld.AddVertex(new Vertex(v1));
                            bld.AddVertex(new Vertex(v2));
                            bld.AddVertex(new Vertex(v3));
                            bldPolys.Add(bld);
                        }
                    }
                    else
                    {
                        // Rectangles with a ratio between 1/maxRatio and maxRatio are kept whole.
                        bldPolys.Add(minAreaRect);
                    }
                }
                else
                {
                    bldPolys.Add(minAreaRect);
                }
            }
            return bldPolys;
        }

        /// <summary>
        /// Entries are separated by ';' and key from value by '='. A repeated key throws from
        /// Dictionary.Add, and an entry with no '=' throws when split[1] is read.
        /// </summary>
        private void ParseAdditionalOptions(string options)
        {
            string[] opts = options.Split(';');
            foreach (string o in opts)
            {
                string[] split = o.Split('=');
                optionsDict.Add(split[0], split[1]);

            }
        }

        /// <summary>
        /// The building is added to the tile before its fields are set. Offset receives the local
        /// extent computed in Process, with x the length along dir and y the width.
        /// </summary>
        private void AddAGNBuilding(GridCell cell, Guid guid, Vector3d pos, Vector3d dir, Vector3d size)
        {
            AGNGenericBuilding b = new AGNGenericBuilding();
            cell.AutogenTile.AddObject(b);
            b.GUID = guid;
            b.Position = pos;
            b.Direction = dir;
            b.Offset = size;
        }
    }
}
