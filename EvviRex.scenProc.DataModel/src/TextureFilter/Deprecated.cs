/*
 * Defines placeholder step types that have no input or output connectors and produce no image.
 * Each one reports itself as deprecated and names Merge as its replacement. The icon is a blank
 * 32x32 bitmap.
 */
using EvviRex.Geometry;
using Emgu.CV;
using System.Drawing;

namespace EvviRex.scenProc.DataModel.TextureFilter
{

    public abstract class DeprecatedStep : Step
    {
        protected DeprecatedStep() : base(0,0)
        { }

        public override string StepName()
        {
            return "Deprecated";
        }

        public override Bitmap Icon()
        {
            Bitmap bmp = new(32, 32);
            return bmp;
        }

        public override bool Deprecated()
        {
            return true;
        }

        /// <summary>
        /// Returns null rather than an image; with no connectors there is nothing to read or
        /// produce.
        /// </summary>
        public override Mat GetImage(int outputConnectorIndex, GridCell cell, BoundingBox bbox, Mat overwriteInput = null, Mat mask = null)
        {
            return null;
        }
    }

    public class Merge2 : DeprecatedStep
    {
        public override string ReplacedBy()
        {
            return "Merge";
        }
    }

    public class Merge3 : DeprecatedStep
    {
        public override string ReplacedBy()
        {
            return "Merge";
        }
    }

    public class Merge4 : DeprecatedStep
    {
        public override string ReplacedBy()
        {
            return "Merge";
        }
    }

    public class Merge5 : DeprecatedStep
    {
        public override string ReplacedBy()
        {
            return "Merge";
        }
    }

    public class Merge6 : DeprecatedStep
    {
        public override string ReplacedBy()
        {
            return "Merge";
        }
    }
}
