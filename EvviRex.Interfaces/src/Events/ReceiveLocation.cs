/*
 * Sends a 3D point as x, y and z doubles, tagged with a LocationType telling what the point is
 * for, such as a position, a direction, a new light or effect, or a node move or rotation, and a
 * LocationUpdateType placing it in an update sequence.
 */
namespace EvviRex.Interfaces.Events
{
    public delegate void LocationUpdate(double x, double y, double z, LocationType locationType, LocationUpdateType locationUpdateType);

    public enum LocationUpdateType
    {
        Event,
        StartUpdate,
        Update,
        EndUpdate,
    }

    public enum LocationType
    {
        UpdatePosition,
        Direction,
        NewLight,
        NewEffect,
        MoveNode,
        RotateNode,
    }

    public interface IReceiveLocationUpdate
    {
        public void OnLocationUpdate(double x, double y, double z, LocationType locationType, LocationUpdateType locationUpdateType);
    }

    public interface ITransmitLocationUpdate
    {
        public event LocationUpdate LocationUpdate;
    }
}
