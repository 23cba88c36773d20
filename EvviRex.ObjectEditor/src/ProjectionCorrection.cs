/*
 * Corrects the active object model of a scenery for the difference between a flat earth frame and
 * a geocentric frame around its first placement. Both public methods first check that a placement
 * exists and build rotations by minus and plus the placement heading. Each point is rotated by
 * minus the heading, converted to WGS84 latitude and longitude and back into the other frame,
 * rotated back, and the difference is applied. ProjectObjectToGeoCentric moves static vertices,
 * translation animation keys and platform triangles; ProjectAttachPointsToGeoCentric shifts attach
 * points with the opposite sign.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using EvviRex.Coordinates;
using EvviRex.ObjectModel3D;

namespace EvviRex.ObjectEditor
{
    public class ProjectionCorrection
    {
        /// <summary>
        /// Returns false and shows a blocking error message box when the scenery has no placement
        /// for the active object model, so both public methods then change nothing.
        /// </summary>
        private static bool IsPositionSet(Scenery scen)
        {
            if (scen.ActiveObjectModelHasPlacement)
            {
                return true;
            }

            MessageBox.Show("Please make sure the object placement is specified.", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            return false;
        }

        /// <summary>
        /// Only the first placement is used, even if the model is placed more than once.
        /// </summary>
        private static ObjectPlacement GetPlacement(Scenery scen)
        {
            return scen.ActiveObjectModelFirstPlacement;
        }

        /// <summary>
        /// Projects all attach points positions to geo centric in a way, so that if they did not come from the object importer, all objects appear on the same position.
        /// </summary>
        public void ProjectAttachPointsToGeoCentric(Scenery scen)
        {
            if (IsPositionSet(scen))
            {
                ObjectPlacement place = GetPlacement(scen);
                ObjectModel model = scen.ActiveObjectModel;

                CoordinateConverter converter = new CoordinateConverter();

                // Longitude, latitude and zero altitude form the conversion origin, and positions
                // are flattened to z = 0 below, so heights play no part in this correction.
                Vector3d worldCenterPos = new Vector3d(
                    place.Longitude,
                    place.Latitude,
                    0);

                // rot1 removes the placement heading before conversion and rot2 restores it
                // afterwards, so the converter sees positions without the heading.
                Transformation rot1 = new Transformation();
                rot1.SetRotation(0, 0, -place.Heading, AxisRotationOrder.ZYX);

                Transformation rot2 = new Transformation();
                rot2.SetRotation(0, 0, place.Heading, AxisRotationOrder.ZYX);

                foreach (AttachedObject obj in model.AttachedObjectList)
                {
                    // World position of the attach point from the total transformation along its
                    // scene graph path, flattened to the ground.
                    Vector3d posObj = model.RootNode.GetTotalTransformation(obj).GetTranslation();
                    posObj.z = 0;

                    Vector3d rposObj = rot1.Apply(posObj);
                    Vector3d llposObj = converter.FlatEarthXYZtoLatLongWGS84(rposObj, worldCenterPos);
                    Vector3d geoPosObj = converter.LatLongWGS84toRelativeGeoCentricXYZFlat(llposObj, worldCenterPos);
                    Vector3d rgeoPosObj = rot2.Apply(geoPosObj);

                    // Flat position minus projected position, the opposite sign of the vertex
                    // correction, so the attach point is pre-shifted against the geocentric
                    // projection.
                    Vector3d geoDiff = posObj - rgeoPosObj;

                    obj.Position = obj.Position + geoDiff;
                }
            }
        }

        /// <summary>
        /// Projects the object to geo centric.
        /// </summary>
        /// <param name="reverse">If set to <c>true</c> projects back from geo centric.</param>
        public void ProjectObjectToGeoCentric(Scenery scen, bool reverse = false)
        {
            if (IsPositionSet(scen))
            {
                ObjectPlacement place = GetPlacement(scen);
                ObjectModel model = scen.ActiveObjectModel;


                CoordinateConverter converter = new CoordinateConverter();
                // Here the placement altitude is part of the conversion origin.
                Vector3d worldCenterPos = new Vector3d(
                    place.Longitude,
                    place.Latitude,
                    place.Altitude);

                Transformation rot1 = new Transformation();
                rot1.SetRotation(0, 0, -place.Heading, AxisRotationOrder.ZYX);

                Transformation rot2 = new Transformation();
                rot2.SetRotation(0, 0, place.Heading, AxisRotationOrder.ZYX);


                //Vertices
                //--------
                foreach (ModelPart part in model.ModelPartList)
                {
                    // Animated parts are skipped here and left to the animation loop below.
                    if (!part.IsAnimated(model.RootNode))
                    {
                        // totTransPart maps stored vertex positions into the model frame; the
                        // resulting model-frame difference is passed through the inverse of the
                        // parent's total transformation before it is added to the stored position.
                        Transformation totTransPart = model.RootNode.GetTotalTransformation(part);

                        SceneGraphNode parentNode = model.RootNode.GetParent(part);
                        Transformation totTransParent = model.RootNode.GetTotalTransformation(parentNode);
                        totTransParent = totTransParent.Inverse();

                        int NumVertices = part.NumberOfVertices;
                        for (uint v = 0; v < NumVertices; v++)
                        {
                            Vector3d pos = part.GetPosition(v);

                            Vector3d pos1 = totTransPart.Apply(pos);
                            Vector3d pos2 = rot1.Apply(pos1);
                            Vector3d latlong;
                            // Forward goes flat earth to latitude/longitude to relative
                            // geocentric; reverse goes relative geocentric to latitude/longitude
                            // to flat earth, with the same origin and rotations.
                            if (reverse)
                            {
                                latlong = converter.RelativeGeoCentricXYZtoLatLongWGS84(pos2, worldCenterPos);
                            }
                            else
                            {
                                latlong = converter.FlatEarthXYZtoLatLongWGS84(pos2, worldCenterPos);
                            }

                            // The placement altitude is added to the converted height before
                            // converting back.
                            latlong.z = latlong.z + place.Altitude;
                            Vector3d pos3;
                            if (reverse)
                            {
                                pos3 = converter.LatLongWGS84toFlatEarthXYZ(latlong, worldCenterPos);
                            }
                            else
                            {
                                pos3 = converter.LatLongWGS84toRelativeGeoCentricXYZ(latlong, worldCenterPos);
                            }
                            Vector3d pos4 = rot2.Apply(pos3);

                            // Only the change is carried over, so a vertex whose converted
                            // position equals its original one stays where it is.
                            Vector3d diffPos = pos4 - pos1;

                            Vector3d diffPos2 = totTransParent.Apply(diffPos);

                            pos += diffPos2;


                            part.UpdatePosition(v, pos);
                        }
                    }
                }

                //Animations
                //----------
                foreach (SceneGraphNode node in model.NodeList)
                {
                    // Animated nodes are handled when they are model parts themselves or
                    // AllChildModelPart holds for them.
                    if (node.IsAnimated(model.RootNode))
                    {
                        if (node is ModelPart || node.AllChildModelPart())
                        {
                            foreach (TransformItem ti in node.TransformItems)
                            {
                                if (ti is Animation)
                                {
                                    Animation anim = ti as Animation;
                                    // The type of the first key decides whether the whole
                                    // animation is treated as a translation.
                                    if (anim.Keys[0].Type == AnimationKey.AnimationKeyType.Translate)
                                    {
                                        foreach (AnimationKey key in anim.Keys)
                                        {
                                            // The total transformation is taken at the key's time,
                                            // and the key's tx, ty, tz are added to its
                                            // translation to give the position that is converted.
                                            Transformation animTotTrans = model.RootNode.GetTotalTransformation(node, key.Time);

                                            Vector3d animKeyPos = animTotTrans.GetTranslation() + new Vector3d(key.tx, key.ty, key.tz);


                                            Vector3d animPos2 = rot1.Apply(animKeyPos);

                                            Vector3d latlong;

                                            if (reverse)
                                            {
                                                latlong = converter.RelativeGeoCentricXYZtoLatLongWGS84(animPos2, worldCenterPos);

                                            }
                                            else
                                            {
                                                latlong = converter.FlatEarthXYZtoLatLongWGS84(animPos2, worldCenterPos);

                                            }

                                            latlong.z = latlong.z + place.Altitude;

                                            Vector3d pos3;
                                            if (reverse)
                                            {
                                                pos3 = converter.LatLongWGS84toFlatEarthXYZ(latlong, worldCenterPos);
                                            }
                                            else
                                            {
                                                pos3 = converter.LatLongWGS84toRelativeGeoCentricXYZ(latlong, worldCenterPos);
                                            }
                                            Vector3d pos4 = rot2.Apply(pos3);

                                            Vector3d diffPos = pos4 - animKeyPos;

                                            // X and Y of the difference are added to the key data
                                            // directly, while Z is scaled by the third diagonal
                                            // entry of the total transformation matrix at that key
                                            // time.
                                            key.Data[0] += (diffPos).x;
                                            key.Data[1] += (diffPos).y;
                                            key.Data[2] += animTotTrans.Matrix.Data[2, 2] * (diffPos).z;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                //Platforms
                //---------
                foreach (AttachedObject platform in model.AttachedObjectList)
                {
                    // Only AttachedPlatform items carry triangles; other attached objects are not
                    // changed by this method.
                    if (platform is AttachedPlatform)
                    {
                        AttachedPlatform ap = platform as AttachedPlatform;
                        Transformation totTransPlatform = model.RootNode.GetTotalTransformation(platform);

                        // Platforms are taken in the same direction as the rest of the object,
                        // following reverse, and only the translation of the platform
                        // transformation is used.
                        foreach (Triangle tri in ap.TriangleList)
                        {
                            foreach (Vertex vert in tri.Vertices)
                            {
                                Vector3d vertPos = totTransPlatform.GetTranslation() + vert.Coor;

                                Vector3d vertPos1 = rot1.Apply(vertPos);

                                Vector3d latlong;
                                if (reverse)
                                {
                                    latlong = converter.RelativeGeoCentricXYZtoLatLongWGS84(vertPos1, worldCenterPos);
                                }
                                else
                                {
                                    latlong = converter.FlatEarthXYZtoLatLongWGS84(vertPos1, worldCenterPos);
                                }
                                latlong.z = latlong.z + place.Altitude;
                                Vector3d vertPos2;
                                if (reverse)
                                {
                                    vertPos2 = converter.LatLongWGS84toFlatEarthXYZ(latlong, worldCenterPos);
                                }
                                else
                                {
                                    vertPos2 = converter.LatLongWGS84toRelativeGeoCentricXYZ(latlong, worldCenterPos);
                                }

                                // rot2 is applied to the converted position before subtracting, as
                                // in the vertex and key cases.
                                Vector3d vertDiffPos = rot2.Apply(vertPos2) - vertPos;

                                // Vertex coordinates stay relative to the platform; only the
                                // difference is added, so the platform translation is not baked
                                // in.
                                vert.Coor += vertDiffPos;
                            }
                        }


                    }
                }



            }
        }
    }
}
