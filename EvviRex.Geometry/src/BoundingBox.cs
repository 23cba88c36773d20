/*
 * Represents an axis-aligned box by its Min and Max corners, with derived measures, merging,
 * containment and overlap tests, transformation, growing, and conversion to a rectangle. Most
 * operations return a new box and leave this one unchanged. CheckMinMaxOrder edits Min and Max in
 * place, and the + operator may return one of its operands itself. A box whose Min and Max both
 * equal the zero vector is treated as empty by + only.
 */
using System;

namespace EvviRex.Geometry
{
    public class BoundingBox
    {
        /// <summary>
        /// Clones both corners rather than sharing them with the copy.
        /// </summary>
        public BoundingBox Clone()
        {
            return new BoundingBox()
            {
                Min = Min.Clone(),
                Max = Max.Clone()
            };
        }

        public Vector3D Min { get; set; } = new Vector3D();
        public Vector3D Max { get; set; } = new Vector3D();

        public Vector3D Size => Max - Min;

        /// <summary>
        /// Gives half the diagonal length: box (0,0,0)–(2,2,1) has half-extents (1,1,0.5) and a
        /// radius of 1.5.
        /// </summary>
        public double Radius => new Vector3D((Max.X - Min.X) / 2, (Max.Y - Min.Y) / 2, (Max.Z - Min.Z) / 2).Length();

        /// <summary>
        /// Uses the same half-extents with Z ignored; that box gives √2 ≈ 1.414.
        /// </summary>
        public double Radius2D => new Vector3D((Max.X - Min.X) / 2, (Max.Y - Min.Y) / 2, 0).Length();

        /// <summary>
        /// Takes the larger distance from the origin of the two stored corners only; e.g. Min
        /// (−3,0,0) and Max (1,1,0) give 3.
        /// </summary>
        public double TotalRadius => Math.Max(Min.Length(), Max.Length());

        public Vector3D Center => (Max + Min) / 2;

        /// <summary>
        /// If either side is a zero box, the other operand itself is returned, not a copy, so later
        /// edits to the sum also change it. A real box shrunk to a point at the origin is treated
        /// as empty as well.
        /// </summary>
        public static BoundingBox operator +(BoundingBox b1, BoundingBox b2)
        {
            if (b1.Min == b1.Max && b1.Min == new Vector3D())
                return b2;
            if (b2.Min == b2.Max && b2.Min == new Vector3D())
                return b1;

            // Otherwise takes the per-axis minimum of the Mins and maximum of the Maxes; the
            // nested initialisers write into the new box's own corner vectors.
            return new BoundingBox
            {
                Min =
                {
                    X = Math.Min(b1.Min.X, b2.Min.X),
                    Y = Math.Min(b1.Min.Y, b2.Min.Y),
                    Z = Math.Min(b1.Min.Z, b2.Min.Z)
                },
                Max =
                {
                    X = Math.Max(b1.Max.X, b2.Max.X),
                    Y = Math.Max(b1.Max.Y, b2.Max.Y),
                    Z = Math.Max(b1.Max.Z, b2.Max.Z)
                }
            };
        }

        /// <summary>
        /// Bounds are inclusive, so a point on a face counts as inside.
        /// </summary>
        public bool IsInside(Vector3D pos){
            return Min.X <= pos.X && Max.X >= pos.X && Min.Y <= pos.Y && Max.Y >= pos.Y && Min.Z <= pos.Z && Max.Z >= pos.Z;
        }

        /// <summary>
        /// Inclusive, so boxes that only touch at a face, edge or corner count as overlapping.
        /// </summary>
        public bool Overlaps(BoundingBox bbox){
            Vector3D otherMin = bbox.Min;
            Vector3D otherMax = bbox.Max;
            return otherMin.X <= Max.X && otherMax.X >= Min.X && otherMin.Y <= Max.Y && otherMax.Y >= Min.Y && otherMin.Z <= Max.Z && otherMax.Z >= Min.Z;
        }

        /// <summary>
        /// True when this box lies inside bbox; faces may coincide.
        /// </summary>
        public bool Within(BoundingBox bbox){
            Vector3D otherMin = bbox.Min;
            Vector3D otherMax = bbox.Max;
            return otherMin.X <= Min.X && otherMax.X >= Max.X && otherMin.Y <= Min.Y && otherMax.Y >= Max.Y && otherMin.Z <= Min.Z && otherMax.Z >= Max.Z;
        }

