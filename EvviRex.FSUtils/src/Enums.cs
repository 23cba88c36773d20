/*
 * Enumerations for mouse rectangles: what a rectangle does and which cursor it shows. Each member
 * carries a DescriptionAttribute text that can be read through reflection.
 */
using System.ComponentModel;

namespace EvviRex.FSUtils
{
    /// <summary>
    /// Members start at 1, so the default value 0 of an unset field matches no named member.
    /// </summary>
    public enum MouseRectFunction
    {
        [Description("This rect sends the language code to Xto")]
        Language = 0x0001,
        [Description("These mouserects define drag rectangles for panels")]
        Drag = 0x0002,
        [Description("Like drag rectangles, this steps x times when you click them")]
        DragSteps = 0x0003,
    }

    /// <summary>
    /// MouseCursorNumbers
    /// </summary>
    public enum MouseRectCursor
    {
        /// <summary>
        /// None takes -1 so that Normal keeps 0 and is what an unset cursor field holds.
        /// </summary>
        [Description("No cursor (used for drag mouserects)")]
        None = -1,
        [Description("Normal arrow")]
        Normal = 0,
        [Description("Arrow up")]
        UpArrow = 1,
        [Description("Arrow down")]
        DownArrow = 2,
        [Description("Arrow left")]
        LeftArrow = 3,
        [Description("Arrow right")]
        RightArrow = 4,
        [Description("Mouse hand")]
        Hand = 5,
        [Description("Crosshair")]
        Crosshair = 6,
        [Description("Grab circle (used for drag mouserects)")]
        Grab = 7
    }
}
