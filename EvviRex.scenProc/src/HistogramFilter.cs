using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using EvviRex.TextureObject;
using System.ComponentModel;

namespace EvviRex.scenProc
{
    /// <summary>
    /// Filter that filters a texture based on it's histogram values.
    /// </summary>
    [Serializable]
    public class HistogramFilter : TextureFilter
    {
        /// <summary>
        /// A stats entry never sits in both lists. Adding it as disallowed removes it from allowed,
        /// and an entry already disallowed cannot be added as allowed.
        /// </summary>
        private List<HistogramStats> allowed;
        private List<HistogramStats> disallowed;

        [Description("The tolerance allowed for the average value of the histogram. Only when the current average is within the tolerance of an accepted value it will be included.")]
        public double AverageTolerance { get; set; }

        [Description("The tolerance allowed for the standard deviation value of the histogram. Only when the current standard deviation is within the tolerance of an accepted value it will be included.")]
        public double StandardDeviationTolerance { get; set; }

        public HistogramFilter()
        {
            this.allowed = new List<HistogramStats>();
            this.disallowed = new List<HistogramStats>();
            this.AverageTolerance = 10;
            this.StandardDeviationTolerance = 5;
        }

        /// <summary>
        /// Adds the histogram statistics to the list of allowed values.
        /// </summary>
        public void AddAllowedValues(HistogramStats stats)
        {
            // Contains relies on HistogramStats equality, so duplicates are dropped only as far as
            // that equality defines them.
            if (!this.disallowed.Contains(stats))
            {
                if (!this.allowed.Contains(stats))
                {
                    this.allowed.Add(stats);
                }
            }
        }

        /// <summary>
        /// Adds the histogram statistics to the list of disallowed values.
        /// </summary>
        public void AddDisallowedValues(HistogramStats stats)
        {
            // Disallowing wins over allowing: the entry is moved out of allowed if present.
            if (!this.disallowed.Contains(stats))
            {
                this.disallowed.Add(stats);
                if (this.allowed.Contains(stats))
                {
                    this.allowed.Remove(stats);
                }
            }
        }

        /// <summary>
        /// Checks if a certain pixel does match the rule provided.
        /// </summary>
        /// <param name="stats">The value of the current pixel to check.</param>
        /// <param name="rule">The value of the pixel that is forbidden or not.</param>
        /// <param name="deltaAvg">The maximum allowed deviation in average pixel color between the pixel to be checked and the rule.</param>
        /// <param name="deltaStd">The maximum allowed deviation in standard deviation value between the pixel to be checked and the rule.</param>
        /// <returns>True when the histogram stats should be rejected or accepted according to the rule</returns>
        private bool HistogramMatches(HistogramStats stats, HistogramStats rule, double deltaAvg, double deltaStd)
        {
            // All comparisons are strict. A tolerance of 0 therefore never matches, and with an
            // average of 100 and a tolerance of 10 only values in the open range 90 to 110 pass.
            bool match = 
                   stats.Average_R > rule.Average_R - deltaAvg && stats.Average_R < rule.Average_R + deltaAvg
                && stats.Average_G > rule.Average_G - deltaAvg && stats.Average_G < rule.Average_G + deltaAvg
                && stats.Average_B > rule.Average_B - deltaAvg && stats.Average_B < rule.Average_B + deltaAvg
                && stats.Average_A > rule.Average_A - deltaAvg && stats.Average_A < rule.Average_A + deltaAvg
                && stats.StandardDeviation_R > rule.StandardDeviation_R - deltaStd && stats.StandardDeviation_R < rule.StandardDeviation_R + deltaStd
                && stats.StandardDeviation_G > rule.StandardDeviation_G - deltaStd && stats.StandardDeviation_G < rule.StandardDeviation_G + deltaStd
                && stats.StandardDeviation_B > rule.StandardDeviation_B - deltaStd && stats.StandardDeviation_B < rule.StandardDeviation_B + deltaStd
                && stats.StandardDeviation_A > rule.StandardDeviation_A - deltaStd && stats.StandardDeviation_A < rule.StandardDeviation_A + deltaStd
                && stats.Average_R - stats.Average_G > rule.Average_R - rule.Average_G - deltaAvg && stats.Average_R - stats.Average_G < rule.Average_R - rule.Average_G + deltaAvg
                && stats.Average_R - stats.Average_B > rule.Average_R - rule.Average_B - deltaAvg && stats.Average_R - stats.Average_B < rule.Average_R - rule.Average_B + deltaAvg
                && stats.Average_R - stats.Average_A > rule.Average_R - rule.Average_A - deltaAvg && stats.Average_R - stats.Average_A < rule.Average_R - rule.Average_A + deltaAvg;
            return match;
        }

