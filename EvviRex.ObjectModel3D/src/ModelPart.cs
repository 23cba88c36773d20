using System;
using System.Collections.Generic;

using EvviRex.Geometry;

namespace EvviRex.ObjectModel3D
{
    public class ModelPart : MeshPart
    {
        #region Properties

        /// <summary>
        /// Defines, whether the triangles of the mesh require smoothed shading
        /// </summary>

        public bool SmoothShaded { get; set; }

        /// <summary>
        /// Defines, whether the triangles of the mesh constitute a crashable
        /// object. If true, the triangles will not be split for the .osi
        /// output.
        /// </summary>

        public bool NoCrash { get; set; }

        /// <summary>
        /// The material of the triangles in the mesh
        /// </summary>

        public Material Material { get; set; }

        #endregion

        #region Constructors

        public ModelPart() : base()
        {
            Material = new Material();
        }

        public ModelPart(Material mat) : base()
        {
            Material = mat;
        }

        public ModelPart(Material mat, int lod) : base()
        {
            Material = mat;
            LOD = lod;
        }

        public ModelPart(Material mat, int lod, string visibilityCondition,
            string mouseRectangle)
            :
            base()
        {
            Material = mat;
            LOD = lod;
            VisibilityCondition = visibilityCondition;
            MouseRectangle = mouseRectangle;
        }

        #endregion

        public override SceneGraphNode Clone()
        {
            return Clone(true);
        }

        /// <summary>
        /// Clone a ModelPart, including triangles
        /// </summary>

        public SceneGraphNode Clone(bool cloneChildren)
        {
            ModelPart clone;

            // A null material carries over as null, not as the default material the parameterless
            // constructor creates.
            if (Material != null)
            {
                clone = new ModelPart(Material.Clone(), LOD);
            }
            else
            {
                clone = new ModelPart(null, LOD);
            }

            // Copy protected attributes from this ModelPart to the clone,
            // all children and all transforms

            CopyAttributesChildrenTransforms(clone, cloneChildren, true);

            // Copy the triangles

            CopyGeometry(clone);

            // ModelPart specific attributes handled seperately

            clone.NoCrash       = NoCrash;
            clone.SmoothShaded  = SmoothShaded;

            // Return clone

            return clone;
        }

        /// <summary>
        /// Returns a clone with half the number of triangles. Plan is to;
        /// first clone the object, and then remove up to half of the
        /// triangles from either object.
        /// </summary>

        public ModelPart SplitPart(Material mat)
        {
            // The whole part, children included, is cloned first, then each copy loses the half it
            // should not keep.
            ModelPart theClone = (ModelPart)Clone();
            theClone.Material = mat;

            // Find number of triangles

            int triCount = NumberOfTriangles;

            // Half of the number of triangles (round down if not even)

            int half = NumberOfTriangles / 2;

            // Remove up to half of the triangles from the original and
            // from the clone

            RemoveTriangles(0, half - 1);
            // triCount was read before the original lost triangles, so it still holds the clone's
            // count. With 5 triangles, half is 2: the original drops indices 0 to 1, the clone
            // drops 2 to 4.
            theClone.RemoveTriangles(half, triCount - 1);

            // Now return the clone with half as many triangles

            return theClone;
        }

        /// <summary>
        /// Splits a mesh part into two parts; one containing normal triangles and
        /// one containing triangles that require smooth shading
        /// </summary>

        public ModelPart SplitSmoothShaded(double tolerance)
        {
            // Return value

            ModelPart newPart = new ModelPart(Material, LOD);
            // The new part shares this part's Material object rather than a clone.
            newPart.SmoothShaded = true;

            // Lists of triangles that may be smoothed and their indices

            List<Triangle> smoothed = new List<Triangle>();
            List<int> indices = new List<int>();

            for (int i = 0; i < NumberOfTriangles; i++)
            {
                Triangle triangle = GetTriangle(i);

                Vector3d n = triangle.GetNormal();

                foreach (Vertex v in triangle.Vertices)
                {
                    // The absolute value makes a vertex normal pointing opposite the face normal
                    // count the same as one pointing along it.
                    double dot = Math.Abs(n.Dot(v.Normal));

                    if (dot < tolerance)
                    {
                        smoothed.Add(triangle);
                        indices.Add(i);
                        // Stop at the first deviating vertex so each triangle and its index are
                        // added only once.
                        break;
                    }
                }
            }

            newPart.AddTriangles(smoothed);
            // Triangles are removed only after the loop, so the indices gathered against the
            // unchanged list stay valid.
            RemoveTriangles(indices);

            return newPart;
        }
    }
}
