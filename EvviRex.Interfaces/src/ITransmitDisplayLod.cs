/*
 * Declares one event, DisplayLodChanged, that listeners subscribe to through this contract.
 */
namespace EvviRex.Interfaces
{
    public interface ITransmitDisplayLod
    {
        event DisplayLod DisplayLodChanged;
    }
}
