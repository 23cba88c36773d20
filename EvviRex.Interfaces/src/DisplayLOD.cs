/*
 * Declares the DisplayLOD delegate taking an int, an interface exposing a DisplayLODChanged event
 * of that type, and a handler interface with the same int parameter.
 */
namespace EvviRex.Interfaces
{
    public delegate void DisplayLOD(int lod);
    public interface TransmitDisplayLOD
    {
        event DisplayLOD DisplayLODChanged;
    }
    public interface ReceiveDisplayLOD
    {
        void OnDisplayLODChanged(int lod);
    }
}
