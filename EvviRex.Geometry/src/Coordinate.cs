
/*
 * Gives a Vector3D geographic names, with Longitude stored as X, Latitude as Y and Altitude as Z,
 * so a coordinate can be passed wherever a vector is expected.
 */
namespace EvviRex.Geometry
{
    public class Coordinate : Vector3D
    {
        public Coordinate()
        {
            // Each property writes straight to its axis, so this starts the vector at the origin.
            Latitude = 0;
            Longitude = 0;
            Altitude = 0;
        }

        /// <summary>
        /// The arguments are taken longitude first, matching X, Y order.
        /// </summary>
        public Coordinate(double lon, double lat)
        {
            Latitude = lat;
            Longitude = lon;
        }

        public double Latitude
        {
            get => Y;
            set => Y = value;
        }

        public double Longitude
        {
            get => X;
            set => X = value;
        }

        public double Altitude
        {
            get => Z;
            set => Z = value;
        }
    }
}
