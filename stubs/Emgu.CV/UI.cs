// Stand-in for Emgu.CV: Emgu.CV.UI's ImageBox and HistogramBox as small WinForms controls.
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;

namespace Emgu.CV.UI
{
    /// <summary>
    /// Shows an image at ZoomScale, scrolled by its scroll bars (values in image pixels). Paint
    /// handlers draw in image pixel coordinates.
    /// </summary>
    public class ImageBox : PictureBox
    {
        /// <summary>
        /// Only Minimum exists in this stub, and there is no built-in panning, zooming or menu
        /// whatever this property is set to. Emgu CV's ImageBox also offers RightClickMenu,
        /// PanAndZoom and Everything.
        /// </summary>
        public enum FunctionalModeOption { Minimum }

        private IInputArray _image;
        private Bitmap _bitmap;

        public ImageBox()
        {
            // Nothing in this stub shows these bars or changes their range from the WinForms
            // default of 0 to 100, so each scroll value is clamped to that range. Emgu CV sizes
            // and shows its bars from the image size and the zoom.
            HorizontalScrollBar = new HScrollBar { Dock = DockStyle.Bottom, Visible = false };
            VerticalScrollBar = new VScrollBar { Dock = DockStyle.Right, Visible = false };
            HorizontalScrollBar.ValueChanged += (s, e) => Invalidate();
            VerticalScrollBar.ValueChanged += (s, e) => Invalidate();
            Controls.Add(HorizontalScrollBar);
            Controls.Add(VerticalScrollBar);
        }

        /// <summary>Minimum: no built-in panning, zooming or menu; the owner drives them.</summary>
        public FunctionalModeOption FunctionalMode { get; set; }

        public HScrollBar HorizontalScrollBar { get; }
        public VScrollBar VerticalScrollBar { get; }
        public double ZoomScale { get; private set; } = 1;

        public new IInputArray Image
        {
            get => _image;
            set
            {
                _image = value;
                _bitmap?.Dispose();
                _bitmap = value?.GetInputArray().GetMat().ToBitmap();
                Invalidate();
            }
        }

        /// <summary>Zooms so that the image pixel under fixPoint (in the box) stays under it.</summary>
        public void SetZoomScale(double zoomScale, Point fixPoint)
        {
            double x = HorizontalScrollBar.Value + fixPoint.X / ZoomScale, y = VerticalScrollBar.Value + fixPoint.Y / ZoomScale;
            ZoomScale = zoomScale;
            HorizontalScrollBar.Value = Clamp(HorizontalScrollBar, (int)Math.Round(x - fixPoint.X / zoomScale));
            VerticalScrollBar.Value = Clamp(VerticalScrollBar, (int)Math.Round(y - fixPoint.Y / zoomScale));
            Invalidate();
        }

        private static int Clamp(ScrollBar bar, int value) => Math.Max(bar.Minimum, Math.Min(bar.Maximum, value));

        protected override void OnPaint(PaintEventArgs pe)
        {
            Graphics g = pe.Graphics;
            g.Clear(BackColor);
            g.ScaleTransform((float)ZoomScale, (float)ZoomScale);
            g.TranslateTransform(-HorizontalScrollBar.Value, -VerticalScrollBar.Value);
            g.InterpolationMode = InterpolationMode.NearestNeighbor;
            g.PixelOffsetMode = PixelOffsetMode.Half;
            if (_bitmap != null) g.DrawImage(_bitmap, 0, 0, _bitmap.Width, _bitmap.Height);
            base.OnPaint(pe);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _bitmap?.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>Plots the histogram of each channel of an image.</summary>
    public class HistogramBox : UserControl
    {
        private readonly List<(string Name, Color Color, double[] Bins, double Low, double High)> _histograms = new();

        public HistogramBox()
        {
            DoubleBuffered = true;
            ResizeRedraw = true;
            BackColor = Color.White;
        }

        public void ClearHistogram()
        {
            _histograms.Clear();
            Invalidate();
        }

        /// <summary>
        /// Counts each channel's values in numberOfBins equal bins: over 0..256 for 8-bit images,
        /// else over the channel's own range.
        /// </summary>
        public void GenerateHistograms(IInputArray image, int numberOfBins)
        {
            Mat m = image.GetInputArray().GetMat();
            double[] v = m.Read();
            int cn = m.NumberOfChannels;
            string[] names = m.ColorType == typeof(Bgr) ? new[] { "Blue", "Green", "Red" }
                : cn == 1 ? new[] { "Gray" } : new[] { "Red", "Green", "Blue", "Alpha" };
            Color[] colors = { Color.Red, Color.Green, Color.Blue, Color.Gray };
            for (int c = 0; c < cn; c++)
            {
                double low = 0, high = 256;
                if (m.Depth != DepthType.Cv8U)
                {
                    low = double.MaxValue; high = double.MinValue;
                    for (int i = c; i < v.Length; i += cn) { low = Math.Min(low, v[i]); high = Math.Max(high, v[i]); }
                    if (!(high > low)) high = low + 1;
                }
                var bins = new double[numberOfBins];
                for (int i = c; i < v.Length; i += cn)
                    bins[Math.Max(0, Math.Min(numberOfBins - 1, (int)((v[i] - low) * numberOfBins / (high - low))))]++;
                string name = c < names.Length ? names[c] : "Channel " + c;
                Color color = cn == 1 ? Color.Black : name == "Red" ? colors[0] : name == "Green" ? colors[1] : name == "Blue" ? colors[2] : colors[3];
                _histograms.Add((name, color, bins, low, high));
            }
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (_histograms.Count == 0) return;
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            Rectangle plot = new Rectangle(30, 10, Math.Max(1, Width - 40), Math.Max(1, Height - 40));
            g.DrawRectangle(Pens.DarkGray, plot);
            double max = _histograms.Max(h => h.Bins.Max());
            for (int k = 0; k < _histograms.Count; k++)
            {
                var h = _histograms[k];
                var pts = new PointF[h.Bins.Length];
                for (int i = 0; i < pts.Length; i++)
                    pts[i] = new PointF(plot.Left + plot.Width * (i + 0.5f) / pts.Length, (float)(plot.Bottom - plot.Height * h.Bins[i] / Math.Max(1, max)));
                using (var pen = new Pen(h.Color)) if (pts.Length > 1) g.DrawLines(pen, pts);
                using (var brush = new SolidBrush(h.Color)) g.DrawString(h.Name, Font, brush, plot.Left + 60 * k, plot.Bottom + 4);
            }
            g.DrawString(_histograms[0].Low.ToString("G4"), Font, Brushes.Black, plot.Left, plot.Bottom + 16);
            string hi = _histograms[0].High.ToString("G4");
            g.DrawString(hi, Font, Brushes.Black, plot.Right - g.MeasureString(hi, Font).Width, plot.Bottom + 16);
        }
    }
}
