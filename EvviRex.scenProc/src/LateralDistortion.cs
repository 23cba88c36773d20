using System;
using EvviRex.Coordinates;
using EvviRex.ObjectModel3D;

namespace EvviRex.scenProc
{
    /// <summary>
    /// Corrects a heading for the east-west stretch that a non-uniform scale introduces, so
    /// rotation and scale applied together keep the first edge's direction.
    /// </summary>
    public class LateralDistortion
    {
        //This function determines the rotation needed when there's a scale and a rotation applied together to an object.
        public static double DetermineRotationOffset(EvviRex.ObjectModel3D.Polygon poly)
        {
            //grab the first edge
            EvviRex.ObjectModel3D.Vector3d posA = poly.GetVertex(0).Coor;
            // Needs at least two vertices; only the first edge decides the offset.
            EvviRex.ObjectModel3D.Vector3d posB = poly.GetVertex(1).Coor;
            // The x-scale is 4/3·cos(latitude); at latitude 0 a diagonal edge (1,1) becomes
            // (4/3,1) and turns about 8 degrees further from north.
            EvviRex.ObjectModel3D.Vector3d direction = (posB - posA).Normalize();

            //determine the base angle to North
            double directionAngle = direction.AngleWith(new EvviRex.ObjectModel3D.Vector3d(0, 1, 0));

            //apply the x-scale based on the latitude
            EvviRex.ObjectModel3D.Vector3d latScale = new EvviRex.ObjectModel3D.Vector3d(direction.x * 4 * Math.Cos(poly.GetBoundingBox().Center.y * Math.PI / 180.0) / 3.0, direction.y, 0).Normalize();

            //determine the scaled angle
            double newAngle = latScale.AngleWith(new EvviRex.ObjectModel3D.Vector3d(0, 1, 0));

            //return the angle
            return newAngle - directionAngle;
        }
    }
}
