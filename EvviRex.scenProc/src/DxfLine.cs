/*
 * Builds a two-vertex LineFeature from start codes 10/20 and end codes 11/21, with z left at its
 * default, and adds WIDTH from code 39 when present.
 */
using System;
using System.Collections.Generic;
using EvviRex.ObjectModel3D;
using EvviRex.Utils;

namespace EvviRex.scenProc
{
  /// <summary>
  /// Represents a DXF line
  /// </summary>
  class DxfLine : DxfFeature
  {
    /// <summary>
    /// Parse the geometries and attribute values
    /// </summary>
    /// <param name="polylineAsPolygon"></param>
    /// <returns></returns>
    public override List<BaseFeature> GetGeometries(bool polylineAsPolygon)
    {
      List<BaseFeature> res = new List<BaseFeature>();

      // The same object is stored in the inherited feature field and returned, so the later
      // AddVertex and AddAttribute calls fill the returned line.
      feature = new LineFeature();
      res.Add(feature);

      // process coordinates
      Vector3d vertex = new Vector3d();
      vertex.x = Converter.ToDouble(GetAttributeValue(10));
      vertex.y = Converter.ToDouble(GetAttributeValue(20));

      feature.AddVertex(vertex);

      Vector3d vertex2 = new Vector3d();
      vertex2.x = Converter.ToDouble(GetAttributeValue(11));
      vertex2.y = Converter.ToDouble(GetAttributeValue(21));

      feature.AddVertex(vertex2);

      // GetAttributeValue yields null when code 39 is absent, and then no WIDTH attribute is
      // added.
      if (GetAttributeValue(39) != null)
        feature.AddAttribute("WIDTH", GetAttributeValue(39));

      AddCommonAttributes();

      return res;
    }

  }
}
