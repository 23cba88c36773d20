/*
 * Declares an event typed by LocationClicked, so handlers receive coordinates plus location type.
 */
namespace EvviRex.Interfaces.Events {
    public interface ITransmitLocationClicked {
        event LocationClicked LocationClicked;
    }
}
