/*
 * Scales sizes by a control's horizontal DPI relative to the 96 DPI baseline.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EvviRex.Utils
{
    public static class DpiScaling
    {
        public static float GetDpiScalingFactor(Control control)
        {
            float scalingFactor;
            using(Graphics graphics = control.CreateGraphics())
            {
                scalingFactor = graphics.DpiX / 96.0F;
            }

            return scalingFactor;
        }

        public static int GetScaledSize(Control control, int size)
        {
            float scalingFactor = GetDpiScalingFactor(control);
            // At 144 DPI the factor is 1.5, so a size of 20 becomes 30; Convert.ToInt32 rounds
            // halves to even.
            return Convert.ToInt32(size * scalingFactor);
        }
    }
}
