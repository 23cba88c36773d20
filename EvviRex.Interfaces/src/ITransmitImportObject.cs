/*
 * Contract for types raising ImportObject; subscribers depend only on this interface.
 */
namespace EvviRex.Interfaces
{
    public interface ITransmitImportObject
    {
        event ImportObject ImportObject;
    }
}
