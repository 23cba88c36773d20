/*
 * Converts between LOD values and switch distances using the radius of bounding box 0, the
 * configured field of view and screen resolution, and between LOD values and minimum sizes as a
 * percentage of vertical resolution; neighbouring LODs follow the order GetLods returns.
 */
namespace EvviRex.Object.DataModel;

public class LodCalculator
{
    private readonly ObjectModel _objectModel;

    public LodCalculator(ObjectModel obj)
        => _objectModel = obj;

    public double GetSwitchInDistance(int lod)
    {
        double radius = _objectModel.GetBoundingBox(0, false).Radius;
        int prevLod = GetPreviousLod(lod);
        int horizontalResolution = ScreenResolution.GetHorizontalResolution(ObjectModel3DSettings.Default.LodResolution);
        // Distance at which the radius spans lod pixels: with FOV 45 and width 1000, lod 100 gives
        // 4.5 degrees, about 0.0785 radians, so radius 10 yields about 128.
        double switchIn = radius / Math.Atan(lod * ObjectModel3DSettings.Default.LodFov * Math.PI / horizontalResolution / 180.0);
        double switched = radius / Math.Atan(prevLod * ObjectModel3DSettings.Default.LodFov * Math.PI / horizontalResolution / 180.0);

        // The first LOD switches in at ten times its own distance; others at the midpoint between
        // their distance and the previous LOD's.
        return prevLod == -1 ? switchIn * 10 : (switchIn + switched) / 2;
    }

    public double GetSwitchOutDistance(int lod)
    {
        double radius = _objectModel.GetBoundingBox(0, false).Radius;
        int nextLod = GetNextLod(lod);
        int horizontalResolution = ScreenResolution.GetHorizontalResolution(ObjectModel3DSettings.Default.LodResolution);
        double switchIn = radius / Math.Atan(lod * ObjectModel3DSettings.Default.LodFov * Math.PI / horizontalResolution / 180.0);
        double switched = radius / Math.Atan(nextLod * ObjectModel3DSettings.Default.LodFov * Math.PI / horizontalResolution / 180.0);

        // The last LOD never switches out, signalled by 0.
        return nextLod == -1 ? 0 : (switchIn + switched) / 2;
    }

    private int GetNextLod(int lod)
    {
        List<int> lods = _objectModel.GetLods(true, null, false, NodeRepresentation.External);
        int i = lods.IndexOf(lod);
        int nextLod = -1;
        if (lods.Count > 1 && i != lods.Count - 1)
            nextLod = lods[i + 1];
        return nextLod;
    }

    private int GetPreviousLod(int lod)
    {
        List<int> lods = _objectModel.GetLods(true, null, false, NodeRepresentation.External);
        int i = lods.IndexOf(lod);
        int prevLod = -1;
        // The first entry, or a lod not in the list, has no previous LOD and yields -1.
        if (lods.Count > 1 && i > 0)
            prevLod = lods[i - 1];
        return prevLod;
    }

    public int GetLod(double switchIn, double switchOut)
    {
        double radius = _objectModel.GetBoundingBox(0, false).Radius;
        double distance = (switchIn + switchOut) / 2;
        int horizontalResolution = ScreenResolution.GetHorizontalResolution(ObjectModel3DSettings.Default.LodResolution);
        // Inverts the distance formula at the midpoint of switch-in and switch-out, truncating
        // toward zero.
        return (int)(Math.Tan(radius / distance) * horizontalResolution * 180 / (ObjectModel3DSettings.Default.LodFov * Math.PI));
    }

    public static int MinimumSizeToLod(int size)
    {
        int verticalResolution = ScreenResolution.GetVerticalResolution(ObjectModel3DSettings.Default.LodResolution);
        // With vertical resolution 1080, size 10 gives 108; never below 1.
        return Math.Max(1, size * verticalResolution / 100);
    }

    public static int LodToMinimumSize(int lod, bool limitBasedOnVertexCount = false, int vertexCount = 0)
    {
        int verticalResolution = ScreenResolution.GetVerticalResolution(ObjectModel3DSettings.Default.LodResolution);
        // Integer division rounds down, so lod 108 at 1080 lines maps back to 10.
        int min = lod * 100 / verticalResolution;
        if (limitBasedOnVertexCount)
        {
            int calcMin = GetMinSizeFromVertices(vertexCount);
            min = Math.Max(min, calcMin);
        }
        return min;
    }

    public static int GetMinSizeFromVertices(int vertices)
    {
        const double minimumVertices = 275;
        double normalized = vertices - minimumVertices;
        // At or below 275 vertices the result is 0; a million gives 200, and 250275 gives about
        // 100.
        return normalized > 0 ? Convert.ToInt32(200.0 * Math.Sqrt(normalized / (1000000 - minimumVertices))) : 0;
    }
}
