/*
 * Holds a rectangle to place on a texture, plus optional side and top buffers and a
 * semantic-offset flag.
 */
using System.Drawing;

namespace EvviRex.Object.Building
{
    public class RequestedMapping : BasedMapping
    {
        /// <summary>
        /// Both buffers stay 0 unless the three-argument constructor sets them, and zero buffers
        /// passed to BuffersSatisfied skip its checks.
        /// </summary>
        public float SideBuffer { get; set; }
        public float TopBuffer { get; set; }
        public bool ApplySemanticOffset { get; set; } = true;

        public RequestedMapping(RectangleF rectangle) : base(rectangle)
        {
        }

        public RequestedMapping(RectangleF rectangle, float sideBuffer, float topBuffer) : base(rectangle)
        {
            SideBuffer = sideBuffer;
            TopBuffer = topBuffer;
        }
        public RequestedMapping(float x, float y, float width, float height) : base(x, y, width, height)
        {
        }
    }
}
