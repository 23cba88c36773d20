/*
 * Tells receivers which axis or plane a move uses, for the node at selectedNodeIndex, along with
 * the sender; MoveType offers None, the single axes X, Y, Z and the planes XY, YZ, XZ.
 */
namespace EvviRex.Interfaces.Events
{
    public delegate void MoveTypeChanged(MoveType moveType, int selectedNodeIndex, object sender);

    public enum MoveType
    {
        None,
        X,
        Y,
        Z,
        XY,
        YZ,
        XZ,
    }

    public interface IReceiveMoveTypeChanged
    {
        public void OnMoveTypeChanged(MoveType moveType, int selectedNodeIndex, object sender);
    }

    public interface ITransmitMoveTypeChanged
    {
        public event MoveTypeChanged MoveTypeChanged;
    }
}
