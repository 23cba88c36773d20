/*
 * Describes a building feature as a rectangle on the ground. It has a corner Position, a
 * Direction, and an Offset whose X and Y give the extent along Direction and along Direction
 * crossed with Up. AsPolygon and CenterPosition both derive from those three vectors, so changing
 * any one of them moves the footprint and its center together. Subclasses supply Clone, and
 * CopyAttributesTo transfers placement and texture settings to a new instance. The texture
 * settings mirror those on BuildingPolygon.
 */
using EvviRex.Geometry;
using System.ComponentModel;

namespace EvviRex.Object.Building
{
    public abstract class BuildingFeature : TexturedBuildingElement
    {
        /// <summary>
        /// RenderClosed is fixed here and has no setter, so CopyAttributesTo cannot transfer it; a
        /// subclass Clone has to pass it to this constructor again.
        /// </summary>
        protected BuildingFeature(bool renderClosed)
        {
            RenderClosed = renderClosed;
        }

        public abstract BuildingFeature Clone();

        /// <summary>
        /// Vectors go through Clone while strings and indices are assigned directly. Offset can be
        /// set on the target despite its protected setter because the target is a BuildingFeature.
        /// </summary>
        protected void CopyAttributesTo(BuildingFeature toFeature)
        {
            toFeature.Position = Position.Clone();
            toFeature.Direction = Direction.Clone();
            toFeature.Offset = Offset.Clone();
            toFeature.RoofTextureConfiguration = RoofTextureConfiguration;
            toFeature.RoofTextureGroup = RoofTextureGroup;
            toFeature.RoofTexturePreferredIndex = RoofTexturePreferredIndex;
            toFeature.WallTextureConfiguration = WallTextureConfiguration;
            toFeature.WallTextureGroup = WallTextureGroup;
            toFeature.WallTexturePreferredIndex = WallTexturePreferredIndex;
        }

        /// <summary>
        /// Corners in order: Position, Position plus perpendicular times Y, the far corner,
        /// Position plus Direction times X. With the defaults (origin, Direction (1,0,0), Offset
        /// (1,1,0)) that is the origin, the perpendicular, (1,0,0) plus the perpendicular, and
        /// (1,0,0).
        /// </summary>
        public Polygon AsPolygon()
        {
            Polygon result = new Polygon();
            result.AddVertex(new Vertex(Position.Clone()));
            result.AddVertex(new Vertex(Position + PerpendicularDirection * Offset.Y));
            result.AddVertex(
                new Vertex(Position + Direction * Offset.X + PerpendicularDirection * Offset.Y)
            );
            result.AddVertex(new Vertex(Position + Direction * Offset.X));
            return result;
        }

        [Browsable(false)]
        public Vector3D CenterPosition
        {
            // Adds half of each extent to Position; the setter subtracts the same halves, so a
            // center set and read back matches as long as Direction and Offset stay unchanged in
            // between.
            get =>
                Position
                + 0.5 * Direction * Offset.X
                + 0.5 * PerpendicularDirection * Offset.Y;
            set =>
                Position =
                    value
                    - 0.5 * Direction * Offset.X
                    - 0.5 * PerpendicularDirection * Offset.Y;
        }

        [Browsable(false)]
        public Vector3D PerpendicularDirection => Direction.Cross(Vector3D.Up);

        [Category("Wall")]
        public string WallTextureConfiguration { get; set; }

        [Category("Wall")]
        public string WallTextureGroup { get; set; }

        /// <summary>
        /// Same -1 default as BuildingPolygon, where -1 is described as a random texture.
        /// </summary>
        [Category("Wall")]
        public int WallTexturePreferredIndex { get; set; } = -1;

        [Category("Roof")]
        public string RoofTextureConfiguration { get; set; }

        [Category("Roof")]
        public string RoofTextureGroup { get; set; }

        [Category("Roof")]
        public int RoofTexturePreferredIndex { get; set; } = -1;

        [Browsable(false)]
        public bool RenderClosed { get; }

        [Browsable(false)]
        public Vector3D Position { get; set; } = new(0, 0, 0);

        [Browsable(false)]
        public Vector3D Direction { get; set; } = new(1, 0, 0);

        /// <summary>
        /// Defaults to a 1 by 1 footprint; only X and Y are read by AsPolygon and CenterPosition.
        /// </summary>
        [Browsable(false)]
        public Vector3D Offset { get; protected set; } = new(1, 1, 0);

        public void CopyTextureSettingsFrom(TexturedBuildingElement fromElement)
        {
            WallTextureConfiguration = fromElement.WallTextureConfiguration;
            WallTextureGroup = fromElement.WallTextureGroup;
            WallTexturePreferredIndex = fromElement.WallTexturePreferredIndex;
            RoofTextureConfiguration = fromElement.RoofTextureConfiguration;
            RoofTextureGroup = fromElement.RoofTextureGroup;
            RoofTexturePreferredIndex = fromElement.RoofTexturePreferredIndex;
        }
    }
}
