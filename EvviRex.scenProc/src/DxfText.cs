/*
 * Turns a DXF text entity into a PointFeature at its insertion point (codes 10/20), carrying the
 * common attributes and the string from code 1 as TEXT.
 */
using System;
using System.Collections.Generic;
using EvviRex.ObjectModel3D;
using EvviRex.Utils;

namespace EvviRex.scenProc
{
  /// <summary>
  /// A DxF text feature
  /// </summary>
  public class DxfText : DxfFeature
  {
    /// <summary>
    /// Returns the geometries
    /// </summary>
    /// <param name="polylineAsPolygon"></param>
    /// <returns></returns>
    public override List<BaseFeature> GetGeometries(bool polylineAsPolygon)
    {
      List<BaseFeature> res = new List<BaseFeature>();

      feature = new PointFeature();
      res.Add(feature);

      // process coordinates
      Vector3d vertex = new Vector3d();

      // Only x and y are read; z stays at the Vector3d default.
      vertex.x = Converter.ToDouble(GetAttributeValue(10));
      vertex.y = Converter.ToDouble(GetAttributeValue(20));

      feature.AddVertex(vertex);
      AddCommonAttributes();

      feature.AddAttribute("TEXT", GetAttributeValue(1));

      return res;
    }

  }
}
