/*
 * For each model part whose material is double-sided, adds a back-facing copy of every triangle to
 * the same part: each copy is cloned, has its vertex normals flipped and its winding reversed. The
 * double-sided flag is then cleared on the materials of all parts.
 */
using EvviRex.ObjectModel3D;
using System.Collections.Generic;

namespace EvviRex.ObjectEditor
{
    [System.Serializable]
    public class DoubleSidedToTriangles : BatchOperator
    {
        public override string ToString()
        {
            return "Replace double side materials by triangles";
        }

        public void Register()
        {
        }

        public bool AllowMultipleInstances()
        {
            return false;
        }

        public void Perform(ObjectModel obj, Scenery scen)
        {
            foreach (ModelPart mp in obj.ModelPartList)
            {
                if (mp.Material.DoubleSided)
                {
                    // Copies are collected first and added after the loop, so the loop runs only
                    // over the part's original triangles.
                    List<Triangle> newTris = new List<Triangle>();
                    for (int i = 0; i < mp.NumberOfTriangles; i++)
                    {
                        Triangle tri = mp.GetTriangle(i).Clone();
                        foreach (Vertex v in tri.Vertices)
                        {
                            // Both normals and winding are flipped, so the copy's normals agree
                            // with its reversed winding.
                            v.Normal.Flip();
                        }
                        tri.Flip();
                        newTris.Add(tri);
                    }
                    mp.AddTriangles(newTris);
                }
            }
            // Cleared only after all parts, so parts sharing a material are all flipped.
            foreach (ModelPart mp in obj.ModelPartList)
                mp.Material.DoubleSided = false;
        }
    }
}
