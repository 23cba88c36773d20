/*
 * Announces a new representation as a plain int through the RepresentationChanged event to
 * OnRepresentationChanged.
 */
namespace EvviRex.Interfaces.Events
{
    public delegate void Representation(int representation);

    public interface IReceiveRepresentation
    {
        public void OnRepresentationChanged(int representation);
    }

    public interface ITransmitRepresentation
    {
        public event Representation RepresentationChanged;
    }
}
