/*
 * Marks pixels of a texture as detected when their NDVI, computed by the pixel from a configurable
 * red band and NIR band, lies inside an open range, their raw channels lie inside the inherited
 * per-channel ranges, and the standard deviations of a sample around them lie inside per-channel
 * bounds. AppyToImage runs that detection into a fresh image, then hands the result to the
 * inherited RemoveSmallPixels and AddBorder passes, which recognise detections only by the opaque
 * red value this class writes.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using EvviRex.TextureObject;
using System.ComponentModel;

namespace EvviRex.scenProc
{
    /// <summary>
    /// Filter that filters textures based on the NDVI while taking the R and A channels of the texture
    /// as it's values to determine whether or not to include the value or not.
    /// </summary>
    [Serializable]
    public class NDVIFilter : TextureFilter
    {
        [Description("The minimum NDVI value of pixels that are still included.")]
        public double MinimumNDVIValue { get; set; }

        [Description("The maximum NDVI value of pixels that are still included.")]
        public double MaximumNDVIValue { get; set; }

        [Description("The minimum standard deviation in the R channel for pixels that are still included.")]
        public double MinimumStandardDeviationR { get; set; }

        [Description("The minimum standard deviation in the G channel for pixels that are still included.")]
        public double MinimumStandardDeviationG { get; set; }

        [Description("The minimum standard deviation in the B channel for pixels that are still included.")]
        public double MinimumStandardDeviationB { get; set; }

        [Description("The minimum standard deviation in the A/NIR channel for pixels that are still included.")]
        public double MinimumStandardDeviationA { get; set; }

        [Description("The maximum standard deviation in the R channel for pixels that are still included.")]
        public double MaximumStandardDeviationR { get; set; }

        [Description("The maximum standard deviation in the G channel for pixels that are still included.")]
        public double MaximumStandardDeviationG { get; set; }

        [Description("The maximum standard deviation in the B channel for pixels that are still included.")]
        public double MaximumStandardDeviationB { get; set; }

        [Description("The maximum standard deviation in the A/NIR channel for pixels that are still included.")]
        public double MaximumStandardDeviationA { get; set; }

        [Description("The number of the band in the imagery that contains the red data. The first band has index 0.")]
        public int RedBand { get; set; }

        [Description("The number of the band in the imagery that contains the nir data. The first band has index 0.")]
        public int NirBand { get; set; }

        public NDVIFilter()
        {
            // With these defaults a pixel needs an NDVI strictly between 0.15 and 1, and its
            // sample's B standard deviation must be at least 5; the other deviation bounds span 0
            // to 255.
            this.MinimumNDVIValue = 0.15;
            this.MaximumNDVIValue = 1;
            this.MinimumStandardDeviationR = 0;
            this.MinimumStandardDeviationG = 0;
            this.MinimumStandardDeviationB = 5;
            this.MinimumStandardDeviationA = 0;
            this.MaximumStandardDeviationR = 255;
            this.MaximumStandardDeviationG = 255;
            this.MaximumStandardDeviationB = 255;
            this.MaximumStandardDeviationA = 255;
            // These two indices are passed unchanged to Pixel.GetNDVI for every pixel.
            this.RedBand = 0;
            this.NirBand = 3;
        }

        public override TextureImage AppyToImage(TextureImage tex)
        {
            // RemoveSmallPixels must see the raw detections so it can drop small features before
            // AddBorder grows the survivors; both read only the red marker written by DetectTrees.
            TextureImage tree = DetectTrees(tex);
            TextureImage removed = RemoveSmallPixels(tree);
            TextureImage bordered = AddBorder(removed);
            return bordered;
        }

        private TextureImage DetectTrees(TextureImage tex)
        {
            TextureImage tree = new TextureImage(tex.Size.Width, tex.Size.Height);
            // Columns run in parallel over the width while the inner loop walks the height; pixels
            // that fail any test are never written, so they keep the new image's initial value.
            Parallel.For(0, tex.Size.Width, (i) =>
            {
                for (int j = 0; j < tex.Size.Height; j++)
                {
                    Pixel p = tex.GetPixel(j, i);
                    double ndviValue = p.GetNDVI(this.RedBand, this.NirBand);
                    // The NDVI bounds are strict while the channel bounds are inclusive, so with
                    // MaximumNDVIValue at its default of 1 a pixel whose NDVI is exactly 1 is
                    // rejected. The cheap per-pixel tests come first so sample statistics are only
                    // gathered for candidates.
                    if (ndviValue > this.MinimumNDVIValue && ndviValue < this.MaximumNDVIValue 
                     && p.r >= this.MinimumR && p.r <= this.MaximumR
                     && p.g >= this.MinimumG && p.g <= this.MaximumG
                     && p.b >= this.MinimumB && p.b <= this.MaximumB
                     && p.a >= this.MinimumA && p.a <= this.MaximumA)
                    {
                        // Statistics come from a neighbourhood sample sized by SampleSize, so this
                        // is the costly step for each candidate pixel.
                        HistogramStats stats = tex.GetStatistics(j, i, this.SampleSize);

                        if (stats.StandardDeviation_R >= this.MinimumStandardDeviationR && stats.StandardDeviation_R <= this.MaximumStandardDeviationR
                         && stats.StandardDeviation_G >= this.MinimumStandardDeviationG && stats.StandardDeviation_G <= this.MaximumStandardDeviationG
                         && stats.StandardDeviation_B >= this.MinimumStandardDeviationB && stats.StandardDeviation_B <= this.MaximumStandardDeviationB
                         && stats.StandardDeviation_A >= this.MinimumStandardDeviationA && stats.StandardDeviation_A <= this.MaximumStandardDeviationA)
                        {
                            // Opaque red (255, 0, 0, 255) is the detection marker that
                            // RemoveSmallPixels and AddBorder test for.
                            tree.SetPixel(j, i, 255, 0, 0, 255);
                        }
                    }
                }
            });
            return tree;
        }
    }
}
