/*
 * Turns each polygon that matches the filter into a simple extruded block model with one wall per
 * edge and a flat roof. Cells run in parallel, and each cell picks one random colour. For each
 * polygon, CreateBuilding first calls CreateLocalProjection to move the vertices into flat-earth
 * XY around the bounding-box centre. It then adds a model template and a placement at that centre
 * to the cell's scenery and fills the model's parts with wall and roof triangles. Each model is
 * then named from its cell index and a per-cell counter. A shared counter totals the buildings for
 * the final log line.
 */
using EvviRex.Coordinates;
using EvviRex.Interfaces;
using EvviRex.ObjectEditor;
using EvviRex.ObjectModel3D;
using EvviRex.scenProc;
using EvviRex.Utils;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace EvviRex.scenProc
{
    public class Create3DBuilding : ProcStep
    {
        public override string Name()
        {
            return ("CREATE3DBUILDING");
        }

        public override string SampleLine()
        {
            return ("CREATE3DBUILDING|filter|height");
        }

        public override string DescriptionText()
        {
            return ("Do not use this step in production scenery, since it is still very buggy");
        }

        public override ProcStepStatus Status()
        {
            return (ProcStepStatus.Experimental);
        }

        public override string DepricatedReplacedBy()
        {
            return (string.Empty);
        }

        public override void Clean()
        {
        }

        public override int MinimumAttributes()
        {
            return (2);
        }

        public override int MaximumAttributes()
        {
            return (2);
        }

        public override SplitGridRequirement GetSplitGridRequirement()
        {
            return (SplitGridRequirement.None);
        }

        public override AttributeType GetAttributeType(int attributeNum)
        {
            switch (attributeNum)
            {
                case 0:
                    return (AttributeType.Filter);
                case 1:
                    return (AttributeType.Number);

                default:
                    break;
            }

            return (AttributeType.None);
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            RaiseEventLogMessage("Creating 3D buildings...", EventLogLevel.Minimal);
            string filter = arguments[0];
            // Height is read once and used for every building. It becomes the z of the top wall
            // vertices and of the whole roof, while the bottom edge keeps each vertex's own z.
            double height = Converter.ToDouble(arguments[1]);
            int numBuild = 0;
            int numCells = cells.Count;

            Parallel.ForEach(cells, cell =>
            {
                // Each cell gets its own Random and draws one colour from it, so all buildings in
                // a cell share the same diffuse and ambient colour.
                Random rand = new Random();
                double r = rand.NextDouble();
                double g = rand.NextDouble();
                double b = rand.NextDouble();

                List<BaseFeature> features = cell.FilteredFeatures(filter);
                // The cell's position in the list is used both for building names and for the
                // progress fraction. Because cells run in parallel, progress values can arrive out
                // of order.
                int c = cells.IndexOf(cell);
                int i = 0;

                foreach (BaseFeature feat in features)
                {
                    if (!(feat is PolygonFeature))
                        continue;
                    ObjectModel3D.ObjectModel obj = CreateBuilding(feat as PolygonFeature, height, r, g, b, cell.Scenery);
                    // Names pad the cell index and per-cell counter to two digits. Cell 3,
                    // building 7 gives building_03_07 and the file building_03_07.mdl. Values of
                    // 100 or more simply get wider.
                    obj.Name = string.Format("building_{0:00}_{1:00}", c, i);
                    obj.FilePath = obj.Name + ".mdl";
                    i++;
                    // The total is shared by all parallel cells, so it is raised atomically.
                    Interlocked.Increment(ref numBuild);
                }
                RaiseProgressMessage(Convert.ToDouble(c) / Convert.ToDouble(numCells), "Creating 3D building");
            });

            RaiseEventLogMessage(string.Format("Created {0} buildings", numBuild), EventLogLevel.Minimal);
        }

        #region Convenience methods
        private ObjectModel CreateBuilding(PolygonFeature feat, double height, double r, double g, double b, Scenery scen)
        {
            // The centre is taken before projecting, while vertices are still latitude/longitude.
            // This lets it serve as both the projection origin and the placement position, which
            // is given y first, then x.
            Vector3d v = feat.GetBoundingBox().Center;
            CreateLocalProjection(feat, v);
            ObjectModel template = new ObjectModel(UpAxis.Z);
            template.Name = "Building by scenProc";
            template.GUID = Guid.NewGuid();
            // The template and its placement both go into the cell's scenery and are linked only
            // by the new GUID.
            scen.AddItem(template);
            ObjectPlacement placement = new ObjectPlacement(v.y, v.x, template.GUID);
            placement.NoAutogenSuppresion = true;
            scen.AddItem(placement);
            SceneGraphNode rootNode = new SceneGraphNode();
            template.RootNode = rootNode;
            Color diff = new Color(r, g, b, Color.colorType.DIFFUSE);
            Color amb = new Color(r, g, b, Color.colorType.AMBIENT);
            Material mat = new Material(diff, amb);
            // Wall triangles go into the part that uses the random colour material.
            ModelPart part = template.GetPart(template.RootNode, mat);

            Polygon roof = new Polygon();

            // Each edge from vertex i to vertex i+1 becomes one wall quad. Its corners run bottom
            // i+1, bottom i, top i, top i+1, with texture coordinates (0,0), (1,0), (1,1), (0,1),
            // so the texture spans each wall once.
            for (int i = 0; i < feat.NumberOfVertices(); i++)
            {
                Vector3d p0 = feat.GetVertex(i);
                Vector3d pz0 = p0.Clone();
                pz0.z = height;
                Vector3d p1 = feat.GetVertex(i + 1);
                Vector3d pz1 = p1.Clone();
                pz1.z = height;

                Polygon side = new Polygon();
                Vertex v1 = new Vertex(p1);
                v1.TexCoor = new Vector3d(0, 0, 0);
                side.AddVertex(v1);

                Vertex v0 = new Vertex(p0);
                v0.TexCoor = new Vector3d(1, 0, 0);
                side.AddVertex(v0);

                Vertex v3 = new Vertex(pz0);
                v3.TexCoor = new Vector3d(1, 1, 0);
                side.AddVertex(v3);

                Vertex v2 = new Vertex(pz1);
                v2.TexCoor = new Vector3d(0, 1, 0);
                side.AddVertex(v2);

                part.TriangleList.AddRange(Triangulator.TriangulatePolygon(side));
                // The roof gets the start of each edge raised to the building height, which traces
                // the outline at roof level.
                roof.AddVertex(new Vertex(p0.x, p0.y, height));
            }

            // Roof triangles go into a second part with a default Material, so the roof does not
            // take the random colour.
            part = template.GetPart(template.RootNode, new Material());
            // The roof gets a flat normal before it is triangulated.
            roof.SetNormal(AutoNormalOptions.Flat, false);
            foreach (Triangle tr in Triangulator.TriangulatePolygon(roof))
                part.TriangleList.Add(tr);
            return template;
        }

        /// <summary>
        /// Replaces each vertex's x and y with flat-earth XY relative to the centre, writing into
        /// the vector that GetVertex returns, and keeps z. CreateBuilding calls this before reading
        /// any vertices, so walls and roof come out in local coordinates around the placement
        /// point.
        /// </summary>
        private void CreateLocalProjection(PolygonFeature feat, Vector3d center)
        {
            CoordinateConverter cc = new CoordinateConverter();
            for (int i = 0; i < feat.NumberOfVertices(); i++)
            {
                Vector3d v = feat.GetVertex(i);
                Vector3d vproj = cc.LatLongWGS84toFlatEarthXY(v, center);
                v.x = vproj.x;
                v.y = vproj.y;
            }
        }
        #endregion

    }
}
