/*
 * Declares an event typed by ImportObject, so its handlers take one filename string.
 */
namespace EvviRex.Interfaces.Events {
    public interface ITransmitImportObject {
        event ImportObject ImportObject;
    }
}
