/*
 * Declares plain enumerations for rotation orders, normal options, point-in-polygon results,
 * animation kinds, axes and footprint shapes. They carry no behaviour of their own.
 */
namespace EvviRex.Geometry;

public enum AxisRotationOrder
{
    XYZ_Intrinsic,
    XYZ_Extrinsic,
    XZY_Intrinsic,
    XZY_Extrinsic,
    YXZ_Intrinsic,
    YXZ_Extrinsic,
    YZX_Intrinsic,
    YZX_Extrinsic,
    ZXY_Intrinsic,
    ZXY_Extrinsic,
    ZYX_Intrinsic,
    ZYX_Extrinsic,
}

public enum AutoNormalOptions
{
    manual_noarg,
    manual,
    auto,
    autoinner,
    autodown,
    autoup
}

public enum InsidePolygon
{
	Inside,
	Outside,
	OnEdge,
}

public enum AnimationType
{
    /// <summary>
    /// These members have explicit numeric values, so stored or cast integers map by number and not
    /// by position. No member has the value 1.
    /// </summary>
    Any = -1,
    Rotation = 0,
    Position = 2,
    Event = 3,
    Scale = 4,
}
public enum Axis
{
    X, Y, Z,
}

public enum FootprintType
{
	Circle4,
	Circle6,
	Circle8,
	Circle10,
	Circle12,
	Circle16,
	Cross,
	LShape,
	LShapeDissimilarWidth,
	LShapeFlipped,
	RealData3,
	RealData4,
	RealData5,
	RealData6,
	RealData7,
	RealData8,
	RealDataRectangle1,
	RealDataRectangle2,
	Rectangle4Segment,
	RectangleCW,
	RectangleCCW,
	RectangleExtraLong,
	RectangleLong,
	RectangleNarrow,
	RectangleRotated,
	SmallRectangle,
	SmallRectangleExtraVertex,
	Square,
	TShape,
	TShapeMultiple,
	TShapeNarrow,
	TShapeWide
}
