/*
 * Defines two enumerations: kinds of animation, and axis orders for rotations, each intrinsic or
 * extrinsic.
 */
namespace EvviRex.ObjectModel3D
{
	public enum AnimationType
	{
		Rotation=0,Position=2,Event=3
	}

	public enum AxisRotationOrder
	{
        /// <summary>
        /// Values count up from zero, and each axis order lists its intrinsic form before its
        /// extrinsic one.
        /// </summary>
        XYZ_Intrinsic=0, XYZ_Extrinsic, XZY_Intrinsic, XZY_Extrinsic, YXZ_Intrinsic, YXZ_Extrinsic, 
		YZX_Intrinsic, YZX_Extrinsic, ZXY_Intrinsic, ZXY_Extrinsic, ZYX_Intrinsic, ZYX_Extrinsic
	}
}
