using EvviRex.Geometry;
using System;

namespace EvviRex.Autogen
{
    /// <summary>
    /// Details the level of detail (LOD) of an asset
    /// </summary>
    public class TerrainLOD
    {
        /// <summary>
        /// The top left anchor of the LOD in geographical coordinates
        /// </summary>
        public Vector3d TopLeft { get; }

        /// <summary>
        /// The horizontal and vertical extends of the LOD in a geographical plane
        /// </summary>
        public Vector3d Size { get; set; }

        /// <summary>
        /// The name of the LOD
        /// </summary>
        public string Name { get; internal set; }

        /// <summary>
        /// This is the second anchor of the LOD:
        /// we already have the size and the top left anchor, so the rest of the bounding box can be calculated
        /// </summary>
        public BoundingBox Extends
        {
            //doing it with member initialisation
			get
			{
                // The tile grows downward from TopLeft, so the minimum latitude is the top minus
                // the height and the maximum is TopLeft.y itself.
                return new BoundingBox
				{
                    min = {x = TopLeft.x, y= TopLeft.y - Size.y},
                    max = {x = TopLeft.x + Size.x, y = TopLeft.y},
                };
			}
        }

        /// <summary>
        /// Creates an LOD from its top left anchor and its size
        /// </summary>
        /// <param name="lon"></param>
        /// <param name="lat"></param>
        /// <param name="lonsize"></param>
        /// <param name="latsize"></param>
        public TerrainLOD(double lon, double lat, double lonsize, double latsize)
        {
            // Z is always 0; only longitude (x) and latitude (y) take part in the tiling.
            TopLeft = new Vector3d(lon, lat, 0);
            Size = new Vector3d(lonsize, latsize, 0);
        }

        /// <summary>
        /// Calculates the next lower LOD from the current one
        /// </summary>
        /// <param name="quadrant">The quadrant of the next LOD level that should be calculated</param>
        private void DescendToQuadrant(int quadrant)
        {
            // Quadrants are numbered 0 top-left, 1 top-right, 2 bottom-left and 3 bottom-right. A
            // value above 1 moves to the lower half and an odd value to the right half. For
            // example, quadrant 3 of the root gives a size of 240x180 and a top-left of (60,-90).
            Size /= 2;
            if (quadrant > 1)
            {
                TopLeft.y -= Size.y;
            }
            if (quadrant % 2 == 1)
            {
                TopLeft.x += Size.x;
            }
        }

        /// <summary>
        /// Determines the next quadrant of a position in geographical coordinates
        /// </summary>
        /// <param name="pos">The position that should be located</param>
        private int GetQuadrant(Vector3d pos)
        {
            int num = 0;
            // The comparisons are strict, so a position exactly on a midline falls in the upper or
            // left quadrant.
            Vector3d vector3d = pos - this.TopLeft;
            if (vector3d.y < -0.5 * Size.y)
                num += 2;
            if (vector3d.x > 0.5 * Size.x)
                ++num;
            return num;
        }

        /// <summary>
        /// Returns a lod from a string
        /// </summary>
        /// <param name="lodString">the name that identifies the lod</param>
        public static TerrainLOD GetFromString(string lodString)
        {
            // The root starts at (-180,90) and is 480 wide by 360 high, so it reaches longitude
            // 300 and latitude -270. An empty name returns this root.
            var lOD = new TerrainLOD(-180.0, 90.0, 480.0, 360.0);
            lOD.Name = lodString;
            for (int index = 0; index < lodString.Length; ++index)
            {
                // Characters that are not digits are skipped. Only whether a digit is above 1 and
                // whether it is odd matters, so '5' acts like '3'.
                if (Char.IsDigit(lodString, index))
                    lOD.DescendToQuadrant(Convert.ToInt32(lodString.Substring(index, 1)));
            }
            return lOD;
        }

        /// <summary>
        /// Constructs an LOD, and is centered on the given center coordinate
        /// </summary>
        /// <param name="pos">The position the LOD should be centered on</param>
        /// <param name="qmidLevel">Amount of additional LODs to be generated and looped through</param>
        public static TerrainLOD GetFromCenterCoordinate(Vector3d pos, int qmidLevel = 15)
        {
            var lOD = new TerrainLOD(-180.0, 90.0, 480.0, 360.0);
            // Each level appends one quadrant digit, so the name has qmidLevel digits.
            for (int index = 0; index < qmidLevel; ++index)
            {
                int quadrant = lOD.GetQuadrant(pos);
                lOD.Name += quadrant.ToString();
                lOD.DescendToQuadrant(quadrant);
            }
            return lOD;
        }

