/*
 * Contract with a single Reset method for a settings holder.
 */
namespace EvviRex.Interfaces
{
    public interface ISettingsWrapper
    {
        void Reset();
    }
}
