/*
 * Represents a single-position feature tagged FTYPE POINT. The stored position serves as its only
 * vertex, as its bounding box and as the source for Copy, and its area is zero.
 */
using EvviRex.Interfaces;
using EvviRex.ObjectModel3D;
using EvviRex.Utils;
using EvviRex.ObjectWriter.Modell3D;
using EvviRex.Coordinates;

namespace EvviRex.scenProc
{
    public class PointFeature : BaseFeature
    {
        /// <summary>
        /// The only position; AddVertex overwrites it, so adding several vertices keeps just the
        /// last one.
        /// </summary>
        private Vector3d point;       
        

        public PointFeature()
        {
            AddAttribute("FTYPE", "POINT",true);
        }

        public override BaseFeature Copy(Vector3d offset, double rotation, Vector3d scale)
        {
            PointFeature feat = new PointFeature();

            Transformation tRot = new Transformation();
            tRot.SetRotationByAxis(0, 0, rotation);
            for (int i = 0; i < NumberOfVertices(); i++)
            {
                feat.AddVertex(tRot.Apply(GetVertex(i)) + offset);
            }

            CopyAttributesTo(feat);
            return feat;
        }
        
        public override double GetArea()
        {
            return 0.0;
        }

        public override BoundingBox GetBoundingBox()
        {
            // min and max get separate clones, so the returned box does not share the stored
            // point.
            return new BoundingBox() { min = point.Clone(), max = point.Clone() };
        }
        public override Polygon GetMinimumAreaPolygon()
        {
            return GetBoundingBox().AsPolygon();
        }

        

        /// <summary>
        /// Reports one vertex even before any AddVertex call; GetVertex likewise ignores its index.
        /// </summary>
        public override int NumberOfVertices()
        {
            return 1;
        }

        public override void AddVertex(Vector3d pos)
        {
            point = pos;
        }

        public override Vector3d GetVertex(int index)
        {
            return point;
        }

        public override void Optimize()
        {
        }
    }
}
