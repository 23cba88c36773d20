using System.Drawing;

namespace EvviRex.Object.Building
{
    /// <summary>
    /// A texture region in 0 to 1 texture units; base of the requested and the resulting mapping.
    /// </summary>
    public class BasedMapping
    {
        public RectangleF Rectangle { get; set; }

        public float X => Rectangle.X;
        public float Y => Rectangle.Y;
        public float Width => Rectangle.Width;
        public float Height => Rectangle.Height;

        public BasedMapping(RectangleF rectangle)
        {
            Rectangle = rectangle;
        }

        public BasedMapping(float x, float y, float width, float height) : this(new RectangleF(x, y, width, height))
        {
        }

        public BasedMapping(BasedMapping mapping) : this(mapping.Rectangle)
        {
        }
    }
}
