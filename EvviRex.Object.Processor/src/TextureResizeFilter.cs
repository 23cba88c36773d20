using EvviRex.Interfaces.Interfaces;

namespace EvviRex.Texture.Transform
{
    /// <summary>
    /// Filters for resampling a texture to another size.
    /// </summary>
    public enum TextureResizeFilter
    {
        KaiserFilter
    }

    /// <summary>
    /// Resizes texture images with a windowed filter, first along the rows, then along the columns.
    /// </summary>
    public static class TextureResize
    {
        private const double Radius = 3.0;
        private const double Beta = 4.0;

        /// <summary>
        /// Returns a new image of the given size; the BGRA pixels of the source are resampled with a
        /// Kaiser-windowed sinc. When shrinking, the filter widens so every source pixel counts.
        /// </summary>
        public static ITextureImage Resize(this ITextureImage image, int width, int height, TextureResizeFilter filter)
        {
            var source = image.Data.Select(b => (double)b).ToArray();
            var horizontal = Resample(source, image.Width, image.Height, width, 4, image.Width * 4, width * 4);
            var vertical = Resample(horizontal, image.Height, width, height, width * 4, 4, 4);

            var result = image.Resize(width, height);
            var data = new byte[width * height * 4];
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = (byte)Math.Max(0, Math.Min(255, Math.Round(vertical[i])));
            }
            result.Data = data;
            return result;
        }

        // Resamples each of 'lines' lines of 4 channels along one axis from srcSize to dstSize
        // samples. Step is the distance between samples of a line, srcLine/dstLine between lines.
        private static double[] Resample(double[] src, int srcSize, int lines, int dstSize, int step, int srcLine, int dstLine)
        {
            var dst = new double[src.Length / srcSize * dstSize];
            double scale = (double)dstSize / srcSize;
            double widen = Math.Max(1.0, 1.0 / scale);
            for (int d = 0; d < dstSize; d++)
            {
                double center = (d + 0.5) / scale - 0.5;
                int first = (int)Math.Ceiling(center - Radius * widen);
                int last = (int)Math.Floor(center + Radius * widen);
                var weights = new double[last - first + 1];
                double sum = 0;
                for (int s = first; s <= last; s++)
                {
                    sum += weights[s - first] = Kernel((s - center) / widen);
                }
                for (int line = 0; line < lines; line++)
                {
                    for (int c = 0; c < 4; c++)
                    {
                        double value = 0;
                        for (int s = first; s <= last; s++)
                        {
                            int clamped = Math.Max(0, Math.Min(srcSize - 1, s));
                            value += weights[s - first] * src[line * srcLine + clamped * step + c];
                        }
                        dst[line * dstLine + d * step + c] = value / sum;
                    }
                }
            }
            return dst;
        }

        private static double Kernel(double t)
        {
            if (Math.Abs(t) >= Radius)
            {
                return 0;
            }
            double sinc = t == 0 ? 1 : Math.Sin(Math.PI * t) / (Math.PI * t);
            double r = t / Radius;
            return sinc * BesselI0(Beta * Math.Sqrt(1 - r * r)) / BesselI0(Beta);
        }

        private static double BesselI0(double x)
        {
            double sum = 1, term = 1;
            for (int k = 1; k < 30; k++)
            {
                term *= (x / (2 * k)) * (x / (2 * k));
                sum += term;
            }
            return sum;
        }
    }
}
