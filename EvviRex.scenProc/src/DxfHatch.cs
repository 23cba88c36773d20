/*
 * Converts a DXF hatch's group-code commands into one PolygonFeature per boundary, tagged with
 * layer, handle and type. CreateFeatures walks the commands once. Code 92 opens a new polygon in
 * the inherited feature field, and each code 72 passes its index to a helper that reads the
 * commands after it and appends vertices to that polygon. The line, arc and polyline helpers
 * record their last point in lastPos, which the arc helper uses to choose its direction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRex.Interfaces;
using EvviRex.Utils;
using EvviRex.ObjectModel3D;

namespace EvviRex.scenProc
{
  /// <summary>
  /// A DXF HATCH feature converter
  /// </summary>
  public class DxfHatch : DxfFeature
  {
    /// <summary>
    /// Holds the last point added by a line, arc or polyline edge. It is never reset, so it carries
    /// over from one boundary to the next.
    /// </summary>
    private Vector3d lastPos;

    /// <summary>
    /// Returns the geometries of the current feature
    /// </summary>
    /// <param name="polylineAsPolygon">Flag to indicate whether a polyline should be
    /// converted to a polygon.</param>
    /// <returns>The geometry. in case of a polyline a polyline geometry</returns>
    public override List<BaseFeature> GetGeometries(bool polylineAsPolygon)
    {
      List<BaseFeature> res = CreateFeatures();

      foreach (BaseFeature f in res)
      {
        f.AddAttribute("LAYER", GetLayer());
        f.AddAttribute("HANDLE", GetAttributeValue(5));
        // Keeps whatever ToString() returns, minus the namespace prefix.
        f.AddAttribute("DXFTYPE", this.ToString().Replace("EvviRex.scenProc.", ""));
      }

      return res;
    }

    private List<BaseFeature> CreateFeatures()
    {
      Dictionary<BaseFeature, int> polygons = new Dictionary<BaseFeature, int>();

      // Holds the colour from code 62, which is copied onto every boundary opened after it.
      string color = string.Empty;
      // Once a polyline boundary has been seen, every later code 72 in this hatch goes to
      // CreatePolyLine, whatever its value.
      bool possibleMultiPolygon = false;
      int currentBoundaryVertices = 0;
      int i;
      // The helpers take i by value, so this loop revisits the commands they consumed. Codes 10,
      // 20, 42 and 93 match no branch here.
      for (i = 0; i < commands.Count; i++)
      {
        DxfCommand c = commands[i];
        if (c.Id == 62)
          color = c.Value;
        else if (c.Id == 92)
        {
          currentBoundaryVertices = Convert.ToInt32(c.Value);

          // Every edge helper writes into this polygon until the next code 92 replaces it.
          feature = new PolygonFeature();
          if (color != string.Empty)
            feature.AddAttribute("COLOR", color);
          
          polygons.Add(feature, currentBoundaryVertices);
        }
        else if (c.Id == 72)
        {
          if (Convert.ToInt32(c.Value) == 0 || possibleMultiPolygon == true)
          {
            CreatePolyLine(i);
            possibleMultiPolygon = true;
          }
          else if (Convert.ToInt32(c.Value) == 1)
          {
            CreateLineEdge(i);
          }
          else if (Convert.ToInt32(c.Value) == 2)
          {
            CreateArcEdge(i);
          }
          else if (Convert.ToInt32(c.Value) == 3)
            CreateEllipseEdge(i);
          else
            Console.WriteLine("Unsupported DXF hatch type {0}", 
              c.Value);
        }
      }

      List<BaseFeature> res = new List<BaseFeature>();
      foreach (KeyValuePair<BaseFeature, int> item in polygons)
      {
        PolygonFeature feat = item.Key as PolygonFeature;
        // Boundaries left with no vertices after Optimize are dropped.
        feat.Optimize();
        if (feat.NumberOfVertices() > 0)
          res.Add(feat);
      }

      return res;

    }

    private void CreateArcEdge(int i)
    {
      // Reads the six commands after code 72 as centre x, centre y, radius, start angle, end angle
      // and direction flag, so they must follow in that order.
      Vector3d center = new Vector3d(Converter.ToDouble(commands[i + 1].Value),
        Converter.ToDouble(commands[i + 2].Value),
        0);

      double radius = Converter.ToDouble(commands[i + 3].Value);

      double start = Converter.ToDouble(commands[i + 4].Value);
      double end = Converter.ToDouble(commands[i + 5].Value);
      int counter = Convert.ToInt32(commands[i + 6].Value);

      Vector3d p1;
      LineFeature lf;
      if (counter == 1)
      {
        lf =LineFeature.CreateCurvedPolyLine(center, radius, start, end);
      }
      else
      {
        // When the flag is not 1, the angles are negated and swapped, so 30..90 becomes -90..-30.
        lf = LineFeature.CreateCurvedPolyLine(center, radius, -end, -start);
      }

      // An arc running from (0,5) to (5,0) after an edge ending at (5,0) starts 7.07 away, so it
      // is reversed and walked from (5,0).
      if (lastPos != null && (lf.GetVertex(0) - lastPos).Length() > 0.001)
        lf.Reverse();

      for (int v = 0; v < lf.NumberOfVertices(); v++)
      {
        p1 = lf.GetVertex(v);
        feature.AddVertex(p1);
        lastPos = p1;
      }

    }

    private void CreateEllipseEdge(int i)
    {
      // Reads the centre, major-axis end, axis ratio and start and end parameters. The result is
      // neither reversed nor recorded in lastPos.
      Vector3d center = new Vector3d(Converter.ToDouble(commands[i + 1].Value),
      Converter.ToDouble(commands[i + 2].Value),
      0);

      Vector3d mainAxisEndPos = new Vector3d(Converter.ToDouble(commands[i + 3].Value),
        Converter.ToDouble(commands[i + 4].Value),
        0);

      double mainToMinorAxisRatio = Converter.ToDouble(commands[i + 5].Value);

      double start = Converter.ToDouble(commands[i + 6].Value);
      double end = Converter.ToDouble(commands[i + 7].Value);
      int counter = Convert.ToInt32(commands[i + 8].Value);

      LineFeature lf =LineFeature.CreateCurvedPolyLine(center, mainAxisEndPos, mainToMinorAxisRatio, start, end);
 
      for (int v = 0; v < lf.NumberOfVertices(); v++)
        feature.AddVertex(lf.GetVertex(v));
    }

    private void CreateLineEdge(int i)
    {
      Vector3d p1 = new Vector3d(Converter.ToDouble(commands[i + 1].Value),
        Converter.ToDouble(commands[i + 2].Value),
        0);

      Vector3d p2 = new Vector3d(Converter.ToDouble(commands[i + 3].Value),
        Converter.ToDouble(commands[i + 4].Value),
        0);

      feature.AddVertex(p1);
      feature.AddVertex(p2);
      lastPos = p2;
    }

    private void CreatePolyLine(int i)
    {
      bool continueProcessing = true;
      int verticesLeftToRead = 0;

      double bulge = 0;

      Vector3d vertex = new Vector3d();

      // Reads until the code 93 count of vertices is used up or the commands run out. Without a
      // preceding 93, the count goes below zero and reading runs to the end.
      while (continueProcessing == true && i < commands.Count - 1)
      {
        i++;
        DxfCommand c = commands[i];

        if (c.Id == 93)
          verticesLeftToRead = Convert.ToInt32(c.Value);
        else if (c.Id == 10)
        {
          vertex = new Vector3d();
          vertex.x = Converter.ToDouble(c.Value);
        }
        else if (c.Id == 20)
        {
          vertex.y = Converter.ToDouble(c.Value);

          // A bulge replaces the straight step from the last added vertex with a curve. It is not
          // reset, so a 42 read after vertex A curves both A-B and B-C.
          if (bulge != 0)
          {
            Vector3d prevVertex = feature.GetVertex(feature.NumberOfVertices() - 1);
            LineFeature lf =LineFeature.CreateCurvedPolyLine(prevVertex, vertex, bulge);
            for (int v =0; v < lf.NumberOfVertices(); v++)
            {
              Vector3d p1 = lf.GetVertex(v);
              feature.AddVertex(p1);
              lastPos = p1;
            }
          }
          else
          {
            feature.AddVertex(vertex);
            lastPos = vertex;
          }

          verticesLeftToRead--;
          if (verticesLeftToRead == 0)
            continueProcessing = false;
        }
        else if (c.Id == 42)
        {
          bulge = Converter.ToDouble(c.Value);
        }

      }

    }

  }
}
