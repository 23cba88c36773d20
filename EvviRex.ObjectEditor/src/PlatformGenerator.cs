/*
 * Builds platforms from the up-facing triangles of an object model. Each model part is checked, or
 * only those whose material has the given display name when filtering is on. Triangles whose
 * normal has a dot product with +Z of at least normalUpwards go into a new platform attached to
 * the part's parent node.
 */
using System;
using EvviRex.ObjectModel3D;

namespace EvviRex.ObjectEditor
{
    public class PlatformGenerator
    {
        ObjectModel currentObject;

        public PlatformGenerator(ObjectModel obj)
        {
            this.currentObject = obj;
        }


        public void CreatePlatforms(double normalUpwards, bool filterMaterial, string materialName)
        {
            Vector3d upwards = new Vector3d(0,0,1,Vector3d.VectorType.Direction);

            foreach (ModelPart model in this.currentObject.ModelPartList)
            {
                if (!filterMaterial || (filterMaterial && model.Material.DisplayName == materialName))
                {
                    AttachedPlatform platform = new AttachedPlatform(true);
                    // Named after the part's index in the model part list, such as AutoPlatform3.
                    platform.AttachPointName = "AutoPlatform" + this.currentObject.ModelPartList.IndexOf(model).ToString();
                    for (int ti = 0; ti < model.NumberOfTriangles; ti++)
                    {
                        Triangle tri = model.GetTriangle(ti);

                        if (tri.GetNormal().Dot(upwards) >= normalUpwards)
                        {
                            platform.TriangleList.Add(tri);
                        }
                    }
                    // Parts without a qualifying triangle get no platform.
                    if (platform.TriangleList.Count > 0)
                    {
                        currentObject.RootNode.GetParent(model).Children.Add(platform);
                    }
                }
            }
        }
    }
}
