/*
 * Bit flags for mouse actions, meant to be combined with bitwise OR; the last four members are
 * ready-made combinations.
 */
using System.Windows.Forms;

namespace EvviRex.Utils
{
    /// <summary>
    /// The uint base is needed because RightSingle uses the top bit, 0x80000000.
    /// </summary>
    public enum MouseRectMouseFlags : uint
    {
        RightSingle = 0x80000000,
        MiddleSingle = 0x40000000,
        LeftSingle = 0x20000000,

        RightDouble = 0x10000000,
        MiddleDouble = 0x8000000,
        LeftDouble = 0x4000000,

        RightDrag = 0x2000000,
        MiddleDrag = 0x1000000,
        LeftDrag = 0x800000,

        Move = 0x400000,
        DownRepeat = 0x200000,

        RightRelease = 0x80000,
        MiddleRelease = 0x40000,
        LeftRelease = 0x20000,

        WheelFlip = 0x10000,
        WheelSkip = 0x8000,
        WheelUp = 0x4000,
        WheelDown = 0x2000,

        MoveRepeat = 0x1000,
        Leave = 0x800,
        GetAll = 0x400,
        /// <summary>
        /// LeftSingle | LeftDrag | LeftRelease, leaving out LeftDouble; RightAll and MiddleAll
        /// follow the same pattern.
        /// </summary>
        LeftAll = 0x20820000,
        RightAll = 0x82080000,
        MiddleAll = 0x41040000,
        /// <summary>
        /// WheelUp | WheelDown, without WheelFlip or WheelSkip.
        /// </summary>
        Wheel = 0x6000
    }
}
