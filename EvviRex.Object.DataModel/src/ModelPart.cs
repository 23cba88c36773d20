/*
 * A mesh part that carries a material, a level of detail and two flags, and adds copying,
 * splitting and color baking to the mesh operations it inherits. Clone builds the full copy that
 * SplitPart then trims. SplitSmoothShaded moves triangles out of this part into a new part.
 * MaterialColorToVertexColor changes this part's own material and vertex colors in place.
 */
using EvviRex.Geometry;
using System;
using System.Collections.Generic;
using System.Numerics;

namespace EvviRex.Object.DataModel
{
    public class ModelPart : MeshPart
    {
        #region Properties

        public bool SmoothShaded { get; set; }
        public bool NoCrash { get; set; }
        public Material Material { get; set; }

        #endregion Properties

        #region Constructors

        public ModelPart()
        {
            // The part begins with a non-null material, which MaterialColorToVertexColor needs.
            Material = new Material();
        }

        public ModelPart(Material mat)
        {
            Material = mat;
        }

        public ModelPart(Material mat, int lod)
        {
            Material = mat;
            Lod = lod;
        }

        public ModelPart(Material mat, int lod, string visibilityCondition, string mouseRectangle, NodeRepresentation representation)
        {
            Representation = representation;
            Material = mat;
            Lod = lod;
            VisibilityCondition = visibilityCondition;
            MouseRectangle = mouseRectangle;
        }

        #endregion Constructors

        #region AbstractClassizum

        public override SceneGraphNode Clone()
        {
            // The parameterless override copies children as well.
            return Clone(true);
        }

        public SceneGraphNode Clone(bool cloneChildren)
        {
            // A null material stays null in the copy; otherwise the copy gets the result of
            // Material.Clone instead of this part's material object.
            var result = Material != null ? new ModelPart(Material.Clone(), Lod) : new ModelPart(null, Lod);
            CopyAttributesChildrenTransforms(result, cloneChildren, true);
            CopyGeometry(result);
            // The two flags declared in this class are set after the inherited attributes,
            // children, transforms and geometry have been copied.
            result.NoCrash = NoCrash;
            result.SmoothShaded = SmoothShaded;
            return result;
        }

        #endregion AbstractClassizum

        #region Functions

        /// <summary>
        /// Splits the modelpart into 2 with half of the triangles each, returning a copy of the part with the new material.
        /// </summary>
        /// <returns>The copy of the part.</returns>
        public ModelPart SplitPart(Material mat)
        {
            // The clone starts with every triangle, and both parts are then cut to complementary
            // ranges. With 5 triangles, counter is 2: this part removes 0..1 and keeps the last 3,
            // and the copy removes 2..4 and keeps the first 2.
            var s = (ModelPart)Clone();
            s.Material = mat;
            int c = NumberOfTriangles;
            int counter = (NumberOfTriangles / 2);

            RemoveTriangles(0, counter - 1);
            s.RemoveTriangles(counter, c - 1);

            return s;
        }

        public ModelPart SplitSmoothShaded(double tolerance)
        {
            // The new part shares this part's Material object and Lod, and gets no other
            // attributes or children.
            ModelPart copy = new(Material, Lod)
            {
                SmoothShaded = true
            };
            List<Triangle> tl = [];
            List<int> rr = [];

            int c = 0;

            for (int i = 0; i < NumberOfTriangles; i++)
            {
                var t = GetTriangle(i);
                Vector3D n = t.GetNormal();
                foreach (var v in t.Vertices)
                {
                    // A triangle moves when any one of its vertex normals has an absolute dot
                    // product with the face normal below tolerance. The break stops at the first
                    // such vertex, so each triangle is added once.
                    if (Math.Abs(n.Dot(v.Normal)) < tolerance)
                    {
                        // smooth shaded triangle
                        tl.Add(t);
                        rr.Add(c);
                        break;
                    }
                }
                // c always equals i, so rr holds ascending indices. Removal waits until after the
                // loop so the indices GetTriangle reads stay valid while iterating.
                c++;
            }
            copy.AddTriangles(tl);
            RemoveTriangles(rr);

            return copy;
        }

        public void MaterialColorToVertexColor()
        {
            // Material must be non-null. It is replaced by a clone before the diffuse color is
            // read and its components are reset to 1 after being multiplied into the vertex
            // colors.
            Material = Material.Clone();
            var col = Material.DiffuseColor;
            float r = Convert.ToSingle(col.r);
            float g = Convert.ToSingle(col.g);
            float b = Convert.ToSingle(col.b);
            float a = Convert.ToSingle(col.a);
            MultiplyVertexColor(r, g, b, a);
            col.r = 1.0;
            col.g = 1.0; col.b = 1.0; col.a = 1.0;
        }

        public override void ApplyTransformationNodeChildren(Transformation trans, int transIndex = -1)
        {
            // The inherited transformation runs first, then the same transformation is applied to
            // this part's own data.
            base.ApplyTransformationNodeChildren(trans, transIndex);
            ApplyTransformationToModelPart(trans);
        }
        #endregion Functions
    }
}
