/*
 * Builds attached platforms from an object's model parts. Each part that passes the optional
 * material filter has its upward-facing triangles collected into a new platform. That platform is
 * added under the part's parent node only when it got at least one triangle.
 */
using EvviRex.Geometry;
using EvviRex.Object.DataModel;
using System;
using System.Linq;

namespace EvviRex.Object.Processor
{
    public class PlatformGenerator
    {

        #region Constructor

        public PlatformGenerator(ObjectModel obj)
        {
            currentObject = obj;
        }

        #endregion



        /// <summary>
        /// Creates platforms from model parts, which have the specified normal (up is positive)
        /// </summary>
        public void CreatePlatforms(double normalUpwards, bool filterMaterial, string materialName)
        {
            Vector3D up = new Vector3D(0, 0, 1, Vector3D.VectorType.Normal);

            foreach (ModelPart modelPart in currentObject.ModelPartList)
            {
                if (!filterMaterial || modelPart.Material.DisplayName == materialName)
                {
                    AttachedPlatform attachedPlatform = new AttachedPlatform(true);
                    // The part's index in ModelPartList keeps names distinct per part, e.g.
                    // AutoPlatform3.
                    attachedPlatform.Name = "AutoPlatform" + currentObject.ModelPartList.IndexOf(modelPart);

                    for (int ii = 0; ii < modelPart.NumberOfTriangles; ii++)
                    {
                        Triangle triangle = modelPart.GetTriangle(ii);

                        // The dot with (0,0,1) is the normal's Z component; for unit normals a
                        // threshold of 0.9 keeps faces tilted at most about 26 degrees from
                        // straight up.
                        if (triangle.GetNormal().Dot(up) >= normalUpwards)
                            attachedPlatform.TriangleList.Add(triangle);
                    }

                    if (attachedPlatform.TriangleList.Count > 0)
                        (modelPart.Parent as SceneGraphNode).AddChild(attachedPlatform);
                }
            }
        }

        #region Private Member Variables
        private readonly ObjectModel currentObject;
        #endregion
    }
}
