/*
 * Names mouse events as single bits of a 32-bit flag set so they can be combined, with composite
 * masks at the end for each button and the wheel.
 */
namespace EvviRex.FSUtils
{
    public enum MouseRectMouseFlags : uint
    {
        RightSingle = 0x80000000U,
        MiddleSingle = 0x40000000U,
        LeftSingle = 0x20000000U,
        RightDouble = 0x10000000U,
        MiddleDouble = 0x8000000U,
        LeftDouble = 0x4000000U,
        RightDrag = 0x2000000U,
        MiddleDrag = 0x1000000U,
        LeftDrag = 0x800000U,
        Move = 0x400000U,
        DownRepeat = 0x200000U,
        RightRelease = 0x80000U,
        MiddleRelease = 0x40000U,
        LeftRelease = 0x20000U,
        WheelFlip = 0x10000U,
        WheelSkip = 0x8000U,
        WheelUp = 0x4000U,
        WheelDown = 0x2000U,
        MoveRepeat = 0x1000U,
        Leave = 0x800U,
        GetAll = 0x400U,
        /// <summary>
        /// The double-click bit is not part of this mask: 0x20000000 | 0x800000 | 0x20000 gives
        /// 0x20820000.
        /// </summary>
        LeftAll = (LeftSingle | LeftDrag | LeftRelease),
        RightAll = (RightSingle | RightDrag | RightRelease),
        MiddleAll = (MiddleSingle | MiddleDrag | MiddleRelease),
        /// <summary>
        /// Equals 0x6000, so WheelFlip and WheelSkip are excluded.
        /// </summary>
        Wheel = (WheelDown | WheelUp)
    }
}
