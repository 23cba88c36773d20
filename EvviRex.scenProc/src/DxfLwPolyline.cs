using System;
using System.Collections.Generic;
using EvviRex.ObjectModel3D;
using EvviRex.Utils;

namespace EvviRex.scenProc
{
  /// <summary>
  /// Represents a DXF lightweight polyline
  /// </summary>
  public class DxfLwPolyline : DxfFeature
  {
    /// <summary>
    /// Parse the geometries and attribute values
    /// </summary>
    /// <param name="polylineAsPolygon"></param>
    /// <returns></returns>
    public override List<BaseFeature> GetGeometries(bool polylineAsPolygon)
    {
      List<BaseFeature> res = new List<BaseFeature>();

      feature = new LineFeature();

      res.Add(feature);

      List<double> bulges;
      List<Vector3d> points = GetVertices(out bulges);

      bool bulgeDone = false;

      // Each segment starts at points[p]; a bulged segment emits its arc, which ends at
      // points[p+1], so that end point is not added again.
      for (int p = 0; p < points.Count - 1; p++)
      {
        // A bulge pairs with the start vertex of its segment; 0 means a straight segment.
        if (bulges[p] != 0)
        {
          LineFeature lf =LineFeature.CreateCurvedPolyLine(points[p], points[p + 1], bulges[p]);
          for (int v = 0; v < lf.NumberOfVertices(); v++)
          {
            feature.AddVertex(lf.GetVertex(v));
          }
          bulgeDone = true;
        }
        else
        {
          feature.AddVertex(points[p]);
          bulgeDone = false;
        }
      }

      // The final point is appended only when the last segment was straight; with no points at
      // all, indexing would throw.
      if (bulgeDone == false)
        feature.AddVertex(points[points.Count - 1]);


      if (feature.NumberOfVertices() > 0)
        CheckClosedPolyline();

      if (GetAttributeValue(39) != null)
        feature.AddAttribute("WIDTH", GetAttributeValue(39));

      // Group 43 overrides any width already taken from group 39.
      if (GetAttributeValue(43) != null)
        feature.AddAttribute("WIDTH", GetAttributeValue(43));

      AddCommonAttributes();
      CheckExtrusionDirection();

      return res;
    }

    private void CheckExtrusionDirection()
    {
      // A -1 in group 230 means the extrusion normal points along -Z, which mirrors the drawing in
      // x.
      if (Converter.ToDouble(GetAttributeValue(230)) == -1)
      {
        // mirror the x coordinates, as the extrusion direction is along the negative Z axis
        for (int i = 0; i < feature.NumberOfVertices(); i++)
        {
          feature.GetVertex(i).x *=-1;
        }
      }
    }

    private void CheckClosedPolyline()
    {
      // Bit 1 of the flag closes the line, whatever other flag bits are set.
      if (((int)Converter.ToDouble(GetAttributeValue(70), 0) & 1) == 1)
        feature.AddVertex(feature.GetVertex(0));
    }

    /// <summary>
    /// Returns a list of polyline vertices
    /// </summary>
    /// <param name="bulges"></param>
    /// <returns></returns>
    private List<Vector3d> GetVertices(out List<double> bulges)
    {
      bulges = new List<double>();

      List<Vector3d> res = new List<Vector3d>();
      Vector3d vertex = new Vector3d();


      foreach (DxfCommand c in commands)
      {
        if (c.Id == 10)
        {
          vertex = new Vector3d();
          vertex.x = Converter.ToDouble(c.Value);
          res.Add(vertex);
          bulges.Add(0);
        }
        else if (c.Id == 20)
        {
          // Assumes 20 follows its 10; a 20 before any 10 writes to an unlisted vertex.
          vertex.y = Converter.ToDouble(c.Value);
        }
        else if (c.Id == 42)
        {
          // Throws if a 42 comes before any vertex.
          bulges[bulges.Count -1] = Converter.ToDouble(c.Value);
        }
      }
      return res;
    }

  }
}
