using System;
using System.Collections.Generic;
using EvviRex.ObjectModel3D;
using EvviRex.Utils;

namespace EvviRex.scenProc
{
  /// <summary>
  /// Represents a DxF polyline
  /// </summary>
  public class DxfPolyline : DxfFeature
  {
    /// <summary>
    /// Parse the geometries and attribute values
    /// </summary>
    /// <param name="polylineAsPolygon"></param>
    /// <returns></returns>
    public override List<BaseFeature> GetGeometries(bool polylineAsPolygon)
    {
      List<BaseFeature> res = new List<BaseFeature>();

      // A set closed bit (1) in flag 70 gives a polygon, and polylineAsPolygon is ignored.
      int flags;
      if (int.TryParse(GetAttributeValue(70), out flags) && (flags & 1) == 1)
        feature = new PolygonFeature(); // explicitly defined to be a polygon
      else
        feature = new LineFeature();

      res.Add(feature);

      foreach (Vector3d v in GetVertices())
      {
        feature.AddVertex(v);
      }

      AddCommonAttributes();

      return res;
    }

    /// <summary>
    /// Returns a list of polyline vertices
    /// </summary>
    /// <returns></returns>
    private List<Vector3d> GetVertices()
    {
      List<Vector3d> res = new List<Vector3d>();
      bool foundVertex = false;
      Vector3d vertex = new Vector3d();

      foreach (DxfCommand c in commands)
      {
        // Coordinates before the first VERTEX record belong to the POLYLINE header and are
        // skipped.
        if (c.Id == 0 && c.Value == "VERTEX")
          foundVertex = true;
        else if (c.Id == 10 && foundVertex != false)
        {
          vertex = new Vector3d();
          vertex.x = Converter.ToDouble(c.Value);
          res.Add(vertex);
        }
        else if (c.Id == 20)
        {
          if (foundVertex)
            vertex.y = Converter.ToDouble(c.Value);
        }
      }
      return res;
    }
    
  }
}
