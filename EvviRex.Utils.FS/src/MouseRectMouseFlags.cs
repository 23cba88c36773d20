/*
 * Defines mouse event bit flags, each a single bit from bit 31 down to bit 10, so several can be
 * OR-ed into one uint value, plus named combinations of them.
 */
namespace EvviRex.Utils.FS
{
	/// <summary>
	/// The uint base is needed because RightSingle is 2147483648 (bit 31), which does not fit in
	/// int.
	/// </summary>
	public enum MouseRectMouseFlags : uint
	{
		//Flags
		RightSingle = 2147483648,
		MiddleSingle = 1073741824,
		LeftSingle = 536870912,
		RightDouble = 268435456,
		MiddleDouble = 134217728,
		LeftDouble = 67108864,
		RightDrag = 33554432,
		MiddleDrag = 16777216,
		LeftDrag = 8388608,
		Move = 4194304,
		DownRepeat = 2097152,
		RightRelease = 524288,
		MiddleRelease = 262144,
		LeftRelease = 131072,
		WheelFlip = 65536,
		WheelSkip = 32768,
		WheelUp = 16384,
		WheelDown = 8192,
		MoveRepeat = 4096,
		Leave = 2048,
		GetAll = 1024,

		//Combinations
		LeftAll = LeftSingle | LeftDrag | LeftRelease,
		RightAll = RightSingle | RightDrag | RightRelease,
		MiddleAll = MiddleSingle | MiddleDrag | MiddleRelease,
		/// <summary>
		/// Covers only WheelUp and WheelDown, not WheelFlip or WheelSkip.
		/// </summary>
		Wheel = WheelUp | WheelDown
	}
}
