/*
 * Maps selected features from a local planar system to longitude and latitude, using a separate
 * linear map for X and for Y fitted through two pairs of reference points. Process solves for the
 * scale and offset once, then applies them to each vertex of every filtered feature, with cells
 * handled in parallel.
 */
namespace EvviRex.scenProc.Steps;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvviRex.Geometry;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;
using EvviRex.Utils;

/// <summary>
/// Linearly calibrate features in a linear fashion.
/// </summary>
public class CalibrateFeatures: ProcStep
{
    public CalibrateFeatures() : base("CalibrateFeatures", "Calibrate features linearly based on the given reference points.", [5], SplitGridRequirement.None, ProcStepStatus.Normal, "None")
    {
        AddArgumentDefinition(StepArgumentType.Filter, "filter", "Filter to select features to calibrate.");
        AddArgumentDefinition(StepArgumentType.Number2, "x1;y1", "First point in the origional coordinate system.");
        AddArgumentDefinition(StepArgumentType.Number2, "x2;y2", "Second point in the origional coordinate system.");
        AddArgumentDefinition(StepArgumentType.Number2, "lon1;lat1", "First point in WGS84 geodetic coordinates.");
        AddArgumentDefinition(StepArgumentType.Number2, "lon2;lat2", "Second point in WGS84 geodetic coordinates.");
    }

    public override void Process(List<GridCell> cells, string[] arguments)
    {
        string filter = arguments[0];
        string xy1 = arguments[1];
        string xy2 = arguments[2];
        string lola1 = arguments[3];
        string lola2 = arguments[4];

        Vector3D v1 = CreateVector(xy1);
        Vector3D v2 = CreateVector(xy2);
        Vector3D lola1V = CreateVector(lola1);
        Vector3D lola2V = CreateVector(lola2);

        // The two reference points must differ in both X and Y, or the scale divides by zero. For
        // example, x1=0, x2=100, lon1=4 and lon2=5 give scale.X=0.01 and translate.X=4, so x=50
        // maps to 4.5.
        Vector3D scale = (lola2V - lola1V) / (v2 - v1);
        Vector3D translate = lola1V - v1 * scale;
        int curCell = 0;
        int numCell = cells.Count;
        FilterEvaluator filterEval = new(filter, FilterEvaluator.FilterObjectType.Feature);
        Parallel.ForEach(cells,
            cell =>
            {
                RaiseProgressMessage(Convert.ToDouble(curCell) / Convert.ToDouble(numCell), "Placing point features");
                ++curCell;
                foreach (BaseFeature feature in cell.FilteredFeatures(filterEval))
                {
                    for (int i = 0; i < feature.NumberOfVertices(); ++i)
                    {
                        // Only X and Y are mapped; Z stays as it was.
                        Vector3D vertex = feature.GetVertex(i);
                        // Apply transform
                        vertex.X = vertex.X * scale.X + translate.X;
                        vertex.Y = vertex.Y * scale.Y + translate.Y;
                    }
                }
            });
    }

    /// <summary>
    /// Parses a semicolon-separated pair into X and Y, leaving Z at its default. A string without a
    /// semicolon fails on splitP[1].
    /// </summary>
    private static Vector3D CreateVector(string pos)
    {
        string[] splitP = pos.Split(';');
        return new Vector3D() { X = Converter.ToDouble(splitP[0]), Y = Converter.ToDouble(splitP[1])};
    }
}
