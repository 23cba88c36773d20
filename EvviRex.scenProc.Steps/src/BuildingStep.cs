namespace EvviRex.scenProc.Steps;
using System;
using System.Collections.Generic;
using EvviRex.Geometry;
using EvviRex.scenProc.DataModel;
using EvviRex.Utils;

/// <summary>
/// A base class that has basic functions for building steps.
/// </summary>
/// <param name="name">
/// The name of the step.
/// </param>
/// <param name="purpose">
/// The purpose of the step.
/// </param>
/// <param name="numberAllowedAttributes">
/// The number of allowed attributes that can be specified for this step.
/// Each entry in the list gets validated against that number. 
/// </param>
/// <param name="splitGridRequirement">
/// The requirement that the step has to run correctly.
/// </param>
public abstract class BuildingStep(string name, string purpose, int[] numberAllowedAttributes, SplitGridRequirement splitGridRequirement = SplitGridRequirement.None) : ProcStep(name, purpose, numberAllowedAttributes, splitGridRequirement, ProcStepStatus.Normal, "None")
{
    /// <summary>
    /// Expects an argument of the form MAXRATIO=value; without an '=' there is no vals[1] to parse.
    /// </summary>
    internal static void ParseMaxRatio(string argument, out bool doMaxRatio, out double maxRatio)
    {
        doMaxRatio = argument.Contains("MAXRATIO");
        string[] vals = argument.Split('=');
        maxRatio = doMaxRatio ? Converter.ToDouble(vals[1]) : 0;
    }

    internal static List<BaseFeature> GetBuildingPolygons(List<BaseFeature> polyFeats, bool doMaxRatio, double maxRatio)
    {
        List<BaseFeature> building = [];
        foreach (BaseFeature feat in polyFeats)
        {
            PolygonFeature poly = feat as PolygonFeature;
            // Vertices 1 and 3 are taken as the two neighbours of vertex 0, so the minimum area
            // polygon is treated as a four-corner rectangle.
            Polygon minAreaPoly = poly.GetMinimumAreaPolygon();
            if (doMaxRatio)
            {
                // Create edges
                Vector3D corner = minAreaPoly.GetVertex(0).Coor;
                Vector3D ab = minAreaPoly.GetVertex(1).Coor;
                Vector3D ad = minAreaPoly.GetVertex(3).Coor;
                double lenAB = (ab - corner).Length();
                double lenAD = (ad - corner).Length();
                // Example: AB 30, AD 10 and maxRatio 1.5 give ratio 3, so num = ceil(30 / 15) = 2
                // pieces of 15 by 10.
                double ratio = lenAB / lenAD;
                if (ratio > maxRatio)
                {
                    // Subdivide along long dimension
                    int num = Convert.ToInt32(Math.Ceiling(lenAB / (maxRatio * lenAD)));
                    Vector3D edgeAB = (ab - corner) / num;
                    Vector3D edgeAD = ad - corner;
                    for (int i = 0; i < num; ++i)
                    {
                        // The first vertex is repeated to close the ring.
                        PolygonFeature sub = new([corner + i * edgeAB, corner + (i + 1) * edgeAB, corner + (i + 1) * edgeAB + edgeAD, corner + i * edgeAB + edgeAD, corner + i * edgeAB]);
                        // Every piece keeps the attributes of the original footprint.
                        poly.CopyAttributesTo(sub);
                        building.Add(sub);
                    }
                }
                else if (ratio < 1 / maxRatio)
                {
                    // Subdivide along long dimension
                    int num = Convert.ToInt32(Math.Ceiling(lenAD / (maxRatio * lenAB)));
                    Vector3D edgeAB = ab - corner;
                    Vector3D edgeAD = (ad - corner) / num;
                    for (int i = 0; i < num; ++i)
                    {
                        PolygonFeature sub = new([corner + i * edgeAD, corner + i * edgeAD + edgeAB, corner + (i + 1) * edgeAD + edgeAB, corner + (i + 1) * edgeAD, corner + i * edgeAD]);
                        poly.CopyAttributesTo(sub);
                        building.Add(sub);
                    }
                }
                else
                {
                    // Within the allowed ratio the original feature is kept, not its minimum area
                    // polygon.
                    building.Add(feat);
                }
            }
            else
            {
                building.Add(feat);
            }
        }
        return building;
    }
}
