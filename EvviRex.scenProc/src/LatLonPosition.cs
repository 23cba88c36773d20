/*
 * A mutable pair of latitude and longitude values that passes geographic positions between
 * methods.
 */
namespace EvviRex.scenProc
{
    public class LatLonPosition
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
