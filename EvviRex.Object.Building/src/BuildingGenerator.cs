/*
 * Turns a BuildingDefinition into an ObjectModel in one CreateBuilding call. Each footprint
 * polygon with at least three vertices is flipped to face up if needed, squared and given gable
 * offsets. It then gets walls plus a roof from the generator its RoofType selects, and every
 * generator's wall and roof triangles go into mesh parts keyed by material under the root node.
 * Chimneys and dormers follow, measured against a RoofHeightProvider built from the model, and the
 * result is clustered and optimized. The fields hold per-call state that each CreateBuilding
 * overwrites.
 */
using EvviRex.Object.DataModel;
using EvviRex.Object.Processor;
using System;
using System.IO;

namespace EvviRex.Object.Building
{
    public class BuildingGenerator : IBuildingGenerator
    {
        /// <summary>
        /// Assigned by CreateBuilding before any private method reads it; null! only quiets the
        /// nullable warning until then.
        /// </summary>
        private BuildingDefinition _buildingDefinition = null!;
        private BuildingPolygon _buildingPolygon = null!;
        private ObjectModel _obj = null!;
        /// <summary>
        /// Reused across builds; ClusterObject sets its grid options again on every call.
        /// </summary>
        private readonly VertexClusterLodCreator _vertexCluster = new();

        private ObjectModel FinishObjectModel()
        {
            // Clustering runs before the scene-graph optimization, so the optimization sees the
            // clustered geometry.
            ClusterObject();
            _obj.OptimizeSceneGraph(true, true, false);
            // Every build gets the same name in the application base directory.
            _obj.FilePath = Path.Combine(AppContext.BaseDirectory, "building");
            return _obj;
        }

        private void ClusterObject()
        {
            _vertexCluster.GridSize = 0.4d;
            _vertexCluster.FloatingCell = true;
            // The clustered result is stored as 99 beside 100; removing 100 and moving 99 to 100
            // leaves only the clustered geometry under the number the model was created with.
            _obj = _vertexCluster.GetLod(_obj, 100, 99);

            _obj.RemoveLod(100);
            _obj.MoveLod(99, 100);
        }

        private void AddGeometryToObjectModel(GeometryGenerator geometryGenerator)
        {
            Material material = geometryGenerator.GetWallMaterial();
            // Parts are looked up by root node and material, so geometry from different generators
            // sharing a material lands in one mesh part. The cast throws InvalidCastException if
            // the part found is not a MeshPart.
            MeshPart meshPart = (MeshPart)_obj.GetPart(_obj.RootNode, material, NodeRepresentation.External);
            meshPart.AddTriangles(geometryGenerator.WallTriangles);
            // Triangles below the 1e-5 threshold are dropped after each batch is added.
            meshPart.RemoveSmallTriangles(1e-5);

            material = geometryGenerator.GetRoofMaterial();
            meshPart = (MeshPart)_obj.GetPart(_obj.RootNode, material, NodeRepresentation.External);
            meshPart.AddTriangles(geometryGenerator.RoofTriangles);
            meshPart.RemoveSmallTriangles(1e-5);
        }

        public ObjectModel CreateBuilding(BuildingDefinition buildingDefinition)
        {
            // A fresh model per call, created with the same 100 that ClusterObject later reads.
            _obj = new ObjectModel(UpAxis.RightHandedZUp, 100);
            _buildingDefinition = buildingDefinition;
            foreach (BuildingPolygon p in _buildingDefinition.GetPolygons())
            {
                // Fewer than three vertices cannot form a face, so such polygons are skipped
                // without failing the build.
                if (p.NumberOfVertices < 3)
                {
                    continue;
                }

                _buildingPolygon = p;

                // After this, every polygon reaching the wall and roof generators has a normal
                // whose dot product with Up is not negative.
                if (_buildingPolygon.GetNormal().Dot(Geometry.Vector3D.Up) < 0)
                {
                    _buildingPolygon.FlipPolygon();
                }
                // Squaring runs before AddGableOffset, whose gable runs are detected by comparing
                // edge directions.
                _buildingPolygon.MakeNearPerpendicularAnglesPerpendicular();
                _buildingPolygon.AddGableOffset();

                WallGeometryGenerator wireFrameGenerator = new(_buildingPolygon, _buildingDefinition);
                AddGeometryToObjectModel(wireFrameGenerator);

                // Flat and Parapets have their own generators; every other RoofType goes to the
                // skeleton generator.
                switch (_buildingPolygon.RoofType)
                {
                    case RoofType.Flat:
                        RoofFlatGeometryGenerator roofGenerator = new();
                        roofGenerator.CreateFlatRoof(_buildingPolygon);
                        AddGeometryToObjectModel(roofGenerator);
                        break;
                    case RoofType.Parapets:
                        RoofParapetsGeometryGenerator roofParapetsGenerator = new();
                        roofParapetsGenerator.CreateParapetsRoof(_buildingPolygon);
                        AddGeometryToObjectModel(roofParapetsGenerator);
                        break;
                    default:
                        // code for all procedural roof types
                        RoofSkeletonGeometryGenerator roofSkeletonGenerator =
                            new(_buildingPolygon);
                        AddGeometryToObjectModel(roofSkeletonGenerator);
                        break;
                }
            }

            // Features are added once, after every polygon's roof, so that the roof height
            // provider can see all roofs in the model.
            AddFeatures();

            return FinishObjectModel();
        }

        private void AddFeatures()
        {
            // Built once, after all polygons' walls and roofs are in _obj.
            RoofHeightProvider roofHeightProvider = new(_obj);
            foreach (BuildingFeature feature in _buildingDefinition.GetFeatures())
            {
                GeometryGenerator generator;
                if (feature is Chimney chimney)
                {
                    generator = new ChimneyGeometryGenerator(chimney, roofHeightProvider);
                }
                else if (feature is Dormer dormer)
                {
                    generator = new DormerGeometryGenerator(dormer, roofHeightProvider);
                }
                else
                {
                    // Any feature other than a Chimney or Dormer aborts the whole build with this
                    // exception, and no model is returned.
                    throw new NotSupportedException(
                        $"BuildingFeature type {feature.GetType()} is not supported."
                    );
                }

                AddGeometryToObjectModel(generator);
            }
        }
    }
}
