/*
 * Plain mutable pair of latitude and longitude values as doubles.
 */
namespace EvviRex.scenProc.DataModel;

public class LatLonPosition
{
    public double Latitude { get; set; }
    public double Longitude { get; set; }
}
