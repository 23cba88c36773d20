// Stand-in for MRG.Controls.UI's LoadingCircle: a ring of spokes around the control's centre; while Active, the
// darkest spoke turns round every RotationSpeed milliseconds and the spokes behind it fade.
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace MRG.Controls.UI
{
    /// <summary>
    /// Spokes are drawn between the inner and outer radii around the centre, and each tick moves
    /// _position one step, modulo the spoke count, then repaints; while inactive, every spoke is
    /// drawn at alpha 60, and while active, with 12 spokes, a spoke six steps behind gets 255 -
    /// 6*200/12 = 155.
    /// </summary>
    public class LoadingCircle : Control
    {
        public enum StylePresets
        {
            MacOSX
        }

        private readonly Timer _timer = new Timer();
        private int _position;
        private StylePresets _stylePreset;

        public LoadingCircle()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw |
                     ControlStyles.SupportsTransparentBackColor, true);
            _timer.Tick += (_, _) =>
            {
                _position = (_position + 1) % Math.Max(NumberSpoke, 1);
                Invalidate();
            };
            StylePreset = StylePresets.MacOSX;
        }

        public Color Color { get; set; } = Color.DarkGray;
        public int InnerCircleRadius { get; set; }
        public int OuterCircleRadius { get; set; }
        public int NumberSpoke { get; set; }
        public int SpokeThickness { get; set; }

        public int RotationSpeed
        {
            get => _timer.Interval;
            set => _timer.Interval = Math.Max(value, 1);
        }

        public bool Active
        {
            get => _timer.Enabled;
            set
            {
                _timer.Enabled = value;
                Invalidate();
            }
        }

        /// <summary>Sets the spoke count, radii, thickness and speed of the named style.</summary>
        public StylePresets StylePreset
        {
            get => _stylePreset;
            set
            {
                _stylePreset = value;
                NumberSpoke = 12;
                SpokeThickness = 2;
                InnerCircleRadius = 5;
                OuterCircleRadius = 11;
                RotationSpeed = 80;
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (NumberSpoke <= 0)
                return;
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            var centre = new PointF(Width / 2f, Height / 2f);
            for (int i = 0; i < NumberSpoke; i++)
            {
                // Spoke _position is full colour; each spoke behind it is fainter.
                int age = (_position - i + NumberSpoke) % NumberSpoke;
                int alpha = Active ? 255 - age * 200 / NumberSpoke : 60;
                double angle = 2 * Math.PI * i / NumberSpoke;
                var direction = new PointF((float)Math.Cos(angle), (float)Math.Sin(angle));
                using (var pen = new Pen(Color.FromArgb(alpha, Color), SpokeThickness) { StartCap = LineCap.Round, EndCap = LineCap.Round })
                {
                    e.Graphics.DrawLine(pen, centre.X + direction.X * InnerCircleRadius, centre.Y + direction.Y * InnerCircleRadius,
                                        centre.X + direction.X * OuterCircleRadius, centre.Y + direction.Y * OuterCircleRadius);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _timer.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>A LoadingCircle hosted in a tool strip.</summary>
    public class LoadingCircleToolStripMenuItem : ToolStripControlHost
    {
        public LoadingCircleToolStripMenuItem() : base(new LoadingCircle())
        {
        }

        public LoadingCircle LoadingCircleControl => (LoadingCircle)Control;
    }
}
