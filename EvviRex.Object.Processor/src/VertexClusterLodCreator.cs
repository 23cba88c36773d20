namespace EvviRex.Object.Processor
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Linq;

  using EvviRex.Geometry;

  using DataModel;
  using DataModel.Interfaces;

  /// <summary>
  /// Creates LOD#B by grouping vertices of LOD#A together (vertex clustering).
  /// </summary>
  public class VertexClusterLodCreator : LodCreator
  {
    /// <summary>
    /// Backing field for <see cref="GridSize"/>.
    /// </summary>
    private double _gridSize = 1.0;

    /// <summary>
    /// Backing field for <see cref="AreaWeight"/>.
    /// </summary>
    private int _areaWeight = 100;

    /// <summary>
    /// Backing field for <see cref="AngleWeight"/>.
    /// </summary>
    private int _angleWeight = 100;
    
    /// <summary>
    /// The sorted list of VertexGrade objects.
    /// </summary>
    private List<VertexGrade> _gradeList;

    /// <summary>
    /// Dictionary containing all triangles mapped to coordinates of every vertex of that triangle.
    /// </summary>
    private Dictionary<Vector3D, List<Triangle>> _triangleDict;

    /// <summary>
    /// Grid containing Clusters.
    /// </summary>
    private VertexCluster[,,] _clusterGrid;

    /// <summary>
    /// Offset that has to be added to a coordinate value when accessing the cluster grid.
    /// </summary>
    private int[] _clusterOffset;

    /// <summary>
    /// The object being processed.
    /// </summary>
    private ObjectModel _objectModel;

    /// <summary>
    /// Bounding box of the object.
    /// </summary>
    private BoundingBox _boundingBox;

    /// <summary>
    /// Initializes a new instance of the <see cref="VertexClusterLodCreator"/> class.
    /// </summary>
    public VertexClusterLodCreator()
      : base("Vertex clustering")
    {
    }

    /// <summary>
    /// Gets or sets the size of the grid used for clustering in meters (minimum value 0.001 m).
    /// </summary>
    [Description("The size of the grid used for clustering in meters (minimum value 0.001 m)"), DisplayName("Grid size"), Browsable(true)]
    public double GridSize
    {
      get
      {
        return _gridSize;
      }

      set
      {
        // Values below 0.001 are raised to 0.001 rather than rejected, so the grid size is never
        // zero and the divisions by it in InitCluster and GetCluster stay finite.
        _gridSize = value < 0.001 ? 0.001 : value;
      }
    }

    /// <summary>
    /// Gets or sets the additional weight given to vertices based on the area of the triangles they are part of (range between 0% and 100%).
    /// </summary>
    [Description("The additional weight given to vertices based on the area of the triangles they are part of (range between 0% and 100%)"), DisplayName("Area weight"), Browsable(true)]
    public int AreaWeight
    {
      get
      {
        return _areaWeight;
      }

      set
      {
        // Clamped into 0..100, so 150 becomes 100 and -5 becomes 0; the grade code divides by
        // 100.0 to get a factor between 0 and 1.
        _areaWeight = Math.Max(Math.Min(value, 100), 0);
      }
    }

    /// <summary>
    /// Gets or sets the additional weight given to vertices based on the angle between the triangles they are part of (range between 0% and 100%).
    /// </summary>
    [Description("The additional weight given to vertices based on the angle between the triangles they are part of (range between 0% and 100%)"), DisplayName("Angle weight"), Browsable(true)]
    public int AngleWeight
    {
      get
      {
        return _angleWeight;
      }

      set
      {
        _angleWeight = Math.Max(Math.Min(value, 100), 0);
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether a fixed or floating cluster is used.
    /// </summary>
    [Description("Determines whether a fixed or floating cell is used, floating cells usually give better results"), DisplayName("Floating cell"), Browsable(true)]
    public bool FloatingCell { get; set; } = true;

    /// <summary>
    /// Gets or sets a value indicating whether vertices on or below ground level are clamped to the ground.
    /// </summary>
    [Description("Give a big weight to vertices that are on or below ground level to clamp them to the ground"), DisplayName("Ground clamp"), Browsable(true)]
    public bool GroundClamp { get; set; } = true;

    /// <summary>
    /// Creates LOD#B from LOD#A by grouping verticies together (vertex clustering).
    /// </summary>
    /// <param name="obj">Object model to be processed.</param>
    /// <param name="fromLod">Source LOD.</param>
    /// <param name="toLod">Destination LOD.</param>
    /// <returns>The processed object, or null if fromLod and toLod are the same.</returns>
    public override ObjectModel GetLod(ObjectModel obj, int fromLod, int toLod)
    {
      RaiseProgressEvent(0);

      if (fromLod == toLod)
      {
        return null;
      }

      _objectModel = obj;
      // The bounding box comes from LOD 0, not from fromLod, and sets both the area scaling and
      // the uniform grid extent.
      _boundingBox = _objectModel.GetBoundingBox(0);
      // Any existing toLod is dropped before fromLod is cloned into it, so the clone never merges
      // with stale parts.
      _objectModel.RemoveLod(toLod);
      _objectModel.CloneLod(fromLod, toLod);
      _objectModel.CleanUp(true);

      // The dictionary keys become the set of distinct vertex positions that are graded and
      // clustered; this must run before GradeVertices.
      BuildTriangleDict(toLod); // Map triangles based on their vertex coordinates
      GradeVertices(); // Get a vertex weight for every vertex

      if (FloatingCell)
      {
        ClusterVerticesFloating();
      }
      else
      {
        ClusterVerticesUniform();
      }

      UpdateModel(toLod);

      RaiseProgressEvent(1);

      _objectModel.CleanUp(true);

      return _objectModel;
    }

    /// <summary>
    /// Fill the triangle dictionary with triangles.
    /// </summary>
    /// <param name="toLod">LOD to process.</param>
    private void BuildTriangleDict(int toLod)
    {
      _triangleDict = new Dictionary<Vector3D, List<Triangle>>();
      // Progress divides by the count of all parts while only toLod parts are visited, so this
      // phase may finish below 0.2.
      double count = _objectModel.ModelPartList.Count;

      foreach (ModelPart m in _objectModel.ModelPartList.Where(p => p.Lod == toLod))
      {
        RaiseProgressEvent(_objectModel.ModelPartList.IndexOf(m) / count * 0.2);

        for (int i = 0; i < m.NumberOfTriangles; i++)
        {
          Triangle triangle = m.GetTriangle(i);

          List<Triangle> list;
          // Triangles are keyed by coordinate, so vertices that share a position across parts or
          // triangles are graded and moved as one.
          if (!_triangleDict.TryGetValue(triangle.Vertices[0].Coor, out list))
          {
            list = new List<Triangle>();
            _triangleDict.Add(triangle.Vertices[0].Coor, list);
          }

          list.Add(triangle);

          if (!_triangleDict.TryGetValue(triangle.Vertices[1].Coor, out list))
          {
            list = new List<Triangle>();
            _triangleDict.Add(triangle.Vertices[1].Coor, list);
          }

          list.Add(triangle);

          if (!_triangleDict.TryGetValue(triangle.Vertices[2].Coor, out list))
          {
            list = new List<Triangle>();
            _triangleDict.Add(triangle.Vertices[2].Coor, list);
          }

          list.Add(triangle);
        }
      }
    }

    /// <summary>
    /// Calculate a grade for every vertex.
    /// </summary>
    private void GradeVertices()
    {
      _gradeList = new List<VertexGrade>();

      double count = _triangleDict.Keys.Count;
      int i = 0;

      foreach (Vector3D v in _triangleDict.Keys)
      {
        RaiseProgressEvent(0.2 + (i / count * 0.2), 500);

        _gradeList.Add(GradeVertex(v));

        i++;
      }
    }

    /// <summary>
    /// Calculate the sum of all the triangle areas, scaled relative to the bounding box and weighted.
    /// </summary>
    /// <param name="v">The vertex.</param>
    /// <returns>Contribution to grade.</returns>
    private double CalculateAreaGrade(Vector3D v)
    {
      double area = 0;

      foreach (Triangle t in _triangleDict[v])
      {
        area += t.GetArea();
      }

      // Dividing by radius squared makes the area grade independent of object size; for example 2
      // m² of triangles on a 10 m radius gives 0.02, times 5000 is 100 at full weight.
      area /= _boundingBox.Radius * _boundingBox.Radius;
      return 5000 * area * (_areaWeight / 100.0);
    }

    /// <summary>
    /// Calculate the angle difference between among the triangles, weighted.
    /// </summary>
    /// <param name="v">The vertex.</param>
    /// <returns>Contribution to grade.</returns>
    private double CalculateAngleGrade(Vector3D v)
    {
      // A vertex with one triangle has no neighbour to compare against and gets no angle
      // contribution.
      if (_triangleDict[v].Count <= 1)
      {
        return 0;
      }

      double angleMax = 0;
      for (int j = 1; j < _triangleDict[v].Count; j++)
      {
        double angle = _triangleDict[v][0].GetNormal().ShortestAngleWith(_triangleDict[v][j].GetNormal());
        // Every triangle is compared only with the first triangle in the list, not with every
        // pair.
        angle = 180 - Math.Abs(angle);
        if (angle > angleMax)
        {
          angleMax = angle;
        }
      }

      // Dividing by 360 halves the angle before the cosine, so angleMax 0 gives 5 and angleMax 180
      // gives cos(90°), which is 0, at full weight.
      return 5 * (_angleWeight / 100.0) * Math.Cos((angleMax * Math.PI) / 360);
    }

    /// <summary>
    /// Get (pre-)grade for a single vertex based on other stuff.
    /// </summary>
    /// <param name="v">The vertex to calculate the grade for.</param>
    /// <returns>VertexGrade containing the result.</returns>
    private VertexGrade GradeVertex(Vector3D v)
    {
      VertexGrade vg = new VertexGrade(v);

      vg.Grade += CalculateAreaGrade(v);
      vg.Grade += CalculateAngleGrade(v);

      // The multiplication also scales any grade the vertex already has, so a vertex with grade 0
      // stays at 0.
      if (GroundClamp && v.Z <= 0)
      {
        vg.Grade *= 5;
      }

      return vg;
    }

    /// <summary>
    /// Assign all vertices to a cluster.
    /// </summary>
    private void ClusterVerticesUniform()
    {
      InitCluster();
      double total = _gradeList.Count;

      foreach (VertexGrade vg in _gradeList)
      {
        RaiseProgressEvent(0.4 + ((_gradeList.IndexOf(vg) / total) * 0.3), 500);

        GetCluster(vg.Vertex).AddVertex(vg);
      }
    }

    /// <summary>
    /// Retrieve all vertices that can be clustered on top of the first (remaining) one in the list.
    /// </summary>
    /// <returns>Cluster.</returns>
    private VertexCluster ClusterFirstVertexGrade()
    {
      VertexCluster cluster = new VertexCluster();
      Vector3D c = _gradeList[0].Vertex;

      cluster.AddVertex(_gradeList[0]);
      _gradeList.RemoveAt(0);

      // Walking backwards keeps the indices still to be visited valid after RemoveAt.
      for (int j = _gradeList.Count - 1; j >= 0; j--)
      {
        // Distance is measured from the seed vertex only, so a cluster spans at most half a grid
        // size around it.
        if (_gradeList[j].Vertex.Distance(c) < (_gridSize / 2))
        {
          cluster.AddVertex(_gradeList[j]);
          _gradeList.RemoveAt(j);
        }
      }

      return cluster;
    }

    /// <summary>
    /// Cluster with floating cells.
    /// </summary>
    private void ClusterVerticesFloating()
    {
      // After sorting and reversing, the highest-graded remaining vertex seeds each cluster, so
      // important vertices are not absorbed by others.
      _gradeList.Sort(VertexGrade.GradeComparison);
      _gradeList.Reverse(); // Biggest grade to lowest

      // The first dimension is sized for the worst case of one cluster per vertex; unused slots
      // stay null and UpdateModel skips them.
      _clusterGrid = new VertexCluster[_gradeList.Count, 1, 1];
      int i = 0;
      double total = _gradeList.Count;

      while (_gradeList.Count > 0)
      {
        RaiseProgressEvent(0.4 + (((total - _gradeList.Count) / total) * 0.3), 500);

        _clusterGrid[i, 0, 0] = ClusterFirstVertexGrade();
        i++;
      }
    }

    /// <summary>
    /// Create an empty cluster grid for the dimensions of the object.
    /// </summary>
    private void InitCluster()
    {
      // Floor on the minimum and ceiling on the maximum make the grid cover the whole box; for
      // example Min.X -2.5 and Max.X 3.2 with size 1 give -3..4, which is 8 cells.
      int minX = (int)Math.Floor(_boundingBox.Min.X / _gridSize);
      int minY = (int)Math.Floor(_boundingBox.Min.Y / _gridSize);
      int minZ = (int)Math.Floor(_boundingBox.Min.Z / _gridSize);

      int maxX = (int)Math.Ceiling(_boundingBox.Max.X / _gridSize);
      int maxY = (int)Math.Ceiling(_boundingBox.Max.Y / _gridSize);
      int maxZ = (int)Math.Ceiling(_boundingBox.Max.Z / _gridSize);

      /*
       * Create 3D array.
       *
       * Because the grid "origin" can be somewhere else this does not actually represent the bounding box by (0,0,0) -> (maxX - minX, maxY - minY, maxZ - minZ)
       * but (minX / _gridSize, minY / _gridSize, minZ / _gridSize) -> (maxX / _gridSize, maxY / _gridSize, maxZ / _gridSize)
       */
      _clusterGrid = new VertexCluster[maxX - minX + 1, maxY - minY + 1, maxZ - minZ + 1];

      _clusterOffset = new int[3];

      // The offset moves the lowest cell index to zero; GetCluster adds it to every floored
      // coordinate.
      _clusterOffset[0] = -minX;
      _clusterOffset[1] = -minY;
      _clusterOffset[2] = -minZ;
    }

    /// <summary>
    /// Get cluster.
    /// </summary>
    /// <param name="v">The vertex.</param>
    /// <returns>Cluster that contains (should contain) this vertex.</returns>
    private VertexCluster GetCluster(Vector3D v)
    {
      // Vertices outside the LOD 0 bounding box would index outside the grid.
      int x = (int)Math.Floor(v.X / _gridSize) + _clusterOffset[0];
      int y = (int)Math.Floor(v.Y / _gridSize) + _clusterOffset[1];
      int z = (int)Math.Floor(v.Z / _gridSize) + _clusterOffset[2];

      if (_clusterGrid[x, y, z] == null)
      {
        _clusterGrid[x, y, z] = new VertexCluster();
      }

      return _clusterGrid[x, y, z];
    }

    /// <summary>
    /// Apply modifications of clustering to model.
    /// </summary>
    /// <param name="toLod">LOD to process.</param>
    private void UpdateModel(int toLod)
    {
      double total = _clusterGrid.Length;
      int i = 0;

      foreach (VertexCluster cluster in _clusterGrid)
      {
        if (cluster == null)
        {
          continue;
        }

        i++;
        RaiseProgressEvent(0.7 + ((i / total) * 0.3), 500);

        // Every vertex in the cluster is moved to the cluster's single position, which collapses
        // triangles into fewer distinct points.
        Vector3D clusteredVertex = cluster.ClusteredVertex();
        List<ModelPart> parts = _objectModel.ModelPartList;
        foreach (VertexGrade vg in cluster.Vertices)
        {
          foreach (MeshPart m in parts.Where(p => p.Lod == toLod))
          {
            m.UpdatePosition(vg.Vertex, clusteredVertex);
          }
        }
      }
    }
  }

  /// <summary>
  /// A vertex and its grade.
  /// </summary>
  public class VertexGrade
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="VertexGrade"/> class, having a vertex and a grade.
    /// </summary>
    /// <param name="v">Vertex.</param>
    public VertexGrade(Vector3D v)
    {
      Vertex = v;
      Grade = 0;
    }

    /// <summary>
    /// Gets the comparison that orders by grade.
    /// </summary>
    public static Comparison<VertexGrade> GradeComparison { get; } = (v1, v2) => v1.Grade.CompareTo(v2.Grade);

    /// <summary>
    /// Gets the vertex.
    /// </summary>
    public Vector3D Vertex { get; }

    /// <summary>
    /// Gets or sets the grade.
    /// </summary>
    public double Grade { get; set; }
  }
}