        /// <summary>
        /// Takes the per-axis overlap of the two boxes. On an axis where they are disjoint, the
        /// result has Min above Max, and nothing here signals that it is empty.
        /// </summary>
        public BoundingBox Intersection(BoundingBox bbox){
            return new BoundingBox
            {
                Min =
                {
                    X = Math.Max(bbox.Min.X, Min.X),
                    Y = Math.Max(bbox.Min.Y, Min.Y),
                    Z = Math.Max(bbox.Min.Z, Min.Z)
                },
                Max =
                {
                    X = Math.Min(bbox.Max.X, Max.X),
                    Y = Math.Min(bbox.Max.Y, Max.Y),
                    Z = Math.Min(bbox.Max.Z, Max.Z)
                }
            };
        }

        /// <summary>
        /// Gives the smallest box enclosing both. Unlike +, it treats no operand as empty, so a
        /// zero box pulls the result toward the origin.
        /// </summary>
        public BoundingBox Union(BoundingBox bbox){
            return new BoundingBox
            {
                Min =
                {
                    X = Math.Min(bbox.Min.X, Min.X),
                    Y = Math.Min(bbox.Min.Y, Min.Y),
                    Z = Math.Min(bbox.Min.Z, Min.Z)
                },
                Max =
                {
                    X = Math.Max(bbox.Max.X, Max.X),
                    Y = Math.Max(bbox.Max.Y, Max.Y),
                    Z = Math.Max(bbox.Max.Z, Max.Z)
                }
            };
        }

        /// <summary>
        /// The box around all eight corners after the transformation, so it still encloses the
        /// contents under any rotation.
        /// </summary>
        public BoundingBox Transform(Transformation transformation){
            BoundingBox result = null;
            // Bits 0, 1 and 2 of corner choose Max over Min for X, Y and Z; corner 5 (binary 101)
            // is (Max.X, Min.Y, Max.Z).
            for (int corner = 0; corner < 8; corner++){
                Vector3D p = transformation.Apply(new Vector3D((corner & 1) == 0 ? Min.X : Max.X,
                                                               (corner & 2) == 0 ? Min.Y : Max.Y,
                                                               (corner & 4) == 0 ? Min.Z : Max.Z));
                // Max gets its own copy, so the single-point box doesn't use one vector for both
                // corners.
                var cornerBox = new BoundingBox { Min = p, Max = p.Clone() };
                result = result == null ? cornerBox : result.Union(cornerBox);
            }
            return result;
        }

        /// <summary>
        /// Moves every face outward by the given per-axis amount; negative amounts shrink the box.
        /// </summary>
        public BoundingBox Buffer(double xOffset, double yOffset, double zOffset)
        {
            return new BoundingBox
            {
                Min =
                {
                    X = Min.X - xOffset,
                    Y = Min.Y - yOffset,
                    Z = Min.Z - zOffset
                },
                Max =
                {
                    X = Max.X + xOffset,
                    Y = Max.Y + yOffset,
                    Z = Max.Z + zOffset
                }
            };
        }

        public BoundingBox Buffer(double scale){
            // Grows each axis by half of Size × (scale − 1) on each side and keeps the centre; a
            // width of 4 with scale 1.5 gives offset 1 and width 6, and a scale below 1 shrinks
            // the box.
            Vector3D offset = 0.5 * Size * (scale - 1);
            return new BoundingBox
            {
                Min =
                {
                    X = Min.X - offset.X,
                    Y = Min.Y - offset.Y,
                    Z = Min.Z - offset.Z
                },
                Max =
                {
                    X = Max.X + offset.X,
                    Y = Max.Y + offset.Y,
                    Z = Max.Z + offset.Z
                }
            };
        }

        /// <summary>
        /// Builds a rectangle in the plane Z = Min.Z, ignoring Max.Z. The corners run Min, (Max.X,
        /// Min.Y), Max, (Min.X, Max.Y), which is counter-clockwise seen from +Z when Min is below
        /// Max on X and Y.
        /// </summary>
        public Polygon AsPolygon(){
            Polygon poly = new Polygon();
            poly.AddVertex(new Vertex(Min.X, Min.Y, Min.Z));
            poly.AddVertex(new Vertex(Max.X, Min.Y, Min.Z));
            poly.AddVertex(new Vertex(Max.X, Max.Y, Min.Z));
            poly.AddVertex(new Vertex(Min.X, Max.Y, Min.Z));
            return poly;
        }

        /// <summary>
        /// Swaps Min and Max in each component where they are out of order; e.g. Min.X 5 and Max.X
        /// 2 become 2 and 5.
        /// </summary>
        public void CheckMinMaxOrder(){
            for (int i = 0; i < 3; ++i){
                if (Min.GetElement(i) > Max.GetElement(i)){
                    double val = Min.GetElement(i);
                    Min.SetElement(i, Max.GetElement(i));
                    Max.SetElement(i, val);
                }
            }
        }
    }
}
