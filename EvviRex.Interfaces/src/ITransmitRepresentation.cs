/*
 * Event contract reporting a change of representation as an integer value.
 */
namespace EvviRex.Interfaces
{
    public delegate void Representation(int representation);

    public interface ITransmitRepresentation
    {
        event Representation RepresentationChanged;
    }
}
