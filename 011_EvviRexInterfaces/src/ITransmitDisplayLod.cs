namespace EvviRex.Interfaces
{
    /// <summary>
    /// Carries the level of detail to display as an integer.
    /// </summary>
    public delegate void DisplayLod(int lod);

    public interface ITransmitDisplayLod
    {
        event DisplayLod DisplayLodChanged;
    }
}
