namespace EvviRex.Interfaces.Interfaces
{
    public interface ISettingsWrapper
    {
        // Each implementing type supplies its own static Reset (net48 has no static abstract members).
    }
}
