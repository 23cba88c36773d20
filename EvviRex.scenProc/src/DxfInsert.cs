using System;
using System.Collections.Generic;
using EvviRex.Utils;
using EvviRex.ObjectModel3D;

namespace EvviRex.scenProc
{
  /// <summary>
  /// DXF Insert, used for tree shapes
  /// </summary>
  public class DxfInsert : DxfFeature
  {
    /// <summary>
    /// Returns the parsed geometries and related attribute values
    /// </summary>
    /// <param name="polylineAsPolygon"></param>
    /// <returns>the parsed geometries and related attribute values</returns>
    public override List<BaseFeature> GetGeometries(bool polylineAsPolygon)
    {
      // Inserts produce no geometry here; callers use the block name, offset, rotation and scale
      // instead.
      List<BaseFeature> res = new List<BaseFeature>();

      return res;
    }

    /// <summary>
    /// Returns the block name, used for symbol shapes
    /// </summary>
    /// <returns></returns>
    public string GetBlockName()
    {
      return GetAttributeValue(2);
    }

    /// <summary>
    /// Returns the rotation angle
    /// </summary>
    /// <returns>the rotation angle</returns>
    public double GetRotationAngle()
    {
      // Group 50 is read as a rotation value, with no unit conversion applied.
      return Converter.ToDouble(GetAttributeValue(50));
    }

    /// <summary>
    /// The position offset
    /// </summary>
    /// <returns>The position offset</returns>
    public Vector3d GetOffset()
    {
      return new Vector3d(Converter.ToDouble(GetAttributeValue(10)),
        Converter.ToDouble(GetAttributeValue(20)), 0);
    }

    /// <summary>
    /// Return the 3d scale
    /// </summary>
    /// <returns>The 3d scale</returns>
    public Vector3d GetScale()
    {
      // The scale factors default to "1" when groups 41–43 are absent, so a missing axis keeps its
      // size.
      double x = Converter.ToDouble(GetAttributeValue(41, "1"));
      double y = Converter.ToDouble(GetAttributeValue(42, "1"));
      double z = Converter.ToDouble(GetAttributeValue(43, "1"));

      return new Vector3d(x, y, z);
    }

  }
}
