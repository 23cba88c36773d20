/*
 * Holds the outcome of a mapping search: the placed rectangle and whether it is valid.
 */
using System.Drawing;

namespace EvviRex.Object.Building
{
    public class ResultingMapping : BasedMapping
    {
        /// <summary>
        /// FindMappingWithSemantics sets this to false together with the prepared request when no
        /// tried width fits.
        /// </summary>
        public bool Valid { get; }
        public ResultingMapping(bool valid, BasedMapping mapping) : base(mapping)
        {
            Valid = valid;
        }
        public ResultingMapping(bool valid, RectangleF rectangle) : base(rectangle)
        {
            Valid = valid;
        }
        public ResultingMapping(bool valid, float x, float y, float width, float height) : base(x, y, width, height)
        {
            Valid = valid;
        }
    }
}
