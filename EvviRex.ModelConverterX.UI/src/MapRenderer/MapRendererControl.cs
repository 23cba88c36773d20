using EvviRex.Object.DataModel;

namespace EvviRex.MapRenderer
{
    /// <summary>
    /// A plain map of the scenery's placements around a cursor position: north up, a fixed number of
    /// metres per pixel (mouse wheel zooms), placements as dots (the active one ringed) and the cursor
    /// as a cross. A click moves the cursor there.
    /// </summary>
    public class MapRendererControl : UserControl
    {
        private const double MetresPerDegreeLatitude = 111319.49;
        private Scenery _scenery;
        private double _latitude, _longitude, _altitude;
        private ImageComplexity _complexity = ImageComplexity.NORMAL;
        private double _metresPerPixel = 2;

        public MapRendererControl()
        {
            DoubleBuffered = true;
            BackColor = System.Drawing.Color.FromArgb(200, 220, 190);
        }

        /// <summary>
        /// Only the placements of the scenery's active object model are drawn.
        /// </summary>
        public bool SelectOnlyActiveObjectModel { get; set; }

        /// <summary>
        /// The cursor: setting it centres the map there; reading it gives a new placement at the
        /// cursor, so a caller may add it to the scenery.
        /// </summary>
        public ObjectPlacement Position
        {
            get => new ObjectPlacement(_latitude, _longitude, _complexity) { Altitude = _altitude };
            set
            {
                if (value == null)
                    return;
                _latitude = value.Latitude;
                _longitude = value.Longitude;
                _altitude = value.Altitude;
                _complexity = value.Complexity;
                Invalidate();
            }
        }

        public void SetScenery(Scenery scenery)
        {
            _scenery = scenery;
            Invalidate();
        }

        private PointF ToScreen(double lat, double lon)
        {
            double cosLat = Math.Cos(_latitude * Math.PI / 180.0);
            return new PointF(
                (float)(Width / 2.0 + (lon - _longitude) * MetresPerDegreeLatitude * cosLat / _metresPerPixel),
                (float)(Height / 2.0 - (lat - _latitude) * MetresPerDegreeLatitude / _metresPerPixel));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var g = e.Graphics;
            if (_scenery != null)
            {
                var placements = SelectOnlyActiveObjectModel ? _scenery.ActiveObjectModelPlacementList : _scenery.PlacementList;
                foreach (var placement in placements)
                {
                    var p = ToScreen(placement.Latitude, placement.Longitude);
                    g.FillEllipse(Brushes.DarkBlue, p.X - 4, p.Y - 4, 8, 8);
                    if (placement == _scenery.ActiveObjectPlacement)
                        g.DrawEllipse(Pens.Red, p.X - 7, p.Y - 7, 14, 14);
                }
            }
            float cx = Width / 2f, cy = Height / 2f;
            g.DrawLine(Pens.Black, cx - 10, cy, cx + 10, cy);
            g.DrawLine(Pens.Black, cx, cy - 10, cx, cy + 10);
            g.DrawString($"{_latitude:F6} {_longitude:F6}  {_metresPerPixel:0.##} m/pixel", Font, Brushes.Black, 2, 2);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            double cosLat = Math.Cos(_latitude * Math.PI / 180.0);
            double lat = _latitude - (e.Y - Height / 2.0) * _metresPerPixel / MetresPerDegreeLatitude;
            _longitude += (e.X - Width / 2.0) * _metresPerPixel / (MetresPerDegreeLatitude * cosLat);
            _latitude = lat;
            Invalidate();
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            _metresPerPixel = e.Delta > 0 ? _metresPerPixel / 2 : _metresPerPixel * 2;
            Invalidate();
        }
    }
}
