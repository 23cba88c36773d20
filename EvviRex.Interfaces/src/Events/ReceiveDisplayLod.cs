/*
 * Announces that the displayed lod changed, passing the new value as an int.
 */
namespace EvviRex.Interfaces.Events
{
    public delegate void DisplayLod(int lod);

    public interface IReceiveDisplayLod
    {
        public void OnDisplayLodChanged(int lod);
    }

    public interface ITransmitDisplayLod
    {
        public event DisplayLod DisplayLodChanged;
    }
}
