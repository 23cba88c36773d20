/*
 * Pairs an event carrying an AttachedObject with a receiver interface whose handler shares that
 * event's delegate signature.
 */
using EvviRex.ObjectModel3D;

namespace EvviRex.Interfaces
{
    public delegate void HighlightAttachedObject(AttachedObject attachedObj);

    public interface ReceiveHighlightAttachedObject
    {
        /// <summary>
        /// Matching the delegate lets this method subscribe directly to a transmitter's event.
        /// </summary>
        void OnHighlightAttachedObjectChanged(AttachedObject attachedObj);
    }

    public interface TransmitHighlightAttachedObject
    {
        event HighlightAttachedObject HighlightAttachedObjectChanged;
    }
}