        /// <summary>
        /// Constructs an LOD by evaluating a bounding box
        /// </summary>
        public static TerrainLOD GetFromBoundingBox(BoundingBox bbox)
        {
            // Only the width of the box decides the depth; the height is ignored.
            double num1 = bbox.max.x - bbox.min.x;
            double num2 = bbox.max.y - bbox.min.y;
            var lOD1 = new TerrainLOD(bbox.min.x, bbox.max.y, num1, num2);
            var lOD2 = new TerrainLOD(-180.0, 90.0, 480.0, 360.0);
            Vector3d vector3d = bbox.Center;
            // The loop descends until the quad is no wider than the box. The returned tile keeps
            // the box's own extent but takes that quad's name.
            while (lOD2.Size.x > num1)
            {
                int quadrant = lOD2.GetQuadrant(vector3d);
                lOD2.Name += quadrant.ToString();
                lOD2.DescendToQuadrant(quadrant);
                lOD1.Name = lOD2.Name;
            }
            return lOD1;
        }

        /// <summary>
        /// Creates a name from a geographically position.
        /// </summary>
        /// <param name="pos">The center location</param>
        /// <param name="level">The quad map in deepness</param>
        public static string QMIDName(Vector3d pos, int level)
        {
            // The row is counted from the top and the column from the left. For example, at level
            // 2, position (0,0) gives row floor(90*4/360)=1 and column floor(180*4/480)=1, so the
            // name is "0101".
            int num1 = Convert.ToInt32(Math.Floor((90.0 - pos.y) * Math.Pow(2.0, level) / 360.0));
            int num2 = Convert.ToInt32(Math.Floor((180.0 + pos.x) * Math.Pow(2.0, level) / 480.0));
            // The padding is 2 digits up to level 7, 3 up to level 10, 4 up to level 13 and 5
            // above that. The column comes before the row.
            string format = "00";
            if (level > 7)
                format += "0";
            if (level > 10)
                format += "0";
            if (level > 13)
                format += "0";
            return string.Format("{0}{1}", num2.ToString(format), num1.ToString(format));
        }

        /// <summary>
        /// transfroms the local (inward) view position expressing the distace to the root corner
        /// </summary>
        /// <param name="pos">The position to transform into the inward/agnostic coordinate system</param>
        public Vector3d ToLocalCoordinates(Vector3d pos)
        {
            // The result runs from 0 to 1 across the tile, with y growing downward. For example,
            // on the root tile (60,0) maps to (0.5,0.25).
            var vector3d = pos - TopLeft;
            return new Vector3d
            {
                x = vector3d.x / Size.x,
                y = -vector3d.y / Size.y
            };
        }

        /// <summary>
        /// Converts to a local/agnostic/inward coordinates to a world one
        /// </summary>
        /// <param name="agnPos">The agnostic position to convert</param>
        public Vector3d ToGeographicalCoordinates(Vector3d agnPos) =>
          new Vector3d
          {
              x = TopLeft.x + agnPos.x * Size.x,
              y = TopLeft.y - agnPos.y * Size.y
          };

        /// <summary>
        /// calculates an agnostic (or local/inwards) from a world position . This one is transformed to 0.0 being on the center of the LOD and -0.5/0.5 being at the borders
        /// </summary>
        /// <param name="pos">The world position to convert to a local one</param>
        public Vector3d ToLocalCoordinatesCenter(Vector3d pos)
        {
            // This is the same as ToLocalCoordinates shifted by -0.5, so the tile centre maps to
            // (0,0).
            var vector3d = pos - TopLeft;
            return new Vector3d
            {
                x = vector3d.x / Size.x - 0.5,
                y = -vector3d.y / Size.y - 0.5
            };
        }

        /// <summary>
        /// Converts an agnostic (or local/inward coordinate) to a world space one
        /// </summary>
        public Vector3d ToGeographicalCoordinatesCenter(Vector3d agnPos) =>
          new Vector3d
          {
              x = TopLeft.x + (agnPos.x + 0.5) * Size.x,
              y = TopLeft.y - (agnPos.y + 0.5) * Size.y
          };

    }
}