        /// <summary>
        /// Checks if a histogram stat value meets the rules to be included in the algorithm.
        /// </summary>
        public bool PassesFilter(HistogramStats stats, double deltaAvg, double deltaStd)
        {
            // Disallowed rules are checked first, so a stats value that matches both kinds is
            // rejected.
            foreach (HistogramStats forbidden in this.disallowed)
            {
                if (HistogramMatches(stats, forbidden, deltaAvg, deltaStd))
                {
                    return false;
                }
            }

            foreach (HistogramStats forbidden in this.allowed)
            {
                if (HistogramMatches(stats, forbidden, deltaAvg, deltaStd))
                {
                    return true;
                }
            }
            // With no allowed entries, nothing passes.
            return false;
        }

        /// <summary>
        /// Paints the current filters to the picturebox.
        /// </summary>
        public void PaintToPictureBox(Graphics graphics, HistogramStats current, HistogramComponent comp)
        {
            graphics.Clear(Color.White);

            foreach (HistogramStats stat in this.allowed)
            {
                DrawLine(graphics, stat, comp, Pens.Green);
            }

            foreach (HistogramStats stat in this.disallowed)
            {
                DrawLine(graphics, stat, comp, Pens.Red);
            }

            // The current value is drawn last so it stays visible on top of the stored rules.
            DrawLine(graphics, current, comp, Pens.Blue);
        }

        private void DrawLine(Graphics graphics, HistogramStats stats, HistogramComponent comp, Pen pen)
        {
            // For a component outside the four listed, the line is drawn at x = 0.
            int value = 0;
            if (comp == HistogramComponent.Red)
            {
                value = Convert.ToInt32(stats.Average_R);
            }
            else if (comp == HistogramComponent.Green)
            {
                value = Convert.ToInt32(stats.Average_G);
            }
            else if (comp == HistogramComponent.Blue)
            {
                value = Convert.ToInt32(stats.Average_B);
            }
            else if (comp == HistogramComponent.Alpha)
            {
                value = Convert.ToInt32(stats.Average_A);
            }
            // Each average is drawn as a vertical line 20 pixels high, and the rounded average is
            // used as the x position.
            graphics.DrawLine(pen, new Point(value, 0), new Point(value, 20));
        }

        /// <summary>
        /// Applies the histogram filter to an image.
        /// </summary>
        /// <param name="tex">The image that is to be processed.</param>
        /// <returns>An image filled with areas to indicate the features detected.</returns>
        public override TextureImage AppyToImage(TextureImage tex)
        {
            // Detection comes first, then small features are removed, then the buffer is added.
            // Adding the buffer before removal would let small features grow past the size test.
            TextureImage tree = DetectTrees(tex);
            TextureImage removed = RemoveSmallPixels(tree);
            TextureImage bordered = AddBorder(removed);
            return bordered;
        }

        private TextureImage DetectTrees(TextureImage tex)
        {
            TextureImage tree = new TextureImage(tex.Size.Width, tex.Size.Height);

            Parallel.For(0, tex.Size.Width, (i) =>
            {
                for (int j = 0; j < tex.Size.Height; j++)
                {
                    Pixel p = tex.GetPixel(j, i);
                    // The cheap channel range test runs first, so histogram statistics are
                    // computed only for pixels in range.
                    if (p.r >= this.MinimumR && p.r <= this.MaximumR
                     && p.g >= this.MinimumG && p.g <= this.MaximumG
                     && p.b >= this.MinimumB && p.b <= this.MaximumB
                     && p.a >= this.MinimumA && p.a <= this.MaximumA)
                    {

                        // The statistics come from the source image around the pixel, not from the
                        // detection result.
                        HistogramStats stats = tex.GetStatistics(j, i, this.SampleSize);
                        bool accepted = PassesFilter(stats, this.AverageTolerance, this.StandardDeviationTolerance);

                        if (accepted)
                        {
                            tree.SetPixel(j, i, 255, 0, 0, 255);
                        }
                    }
                }
            });
            return tree;
        }
    }
}
